/*
 * Hashes UTF-8 text or raw bytes with MD5 and formats the digest through
 * BitHelper.HashBytesToString; null input yields null rather than throwing.
 */
using System.Security.Cryptography;
using System.Text;

namespace JALREREN.CryptoHelper
{
    public static class Md5Helper
    {
        public static string GetMd5Hash(string input)
        {
            if (input == null) return null;
            var bytes = Encoding.UTF8.GetBytes(input);
            return GetMd5Hash(bytes);
        }

        public static string GetMd5Hash(byte[] input)
        {
            if (input == null) return null;
            using (var md5 = MD5.Create())
            {
                return BitHelper.HashBytesToString(md5.ComputeHash(input));
            }
        }
    }
}
