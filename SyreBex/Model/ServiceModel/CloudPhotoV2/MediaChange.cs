namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 一条文件变更：删除时只有 mediaId，其它变更带文件当前的 media
    /// </summary>
    public class MediaChange
    {
        public string mediaId { get; set; }

        public bool deleted { get; set; }

        /// <summary>
        /// 做出变更的设备
        /// </summary>
        public string device { get; set; }

        public CloudMedia media { get; set; }
    }
}
