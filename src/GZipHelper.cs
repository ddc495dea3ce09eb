/*
 * Round-trips text through UTF-8, GZip and Base64. Compress returns Base64 of the gzipped UTF-8
 * bytes. The Decompress overloads take either those raw bytes or the Base64 string and return the
 * text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace JALREREN.CryptoHelper
{
    public static class GZipHelper
    {
        public static string Compress(string s)
        {
            var bytes = Encoding.UTF8.GetBytes(s);

            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                // Disposing the GZipStream before ToArray flushes the final block and footer;
                // reading mso while it is open gives incomplete data.
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    msi.CopyTo(gs);
                }

                return Convert.ToBase64String(mso.ToArray());
            }
        }

        public static string Decompress(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    gs.CopyTo(mso);
                }

                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }

        public static string Decompress(string base64String)
        {
            return Decompress(Convert.FromBase64String(base64String));
        }
    }
}
