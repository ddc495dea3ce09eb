/*
 * Checks the static Blowfish helper: text and byte round trips, a different output on each
 * encryption, decryption of a fixed IV-plus-ciphertext string, and rejection of a short password.
 */
using System;
using System.IO;
using Xunit;

namespace JALREREN.CryptoHelper.Tests
{
    public class BlowFishHelperTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTextBack()
        {
            // Mixed scripts in both text and password make any lossy text encoding fail the round
            // trip.
            const string text = "Grüße, мир — 日本語";
            Assert.Equal(text, BlowFishHelper.Decrypt(BlowFishHelper.Encrypt(text, "pässword"), "pässword"));
        }

        [Fact]
        public void EncryptBytesThenDecryptToBytesGivesBytesBack()
        {
            var data = new byte[] { 0, 1, 2, 250, 251, 252, 253, 254, 255 };
            using (var ms = new MemoryStream(data))
            {
                Assert.Equal(data, BlowFishHelper.DecryptToBytes(BlowFishHelper.EncryptBytes(ms, "password"), "password"));
            }
        }

        [Fact]
        public void TwoEncryptionsOfTheSameTextDiffer()
        {
            // Equal inputs and keys must still give different ciphertexts, so each call has to
            // start from a new IV.
            Assert.NotEqual(BlowFishHelper.Encrypt("hello", "password"), BlowFishHelper.Encrypt("hello", "password"));
        }

        [Fact]
        public void DecryptReadsIvThenCbcCiphertext()
        {
            // A zero IV followed by "hello" under Blowfish-CBC with PKCS#7 padding, made by a
            // standard tool with the key "0123456789abcdef".
            Assert.Equal("hello", BlowFishHelper.Decrypt("AAAAAAAAAACm7iCRsBeOsQ==", "0123456789abcdef"));
        }

        [Fact]
        public void PasswordShorterThanFourBytesThrows()
        {
            // "abc" is three UTF-8 bytes, one below the four-byte minimum Blowfish key length.
            Assert.Throws<ArgumentException>(() => BlowFishHelper.Encrypt("hello", "abc"));
        }
    }
}
