/*
 * Lists three sync states; with no explicit values, Add is 0, Synching 1 and Synced 2.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步状态
    /// </summary>
    public enum SyncStatus
    {
        Add,
        Synching,
        Synced
    }
}
