namespace SyreBex.Utils
{
    /// <summary>
    /// 配置文件（ConfigFile）中各项内容的类型
    /// </summary>
    public enum ConfigEntityType
    {
        /// <summary>
        /// 数据库密钥
        /// </summary>
        DBKey,
        /// <summary>
        /// 刷新令牌
        /// </summary>
        RT,
        PushInfo,
        GuidInfo,
        GRSInfo,
        /// <summary>
        /// 各用户的缓存目录
        /// </summary>
        CacheInfo,
        pcClientInfo,
        /// <summary>
        /// 新手引导已读标记
        /// </summary>
        OOBELog
    }
}
