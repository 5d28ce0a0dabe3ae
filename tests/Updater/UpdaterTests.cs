/*
 * Integration tests for the updater against ServerFixture's FTP and HTTP servers. They cover
 * checking for a newer release, downloading a file with progress, refusing an unsupported URI
 * scheme, and round-tripping UpdateInfo through XML and through the binary file that App reads.
 * The constructor publishes the release built by NewInfo before each test, so every test sees the
 * same info.xml and a file with a real hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Helper;
using Telnerio.Media.Updater.Kernel;
using Telnerio.Media.Updater.Model;
using Xunit;

namespace Telnerio.Media.Tests.Updater
{
    /// <summary>
    /// xUnit creates one ServerFixture for all tests in this class and disposes it after the last
    /// one.
    /// </summary>
    public class UpdaterTests : IClassFixture<ServerFixture>
    {
        const string App = "Demo";
        static readonly Version Installed = new Version(1, 1);
        readonly ServerFixture server;

        public UpdaterTests(ServerFixture server)
        {
            this.server = server;
            //服务器上的发布：.AutoUpdate/Demo/info.xml 和 .AutoUpdate/Demo/1.2.0.0/bin/app.dll
            var info = NewInfo();
            // Seed 7 makes the 300000 bytes identical on every run.
            var content = new byte[300000];
            new Random(7).NextBytes(content);
            // Only the first file is uploaded; its hash from NewInfo is replaced with the real MD5
            // before the XML is written, so the download test can compare hashes.
            var file = Path.Combine(server.Root, info.RemotePathFile(info.Files[0]));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
            info.Files[0].Hash = Md5Helper.MD5File(file);
            // The XML is written to the location given by RemotePathXml under the server root.
            File.WriteAllText(Path.Combine(server.Root, info.RemotePathXml), info.ToDocument().ToString());
        }

        static UpdateInfo NewInfo()
        {
            var info = new UpdateInfo
            {
                AppName = App,
                ServerVersion = new Version(1, 2, 0, 0),
                PublishDate = new DateTime(2026, 12, 1, 10, 30, 0),
                ForceUpdate = false,
            };
            // Two descriptions and two files with differing flags give the round-trip tests
            // distinct values in every field they compare.
            info.Descriptions.Add(new Description { Version = new Version(1, 2, 0, 0), Date = new DateTime(2026, 12, 1), Force = false, Content = "新功能" });
            info.Descriptions.Add(new Description { Version = new Version(1, 1, 5, 0), Date = new DateTime(2026, 11, 1), Force = true, Content = "安全修复" });
            info.Files.Add(new UpdateFile { PathName = "bin/app.dll", Hash = "0123", OverWrite = true, RunAfter = false, Compressed = false });
            info.Files.Add(new UpdateFile { PathName = "run.exe", Hash = "4567", OverWrite = false, RunAfter = true, Compressed = true });
            return info;
        }

        /// <summary>
        /// Compares the fields that travel in the XML, in order; ServerUri and ClientVersion are
        /// checked separately by the binary-file test.
        /// </summary>
        static void AssertSameInfo(UpdateInfo expected, UpdateInfo actual)
        {
            Assert.Equal(expected.AppName, actual.AppName);
            Assert.Equal(expected.ServerVersion, actual.ServerVersion);
            Assert.Equal(expected.PublishDate, actual.PublishDate);
            Assert.Equal(expected.ForceUpdate, actual.ForceUpdate);
            Assert.Equal(expected.Descriptions.Count, actual.Descriptions.Count);
            for (var i = 0; i < expected.Descriptions.Count; i++)
            {
                var e = expected.Descriptions[i];
                var a = actual.Descriptions[i];
                Assert.Equal(new object[] { e.Version, e.Date, e.Force, e.Content }, new object[] { a.Version, a.Date, a.Force, a.Content });
            }
            Assert.Equal(expected.Files.Count, actual.Files.Count);
            for (var i = 0; i < expected.Files.Count; i++)
            {
                var e = expected.Files[i];
                var a = actual.Files[i];
                Assert.Equal(new object[] { e.PathName, e.Hash, e.OverWrite, e.RunAfter, e.Compressed }, new object[] { a.PathName, a.Hash, a.OverWrite, a.RunAfter, a.Compressed });
            }
        }

        /// <summary>
        /// FTP passes the fixture's account and a password that defaults to the right one; HTTP
        /// takes no credentials.
        /// </summary>
        Task<UpdateInfo> Check(bool ftp, string app, Version version, string password = ServerFixture.Password)
        {
            return ftp
                ? RefitUpdater.UpdateCheck(server.FtpUrl, app, version, ServerFixture.Account, password)
                : RefitUpdater.UpdateCheck(server.HttpUrl, app, version);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task UpdateCheckFindsNewerVersionOnly(bool ftp)
        {
            var info = await Check(ftp, App, Installed);
            Assert.Equal(new Version(1, 2, 0, 0), info.ServerVersion);
            Assert.Equal(Installed, info.ClientVersion);
            Assert.Equal(RefitUpdater.ServerRootPath, info.RootPath);
            var xmlUrl = ftp
                ? RefitUpdater.BuildUpdateXmlUrl(server.FtpUrl, App, ServerFixture.Account, ServerFixture.Password)
                : RefitUpdater.BuildUpdateXmlUrl(server.HttpUrl, App);
            Assert.Equal(new Uri(xmlUrl), info.ServerUri);
            Assert.Equal(2, info.Files.Count);

            // An equal version and an unknown app both give null rather than an exception.
            Assert.Null(await Check(ftp, App, new Version(1, 2, 0, 0)));
            Assert.Null(await Check(ftp, "Missing", Installed));
        }

        [Fact]
        public async Task UpdateCheckWithWrongFtpPasswordFails()
        {
            // A wrong password surfaces as FluentFTP's authentication exception, not as null.
            await Assert.ThrowsAsync<FluentFTP.FtpAuthenticationException>(() => Check(true, App, Installed, "wrong"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task DownloaderWritesUpdateFileAndReportsProgress(bool ftp)
        {
            var info = await Check(ftp, App, Installed);
            var file = info.Files[0];
            var tempFile = Path.GetTempFileName();
            var progress = new List<int>();
            try
            {
                // The provider chooses the downloader from the scheme of the checked info's URI.
                var downloader = new DownloaderProvider(info.ServerUri).GetDownloader();
                await downloader.DownloadToFile(info.RemotePathFile(file), tempFile, file.Compressed, (o, e) =>
                {
                    // Reports may arrive on another thread, so additions are locked; the last one
                    // must be 100.
                    lock (progress) progress.Add(e.ProgressPercentage);
                });
                // A match with the hash written by the constructor shows the whole file arrived;
                // this file has Compressed false.
                Assert.Equal(file.Hash, Md5Helper.MD5File(tempFile));
                Assert.Equal(100, progress[progress.Count - 1]);
            }
            finally
            {
                File.Delete(tempFile);
            }
        }

        [Fact]
        public void DownloaderProviderRefusesOtherSchemes()
        {
            // Assert.Throws requires the exact type, so an unsupported scheme must throw Exception
            // itself rather than a subclass.
            Assert.Throws<Exception>(() => new DownloaderProvider(new Uri("file:///tmp/info.xml")).GetDownloader());
        }

        [Fact]
        public void InfoXmlRoundTrip()
        {
            var info = NewInfo();
            AssertSameInfo(info, UpdateInfo.From(info.ToDocument()));
        }

        [Fact]
        public void InfoFileRoundTrip()
        {
            var info = NewInfo();
            info.ServerUri = new Uri("ftp://127.0.0.1/.AutoUpdate/Demo/info.xml?account=user&password=secret");
            info.ClientVersion = Installed;
            var file = Path.GetTempFileName();
            try
            {
                //DoUpdate交给临时程序的文件，App按同样方式读回
                typeof(RefitUpdater).GetMethod("InfoToFile", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { info, file });
                UpdateInfo read;
                using (var stream = File.OpenRead(file))
                {
                    // Read back with BinaryFormatter, the same way App.Application_Startup reads
                    // the file it is given.
                    read = (UpdateInfo)new BinaryFormatter().Deserialize(stream);
                }
                AssertSameInfo(info, read);
                // These two fields are outside AssertSameInfo, so they are checked here for the
                // binary path.
                Assert.Equal(info.ServerUri, read.ServerUri);
                Assert.Equal(info.ClientVersion, read.ClientVersion);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
