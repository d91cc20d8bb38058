/*
 * Lists when an operation-log entry is reported, as six members valued 0 to 5 in declaration
 * order.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作日志上报时机
    /// </summary>
    public enum OprTypeDelayedFlag
    {
        NoDelayed,
        Delayed,
        Immediate,
        OprDelayed,
        OprImmediately,
        ClientRelatedStopOrLogout
    }
}
