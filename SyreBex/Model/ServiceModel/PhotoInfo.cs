/*
 * One photo picked in the portal, identified by its unique id and album, with its size.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 门户选中要下载的照片
    /// </summary>
    public class PhotoInfo
    {
        public string pCUniqueID;
        public string pcAlbumID;
        public long pcFileSize;
    }
}
