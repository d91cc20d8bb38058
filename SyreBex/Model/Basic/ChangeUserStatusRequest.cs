namespace SyreBex.Model.Basic
{
    /// <summary>
    /// 用户状态改变请求
    /// </summary>
    public class ChangeUserStatusRequest
    {
        /// <summary>
        /// 手动操作类型
        /// </summary>
        public int operType { get; set; }
    }
}
