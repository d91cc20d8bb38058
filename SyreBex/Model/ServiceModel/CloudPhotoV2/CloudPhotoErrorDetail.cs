namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 错误详情
    /// </summary>
    public class CloudPhotoErrorDetail
    {
        /// <summary>
        /// 错误码，末四位表示错误类别（如 4932 重名，4909 不存在）
        /// </summary>
        public string errorCode { get; set; }

        public string description { get; set; }
    }
}
