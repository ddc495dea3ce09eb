using System.Text;

namespace JALREREN.CryptoHelper
{
    public static class BitHelper
    {
        /// <summary>
        /// The bytes as lowercase hexadecimal, two digits a byte, with no separators.
        /// </summary>
        public static string HashBytesToString(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
