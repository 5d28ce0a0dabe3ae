/*
 * Fetches files over FTP with FluentFTP, reading the login from query parameters on the URI and
 * the remote path from its path part. The constructor sets up one client, with three retries and
 * extended passive mode, and that client serves both the manifest read into memory and file
 * downloads to disk. DownloadToByte connects and disconnects on each call, while DownloadToFile
 * connects and overwrites the local file, verifying with retry.
 */
using FluentFTP;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Api;

namespace Telnerio.Media.Updater.Kernel
{
    public class FtpDownloader : IDownloader
    {
        readonly Uri uri;
        readonly string path;
        readonly FtpClient client;
        public FtpDownloader(Uri uri)
        {
            this.client = new FtpClient(uri.Host, uri.Port, this.GetFtpToken(uri, "account", "password", out var path))
            {
                RetryAttempts = 3,
                DataConnectionType = FtpDataConnectionType.EPSV
            };
            this.path = path;
            this.uri = uri;
        }

        public async Task<byte[]> DownloadToByte()
        {
            using (var mem = new MemoryStream())
            {
                await this.client.ConnectAsync();
                try
                {
                    // A missing remote file yields null, so the caller treats the manifest as
                    // absent rather than as an error.
                    if (!await this.client.FileExistsAsync(this.path)) return null;
                    if (!await this.client.DownloadAsync(mem, this.path)) throw new Exception($"下载文件失败：{uri}");
                    return mem.ToArray();
                }
                finally
                {
                    await this.client.DisconnectAsync();
                }
            }
        }

        public async Task DownloadToFile(string uri, string tempFile, bool compressed, ProgressChangedEventHandler handler)
        {
            await this.client.ConnectAsync();
            await this.client.DownloadFileAsync(tempFile, uri, FtpLocalExists.Overwrite, FtpVerify.Retry, new FtpProgressHandler(handler));
        }

        #region 给FTP带凭据的文件URL

        NetworkCredential GetFtpToken(Uri uri, string account, string password, out string path)
        {
            var text = uri.LocalPath;
            var indexOf = text.IndexOf('?');
            if (indexOf > 0)
            {
                var strParam = text.Substring(indexOf);
                var query = GetQueryParams(strParam);
                // Example: "/dir/ver.xml?account=a&password=pw" gives the path "dir/ver.xml" and
                // the credential a / pw; both branches drop the leading slash.
                path = text.Substring(1, indexOf - 1);
                // A parameter that is absent gives a null user name or password.
                return new NetworkCredential(query[account], query[password]);
            }
            path = text.Substring(1);
            return new NetworkCredential();
        }

        //给URL带参数：ftp://host/path?account=a&password=pw
        NameValueCollection GetQueryParams(string query)
        {
            var reg = new Regex(@"[?&](\w+)=([^&]*)");
            NameValueCollection pairs = new NameValueCollection();
            for (var m = reg.Match(query); m.Success; m = m.NextMatch())
            {
                // A repeated key keeps only its last value, because the indexer replaces rather
                // than appends.
                pairs[m.Result("$1")] = m.Result("$2");
            }
            return pairs;
        }

        #endregion
    }
}
