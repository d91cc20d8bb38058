/*
 * Wraps BouncyCastle to encrypt data with an RSA public key using OAEP padding, and to check
 * SHA-256 RSA signatures in either PSS or PKCS#1 v1.5 form.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using System;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    public class RSAUtils
    {

        public static byte[] RSAEncryptByPublicKey(string publicKey, byte[] waitEncryptBytes, string algorithm)
        {
            // A null or empty algorithm falls back to OAEP with SHA-1; CipherUtilities resolves
            // the name.
            algorithm = string.IsNullOrEmpty(algorithm) ? "RSA/ECB/OAEPWithSHA_1AndMGF1Padding" : algorithm;
         
            // publicKey is the Base64 form of a DER SubjectPublicKeyInfo; a key of another type
            // makes the cast throw.
            RsaKeyParameters rsaKeyParameters = (RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            IBufferedCipher cipher = CipherUtilities.GetCipher(algorithm);
            cipher.Init(true, rsaKeyParameters);
            // DoFinal encrypts in a single RSA block, so the input has to fit within the OAEP size
            // limit for the key.
            return cipher.DoFinal(waitEncryptBytes);
        }

        public static byte[] RSAEncryptByPublicKey(string publicKey, byte[] waitEncryptBytes)
        {
            return RSAEncryptByPublicKey(publicKey, waitEncryptBytes, "RSA/ECB/OAEPWithSHA_1AndMGF1Padding");
        }

        public static string RSAEncryptByPublicKey(string publicKey, string waitEncryptString)
        {
            byte[] data = Encoding.UTF8.GetBytes(waitEncryptString);
            // The string overload uses OAEP with SHA-256, unlike the SHA-1 default of the byte
            // overloads, so the decrypting side must use the matching padding. The ciphertext is
            // returned as Base64.
            return Convert.ToBase64String(RSAEncryptByPublicKey(publicKey, data, "RSA/ECB/OAEPWithSHA-256AndMGF1Padding"));
        }

        /// <summary>
        /// Unlike the encrypt methods, this takes publicKey as raw DER bytes, not Base64. A
        /// signature that does not match returns false; malformed key bytes throw.
        /// </summary>
        public static bool VerifySign(byte[] publicKey, byte[] waitSign, byte[] sign, bool pss = true)
        {
            RsaKeyParameters rsaKeyParameters = (RsaKeyParameters)PublicKeyFactory.CreateKey(publicKey);
            var signer = GetSHA256PSSRSASigner();
            if (!pss)
            {
                signer = GetSHA256RSASigner();
            }
            signer.Init(false, rsaKeyParameters);
            signer.BlockUpdate(waitSign, 0, waitSign.Length);
            return signer.VerifySignature(sign);
        }

        private static ISigner GetSHA256RSASigner()
        {
            // PKCS#1 v1.5 signature over a SHA-256 DigestInfo.
            return new RsaDigestSigner(new Sha256Digest());
        }

        private static ISigner GetSHA256PSSRSASigner()
        {
            // With a single digest, PssSigner uses SHA-256 for both hashing and MGF1, with a salt
            // the length of the digest, 32 bytes.
            return new PssSigner(new RsaBlindedEngine(), new Sha256Digest());
        }
    }
}
