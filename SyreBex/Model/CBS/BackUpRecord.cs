using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    /// <summary>
    /// 备份记录;每条记录对应一次备份
    /// </summary>
    public class BackupRecord
    {
        /// <summary>
        /// Can be null when the record carries no device block, so check it before reading
        /// deviceId.
        /// </summary>
        public BackUpDevice device { get; set; }

        /// <summary>
        /// 备份状态 1:备份中；2：有效备份；3：备份异常
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 备份类型;1:自动备份；2：手动备份
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 备份文件大小，单位Byte
        /// </summary>
        public long size { get; set; }

        /// <summary>
        /// 备份Id
        /// </summary>
        public string backupId { get; set; }

        /// <summary>
        /// 备份时间
        /// </summary>
        public long startTime { get; set; }

        /// <summary>
        /// 备份完成时间
        /// </summary>
        public long endTime { get; set; }

        /// <summary>
        /// 扩展字段
        /// </summary>
        public string extend { get; set; }

        /// <summary>
        /// 各种类型文件的备份数据
        /// </summary>
        public List<AppIdInfo> appIdInfos { get; set; }
    }
}
