/*
 * Computes lowercase hex MD5 digests of streams, files and UTF-8 strings; MD5File and MD5String
 * open a stream and pass it to MD5Stream, which hashes from the stream's current position to its
 * end.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Telnerio.Media.Libaray.Helper
{
    public class Md5Helper
    {
        public static string MD5Stream(Stream stream, bool autoClose = false)
        {
            var md5Provider = new MD5CryptoServiceProvider();
            md5Provider.ComputeHash(stream);
            var bytes = md5Provider.Hash;
            md5Provider.Clear();
            // Each of the 16 digest bytes becomes two hex digits through "x2", so the result is 32
            // characters; for example, byte 10 becomes "0a".
            var sb = new StringBuilder(32);
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString("x2"));
            }
            // The stream is closed only on request; MD5File and MD5String leave closing to their
            // using blocks.
            if (autoClose)
            {
                stream.Close();
            }
            return sb.ToString();
        }

        public static string MD5File(string filePath)
        {
            // FileShare.ReadWrite lets the file be hashed while other handles have it open for
            // writing.
            using (var file = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return MD5Stream(file);
            }
        }

        public static string MD5String(string value)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
            {
                return MD5Stream(stream);
            }
        }
    }
}
