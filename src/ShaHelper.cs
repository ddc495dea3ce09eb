/*
 * Returns the SHA-1 digest of a string formatted by BitHelper.HashBytesToString, or null for null
 * input; text is encoded with Encoding.GetEncoding(0), not UTF-8.
 */
using System.Security.Cryptography;
using System.Text;

namespace JALREREN.CryptoHelper
{
    public static class ShaHelper
    {
        public static string GetSha1Hash(string input)
        {
            if (input == null) return null;

            using (var sha1 = SHA1.Create())
            {
                var bytes = Encoding.GetEncoding(0).GetBytes(input);
                return BitHelper.HashBytesToString(sha1.ComputeHash(bytes));
            }
        }
    }
}
