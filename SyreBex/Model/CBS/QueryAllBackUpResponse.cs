using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    /// <summary>
    /// 备份记录响应实体类
    /// </summary>
    public class QueryAllBackUpResponse
    {
        /// <summary>
        /// 响应结果码
        /// </summary>
        public int result { get; set; }

        /// <summary>
        /// 接口处理信息
        /// </summary>
        public string info { get; set; }

        /// <summary>
        /// 备份记录
        /// </summary>
        public List<BackupRecord> backupRecords { get; set; }
    }
}
