using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Api;

namespace Telnerio.Media.Updater.Kernel
{
    public class HttpDownloader : IDownloader
    {
        public Task DownloadToFile(string uri, string tempFile, bool compressed, ProgressChangedEventHandler handler)
        {
            throw new NotImplementedException();
        }

        Task<byte[]> IDownloader.DownloadToByte()
        {
            throw new NotImplementedException();
        }
    }
}
