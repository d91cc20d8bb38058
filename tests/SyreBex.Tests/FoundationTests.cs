/*
 * Checks the program's basic utilities against independent references. The RSA and AES helpers are
 * tested against BouncyCastle operations done in the test itself, and CRC32 against the standard
 * check value. BindableBase, ObservableCollectionExtension, Messenger, LogHelper and
 * ConfigEntityManager are tested by their observable effects. The RSA tests share NewRsaKeyPair
 * and PublicKeyDer, which produce a fresh key pair and its DER SubjectPublicKeyInfo. RSAUtils
 * takes that form Base64-encoded for encryption and as raw bytes for verification. The logging and
 * config tests write real files under FileHelper.UserLocalPath. Messenger is a process-wide
 * instance, so its tokens carry the class name to stay apart from other registrations.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SyreBex.Common;
using SyreBex.Common.Mvvm;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace SyreBex.Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// A minimal BindableBase subclass, so SetProperty can be tested through a real property.
        /// </summary>
        private class Item : BindableBase
        {
            private string _name;

            public string Name
            {
                get { return _name; }
                // SetProperty gets the backing field by ref, so it can compare the old and new
                // values and store the new one.
                set { SetProperty(ref _name, value); }
            }
        }

        private static AsymmetricCipherKeyPair NewRsaKeyPair()
        {
            var generator = new RsaKeyPairGenerator();
            // A 1024-bit key keeps generation quick; each call draws a new key pair from
            // SecureRandom.
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return generator.GenerateKeyPair();
        }

        private static byte[] PublicKeyDer(AsymmetricCipherKeyPair keys)
        {
            return SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keys.Public).GetDerEncoded();
        }

        [Fact]
        public void RsaTextEncryptedWithThePublicKeyDecryptsWithThePrivateKeyUnderOaepSha256()
        {
            var keys = NewRsaKeyPair();
            // The non-ASCII character checks that the plaintext is encoded as UTF-8; the result is
            // Base64 text.
            string cipher = RSAUtils.RSAEncryptByPublicKey(Convert.ToBase64String(PublicKeyDer(keys)), "device-key 云");

            // The test decrypts with OAEP over SHA-256, so it passes only if RSAUtils pads the
            // same way.
            var oaep = new OaepEncoding(new RsaEngine(), new Sha256Digest());
            oaep.Init(false, keys.Private);
            byte[] cipherBytes = Convert.FromBase64String(cipher);
            Assert.Equal("device-key 云", Encoding.UTF8.GetString(oaep.ProcessBlock(cipherBytes, 0, cipherBytes.Length)));
        }

        [Fact]
        public void PssSignatureVerifiesOnlyForTheSignedMessage()
        {
            var keys = NewRsaKeyPair();
            byte[] message = Encoding.UTF8.GetBytes("PushMessageCommand");
            // The signature is made with PSS over SHA-256, which VerifySign must accept.
            var signer = new PssSigner(new RsaBlindedEngine(), new Sha256Digest());
            signer.Init(true, keys.Private);
            signer.BlockUpdate(message, 0, message.Length);
            byte[] sign = signer.GenerateSignature();

            Assert.True(RSAUtils.VerifySign(PublicKeyDer(keys), message, sign));
            // Only the last letter's case differs, so verification must fail for this message.
            Assert.False(RSAUtils.VerifySign(PublicKeyDer(keys), Encoding.UTF8.GetBytes("PushMessageCommanD"), sign));
        }

        [Fact]
        public void AesCbcRoundTripRestoresTheData()
        {
            byte[] key = AESCBCUtils.CreateSecretKey();
            // The same generator supplies the IV, so key and IV are both random for each run.
            byte[] iv = AESCBCUtils.CreateSecretKey();
            byte[] data = Encoding.UTF8.GetBytes("slice of an uploaded file");

            byte[] cipher = AESCBCUtils.EncryptNoHead(data, key, iv);

            // Checks that the bytes were actually transformed, not passed through.
            Assert.NotEqual(data, cipher);
            Assert.Equal(data, AESCBCUtils.Decrypt(cipher, key, iv));
        }

        [Fact]
        public void AesEncryptRefusesAKeyThatIsNot16Bytes()
        {
            // A 32-byte key gives null instead of an exception.
            Assert.Null(AESCBCUtils.EncryptNoHead(new byte[] { 1 }, new byte[32], new byte[16]));
        }

        [Fact]
        public void Crc32OfTheStandardCheckStringIsCbf43926()
        {
            // "123456789" is the standard CRC-32 check input. The result is compared as an
            // unsigned long.
            Assert.Equal(0xCBF43926UL, CRC32Helper.GetCRC32Str("123456789"));
        }

        [Fact]
        public void SetPropertyRaisesPropertyChangedOnlyWhenTheValueChanges()
        {
            var item = new Item();
            var raised = new List<string>();
            item.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            item.Name = "a";
            // Setting the same value again must raise nothing.
            item.Name = "a";
            item.Name = "b";

            // Two events: one for "a" and one for "b", with none for the repeat.
            Assert.Equal(new[] { "Name", "Name" }, raised);
        }

        [Fact]
        public void RangesTakenFromAFilterOverTheSameCollectionAreAppliedAndLaterChangesStillRaised()
        {
            var items = new ObservableCollectionExtension<int>(new List<int> { 1, 2, 3, 4 });
            var raised = new List<string>();
            items.CollectionChanged += (s, e) => raised.Add(e.Action.ToString());

            // Where is lazy over the collection being changed, so RemoveRange and AddRange must
            // read the items before changing it. Trace: removing evens gives [1,3], appending
            // those above 1 gives [1,3,3], and Add(5) gives [1,3,3,5]. Each range call raises one
            // Reset, and Add raises Add.
            items.RemoveRange(items.Where(i => i % 2 == 0));
            items.AddRange(items.Where(i => i > 1));
            items.Add(5);

            Assert.Equal(new[] { 1, 3, 3, 5 }, items);
            Assert.Equal(new[] { "Reset", "Reset", "Add" }, raised);
        }

        [Fact]
        public void MessengerDeliversToTheHandlersOfTheNotifiedTokenOnly()
        {
            var calls = new List<string>();
            // Handlers stay registered after the test.
            Messenger.Instance().Register("FoundationTests.Plain", () => calls.Add("plain"));
            Messenger.Instance().Register<bool>("FoundationTests.Flag", flag => calls.Add("flag:" + flag));
            Messenger.Instance().Register("FoundationTests.Other", () => calls.Add("other"));

            Messenger.Instance().Notify("FoundationTests.Plain");
            Messenger.Instance().Notify("FoundationTests.Flag", true);

            // The handler for "Other" is never called, and the calls arrive in the order they were
            // notified.
            Assert.Equal(new[] { "plain", "flag:True" }, calls);
        }

        [Fact]
        public void LoggerAppendsADatedLineToTodaysFile()
        {
            string message = "foundation-log-" + Guid.NewGuid().ToString("N");

            LogHelper.WriteErrorLog(message);

            // The log goes in a "log" folder under UserLocalPath, one file per day, named
            // yyyyMMdd.log.
            string file = Path.Combine(FileHelper.UserLocalPath + "log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            string line = Array.Find(File.ReadAllLines(file), l => l.Contains(message));
            Assert.NotNull(line);
            // Each line starts with the date as yyyy-MM-dd and carries the [ERROR] level.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), line);
            Assert.Contains("[ERROR]", line);
        }

        /// <summary>
        /// Needs ConfigEntityType (issue 3, enums).
        /// </summary>
        [Fact]
        public void ConfigEntityManagerReadsBackWhatItSaved()
        {
            // A unique value, so content left by earlier runs cannot satisfy the assertions.
            string grs = "grs-" + Guid.NewGuid().ToString("N");
            var manager = ConfigEntityManager.GetInstance();

            manager.UpdateConfigContent(ConfigEntityType.GRSInfo, grs);
            // UpdateConfigContent writes ConfigFile at once.
            Assert.Contains(grs, File.ReadAllText(FileHelper.UserLocalPath + "ConfigFile"));
            // Reloading from disk before reading shows the value comes back through the file, not
            // only from memory.
            manager.LoadConfigFile();

            Assert.Equal(grs, manager.GetConfigContentByType(ConfigEntityType.GRSInfo));
        }
    }
}
