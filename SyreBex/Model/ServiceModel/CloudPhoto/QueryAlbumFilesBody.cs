/*
 * Request body for an album file query; setting needUrl asks for each file's download address.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 查询相册文件的请求
    /// </summary>
    public class QueryAlbumFilesBody
    {
        public string ownerId;
        public string albumId;
        public int queryNum;
        public string uniqueId;
        public bool needUrl;
    }
}
