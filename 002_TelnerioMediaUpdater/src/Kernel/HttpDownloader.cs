/*
 * Downloads over HTTP. The manifest is fetched whole with WebClient, and update files are streamed
 * to a local file in 80 KB chunks with percentage reports.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Api;

namespace Telnerio.Media.Updater.Kernel
{
    public class HttpDownloader : IDownloader
    {
        readonly Uri uri;
        public HttpDownloader(Uri uri)
        {
            this.uri = uri;
        }

        public async Task DownloadToFile(string uri, string tempFile, bool compressed, ProgressChangedEventHandler handler)
        {
            //路径从服务器根目录开始，同FTP
            using (var response = await WebRequest.Create(new Uri(this.uri, "/" + uri)).GetResponseAsync())
            using (var input = response.GetResponseStream())
            using (var output = File.Create(tempFile))
            {
                var buffer = new byte[81920];
                long length = response.ContentLength, total = 0;
                int count;
                while ((count = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await output.WriteAsync(buffer, 0, count);
                    total += count;
                    // No progress is reported when the length is unknown. Multiplying before
                    // dividing keeps integer precision; for example, 40960 of 81920 bytes reports
                    // 50.
                    if (length > 0) handler.Invoke(this, new ProgressChangedEventArgs((int)(100 * total / length), null));
                }
            }
        }

        /// <summary>
        /// This is an explicit implementation, so it is reached only through IDownloader. A 404
        /// becomes null and every other failure propagates.
        /// </summary>
        async Task<byte[]> IDownloader.DownloadToByte()
        {
            using (var client = new WebClient())
            {
                try
                {
                    return await client.DownloadDataTaskAsync(this.uri);
                }
                catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    //版本文件不存在
                    return null;
                }
            }
        }
    }
}
