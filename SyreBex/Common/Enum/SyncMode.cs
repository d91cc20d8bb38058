/*
 * Lists five gallery sync modes; None is value 0, so it is the enum's default value.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库插件的同步方式
    /// </summary>
    public enum SyncMode
    {
        None,
        SyncData,
        SyncChangeLocal,
        SyncChangeAndData,
        CloseCache
    }
}
