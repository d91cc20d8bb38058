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
    }
}
