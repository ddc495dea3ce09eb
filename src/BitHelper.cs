using System;

namespace JALREREN.CryptoHelper
{
    public static class BitHelper
    {
        /// <summary>
        /// The bytes as lowercase hexadecimal, two digits a byte, with no separators.
        /// </summary>
        public static string HashBytesToString(byte[] bytes) => Convert.ToHexStringLower(bytes);
    }
}
