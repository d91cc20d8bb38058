using SyreBex.Global;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 云盘上传: the drive page asks for an upload into one of its folders (the folder id, "/" for
    /// the root); the transfer window takes the user's choice, or the files dropped on the page.
    /// </summary>
    public class DriveUpload
    {
        /// <summary>
        /// 上传按钮：uploadType 为 1 时选文件夹，否则选文件
        /// </summary>
        public void UploadCloudDrive(int uploadType, string parentFolderId)
        {
            AppManager.Instance.TransferManager.UploadCloudDrive(uploadType, parentFolderId);
        }

        /// <summary>
        /// 文件拖入页面的目录
        /// </summary>
        public void DragDropUploadCloudDrive(string parentFolderId)
        {
            AppManager.Instance.TransferManager.DragDropUploadCloudDrive(parentFolderId);
        }
    }
}
