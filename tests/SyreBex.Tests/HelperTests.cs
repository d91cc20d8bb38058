/*
 * Checks the hash, size-format, AES slice-hash, push-encryption, file-fingerprint, shell-copy and
 * diagnostic-report helpers. The expected values come from standard digests or are computed in the
 * test from the same inputs.
 */
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System.IO;
using System.Linq;
using Xunit;

namespace SyreBex.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Md5AndSha256OfKnownDataAreLowercaseHex()
        {
            // These are the published MD5 and SHA-256 test vectors for "abc", expected in
            // lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptHelper.MD5Encrypt("abc"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", EncryptHelper.SHA256Encrypt("abc"));
        }

        [Fact]
        public void FileSizesAreShownInTheUnitTheTransferListUses()
        {
            // 1536 is 1.5 × 1024, which gives "1.5 KB". 524288 with two decimals gives "0.50 MB".
            // For 1.99 MB with one decimal the result is "1.9", so digits are cut, not rounded.
            // The true flag drops the space before the unit.
            Assert.Equal("1.5 KB", ConvertHelper.HumanReadableFilesize(1536));
            Assert.Equal("0.50 MB", ConvertHelper.HumanReadableFilesize(512 * 1024, 2));
            Assert.Equal("1.9MB", ConvertHelper.HumanReadableFilesize(1.99 * 1024 * 1024, 1, true));
        }

        /// <summary>
        /// Length 0 checks an empty slice as well as a partial one.
        /// </summary>
        [Theory]
        [InlineData(1500)]
        [InlineData(0)]
        public void SliceHashesCoverExactlyTheEncryptedSlice(int length)
        {
            byte[] key = AESCBCUtils.CreateSecretKey();
            byte[] iv = AESCBCUtils.CreateSecretKey();
            // 2000 bytes cycling through 0 to 255; only the first length bytes form the slice.
            byte[] file = Enumerable.Range(0, 2000).Select(i => (byte)i).ToArray();
            byte[] cipher = AESCBCUtils.EncryptNoHead(file.Take(length).ToArray(), key, iv);

            // The hashes must be those of the encrypted slice, and secretLength its encrypted
            // size, matching a direct encryption of the same bytes.
            AESCBCUtils.EncryptSha256AndMd5(new MemoryStream(file), key, iv, 0, length, out string sha256, out string md5, out long secretLength);

            Assert.Equal(EncryptHelper.SHA256Encrypt(cipher), sha256);
            Assert.Equal(EncryptHelper.MD5Encrypt(cipher), md5);
            Assert.Equal(cipher.Length, secretLength);
        }

        [Fact]
        public void PushEncryptionWithoutIvAndByteDecryptionKeepBinaryData()
        {
            byte[] key = AESCBCUtils.CreateSecretKey();
            byte[] iv = AESCBCUtils.CreateSecretKey();
            // All 256 byte values, to show binary data survives both round trips without any text
            // conversion.
            byte[] data = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();

            // EncryptPush takes no IV; decryption here uses a newly allocated 16-byte IV.
            Assert.Equal(data, AESCBCUtils.Decrypt(AESCBCUtils.EncryptPush(data, key), key, new byte[16]));
            Assert.Equal(data, AESCBCUtils.DecryptBytesFromBytes(AESCBCUtils.EncryptNoHead(data, key, iv), key, iv));
        }

        [Fact]
        public void FingerprintOfAnEmptyFileHashesEmptySlices()
        {
            string path = Path.GetTempFileName();
            string empty = EncryptHelper.MD5Encrypt(new byte[0]);

            // GetTempFileName leaves the file empty, so the fingerprint is a JSON array of two
            // hashes of empty data.
            Assert.Equal("[\"" + empty + "\",\"" + empty + "\"]", CRC32Helper.GetFileRemote(path, empty));
            File.Delete(path);
        }

        [Fact]
        public void ShellCopyOfAnInvalidPathReportsFailure()
        {
            // An empty source path must give a nonzero result.
            Assert.NotEqual(0, SHFileHelper.Copy("", "copy.txt"));
        }

        [Fact]
        public void DiagnosticReportReplacesAnOlderLongerOne()
        {
            string path = Path.GetTempFileName();
            // The old report is longer than the new one, so the marker would survive if the report
            // were only overwritten in place or appended.
            File.WriteAllText(path, new string('x', 200000) + "OLD REPORT END");

            GrabInformationHandle.GrabAllInformation(path, "", "");

            Assert.DoesNotContain("OLD REPORT END", File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
