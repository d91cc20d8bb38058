namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步类型
    /// </summary>
    public enum SyncType
    {
        Gallery,
        Download
    }
}
