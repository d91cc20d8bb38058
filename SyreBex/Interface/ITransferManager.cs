using SyreBex.Common.Enum;
using System.Collections.Generic;

namespace SyreBex.Interface
{
    /// <summary>
    /// 传输列表
    /// </summary>
    public interface ITransferManager
    {
        /// <summary>
        /// 添加下载任务
        /// </summary>
        void AddDownloadTasks<T>(List<T> transferTask, TaskType taskType);

        /// <summary>
        /// 下载云盘文件
        /// </summary>
        void DriveDownloadFilesAsync<T>(T data);

        /// <summary>
        /// 调整已下载的总大小
        /// </summary>
        void RefreshDownLoadSize(long size, bool isTaskEmpty = false);

        /// <summary>
        /// 上传到云盘目录（uploadType：选文件或文件夹）
        /// </summary>
        void UploadCloudDrive(int uploadType, string parentFolderId);

        /// <summary>
        /// 拖入的文件上传到云盘目录
        /// </summary>
        void DragDropUploadCloudDrive(string uploadserverpath);

        /// <summary>
        /// 上传到网盘路径（uploadtype：选文件或文件夹）
        /// </summary>
        void UploadCloudDisk(int uploadtype, string serverpath);

        /// <summary>
        /// 拖入的文件上传到网盘路径
        /// </summary>
        void CloudDiskDragDrop(string serverpath);

        /// <summary>
        /// 选择文件上传到相册
        /// </summary>
        void UploadGallery(string albumId);

        /// <summary>
        /// 选择文件上传到门户所选相册
        /// </summary>
        void SelectGalleryUploadFiles();

        /// <summary>
        /// 门户所选相册
        /// </summary>
        void GetSelectAlbumId(string albumId);
    }
}
