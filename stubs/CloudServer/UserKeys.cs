using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace CloudStub
{
    /// <summary>
    /// A user's data keys, made at the user's first key request, and the P-256 key pair whose public
    /// half the key exchange hands out under Version.
    /// </summary>
    public class UserKeys
    {
        public UserKeys()
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            ExchangeKey = generator.GenerateKeyPair();
            Version = Guid.NewGuid().ToString("N");
            foreach (int dataType in new[] { 1, 2 })
            {
                Keys.Add(NewKey(dataType, 1, 16));
                Keys.Add(NewKey(dataType, 3, 32));
            }
        }

        public AsymmetricCipherKeyPair ExchangeKey { get; }

        public string Version { get; }

        public List<StoredUserKey> Keys { get; } = new List<StoredUserKey>();

        private static StoredUserKey NewKey(int dataType, int keyType, int length)
        {
            var key = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(key);
            }
            return new StoredUserKey { DataType = dataType, KeyType = keyType, KeyUuid = Guid.NewGuid().ToString(), Key = key };
        }
    }
}
