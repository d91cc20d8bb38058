/*
 * Response to the cloud album version query; apart from code, its fields correspond to those kept
 * locally in AlbumLocalVersion, where LatestVersion is also a long and SyncToken is also text.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 云端相册版本查询的应答，code 为 0 表示成功
    /// </summary>
    public class QueryVersionResponse
    {
        public int code { get; set; }

        public string albumVersion { get; set; }

        public string albumListVersion { get; set; }

        /// <summary>
        /// 云端文件的最新版本
        /// </summary>
        public long latestVersion { get; set; }

        public string clearVersion { get; set; }

        public string synctoken { get; set; }

        /// <summary>
        /// 同步令牌已过期
        /// </summary>
        public bool synctokenExpired { get; set; }
    }
}
