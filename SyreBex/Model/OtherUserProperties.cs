/*
 * Per-user settings record whose properties all carry SqlData with IsSave set to true; the
 * initializers give the values an instance starts with before anything is loaded into it.
 */
using System;

namespace SyreBex.Model
{
    /// <summary>
    /// The two DateTime properties have no initializer, so they start at DateTime.MinValue; the
    /// others start at 3 rows, 50, and empty strings rather than null.
    /// </summary>
    public class OtherUserProperties
    {
        /// <summary>
        /// 记录推送的时间
        /// </summary>
        [SqlData(IsSave = true)]
        public DateTime PushTime { get; set; }


        /// <summary>
        /// 记录推送操作日志的时间
        /// </summary>
        [SqlData(IsSave = true)]
        public DateTime PushOperateLogTime { get; set; }

        /// <summary>
        /// 相册展示的行数
        /// </summary>
        [SqlData(IsSave = true)]
        public int GalleryRowCount { get; set; } = 3;

        /// <summary>
        /// 编辑框的管控最大值配置
        /// </summary>
        [SqlData(IsSave = true)]
        public int VolumnValue { get; set; } = 50;

        /// <summary>
        /// 上次清理的升级版本
        /// </summary>
        [SqlData(IsSave = true)]
        public string LastClearVersion { get; set; } = string.Empty;

        /// <summary>
        /// 扫描云空间的hash值
        /// </summary>
        [SqlData(IsSave = true)]
        public string SyncDiskGuidDocumentHash { get; set; } = string.Empty;

    }
}
