namespace SyreBex.Interface
{
    /// <summary>
    /// 登录结束的窗口（登录窗口和自动登录窗口）
    /// </summary>
    public interface ILoginClose
    {
        /// <summary>
        /// 登录成功，关闭窗口进入主界面
        /// </summary>
        void LoginClose();

        /// <summary>
        /// 显示须签署的协议
        /// </summary>
        void OpenAgreement(string title, string services);
    }
}
