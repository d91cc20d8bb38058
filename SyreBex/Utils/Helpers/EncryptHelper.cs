/*
 * Collects hashing and key helpers: MD5 and SHA-256 digests as lowercase hex, Base64 or uppercase
 * hex, HMAC-SHA256, random keys, hex conversions, and an ECDH P-256 exchange that returns the
 * shared secret along with the client's public key bytes. Each method creates its own hash or key
 * objects, so no state is kept between calls. The string overloads hash UTF-8 bytes, except
 * GetMD5Hash, which uses ASCII.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    public class EncryptHelper
    {
        public const int AES_128_KEY_LEN = 16;            /* 加密128位的密钥长度 */
        public const int AES_128_IV_LEN = 16;             /* 加密128位的IV长度 */
        public const int AES_256_KEY_LEN = 32;            /* 加密256位的密钥长度 */
        public const int ASN1_PUBKEY_SIZE = 91;           /* 请求报文中发送公钥长度*/
        /// <summary>
        /// Number of public-key bytes GetEDCHSharedKey copies out for the client.
        /// </summary>
        public const int EC_256_KEY_SIZE = 65;            /* 椭圆密钥长度*/
        /// <summary>
        /// 32位字符串Md5加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string data)
        {
            MD5 MD5Cng = new MD5Cng();
            // Returns 32 lowercase hex characters.
            return BitConverter.ToString(MD5Cng.ComputeHash(Encoding.UTF8.GetBytes(data))).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 32位字符串Md5加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string MD5Encrypt(byte[] data)
        {
            MD5 MD5Cng = new MD5Cng();
            return BitConverter.ToString(MD5Cng.ComputeHash(data)).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 字符串Sha256加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(byte[] data)
        {
            SHA256 sha256Cng = new SHA256Cng();
            return BitConverter.ToString(sha256Cng.ComputeHash(data)).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 字符串Sha256加密
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(Stream stream)
        {
            SHA256 sha256Cng = new SHA256Cng();
            // Hashes from the stream's current position to its end; the stream is neither rewound
            // nor closed.
            return BitConverter.ToString(sha256Cng.ComputeHash(stream)).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 字符串Sha256加密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string SHA256Encrypt(string data)
        {
            return SHA256Encrypt(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        ///  计算SHA256 用于新访问凭证
        /// </summary>
        /// <returns></returns>
        public static string SHA256(string str)
        {
            byte[] SHA256Data = Encoding.UTF8.GetBytes(str);
            SHA256Managed Sha256 = new SHA256Managed();
            // Unlike SHA256Encrypt, returns the digest as Base64, which is 44 characters for 32
            // bytes.
            return Convert.ToBase64String(Sha256.ComputeHash(SHA256Data));
        }

        /// <summary>
        /// 获取文件sha256值
        /// </summary>
        /// <returns></returns>
        public static string GetFileSHA256(string filePath)
        {
            SHA256 sha256Obj = System.Security.Cryptography.SHA256.Create();
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] hash = sha256Obj.ComputeHash(fs);
            fs.Close();
            // Uppercase hex without dashes, unlike the lowercase SHA256Encrypt overloads.
            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>
        /// Returns the 32-byte HMAC-SHA256 of content; keys of any length are accepted.
        /// </summary>
        public static byte[] HmacSHA256(byte[] key, byte[] content)
        {
            using (HMACSHA256 hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(content);
            }
        }
        /// <summary>
        /// md5退化处理用于旧空间
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetMD5Hash(string str)
        {
            //创建md5对象
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            //将字符串转化成字节数组
            byte[] byteOld = new ASCIIEncoding().GetBytes(str);
            //调用加密方法
            return ConvertHelper.ByteToHexString(md5.ComputeHash(byteOld));
        }


        /// <summary>
        /// 获取ECDH秘钥和客户端密钥
        /// </summary>
        /// <returns></returns>
        public static byte[] GetEDCHSharedKey(string alicePubKey, out byte[] clientKeydata)
        {

            // A new P-256 key pair is created on every call, so each exchange uses fresh client
            // keys.
            CngKey eCDHkey = CngKey.Create(CngAlgorithm.ECDiffieHellmanP256);

            //获取标准的椭圆密钥Publickey
            byte[] publickey = eCDHkey.Export(CngKeyBlobFormat.EccPublicBlob);
            // clientKeydata receives 65 bytes of the exported public blob, starting at offset 7.
            clientKeydata = new byte[EC_256_KEY_SIZE];
            for (int i = 0; i < EC_256_KEY_SIZE; i++)
            {
                clientKeydata[i] = publickey[7 + i];
            }

            //解析OS客户端返回的密钥
            byte[] serverPubKeyBytes = Convert.FromBase64String(alicePubKey);

            // Rebuilds the server key as a CNG public blob: the ASCII magic "ECK1", then the key
            // length 32 as a little-endian 4-byte integer, then 64 key bytes.
            var sspub = new byte[AES_256_KEY_LEN * 2 + 8];
            sspub[0] = (byte)'E';
            sspub[1] = (byte)'C';
            sspub[2] = (byte)'K';
            sspub[3] = (byte)'1';
            sspub[4] = AES_256_KEY_LEN;
            sspub[5] = 0;
            sspub[6] = 0;
            sspub[7] = 0;
            for (int i = 0; i < AES_256_KEY_LEN * 2; i++)
            {
                // Takes bytes 27 to 90 of the decoded server key, so it must decode to at least 91
                // bytes, or IndexOutOfRangeException is thrown.
                sspub[i + 8] = serverPubKeyBytes[27 + i];
            }

            byte[] sharedkey = null;
            using (var publobj = new ECDiffieHellmanCng(eCDHkey))
            {
                using (var serverPubKey = CngKey.Import(sspub, CngKeyBlobFormat.EccPublicBlob))
                {
                    // Derives the shared secret with the default key derivation settings of
                    // ECDiffieHellmanCng.
                    sharedkey = publobj.DeriveKeyMaterial(serverPubKey);
                }
            }

            return sharedkey;
        }

        /// <summary>
        /// 创建密钥
        /// </summary>
        /// <returns></returns>
        public static byte[] CreateSecretKey(int num)
        {
            // Fills num bytes from a cryptographic random number generator; num must not be
            // negative.
            byte[] secretKey = new byte[num];
            new RNGCryptoServiceProvider().GetBytes(secretKey);
            return secretKey;
        }

        /// <summary>
        /// Uppercase hex of only the first length bytes. A length larger than the array throws
        /// IndexOutOfRangeException, and null gives an empty string.
        /// </summary>
        public static string byteToHexStr(byte[] bytes, int length)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        ///String转化Hex byte[]数组
        /// </summary>
        private static byte[] strToToHexByte(string hexString)
        {
            // Same conversion as AESCBCUtils.strToToHexByte, kept private here.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        /// <summary>
        /// Lowercase hex, two digits per byte; null gives an empty string.
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            string result = string.Empty;
            if (bytes != null)
            {
                var sb = new StringBuilder();
                foreach (byte b in bytes)
                {
                    sb.AppendFormat("{0:x2}", b);
                }
                result = sb.ToString();
            }
            return result;
        }

    }

}
