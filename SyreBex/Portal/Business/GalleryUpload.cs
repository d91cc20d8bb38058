using SyreBex.Global;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 相册上传: the album page names its selected album and asks for pictures to be chosen and
    /// uploaded to an album; files dropped on the page go to the selected one.
    /// </summary>
    public class GalleryUpload
    {
        /// <summary>
        /// 页面所选相册
        /// </summary>
        public void GetSelectAlbumId(string albumId)
        {
            AppManager.Instance.TransferManager.GetSelectAlbumId(albumId);
        }

        /// <summary>
        /// 选择图片上传到相册
        /// </summary>
        public void UploadGallery(string albumId)
        {
            AppManager.Instance.TransferManager.UploadGallery(albumId);
        }

        /// <summary>
        /// 选中相册并选择图片上传到它
        /// </summary>
        public void SelectGalleryUploadFiles(string albumId)
        {
            AppManager.Instance.TransferManager.GetSelectAlbumId(albumId);
            AppManager.Instance.TransferManager.SelectGalleryUploadFiles();
        }
    }
}
