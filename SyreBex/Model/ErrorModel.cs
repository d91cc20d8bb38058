/*
 * Three settable strings with no logic; Md5 travels alongside the trace id and the error message.
 */
namespace SyreBex.Model
{
    /// <summary>
    /// 一次接口请求的出错信息：请求时填入 TraceId，失败时填入 ErrorMsg，供任务信息显示
    /// </summary>
    public class ErrorModel
    {
        public string TraceId { get; set; }

        public string Md5 { get; set; }

        public string ErrorMsg { get; set; }
    }
}
