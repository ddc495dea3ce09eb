/*
 * Checks that GZip output round trips through both Decompress overloads and that text which is not
 * Base64 is rejected.
 */
using System;
using Xunit;

namespace JALREREN.CryptoHelper.Tests
{
    public class GZipHelperTests
    {
        [Fact]
        public void CompressThenDecompressGivesTextBack()
        {
            // Repeated words give the compressor something to shrink, and non-ASCII characters
            // exercise the text encoding.
            const string text = "Grüße, мир — 日本語 text, text, text";
            var base64 = GZipHelper.Compress(text);

            Assert.Equal(text, GZipHelper.Decompress(base64));
            Assert.Equal(text, GZipHelper.Decompress(Convert.FromBase64String(base64)));
        }

        [Fact]
        public void DecompressOfTextThatIsNotBase64Throws()
        {
            Assert.Throws<FormatException>(() => GZipHelper.Decompress("not base64!"));
        }
    }
}
