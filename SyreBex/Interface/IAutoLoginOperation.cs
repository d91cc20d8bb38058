namespace SyreBex.Interface
{
    /// <summary>
    /// 自动登录窗口
    /// </summary>
    public interface IAutoLoginOperation
    {
        /// <summary>
        /// 显示登录失败的消息
        /// </summary>
        void ShowErrorMessage(string title, string message);
    }
}
