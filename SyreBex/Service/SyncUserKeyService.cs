/*
 * Fetches the user's data keys in two requests and stores them, decrypted, on ShareData.UserInfo,
 * where GetDecryptFek reads them. The first request returns the server public key and its version.
 * The ECDH step yields the shared key and the local public key, which goes back with that version
 * in the second request. Every failure is logged and the method returns without throwing, so
 * callers learn of it only from the log and from the fields left unset.
 */
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Utils.Helpers;
using System;
using System.Linq;

namespace SyreBex.Service
{
    /// <summary>
    /// 取用户密钥：用服务端公钥做 ECDH 得到共享密钥，把本端临时公钥发给服务端换回密钥列表，
    /// 每个密钥为 Base64(IV(16 字节) + AES-256-CBC(共享密钥) 密文)。dataType 1 为云空间密钥，2 为云相册密钥；
    /// keyType 1 为 AES-128 密钥，3 为 AES-256 密钥
    /// </summary>
    public static class SyncUserKeyService
    {
        public static void InitSyncUserKey()
        {
            try
            {
                var publicKey = PCInterfaceFactory.Instance.HttpRequest<GetPublickeyResponseModel>(DriveRequestType.GetSyncUserKey);
                if (publicKey == null || string.IsNullOrEmpty(publicKey.publicKey))
                {
                    LogHelper.WriteErrorLog("InitSyncUserKey: no public key");
                    return;
                }
                byte[] clientKey;
                byte[] sharedKey = EncryptHelper.GetEDCHSharedKey(publicKey.publicKey, out clientKey);
                // The version sent is the one that came back with the public key.
                var body = new { tempKey = Convert.ToBase64String(clientKey), version = publicKey.version };
                var keysInfo = PCInterfaceFactory.Instance.HttpRequest<UserKeysInfoModel>(DriveRequestType.GetKeyList, body, "POST");
                if (keysInfo == null || keysInfo.keys == null)
                {
                    LogHelper.WriteErrorLog("InitSyncUserKey: no keys");
                    return;
                }
                var userInfo = ShareData.UserInfo;
                // The still-encrypted entries are kept, split by dataType: 1 for cloud space and 2
                // for cloud photo. Entries of any other data type are in neither list.
                userInfo.UserKeysInfo = new UserKeysInfoModel { keys = keysInfo.keys.Where(k => k.dataType == 1).ToList() };
                userInfo.UserKeysCloudPhotoInfo = new UserKeysInfoModel { keys = keysInfo.keys.Where(k => k.dataType == 2).ToList() };
                foreach (var key in keysInfo.keys)
                {
                    byte[] data = Convert.FromBase64String(key.encryptedKey);
                    // Each encryptedKey decodes to a 16-byte IV followed by ciphertext. For
                    // example, 64 decoded bytes give an IV of bytes 0–15 and 48 bytes of
                    // ciphertext, which are decrypted with the shared key.
                    byte[] plain = AESCBCUtils.AES_CBC_256_Decrypt(data.Skip(16).ToArray(), sharedKey, data.Take(16).ToArray());
                    // Only the four dataType/keyType pairs below are stored. A later entry with
                    // the same pair overwrites an earlier one, and other keyTypes are decrypted
                    // but dropped.
                    if (key.dataType == 1)
                    {
                        if (key.keyType == 1)
                        {
                            userInfo.G_SyncUserKey = plain;
                        }
                        else if (key.keyType == 3)
                        {
                            userInfo.G_SyncUserKey_Sefek = plain;
                        }
                    }
                    else if (key.dataType == 2)
                    {
                        if (key.keyType == 1)
                        {
                            userInfo.G_CloudPhotoUserKey = plain;
                        }
                        else if (key.keyType == 3)
                        {
                            userInfo.G_CloudPhotoUserKey_Sefek = plain;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Keys assigned before the exception stay set, and the rest keep their previous
                // values.
                LogHelper.WriteErrorLog("InitSyncUserKey: " + ex.Message);
            }
        }
    }
}
