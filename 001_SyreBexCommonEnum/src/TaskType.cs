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
        AlbumDownLoad,
        CloudFileDownload,
        SaveFileToCloudDisk,
        DriveCloudDiskDownload,
        SyncDownLoad,
        DeleteStartAll
    }
}
