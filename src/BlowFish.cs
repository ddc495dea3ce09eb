using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace JALREREN.CryptoHelper
{
    /// <summary>
    /// Blowfish in CBC mode with PKCS#7 padding. The key is the UTF-8 bytes of the password; the
    /// engine takes 4 to 56 bytes and throws ArgumentException otherwise. Encrypted data is an
    /// 8-byte random IV followed by the ciphertext.
    /// </summary>
    public class BlowFish
    {
        const int BlockSize = 8; // Blowfish block and IV size in bytes.
        private readonly byte[] Key;

        public BlowFish(string pass)
        {
            Key = Encoding.UTF8.GetBytes(pass);
        }

        public string Encrypt_CBCB64(string data) => Encrypt_CBCB64(Encoding.UTF8.GetBytes(data));
        public string Encrypt_CBCB64(byte[] data) => Convert.ToBase64String(Encrypt_Bytes(data));
        public string Decrypt_CBCB64(string data) => Encoding.UTF8.GetString(Decrypt_CBCB64ToByte(data));
        public byte[] Decrypt_CBCB64ToByte(string data) => Decrypt_Bytes(Convert.FromBase64String(data));

        /// <summary>
        /// A fresh random IV for each call, so the same data encrypts differently every time.
        /// </summary>
        public byte[] Encrypt_Bytes(byte[] data)
        {
            var iv = RandomNumberGenerator.GetBytes(BlockSize);
            var cipherText = Process(true, iv, data, 0, data.Length);
            var result = new byte[BlockSize + cipherText.Length];
            iv.CopyTo(result, 0);
            cipherText.CopyTo(result, BlockSize);
            return result;
        }

        /// <summary>
        /// The first 8 bytes are the IV; the rest is decrypted.
        /// </summary>
        public byte[] Decrypt_Bytes(byte[] data)
        {
            var iv = new byte[BlockSize];
            Array.Copy(data, iv, BlockSize);
            return Process(false, iv, data, BlockSize, data.Length - BlockSize);
        }

        private byte[] Process(bool forEncryption, byte[] iv, byte[] data, int offset, int length)
        {
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
            cipher.Init(forEncryption, new ParametersWithIV(new KeyParameter(Key), iv));
            return cipher.DoFinal(data, offset, length);
        }
    }
}
