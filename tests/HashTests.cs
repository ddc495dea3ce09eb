/*
 * Checks the MD5 and SHA-1 helpers against fixed digests of "abc", and that null input yields null
 * rather than an exception.
 */
using System.Text;
using Xunit;

namespace JALREREN.CryptoHelper.Tests
{
    public class HashTests
    {
        [Fact]
        public void Md5OfTextAndBytesAndSha1OfTextAreLowercaseHex()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Helper.GetMd5Hash("abc"));
            // The ASCII bytes of "abc" must hash to the same 32 hex digits as the string overload.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Helper.GetMd5Hash(Encoding.ASCII.GetBytes("abc")));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", ShaHelper.GetSha1Hash("abc"));
        }

        [Fact]
        public void NullGivesNull()
        {
            Assert.Null(Md5Helper.GetMd5Hash((string)null));
            Assert.Null(Md5Helper.GetMd5Hash((byte[])null));
            Assert.Null(ShaHelper.GetSha1Hash(null));
        }
    }
}
