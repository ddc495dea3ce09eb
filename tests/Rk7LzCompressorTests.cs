/*
 * Checks that Rk7Lz data round trips through both pack forms, that truncated packed data is a
 * format error for both unpack paths, and that empty input unpacks to nothing.
 */
using System;
using System.IO;
using Xunit;

namespace JALREREN.CryptoHelper.Tests
{
    public class Rk7LzCompressorTests
    {
        /// <summary>
        /// Random bytes add a dictionary entry for nearly every byte, so 20000 of them widen the
        /// codes to 12 bits and fill the table several times.
        /// </summary>
        private static byte[] LongInput()
        {
            var data = new byte[20000];
            // A fixed seed makes the random input, and so any failure, the same on every run.
            new Random(7).NextBytes(data);
            return data;
        }

        [Fact]
        public void PackThenUnpackGivesBytesBack()
        {
            var data = LongInput();

            Assert.Equal(data, Rk7LzCompressor.UnpackBLob(Rk7LzCompressor.PackBLobAsBase64(data)));
            Assert.Equal(data, Rk7LzCompressor.UnpackBLob(Rk7LzCompressor.PackBLobAsByteArray(data)));
        }

        [Fact]
        public void UnpackOfPackedDataCutInHalfIsAFormatError()
        {
            var packed = Rk7LzCompressor.PackBLobAsByteArray(LongInput());

            // The stream over only the first half of the packed bytes stands for a cut-off input;
            // the instance UnPack must report it as status 2 rather than throw.
            using (var msi = new MemoryStream(packed, 0, packed.Length / 2))
            using (var mso = new MemoryStream())
            {
                Assert.Equal(2, new Rk7LzCompressor(msi, mso).UnPack());
            }

            // The static UnpackBLob, given the same truncated bytes, must throw
            // InvalidDataException instead.
            Assert.Throws<InvalidDataException>(() => Rk7LzCompressor.UnpackBLob(packed[..(packed.Length / 2)]));
        }

        [Fact]
        public void UnpackOfEmptyInputIsEmpty()
        {
            Assert.Empty(Rk7LzCompressor.UnpackBLob(Array.Empty<byte>()));
        }
    }
}
