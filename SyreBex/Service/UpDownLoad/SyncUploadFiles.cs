/*
 * Single shared state of gallery photo sync upload. Pages read its flags, and the upload side
 * raises events whose answers come from subscribers. The Func events return a value from the
 * handler chain; with several subscribers, one invocation yields only the last handler's result.
 */
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 相册照片同步上传的状态，相册页和主窗口读取它并订阅它的事件：
    /// CheckExistFile（重名即秒传）、HasThisFile（本地是否已有该 uniqueId）、UploadSuccess（上传成功，是否要删除本地条目）、
    /// ClearDisk（缓存盘空间不足）
    /// </summary>
    public class SyncUploadFiles
    {
        private static readonly SyncUploadFiles instance = new SyncUploadFiles();

        public static SyncUploadFiles Instance
        {
            get { return instance; }
        }

        public event Func<GalleryFile, bool> CheckExistFile;

        public event Func<string, bool> HasThisFile;

        public event Action<GalleryFile, bool> UploadSuccess;

        public event Func<bool> ClearDisk;

        /// <summary>
        /// 是否正在上传
        /// </summary>
        public bool UploadStatus { get; private set; }

        /// <summary>
        /// 待上传的文件数
        /// </summary>
        public int UploadCount { get; private set; }

        /// <summary>
        /// 云空间是否够上传
        /// </summary>
        public bool HasEnoughSpace { get; private set; } = true;

        /// <summary>
        /// 重名时的新文件名："a.jpg" 得 "a(1).jpg"
        /// </summary>
        public string ChangeName(string fileName)
        {
            return FileHelper.RenameFileName(fileName);
        }

        /// <summary>
        /// 停止上传（退出登录或退出时）
        /// </summary>
        public void StopUpload()
        {
            // Stopping also clears the pending count, so readers see no upload running and nothing
            // queued.
            UploadStatus = false;
            UploadCount = 0;
        }
    }
}
