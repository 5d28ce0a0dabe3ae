/*
 * Builds a downloader for a server URI and uses it to fetch the update manifest. The bytes are
 * decoded as UTF-8, parsed as XML and turned into an UpdateInfo, and null comes back when the
 * downloader reports that no such file exists.
 */
using System;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Api;
using Telnerio.Media.Updater.Model;

namespace Telnerio.Media.Updater.Kernel
{
    public class DownloaderProvider
    {
        readonly Uri uri;
        public DownloaderProvider(Uri uri)
        {
            this.uri = uri;
        }

        public async Task<UpdateInfo> DownloadInfo()
        {
            var data = await GetDownloader().DownloadToByte();
            //版本文件不存在
            if (data == null) return null;
            return UpdateInfo.From(System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(data)));
        }

        public IDownloader GetDownloader()
        {
            var scheme = uri.Scheme;

            // Scheme matching is exact, so an https URI falls through to the exception below.
            if (scheme == Uri.UriSchemeHttp) return new HttpDownloader(uri);
            if (scheme == Uri.UriSchemeFtp) return new FtpDownloader(uri);

            throw new Exception($"不支持的URL协议：{scheme}");
        }
    }
}
