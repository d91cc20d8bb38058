namespace SyreBex.Model.Basic
{
    /// <summary>
    /// 响应基础类
    /// </summary>
    public class BaseResponse
    {
        /// <summary>
        /// 请求是否成功
        /// </summary>
        public int result { get; set; }

        /// <summary>
        /// 返回结果描述信息
        /// </summary>
        public string info { get; set; }
    }
}
