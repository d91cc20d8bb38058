namespace SyreBex.Common.Mvvm
{
    /// <summary>
    /// 交互请求内容：视图要执行的方法名及其参数
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// 方法名，如 "Close"、"Refresh"
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// 方法参数
        /// </summary>
        public object[] Parameter { get; set; }
    }
}
