/*
 * Checks a server's info.xml for a newer version, shows a WPF dialog, and on confirmation hands
 * the update off to a temp copy of this executable. CheckUpdate builds the URL and calls
 * UpdateCheck, which downloads the manifest and keeps it only if the server version is newer. It
 * then waits for the main window and calls UpdateShow. DoUpdate copies the assembly and
 * FluentFTP.dll to the temp folder, serializes the UpdateInfo to a temp file and launches the copy
 * with that file and the install directory. Finally it closes the application.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Model;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace Telnerio.Media.Updater.Kernel
{
    public static class RefitUpdater
    {
        public const string ServerRootPath = ".AutoUpdate";

        /// <summary>
        /// Fire-and-forget entry point: being async void it cannot be awaited, so every exception
        /// is caught here and none reaches the caller.
        /// </summary>
        public async static void CheckUpdate(string baseUrl, string appName, Version currentVersion, string rootPath = ServerRootPath)
        {
            try
            {
                var info = await UpdateCheck(BuildUpdateXmlUrl(baseUrl, appName, rootPath), currentVersion, rootPath);
                if (info != null)
                {
                    var app = Application.Current;
                    // Polls every 100 ms because the check can finish before the main window
                    // exists, and the dialog needs that window as its owner.
                    while (app.MainWindow == null)
                    {
                        await Task.Delay(100);
                    }
                    UpdateShow(info, app.MainWindow);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Same flow as the overload above, except that BuildUpdateXmlUrl appends the credentials
        /// as query parameters.
        /// </summary>
        public async static void CheckUpdate(string baseUrl, string appName, Version currentVersion, string account, string password, string rootPath = ServerRootPath)
        {
            try
            {
                var info = await UpdateCheck(BuildUpdateXmlUrl(baseUrl, appName, account, password, rootPath), currentVersion, rootPath);
                if (info != null)
                {
                    var app = Application.Current;
                    while (app.MainWindow == null)
                    {
                        await Task.Delay(100);
                    }
                    UpdateShow(info, app.MainWindow);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        public async static Task<UpdateInfo> UpdateCheck(string baseUrl, string appName, Version currentVersion, string rootPath = ServerRootPath)
        {
            return await UpdateCheck(BuildUpdateXmlUrl(baseUrl, appName, rootPath), currentVersion, rootPath);
        }

        public async static Task<UpdateInfo> UpdateCheck(string baseUrl, string appName, Version currentVersion, string account, string password, string rootPath = ServerRootPath)
        {
            return await UpdateCheck(BuildUpdateXmlUrl(baseUrl, appName, account, password, rootPath), currentVersion, rootPath);
        }

        public static void UpdateShow(UpdateInfo info, Window owner)
        {
            var window = new MainWindow(owner, info, info.ClientVersion);
            // ShowDialog returns true only when the dialog sets DialogResult to true; false or
            // null leaves the application running unchanged.
            if (window.ShowDialog() == true)
            {
                DoUpdate(info);
            }
        }

        public static string BuildUpdateXmlUrl(string baseUrl, string appName, string rootPath = ServerRootPath)
        {
            // For example, baseUrl "base", appName "App" and the default root give
            // "base/.AutoUpdate/App/info.xml".
            return $"{baseUrl}/{rootPath}/{appName}/info.xml";
        }

        public static string BuildUpdateXmlUrl(string baseUrl, string appName, string account, string password, string rootPath = ServerRootPath)
        {
            // The account and password are inserted exactly as given, without URL encoding.
            return $"{BuildUpdateXmlUrl(baseUrl, appName, rootPath)}?account={account}&password={password}";
        }

        public async static Task<UpdateInfo> UpdateCheck(string updateXmlUrl, Version currentVersion, string rootPath = ServerRootPath)
        {
            var provider = new DownloaderProvider(new Uri(updateXmlUrl));
            var info = await provider.DownloadInfo();
            // Returns null when no manifest is obtained or the server version is not strictly
            // greater; server 1.3 against current 1.2 returns the info, while 1.2 against 1.2
            // returns null.
            if (info != null && info.ServerVersion > currentVersion)
            {
                // These values are not in the XML, so they are filled in here for the dialog and
                // for the process that DoUpdate starts.
                info.RootPath = rootPath;
                info.ServerUri = new Uri(updateXmlUrl);
                info.ClientVersion = currentVersion;

                return info;
            }

            return null;
        }

        static void DoUpdate(UpdateInfo info)
        {
            var tempPath = Path.GetTempPath();
            var tempFile = Path.GetTempFileName();
            // GetTempFileName creates an empty file. Its name serves as the serialized info file,
            // and the same name with ".exe" appended serves as the copied executable.
            var tempExe = tempFile + ".exe";
            var currentFile = Assembly.GetExecutingAssembly().Location;
            var currentDir = new FileInfo(currentFile).Directory;
            var tempDll = tempPath + "FluentFTP.dll";

            // The copy runs from the temp folder instead of the install directory, and any earlier
            // copy at that name is overwritten.
            File.Copy(currentFile, tempExe, true);
            // FluentFTP.dll is copied next to the temp executable only if an earlier run has not
            // already left it there.
            if (!File.Exists(tempDll))
            {
                File.Copy(currentDir + "\\FluentFTP.dll", tempDll, true);
            }
            InfoToFile(info, tempFile);

            // The launched copy receives two quoted arguments, in this order: the info file path,
            // then the install directory.
            var parameters = $@"""{tempFile}"" ""{currentDir.FullName}"" ";
            Process.Start(tempExe, parameters);

            // Closing the main window lets WPF shut the application down; Environment.Exit is the
            // fallback when there is no window.
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Close();
            }
            else
            {
                Environment.Exit(0);
            }
        }

        static void InfoToFile(UpdateInfo info, string file)
        {
            // OpenOrCreate reuses the empty file that GetTempFileName created. BinaryFormatter
            // requires UpdateInfo and every object it references to be [Serializable].
            using (var stream = File.Open(file, FileMode.OpenOrCreate, FileAccess.Write))
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, info);
            }
        }
    }
}
