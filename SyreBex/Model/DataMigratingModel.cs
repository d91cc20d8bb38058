/*
 * Target shapes for deserializing a configuration file: public fields only, with the user block
 * nested as DataMigratingUserModel.
 */
using System;
using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// 用于反序列化配置文件的反序列化对象
    /// </summary>
    public  class DataMigratingModel
    {
        public Dictionary<string, string> storageQuota;
        public string dataVersion;
        public long maxThumbnailSize;
        public Boolean needUpdate;
        /// <summary>
        /// A string here while maxThumbnailSize is a long, so any numeric use needs parsing by the
        /// caller.
        /// </summary>
        public string maxFileUploadSize;
        public string domain;
        public string category;
        public DataMigratingUserModel user;
        public int folderLevel;
    }
    /// <summary>
    /// 配置文件用于反序列化的用户对象数据
    /// </summary>
    public class DataMigratingUserModel
    {
        public string permissionId;
        public string displayName;
        public Boolean me;
        public string category;
        public string userId;
    }
}
