/*
 * Describes one slice to upload: load type, size, sync key, time stamp, MD5 and SHA-256 hashes and
 * object id, all held as text.
 */
namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 上传分片信息，拼接 obsAddress 查询参数
    /// </summary>
    public class FragmentInfo
    {
        public string loadType;
        public string objectSize;
        public string syncKey;
        public string timeStamp;
        public string contentMd5;
        public string contentSha256;
        public string objectId;
    }
}
