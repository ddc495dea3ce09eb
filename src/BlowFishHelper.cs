/*
 * Stateless wrappers that build a new Blowfish object from pass on every call and forward to its
 * CBCB64 string methods or its Bytes methods. No instance is kept between calls.
 */
using System.IO;
using Blowfish = JALREREN.CryptoHelper.BlowFish;

namespace JALREREN.CryptoHelper
{
    public static class BlowFishHelper
    {
        public static string Decrypt(string data, string pass) => new Blowfish(pass).Decrypt_CBCB64(data);
        public static byte[] DecryptToBytes(string data, string pass) => new Blowfish(pass).Decrypt_CBCB64ToByte(data);

        public static string Encrypt(string data, string pass) => new Blowfish(pass).Encrypt_CBCB64(data);
        public static string Encrypt(byte[] data, string pass) => new Blowfish(pass).Encrypt_CBCB64(data);
        public static byte[] EncryptBytes(byte[] data, string pass) => new Blowfish(pass).Encrypt_Bytes(data);

        /// <summary>
        /// ToArray copies the whole stream whatever its Position.
        /// </summary>
        public static byte[] EncryptBytes(MemoryStream data, string pass) => EncryptBytes(data.ToArray(), pass);
        public static byte[] DecryptToBytes(byte[] data, string pass) => new Blowfish(pass).Decrypt_Bytes(data);
    }
}
