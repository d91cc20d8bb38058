using SyreBex.Utils.Helpers;
using Xunit;

namespace SyreBex.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Md5AndSha256OfKnownDataAreLowercaseHex()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptHelper.MD5Encrypt("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncryptHelper.SHA256Encrypt("abc"));
        }

        [Fact]
        public void FileSizesAreShownInTheUnitTheTransferListUses()
        {
            Assert.Equal("1.5 KB", ConvertHelper.HumanReadableFilesize(1536));
            Assert.Equal("0.50 MB", ConvertHelper.HumanReadableFilesize(512 * 1024, 2));
            Assert.Equal("1.9MB", ConvertHelper.HumanReadableFilesize(1.99 * 1024 * 1024, 1, true));
        }
    }
}
