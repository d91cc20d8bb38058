/*
 * Lists the ways an operation-log entry is made. Members take implicit values from 0 in
 * declaration order, so inserting one shifts every later value.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作日志的操作方式
    /// </summary>
    public enum OperateType
    {
        Click,
        /// <summary>
        /// CLICK (1) is a separate member from Click (0), as EXIT (17) is from Exit (16).
        /// </summary>
        CLICK,
        Left,
        Right,
        ClickEvent,
        BEGIN,
        Browse,
        Cancel,
        Delete,
        Reedit,
        Finished,
        DownloadCancelNum,
        ID,
        SelectNextButton,
        SelectSkipButton,
        CloseLogin,
        Exit,
        EXIT,
        CommonOpr,
        BasicEvent,
        SpecialEvent,
        WebEvent
    }
}
