/*
 * Notification states with explicit values 0 to 6, so reordering the members never changes any
 * state's number.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 通知状态
    /// </summary>
    public enum CloudPhotoNotifyState
    {
        sync = 0,
        add = 1,
        remove = 2,
        update = 3,
        trash = 4,
         untrash = 5,
        change = 6
    }
}
