using SyreBex.Global;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 网盘上传: the cloud disk page asks for an upload into one of its paths; the transfer window
    /// takes the user's choice, or the files dropped on the page.
    /// </summary>
    public class CloudDiskUpload
    {
        /// <summary>
        /// 上传按钮：uploadType 为 1 时选文件夹，否则选文件
        /// </summary>
        public void UploadCloudDisk(int uploadType, string serverPath)
        {
            AppManager.Instance.TransferManager.UploadCloudDisk(uploadType, serverPath);
        }

        /// <summary>
        /// 文件拖入页面的路径
        /// </summary>
        public void CloudDiskDragDrop(string serverPath)
        {
            AppManager.Instance.TransferManager.CloudDiskDragDrop(serverPath);
        }
    }
}
