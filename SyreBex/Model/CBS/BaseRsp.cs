namespace SyreBex.Model.CBS
{
    /// <summary>
    /// Base response type for CBS. The meaning of result differs between the gallery queries and
    /// the SMS queries, so compare it against the codes of the specific call.
    /// </summary>
    public class BaseRsp
    {
        /// <summary>
        /// 响应结果码-------相册和短信查询具有区别
        /// </summary>
        public int result;

        /// <summary>
        /// 接口处理信息
        /// </summary>
        public string info;

    }
}
