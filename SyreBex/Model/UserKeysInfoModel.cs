/*
 * Key-related response shapes: a list of encrypted keys with type, uuid and data type, and a
 * public key with its version string.
 */
using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// 上传key响应
    /// </summary>
    public class UserKeysInfoModel
    {
        public List<EncryptedKeyModel> keys;
    }

    public class EncryptedKeyModel
    {
        /// <summary>
        /// Held as a string; this class does no decoding.
        /// </summary>
        public string encryptedKey;
        /// <summary>
        /// 秘钥类型
        /// </summary>
        public int keyType;
        public string keyUuid;
        /// <summary>
        /// 数据类型 1：云空间秘钥 2：云相册秘钥
        /// </summary>
        public int dataType;
    }

    public class GetPublickeyResponseModel
    {
        public string publicKey;
        public string version;

    }
}
