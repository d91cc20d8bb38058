namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 传输任务类型，存入任务表的 TaskType 列
    /// </summary>
    public enum TaskType
    {
        CloudDiskUpload,
        DriveUpload,
        DownloadPic,
        /// <summary>
        /// 相册下载：传输窗口以 DownloadPic 建任务，下载时按 AlbumDownLoad 走相册路径，二者同值
        /// </summary>
        AlbumDownLoad = DownloadPic,
        CloudFileDownload,
        SaveFileToCloudDisk,
        DriveCloudDiskDownload,
        /// <summary>
        /// 云盘下载：传输窗口以 DriveCloudDiskDownload 建任务，下载时按 SyncDownLoad 走云盘路径，二者同值
        /// </summary>
        SyncDownLoad = DriveCloudDiskDownload,
        DeleteStartAll
    }
}
