// The user-key exchange: the public half of the user's P-256 key pair (DER SubjectPublicKeyInfo,
// Base64), then, for the client's temporary public key, the user's data keys, each as
// Base64(IV + AES-256-CBC ciphertext) under the key both sides derive by ECDH: SHA-256 of the
// shared secret's X coordinate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string KeysPath = "/common/v1/keys";

        private readonly Dictionary<string, UserKeys> userKeys = new Dictionary<string, UserKeys>();

        /// <summary>
        /// The user's keys, made at the first request for them.
        /// </summary>
        public UserKeys KeysOf(string userId)
        {
            lock (userKeys)
            {
                UserKeys keys;
                if (!userKeys.TryGetValue(userId, out keys))
                {
                    keys = new UserKeys();
                    userKeys.Add(userId, keys);
                }
                return keys;
            }
        }

        private bool HandleKeys(HttpListenerContext context, string path, byte[] body)
        {
            if (path != KeysPath && path != KeysPath + "/publicKey")
            {
                return false;
            }
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return true;
            }
            UserKeys keys = KeysOf(account.UserId);
            if (path != KeysPath)
            {
                if (context.Request.QueryString["tempKeyEncType"] != "EC_256")
                {
                    DriveError(context, 400, "PARAM_INVALID");
                    return true;
                }
                byte[] publicKey = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keys.ExchangeKey.Public).GetDerEncoded();
                Reply(context, 200, new { publicKey = Convert.ToBase64String(publicKey), version = keys.Version });
                return true;
            }
            JObject request = ReadJson(body);
            byte[] tempKey = Convert.FromBase64String((string)request["tempKey"] ?? string.Empty);
            if ((string)request["version"] != keys.Version || tempKey.Length != 65)
            {
                DriveError(context, 400, "PARAM_INVALID");
                return true;
            }
            byte[] sharedKey = SharedKey(keys, tempKey);
            Reply(context, 200, new
            {
                keys = keys.Keys.Select(k => new { encryptedKey = Encrypt(k.Key, sharedKey), keyType = k.KeyType, keyUuid = k.KeyUuid, dataType = k.DataType })
            });
            return true;
        }

        /// <summary>
        /// The client's temporary key is 65 bytes: one leading byte, not read, then X and Y.
        /// </summary>
        private static byte[] SharedKey(UserKeys keys, byte[] tempKey)
        {
            var serverKey = (ECPrivateKeyParameters)keys.ExchangeKey.Private;
            var point = new byte[65];
            point[0] = 4;
            Array.Copy(tempKey, 1, point, 1, 64);
            var clientKey = new ECPublicKeyParameters(serverKey.Parameters.Curve.DecodePoint(point), serverKey.Parameters);
            var agreement = new ECDHBasicAgreement();
            agreement.Init(serverKey);
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(BigIntegers.AsUnsignedByteArray(32, agreement.CalculateAgreement(clientKey)));
            }
        }

        private static string Encrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray());
                }
            }
        }
    }
}
