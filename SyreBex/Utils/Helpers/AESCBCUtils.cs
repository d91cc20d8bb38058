/*
 * Wraps AES in CBC mode for the rest of the program: random 16-byte keys, one-shot encryption and
 * decryption of byte arrays and Base64 strings, a chunked encryptor that hashes ciphertext as it
 * is produced, hex conversions, and push variants that can put the IV in front of the output.
 * Every method builds its own cipher object from the key and IV it is given, so no state is shared
 * between calls and they can be called in any order. Most methods use PKCS7 padding; DecryptPush
 * uses zero padding, and DecryptBytesFromBytes relies on the algorithm's default settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    public class AESCBCUtils
    {
        /// <summary>
        /// Key length, in bytes, that EncryptNoHead and EncryptPush require; with any other length
        /// they log an error and return null.
        /// </summary>
        public const int AES_128_KEY_LEN = 16;

        /// <summary>
        /// Size of the all-zero IV that EncryptPush uses when no IV is passed.
        /// </summary>
        public const int AES_128_IV_LEN = 16;

        /// <summary>
        /// Returns 16 bytes from a cryptographic random number generator, sized for the 128-bit
        /// methods below.
        /// </summary>
        public static byte[] CreateSecretKey()
        {
            byte[] secretKey = new byte[AES_128_KEY_LEN];
            new RNGCryptoServiceProvider().GetBytes(secretKey);
            return secretKey;
        }

        /// <summary>
        /// Encrypts length bytes of fileStream, starting at position, in 1024-byte chunks and does
        /// not keep the ciphertext. Each encrypted chunk goes straight into SHA-256 and MD5, and
        /// only the two lowercase hex digests and the ciphertext size come back. The stream must be
        /// seekable. PKCS7 always adds 1 to 16 bytes, so secretFileLength is the next multiple of
        /// 16 above length: 1000 gives 1008, and 2048 gives 1024 + 1040 = 2064.
        /// </summary>
        public static void EncryptSha256AndMd5(Stream fileStream, byte[] skey, byte[] iv,
            long position, int length, out string sha256, out string md5, out long secretFileLength)
        {
            SHA256 encryptSHA256 = new SHA256Cng();
            MD5 encryptMD5 = new MD5Cng();
            var BLOCK_SIZE = 1024;
            secretFileLength = 0;
            byte[] shaOutdata = new byte[BLOCK_SIZE];
            byte[] md5Outdata = new byte[BLOCK_SIZE];
            // One encryptor carries the CBC chaining across all chunks, so the hashed ciphertext
            // is the same as encrypting the whole range in a single pass.
            RijndaelManaged aes = new RijndaelManaged() { Key = skey, IV = iv, Mode= CipherMode.CBC, Padding= PaddingMode.PKCS7 };
            ICryptoTransform encryptor = aes.CreateEncryptor();
            byte[] inputdata = new byte[BLOCK_SIZE];
            // Output buffer for TransformBlock, with room for one cipher block beyond a full
            // chunk.
            byte[] outdata = new byte[BLOCK_SIZE + 16];
            fileStream.Seek(position, SeekOrigin.Begin);
            long totalLength = 0;
            while (totalLength<length || secretFileLength == 0)
            {
                //分段读取
                var blockSize = fileStream.Read(inputdata,0,(int)Math.Min(BLOCK_SIZE, length - totalLength));
                // The read above was capped at length - totalLength, so no byte past position +
                // length is taken; Take keeps only the bytes Read actually returned.
                var dataBlock = inputdata.Take(blockSize).ToArray();
                // The chunk that reaches length is finished with TransformFinalBlock, which adds
                // the PKCS7 padding and also closes both hashes. Earlier chunks go through
                // TransformBlock, which leaves the hashes open.
                if(totalLength+blockSize>= length)
                {
                    byte[] encryptedData = encryptor.TransformFinalBlock(dataBlock, 0, dataBlock.Length);
                    encryptSHA256.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                    encryptMD5.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                    secretFileLength += encryptedData.Length;
                }else
                {
                    Int32 encryptedLength = encryptor.TransformBlock(dataBlock, 0, dataBlock.Length, outdata, 0);
                    byte[] encryptedData = outdata.Take(encryptedLength).ToArray();
                    encryptSHA256.TransformBlock(encryptedData, 0, encryptedData.Length, shaOutdata, 0);
                    encryptMD5.TransformBlock(encryptedData, 0, encryptedData.Length, md5Outdata, 0);
                    secretFileLength += encryptedData.Length;
                }
                totalLength += blockSize;
                // Seeks explicitly to the next unread offset instead of relying on the stream's
                // current position.
                fileStream.Seek(position + totalLength, SeekOrigin.Begin);
            }
            // Hash is valid only after TransformFinalBlock has run. The loop runs at least once,
            // so a length of 0 still encrypts one padding block.
            sha256 = BitConverter.ToString(encryptSHA256.Hash).Replace("-", "").ToLower();
            md5 = BitConverter.ToString(encryptMD5.Hash).Replace("-", "").ToLower();
        }

        /// <summary>
        /// 字符串加密 不添加iv,base64编码
        /// </summary>
        /// <param name="inputdata"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static string EncryptStringNoHead(string inputdata, byte[] skey, byte[] iv)
        {
            // Null and empty strings are handed back unchanged instead of being encrypted.
            if (string.IsNullOrEmpty(inputdata))
            {
                return inputdata;
            }

            // Text is encoded with UTF-8, as DecryptString decodes it.
            return Convert.ToBase64String(EncryptNoHead(Encoding.UTF8.GetBytes(inputdata), skey, iv));
        }

        /// <summary>
        /// 加密 返回加密数据，不添加iv
        /// </summary>
        /// <param name="toEncryptData"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] EncryptNoHead(byte[] toEncryptData, byte[] skey, byte[] iv)
        {
            // Only 16-byte keys are accepted. With any other length the error is logged and null
            // is returned, which EncryptStringNoHead then passes to Convert.ToBase64String, and
            // that throws ArgumentNullException.
            if (skey.Length != AES_128_KEY_LEN)
            {
                LogHelper.WriteErrorLog("[AESCBCUtils] key length is illegal");
                return null;
            }

            // One-shot encryption with PKCS7, so the output always passes the next 16-byte
            // boundary: 5 bytes give 16, and 16 give 32. The IV is not stored with the result, so
            // the caller must keep it.
            return new RijndaelManaged() { Key = skey, IV = iv, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 }.
                CreateEncryptor().TransformFinalBlock(toEncryptData, 0, toEncryptData.Length);
        }

        /// <summary>
        /// AES256 CBC加密
        /// </summary>
        /// <param name="encryptStr">要加密的字符串</param>
        /// <param name="key">秘钥</param>
        /// <param name="iv">IV</param>
        /// <returns>加密后的字符串</returns>
        public static byte[] AES_CBC_256_Encrypt(byte[] encryptStr, byte[] key, byte[] iv)
        {
            // Sets 128-bit blocks and a 256-bit key size, but assigning Key afterwards takes the
            // size from the array, which must be a legal AES length (16, 24 or 32 bytes); the IV
            // must be 16 bytes.
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            AES.BlockSize = 128;
            AES.KeySize = 256;
            AES.Key = key;
            AES.IV = iv;
            AES.Padding = PaddingMode.PKCS7;
            AES.Mode = CipherMode.CBC;
            ICryptoTransform cTransform = AES.CreateEncryptor(AES.Key, AES.IV);
            var encryData = cTransform.TransformFinalBlock(encryptStr, 0, encryptStr.Length);
            cTransform.Dispose();
            AES.Dispose();
            return encryData;
        }

        /// <summary>
        /// AES256 CBC解密
        /// </summary>
        /// <param name="decryptStr">要解密字符串</param>
        /// <param name="key">秘钥</param>
        /// <param name="iv">IV</param>
        /// <returns>解密后的字符串</returns>
        public static byte[] AES_CBC_256_Decrypt(byte[] decryptStr, byte[] key, byte[] iv)
        {
            // Mirrors AES_CBC_256_Encrypt with the same key and IV. If the input length is not a
            // multiple of 16, or the PKCS7 padding does not check out, TransformFinalBlock throws
            // CryptographicException.
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            AES.BlockSize = 128;
            AES.KeySize = 256;
            AES.Key = key;
            AES.IV = iv;
            AES.Padding = PaddingMode.PKCS7;
            AES.Mode = CipherMode.CBC;
            ICryptoTransform cTransform = AES.CreateDecryptor(AES.Key, AES.IV);
            var decryData = cTransform.TransformFinalBlock(decryptStr, 0, decryptStr.Length);
            cTransform.Dispose();
            AES.Dispose();
            return decryData;
        }

        //解密
        public static byte[] DecryptBytesFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Empty arrays are rejected just like null ones, each with an ArgumentNullException
            // that names the argument.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            byte[] plaintext = null;

            // Mode and padding are left at the RijndaelManaged defaults, which are CBC and PKCS7
            // with a 128-bit block.
            using (RijndaelManaged aesAlg = new RijndaelManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    // The CryptoStream decrypts as CopyTo pulls bytes through it, and it strips
                    // the padding at the end of the input.
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // The plaintext bytes are copied as they are, so non-text bytes survive.
                        using (MemoryStream msPlain = new MemoryStream())
                        {
                            csDecrypt.CopyTo(msPlain);
                            plaintext = msPlain.ToArray();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="inputdata"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] Decrypt(byte[] inputdata, byte[] skey, byte[] iv)
        {
            // Inverse of EncryptNoHead: decrypts the whole array in one call and strips the PKCS7
            // padding.
            RijndaelManaged aes = new RijndaelManaged() { Key = skey, IV = iv, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 };
            return aes.CreateDecryptor().TransformFinalBlock(inputdata, 0, inputdata.Length);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="data">密文</param>
        /// <param name="skey">密钥</param>
        /// <param name="iv">初始化向量IV</param>
        /// <returns></returns>
        public static byte[] FromDecrypt(byte[] data, byte[] skey, byte[] iv)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.Key = skey;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            var decryptor = aes.CreateDecryptor();
            // The data is copied into a buffer one block longer, with the extra 16 bytes left
            // zero. When decrypting, TransformBlock holds back the last block it receives, so the
            // zero block is the one held back and every block of data comes out: 32 bytes of data
            // give 48 bytes of input and 32 bytes out. The length of data must be a multiple of
            // 16.
            byte[] inputdata = new byte[data.Length + 16];
            Array.Copy(data, 0, inputdata, 0, data.Length);
            byte[] outdata = new byte[inputdata.Length];
            // This is TransformBlock, not TransformFinalBlock, so the padding bytes at the end of
            // the original last block stay in the result.
            Int32 length = decryptor.TransformBlock(inputdata,0, inputdata.Length,outdata,0);
            return outdata.Take(length).ToArray();
        }

        /// <summary>
        /// 字符串解密
        /// </summary>
        /// <param name="inputdata">加密密文</param>
        /// <param name="skey">密钥</param>
        /// <param name="iv">初始化向量IV</param>
        /// <returns></returns>
        public static string DecryptString(string inputdata, byte[] skey, byte[] iv)
        {
            // Null or empty input comes back unchanged, matching EncryptStringNoHead.
            if (string.IsNullOrEmpty(inputdata))
            {
                return inputdata;
            }

            // The input must be valid Base64, or FromBase64String throws FormatException.
            byte[] data = Decrypt(Convert.FromBase64String(inputdata), skey, iv);
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        ///String转化Hex byte[]数组
        /// </summary>
        public static byte[] strToToHexByte(string hexString)
        {
            // Spaces are removed first, so "0A 1B" and "0A1B" both give { 0x0A, 0x1B }.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        /// <summary>
        /// 16进制字符串转byte
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static byte[] HexToBytes(string Str)
        {
            // Reads two characters per byte from the start and allows no separators. An odd
            // trailing character is dropped because the length is halved with integer division:
            // "ABC" gives { 0xAB }.
            byte[] StrArray = new byte[Str.Length / 2];
            for (int i = 0; i < (StrArray.Length); i++)
            {
                StrArray[i] = (byte)Convert.ToInt32(Str.Substring(i * 2, 2), 16);
            }
            return StrArray;
        }

        /// <summary>
        /// 转化为16进制字符串
        /// </summary>
        /// <param name="mStr"></param>
        /// <returns></returns>
        public static string StrToHex(string mStr)
        {
            // Encoding.Default depends on the runtime (on .NET Framework it is the system code
            // page), so the hex for non-ASCII text can differ between machines. Digits are
            // uppercase with no separators.
            return BitConverter.ToString(Encoding.Default.GetBytes(mStr)).Replace("-", "");
        }

        //推送加密
        public static byte[] EncryptPush(byte[] inputdata, byte[] sKey)
        {
            // With a null IV, a fixed all-zero IV is used, and no IV is prefixed to the output.
            return EncryptPush(inputdata, sKey, null);
        }

        /// <summary>
        /// 推送加密
        /// </summary>
        /// <param name="toEncryptData"></param>
        /// <param name="skey"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static byte[] EncryptPush(byte[] toEncryptData, byte[] skey, byte[] iv)
        {
            if (skey.Length != AES_128_KEY_LEN)
            {
                LogHelper.WriteErrorLog("[Push] AESCBCUtils key length is illegal");
                return null;
            }

            // A null IV is replaced by 16 zero bytes for encryption only; the original null is
            // checked again below to decide the output layout.
            RijndaelManaged aes = new RijndaelManaged() { Key = skey, IV = iv ?? new byte[AES_128_IV_LEN], Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 };

            Byte[] result = aes.CreateEncryptor().TransformFinalBlock(toEncryptData, 0, toEncryptData.Length);

            if (iv == null)
            {
                return result;
            }

            // The output is the IV followed by the ciphertext: a 16-byte IV and 20 bytes of data,
            // padded to 32, give 48 bytes.
            byte[] arrayData = new byte[iv.Length + result.Length];
            Array.Copy(iv, arrayData, iv.Length);
            Array.Copy(result, 0, arrayData, iv.Length, result.Length);

            return arrayData;
        }


        /// <summary>
        /// Takes its arguments in the order data, IV, key, unlike the other methods here. With
        /// Zeros padding the final transform removes nothing, so the result is as long as the input
        /// and any trailing padding bytes stay in it.
        /// </summary>
        public static byte[] DecryptPush(byte[] toDecryptData, byte[] iv, byte[] skey)
        {
            RijndaelManaged aes = new RijndaelManaged() { Key = skey, IV = iv, Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
            return aes.CreateDecryptor().TransformFinalBlock(toDecryptData, 0, toDecryptData.Length);
        }
    }
}
