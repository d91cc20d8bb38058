/*
 * Holds one download fragment's fields as strings, size and time stamp included.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 下载分片信息，拼接 obsAddress 查询参数
    /// </summary>
    public class DownloadFragmentInfo
    {
        public string loadType;
        public string objectBucketId;
        public string objectId;
        public string objectSize;
        public string timeStamp;
        public string syncKey;
    }
}
