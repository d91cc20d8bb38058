namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 相册信息（/cloudPhoto/v1/about）
    /// </summary>
    public class AboutResponse
    {
        /// <summary>
        /// 用户数据所在的云相册版本："v1.0" 或 "v2.0"
        /// </summary>
        public string dataVersion { get; set; }
    }
}
