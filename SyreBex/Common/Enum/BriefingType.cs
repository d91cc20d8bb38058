using System;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 简报类型枚举
    /// </summary>
    public enum BriefingType
    {
        /// <summary>
        /// 全量数据下载
        /// </summary>
        AllDownLoad,
        /// <summary>
        /// 定时触发
        /// </summary>
        TimedTrigger,
        /// <summary>
        /// 推送 
        /// </summary>
        GetPush,
        /// <summary>
        /// 版本变更触发
        /// </summary>
        VersionChanged,
        /// <summary>
        /// token无效
        /// </summary>
        TokenInvalid,
        /// <summary>
        /// 全量数据下载（AllDownLoad 的简写）
        /// </summary>
        AllDown = AllDownLoad,
        /// <summary>
        /// 定时触发（TimedTrigger 的简写）
        /// </summary>
        Timing = TimedTrigger,
    }
}
