/*
 * Progress values for the download window: the current file's percentage, and an overall
 * percentage that DownloadFilesAsync computes from the number of files already finished.
 */
using System;
using Telnerio.Media.Updater.Model;

namespace Telnerio.Media.Updater
{
    public class ProgressViewModel : ViewModel
    {
        /// <summary>
        /// 当前一个文件的下载进度
        /// </summary>
        public int Progress
        {
            get => GetInt();
            set => SetInt(value);
        }

        /// <summary>
        /// 总共的下载进度
        /// </summary>
        public int TotalProgress
        {
            get => GetInt();
            set => SetInt(value);
        }
    }
}
