using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;

namespace SyreBex.Interface
{
    /// <summary>
    /// 相册图库
    /// </summary>
    public interface IGallery
    {
        /// <summary>
        /// 图库中的全部文件
        /// </summary>
        ObservableCollectionWithLock<GalleryFile> GetOriginalSource();

        /// <summary>
        /// 视频下载完成后记录本地路径
        /// </summary>
        void UpdateVideoPath(string uniqueId, string localPath);
    }
}
