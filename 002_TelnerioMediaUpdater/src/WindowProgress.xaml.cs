/*
 * Runs the update once the window is initialized. It picks files that are missing or outdated and
 * downloads each one to a temp file first, then moves them into the install directory with .bak
 * backups and rolls back on failure. Installed files are touched only after every download
 * succeeds, so FileModified turns on at the move step and from then on blocks closing. On success
 * it starts files marked RunAfter, and the process exits when the work ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.Generic;
using Telnerio.Media.Updater.Model;
using Telnerio.Media.Updater.Helper;
using Telnerio.Media.Updater.Kernel;
using Telnerio.Media.Updater.Extern;

namespace Telnerio.Media.Updater
{
    /// <summary>
    /// WindowProgress.xaml 的交互逻辑
    /// </summary>
    public partial class WindowProgress : Window
    {
        readonly string DestPath;
        readonly UpdateInfo Info;
        /// <summary>
        /// Set on a thread-pool thread when the moves begin, and read by OnClosing.
        /// </summary>
        bool FileModified { get; set; }

        public WindowProgress(UpdateInfo info, string destPath)
        {
            this.Info = info;
            this.DestPath = destPath;
            InitializeComponent();
        }

        protected override async void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.Title = this.Info.AppName + "在线更新";
            try
            {
                // After a one second delay, PerformUpdateAsync runs on the thread pool, off the UI
                // thread.
                await Task.Delay(1000);
                await Task.Run(PerformUpdateAsync);
                MessageBox.Show(this, "更新完成。", "成功", MessageBoxButton.OK, MessageBoxImage.Information);
                RunAfter();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, $"更新错误：{ex.GetMessage()}", "更新失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Ends the process after either message box, so nothing else runs once the update
                // finishes or fails.
                Environment.Exit(0);
            }
        }

        void RunAfter()
        {
            foreach (var item in Info.Files.Where(f => f.RunAfter))
            {
                Process.Start(GetDestFile(item).FullName);
            }
        }

        FileInfo GetDestFile(UpdateFile file)
        {
            // The trailing separator stops a sibling such as C:\App2 from matching the root
            // C:\App\. FileInfo also resolves "..", so the PathName ..\x.dll gives C:\x.dll, which
            // fails the check and throws.
            var root = Path.GetFullPath(DestPath + "\\");
            var fi = new FileInfo(root + file.PathName);
            if (!fi.FullName.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new Exception($"文件路径超出安装目录：{file.PathName}");
            return fi;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Once files have started moving, closing is refused outright; before that, the user
            // must confirm.
            if (FileModified)
            {
                e.Cancel = true;
            }
            else
            {
                var result = MessageBox.Show(this, "要取消更新吗？\n你的文件并未更改。", "提示", MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result != MessageBoxResult.Yes) e.Cancel = true;
            }
            base.OnClosing(e);
        }

        async Task PerformUpdateAsync()
        {
            Model.Message = "检查文件...";
            //预先下载所有文件到临时目录，等下载完毕后才开始真正更新
            var files = Info.Files.Where(f =>
            {
                var dest = GetDestFile(f);
                // && binds before ||, so a missing file is always fetched, while an existing one
                // is fetched only when OverWrite is set and its MD5 differs from Hash. The query
                // is deferred and runs each time DownloadFilesAsync enumerates or counts it.
                return !dest.Exists || f.OverWrite && Md5Helper.MD5File(dest.FullName) != f.Hash;
            });
            var fileInfos = await DownloadFilesAsync(files);
            await MoveFilesAsync(fileInfos);
        }

        async Task MoveFilesAsync(List<FileInfoPair> fileInfos)
        {
            await Task.Run(() =>
            {
                Model.Message = "正在移动文件...";
                FileModified = true;
                var backupFiles = new List<FileInfoPair>();
                var addedFiles = new List<FileInfo>();
                try
                {
                    foreach (var item in fileInfos)
                    {
                        // A directory that did not exist cannot already hold the target, so this
                        // branch needs no backup.
                        if (!item.Dest.Directory.Exists)
                        {
                            //新建目录
                            item.Dest.Directory.Create();
                        }
                        else if (item.Dest.Exists)
                        {
                            //创建备份
                            var backupFile = new FileInfo(item.Dest.FullName + ".bak");
                            // An existing .bak is removed first because File.Move throws when the
                            // destination exists.
                            if (backupFile.Exists) backupFile.Delete();
                            File.Move(item.Dest.FullName, backupFile.FullName);
                            backupFiles.Add(new FileInfoPair(backupFile, item.Dest));
                        }
                        File.Move(item.Temp.FullName, item.Dest.FullName);
                        // Only targets that had no backup count as added. Rollback deletes these,
                        // while backed-up targets are restored instead.
                        if (!backupFiles.Exists(b => b.Dest == item.Dest)) addedFiles.Add(item.Dest);
                    }
                }
                catch (Exception ex)
                {
                    //回滚
                    Model.Message = $"移动文件时出错，正在恢复备份... {ex.GetMessage()}";
                    var failed = new List<string>();
                    foreach (var item in backupFiles)
                    {
                        try
                        {
                            // Removes the new copy, if the move got that far, before moving the
                            // backup back into place.
                            item.Dest.Delete();
                            File.Move(item.Temp.FullName, item.Dest.FullName);
                        }
                        catch (Exception restoreEx) { failed.Add($"{item.Temp.FullName}（{restoreEx.Message}）"); }
                    }
                    //未能恢复的备份文件保留，不在finally中删除
                    backupFiles.Clear();
                    // Temp files of items already moved are gone, so only the remaining temps and
                    // the newly added targets are removed, with errors ignored.
                    foreach (var item in addedFiles.Concat(fileInfos.Select(f => f.Temp)))
                    {
                        try { item.Delete(); } catch { }
                    }
                    // The original error is kept as the inner exception.
                    if (failed.Count > 0) throw new Exception($"移动文件时出错，以下备份未能恢复：{string.Join("；", failed)}", ex);
                    throw new Exception("移动文件时出错", ex);
                }
                finally
                {
                    try
                    {
                        // The list is still intact here only on success, so each .bak is deleted
                        // once the new files are in place.
                        foreach (var item in backupFiles) item.Temp.Delete();
                    }
                    catch { }
                }
            });
        }

        async Task<List<FileInfoPair>> DownloadFilesAsync(IEnumerable<UpdateFile> files)
        {
            // Number of files finished so far, combined with the current file's percentage to give
            // the overall figure.
            int index = 0;
            var fileInfos = new List<FileInfoPair>();
            //根据发布情况创建下载器
            var downloader = new DownloaderProvider(this.Info.ServerUri).GetDownloader();
            foreach (var item in files)
            {
                var fi = GetDestFile(item);
                var uri = Info.RemotePathFile(item);
                //创建临时文件
                var tempFile = Path.GetTempFileName();
                Model.Message = $"正在下载 {fi.Name}...";
                //下载，失败时删除已创建的临时文件
                try
                {
                    await downloader.DownloadToFile(uri, tempFile, item.Compressed, (o, e) =>
                    {
                        Model.Progress = e.ProgressPercentage;
                        // Example: the second of four files at 50% gives (100*1+50)/4 = 37.
                        Model.TotalProgress = (100 * index + e.ProgressPercentage) / files.Count();
                    });
                }
                catch
                {
                    File.Delete(tempFile);
                    // Earlier downloads from this run are deleted as well before the error is
                    // rethrown.
                    fileInfos.ForEach(f => f.Temp.Delete());
                    throw;
                }
                // Loads the target's current state into fi, which MoveFilesAsync later reads
                // through Exists and Directory.
                fi.Refresh();
                fileInfos.Add(new FileInfoPair(new FileInfo(tempFile), fi));
                index++;
            }
            return fileInfos;
        }
    }
}
