namespace SyreBex.Service.FeedBackLogRequest
{
    /// <summary>
    /// 通知上传成功的应答：reason 为 "success" 表示服务端已收到文件
    /// </summary>
    public class UploadLogSuccess
    {
        public string reason { get; set; }
    }
}
