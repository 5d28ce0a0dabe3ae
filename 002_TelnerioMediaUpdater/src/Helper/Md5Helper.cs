/*
 * Computes lowercase hex MD5 digests of streams, files and UTF-8 strings. The file and string
 * helpers open a stream, pass it to MD5Stream and dispose it themselves, so they leave autoClose
 * false.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telnerio.Media.Updater.Helper
{
    public class Md5Helper
    {
        public static string MD5Stream(Stream stream, bool autoClose = false)
        {
            var provider = new MD5CryptoServiceProvider();
            // Hashes from the stream's current position to its end; the digest is read from Hash
            // before the provider is cleared.
            provider.ComputeHash(stream);
            var bytes = provider.Hash;
            provider.Clear();
            var builder = new StringBuilder(32);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte digest gives the 32
                // characters the builder was sized for.
                builder.Append(bytes[i].ToString("x2"));
            }
            if (autoClose)
            {
                stream.Close();
            }
            return builder.ToString();
        }

        public static string MD5File(string filePath)
        {
            // FileShare.ReadWrite lets the file be hashed while another handle has it open for
            // writing.
            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return MD5Stream(stream);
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
