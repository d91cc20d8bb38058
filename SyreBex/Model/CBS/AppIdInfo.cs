using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    /// <summary>
    /// One app's entry within a backup record. The lower-case member names are kept because they
    /// map directly onto the JSON fields of the service. Timestamps are plain longs, with their
    /// unit set by the service.
    /// </summary>
    public class AppIdInfo
    {
        /// <summary>
        /// appId
        /// </summary>
        public string appId { get; set; }

        /// <summary>
        /// 应用的备份状态
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 应用的大小
        /// </summary>
        public long size { get; set; }

        /// <summary>
        /// 应用的创建时间
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// App类型;0System,1User
        /// </summary>
        public int apkType { get; set; }

        /// <summary>
        /// Apk logo
        /// </summary>
        public string apkPath { get; set; }

        /// <summary>
        /// App icon logo
        /// </summary>
        public string iconPath { get; set; }

        /// <summary>
        /// 应用apk logo  MK 存储下载的url
        /// </summary>
        public string apkUrl { get; set; }

        /// <summary>
        /// 应用icon logo MK存储下载url
        /// </summary>
        public string iconUrl { get; set; }

        /// <summary>
        /// 扩展字段
        /// </summary>
        public string extend { get; set; }

        /// <summary>
        /// 应用的具体备份文件列表
        /// </summary>
        public List<FileInfo> fileInfos { get; set; }

        /// <summary>
        /// 分页游标
        /// </summary>
        public int cursor { get; set; }
    }
}
