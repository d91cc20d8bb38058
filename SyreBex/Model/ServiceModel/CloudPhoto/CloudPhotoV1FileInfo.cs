/*
 * Describes one cloud album 1.0 file as returned in a file information query response.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 云相册 1.0 的文件信息
    /// </summary>
    public class CloudPhotoV1FileInfo
    {
        public string albumId;
        public string uniqueId;
        public string fileName;
        public long size;
    }
}
