/*
 * Identifies one file in an album by its album id and uniqueId.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 相册中的一个文件
    /// </summary>
    public class AlbumFile
    {
        public string albumId;
        public string uniqueId;
    }
}
