/*
 * Prints MD5 and SHA-1 digests of the first argument, then round-trips it through GZip, Rk7Lz and
 * Blowfish (keyed by the second argument), showing each encoded form and the text recovered from
 * it.
 */
using System;
using System.Text;
using JALREREN.CryptoHelper;

namespace JALREREN.CryptoHelper.Example
{
    /// <summary>
    /// Usage: dotnet run --project example -- TEXT PASSWORD
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With fewer than two arguments, indexing args throws IndexOutOfRangeException before
            // anything is printed.
            var text = args[0];
            var pass = args[1];

            Console.WriteLine($"MD5:        {Md5Helper.GetMd5Hash(text)}");
            Console.WriteLine($"SHA-1:      {ShaHelper.GetSha1Hash(text)}");

            var gzip = GZipHelper.Compress(text);
            Console.WriteLine($"GZip:       {gzip}");
            Console.WriteLine($"GUnzip:     {GZipHelper.Decompress(gzip)}");

            // Rk7Lz takes bytes, so the text goes in and comes back out as UTF-8.
            var packed = Rk7LzCompressor.PackBLobAsBase64(Encoding.UTF8.GetBytes(text));
            Console.WriteLine($"Rk7Lz:      {packed}");
            Console.WriteLine($"Unpacked:   {Encoding.UTF8.GetString(Rk7LzCompressor.UnpackBLob(packed))}");

            var encrypted = BlowFishHelper.Encrypt(text, pass);
            Console.WriteLine($"Blowfish:   {encrypted}");
            Console.WriteLine($"Decrypted:  {BlowFishHelper.Decrypt(encrypted, pass)}");
        }
    }
}
