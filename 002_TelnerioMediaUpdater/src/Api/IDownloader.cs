/*
 * Asynchronous download contract: either writes a URI's content to a file while reporting progress
 * through a callback, or returns raw bytes.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace Telnerio.Media.Updater.Api
{
    public interface IDownloader
    {
        Task DownloadToFile(string uri, string tempFile, bool compressed, ProgressChangedEventHandler handler);
        Task<byte[]> DownloadToByte();
    }
}
