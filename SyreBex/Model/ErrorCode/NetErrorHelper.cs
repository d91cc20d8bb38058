/*
 * Replaces a transfer error with NetBreak whenever the machine is offline, so that loss of network
 * is reported instead.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;

namespace SyreBex.Model.ErrorCode
{
    /// <summary>
    /// 按网络状态区分传输错误
    /// </summary>
    public static class NetErrorHelper
    {
        /// <summary>
        /// 本机已断网时为 NetBreak，否则为给出的错误
        /// </summary>
        public static TaskException CheckNetError(TaskException exception)
        {
            return CheckNetHelper.Instance.OnlineStatus ? exception : TaskException.NetBreak;
        }
    }
}
