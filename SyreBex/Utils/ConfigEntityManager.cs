/*
 * Keeps one in-memory ConfigEntity for the process and mirrors it to a JSON file under the user's
 * local folder. The private constructor loads the file once, and GetInstance hands out the single
 * instance. UpdateConfigContent replaces one field chosen by ConfigEntityType and then rewrites
 * the whole file, while GetConfigContentByType reads the field back from memory without touching
 * disk. GetGuid and SaveCacheDir build on those two calls, and SaveCacheDir and the other Save
 * methods also write thumbnail folders and a model string to a separate INI file.
 */
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyreBex.Utils
{
    public class ConfigEntityManager
    {
        /// <summary>
        /// Checks the disk on every read, so it reports whether the file exists now, not whether
        /// the last load succeeded.
        /// </summary>
        public bool IsFileExist
        {
            get
            {
                return File.Exists(this.configFileName);
            }
        }

        /// <summary>
        /// Built by plain string concatenation, so FileHelper.UserLocalPath must end with a
        /// directory separator for the file to land inside that folder.
        /// </summary>
        private string configFileName = FileHelper.UserLocalPath + "ConfigFile";

        private static ConfigEntityManager _configEntityManager = null;
        /// <summary>
        /// GetInstance and GetGuid share this static lock, so first creation of the instance and
        /// creation of the GUID cannot interleave; GetGuid holds it across a file write.
        /// </summary>
        private static object obj_lock = new object();

        /// <summary>
        /// All fields of a new ConfigEntity are null, so every getter returns null until a value is
        /// loaded or set.
        /// </summary>
        private ConfigEntity entity;

        private ConfigEntityManager()
        {
            this.entity = new ConfigEntity();
            this.LoadConfigFile();
        }

        /// <summary>
        /// The instance is built under obj_lock, so two threads calling it at once on first use
        /// share one instance.
        /// </summary>
        public static ConfigEntityManager GetInstance()
        {
            lock (obj_lock)
            {
                if (_configEntityManager == null)
                {
                    _configEntityManager = new ConfigEntityManager();
                }
            }

            return _configEntityManager;
        }

        /// <summary>
        /// 写配置文件
        /// </summary>
        public void WriteConfigFile()
        {
            try
            {
                // The entire entity is written each time; Json.NET serializes the byte[] fields as
                // base64 strings and unset fields as null.
                string json = JsonConvert.SerializeObject(this.entity);
                // The write sits between ShowFile and HideFile, and an existing hidden file makes
                // WriteAllText throw UnauthorizedAccessException, so this order matters. If the
                // write throws, HideFile is skipped and the failure is only logged.
                FileHelper.ShowFile(configFileName);
                File.WriteAllText(this.configFileName, json);
                FileHelper.HideFile(configFileName);
            }
            catch (System.Exception ex)
            {
                // The caller is not told of the failure, and the in-memory entity keeps whatever
                // UpdateConfigContent just assigned even though the file does not.
                LogHelper.WriteErrorLog("[ConfigEntityManager.CreateConfigFile]" + ex.Message);
            }
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        public void LoadConfigFile()
        {
            try
            {
                if (!File.Exists(this.configFileName))
                {
                    LogHelper.WriteTraceLog("[ConfigEntityManager.LoadConfigFile] configfile is not exsit");
                    // A missing file leaves the current entity as it is, whether fresh or loaded
                    // earlier.
                    return;
                }
                var content = Encoding.UTF8.GetString(File.ReadAllBytes(this.configFileName));
                if (string.IsNullOrEmpty(content))
                {
                    LogHelper.WriteTraceLog("[ConfigEntityManager.LoadConfigFile] configfile no content ");
                    return;
                }
                // A file holding the JSON text null yields null, which is replaced below.
                // Malformed JSON throws, and the catch resets the entity, dropping anything loaded
                // before.
                this.entity = JsonConvert.DeserializeObject<ConfigEntity>(content);
                if (this.entity == null)
                {
                    this.entity = new ConfigEntity();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteTraceLog("[ConfigEntityManager.GetLocalSecret]{LoadConfigFile} error:" + ex.Message);
                this.entity = new ConfigEntity();
            }
        }

        /// <summary>
        /// 根据类型，将传入的 content 更新到 配置文件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="content"></param>
        public void UpdateConfigContent(ConfigEntityType type, object content)
        {
            if (this.entity == null)
            {
                LogHelper.WriteTraceLog("[ConfigEntityManager.UpdateConfigContent]entity is null");
                this.entity = new ConfigEntity();
            }
            LogHelper.WriteTraceLog("[ConfigEntityManager.UpdateConfigContent]type:" + type.ToString());
            try
            {
                // Content of the wrong type throws InvalidCastException in its case, and the catch
                // logs it, leaving the field and the file unchanged. A null content casts without
                // error and clears the field. A type with no case changes nothing, yet the file is
                // still rewritten.
                switch (type)
                {
                    case ConfigEntityType.DBKey:
                        // Stores the caller's dictionary by reference, so later changes the caller
                        // makes to it show up in the entity and reach disk on the next write.
                        this.entity.dbDic = (Dictionary<string, byte[]>)content;
                        break;
                    case ConfigEntityType.RT:
                        this.entity.rt = (byte[])content;
                        break;
                    case ConfigEntityType.PushInfo:
                        this.entity.pInfo = (byte[])content;
                        break;
                    case ConfigEntityType.GuidInfo:
                        this.entity.gInfo = (byte[])content;
                        break;
                    case ConfigEntityType.GRSInfo:
                        this.entity.grsInfo = (string)content;
                        break;
                    case ConfigEntityType.CacheInfo:
                        this.entity.cInfo = (Dictionary<string, string>)content;
                        break;
                    case ConfigEntityType.pcClientInfo:
                        this.entity.pcClientInfo = (byte[])content;
                        break;
                }
                this.WriteConfigFile();
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteErrorLog("[ConfigEntityManager.UpdateConfigContent]" + ex.Message);
            }
        }

        /// <summary>
        /// 根据类型，从这个配置文件中读取对应的内容
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>内容</returns>
        public object GetConfigContentByType(ConfigEntityType type)
        {
            if (this.entity == null)
            {
                this.entity = new ConfigEntity();
            }
            // Returns the stored reference itself, or null for an unset field or a type without a
            // case; the caller must cast it to the type used when it was stored.
            switch (type)
            {
                case ConfigEntityType.DBKey:
                    return this.entity.dbDic;
                case ConfigEntityType.RT:
                    return this.entity.rt;
                case ConfigEntityType.PushInfo:
                    return this.entity.pInfo;
                case ConfigEntityType.GuidInfo:
                    return this.entity.gInfo;
                case ConfigEntityType.CacheInfo:
                    return this.entity.cInfo;
                case ConfigEntityType.GRSInfo:
                    return this.entity.grsInfo;
                case ConfigEntityType.pcClientInfo:
                    return this.entity.pcClientInfo;
                default: return null;
            }

        }

        /// <summary>
        /// On the first call it makes a GUID in the N format, 32 hex digits with no hyphens, and
        /// encodes it as 32 UTF-8 bytes. It passes them through SecurityHelper.Protect and stores
        /// the result. Later calls pass the stored bytes through Unprotect and strip any NUL
        /// characters. If the file write fails, the in-memory value still returns the same GUID for
        /// this process, but after a restart a new one is made.
        /// </summary>
        public string GetGuid()
        {
            string retGuid = string.Empty;
            lock (obj_lock)
            {
                if (this.entity.gInfo == null)
                {
                    retGuid = System.Guid.NewGuid().ToString("N");
                    byte[] guidBytes = Encoding.UTF8.GetBytes(retGuid);
                    this.UpdateConfigContent(ConfigEntityType.GuidInfo, SecurityHelper.Protect(guidBytes, true));
                }
                else
                {
                    byte[] guidBytes = SecurityHelper.Unprotect(this.entity.gInfo, true);
                    retGuid = Encoding.UTF8.GetString(guidBytes).Replace("\0", "");
                }
            }

            return retGuid;
        }

        public void SaveCacheDir(string userId, string cacheFileRealFolder)
        {
            // When a dictionary is already stored, this is the entity's own instance, so the
            // assignment below changes the entity before UpdateConfigContent stores the same
            // reference and writes it.
            var dic = this.GetConfigContentByType(SyreBex.Utils.ConfigEntityType.CacheInfo) as Dictionary<string, string>;
            if (dic == null)
            {
                dic = new Dictionary<string, string>();
            }
            var hashUserId = EncryptHelper.SHA256Encrypt(userId);
            // The file is rewritten only when the key is missing or maps to another folder; the
            // two INI writes after this block run on every call.
            if (!dic.ContainsKey(hashUserId) || dic[hashUserId] != cacheFileRealFolder)
            {
                dic[EncryptHelper.SHA256Encrypt(userId)] = cacheFileRealFolder;
                this.UpdateConfigContent(SyreBex.Utils.ConfigEntityType.CacheInfo, dic);
            }

            SaveSyncThumbnailRootFolder(cacheFileRealFolder);
            SaveSyncLcdThumbnailRootFolder(cacheFileRealFolder);
        }

        /// <summary>
        /// 保存画廊缩略图保存路径到ini配置文件
        /// </summary>
        /// <param name="cacheFileRealFolder"></param>
        private void SaveSyncLcdThumbnailRootFolder(string cacheFileRealFolder)
        {
            // For a folder of D:\Cache the stored value is D:\Cache\LcdSyncThumbnailFile\.
            // Path.Combine adds no second separator when the folder already ends in one. A null
            // folder throws ArgumentNullException, which is not caught here.
            string syncLcdThumbnailFilePath = System.IO.Path.Combine(cacheFileRealFolder, "LcdSyncThumbnailFile");
            syncLcdThumbnailFilePath = syncLcdThumbnailFilePath + "\\";

            IniFileHelper helper = new IniFileHelper(FileHelper.SettingSyncPath);
            helper.IniWriteValue("SyncSetting", "LcdThumbnailRootFolder", syncLcdThumbnailFilePath);
        }

        /// <summary>
        /// 保存同步缩略图保存路径到ini配置文件
        /// </summary>
        /// <param name="cacheFileRealFolder"></param>
        public void SaveSyncThumbnailRootFolder(string cacheFileRealFolder)
        {
            string syncThumbnailFilePath = System.IO.Path.Combine(cacheFileRealFolder, "SyncThumbnailFile");
            syncThumbnailFilePath = syncThumbnailFilePath + "\\";

            // Writes to the same INI file and SyncSetting section as the LCD folder and PCModel,
            // under its own key.
            IniFileHelper helper = new IniFileHelper(FileHelper.SettingSyncPath);
            helper.IniWriteValue("SyncSetting", "ThumbnailRootFolder", syncThumbnailFilePath);
        }

        /// <summary>
        /// 保存PCModel到ini配置文件
        /// </summary>
        /// <param name="PCModel"></param>
        public void SavePCModel(string PCModel)
        {
            IniFileHelper helper = new IniFileHelper(FileHelper.SettingSyncPath);
            helper.IniWriteValue("SyncSetting", "PCModel", PCModel);
        }
    }

    /// <summary>
    /// Json.NET serializes these public fields by their names, so renaming one means a file written
    /// under the old name loads with that field null.
    /// </summary>
    public class ConfigEntity
    {
        /// <summary>
        /// 数据库key
        /// </summary>
        public Dictionary<string, byte[]> dbDic;

        /// <summary>
        /// OAuthToken访问令牌信息+用户信息
        /// </summary>
        public byte[] rt;

        /// <summary>
        /// 推送相关信息
        /// </summary>
        public byte[] pInfo;

        /// <summary>
        /// 设备唯一标识
        /// </summary>
        public byte[] gInfo;

        /// <summary>
        /// 缓存目录
        /// </summary>
        public Dictionary<string, string> cInfo;

        /// <summary>
        /// GRS信息
        /// </summary>
        public string grsInfo;

        /// <summary>
        /// PC客户端安装信息
        /// </summary>
        public byte[] pcClientInfo;
    }
}
