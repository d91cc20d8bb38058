namespace SyreBex.Interface
{
    /// <summary>
    /// 用户菜单和托盘菜单打开的窗口
    /// </summary>
    public interface IMenuAction
    {
        /// <summary>
        /// 激活已打开的升级下载窗口；没有时返回 false
        /// </summary>
        bool ActiveUpdateDownloadWindow();

        void ShowAboutWindow();

        void ShowProblemFeedbackWindow();
    }
}
