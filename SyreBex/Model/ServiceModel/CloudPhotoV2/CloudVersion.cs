/*
 * Version strings read from cloud album 2.0 when starting incremental sync; unlike
 * QueryVersionResponse.latestVersion, latestVersion here is text, not a long.
 */
namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 云相册2.0的各项版本（/cloudPhoto/v1/changes/getStartCursor）
    /// </summary>
    public class CloudVersion
    {
        public string albumVersion { get; set; }

        public string albumListVersion { get; set; }

        /// <summary>
        /// 文件变更的最新版本，也是增量查询的起始游标
        /// </summary>
        public string latestVersion { get; set; }

        public string clearVersion { get; set; }
    }
}
