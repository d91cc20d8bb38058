namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 批量应答中的一项，与请求按顺序一一对应
    /// </summary>
    public class ResponseBody
    {
        /// <summary>
        /// 该项的 HTTP 状态码，如 "200"
        /// </summary>
        public string httpCode { get; set; }

        public object httpBody { get; set; }
    }
}
