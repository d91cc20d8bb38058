/*
 * Lists the reasons a transfer task ends abnormally. None is value 0 and so the default, and
 * Success is 1; Undefined is last, at 18.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 传输任务异常原因
    /// </summary>
    public enum TaskException
    {
        None,
        Success,
        NetBreak,
        TimeOut,
        RequestError,
        ErrorUrl,
        FailedServer,
        UploadFailed,
        SpaceNotEnough,
        LocalFileNotExist,
        FileNotExists,
        FileNameTooLong,
        PathTooLong,
        LocaleFileIsOccupied,
        CloudFileOffline,
        GetDownloadUrlLimit,
        DownloadFileLimit,
        DataMigratingIdisk,
        Undefined
    }
}
