using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    /// <summary>
    /// 主窗口提供给其他模块的操作
    /// </summary>
    public interface IApp
    {
        void ShowMainWindow();

        /// <summary>
        /// 打开最近删除页面
        /// </summary>
        void ShowRecentlyDeletePage();

        void ShowSetupWindow();

        void ShowFeedbackWindow();

        /// <summary>
        /// 打开购买空间窗口；adParameter 附加在购买页地址后
        /// </summary>
        void ShowPurchaseSpaceWindow(string adParameter = "");

        /// <summary>
        /// 询问下载目录，确定时返回 true
        /// </summary>
        bool? ShowDownloadWindow();

        void ShowMask(bool isShowMask);

        void OpenWaitingWindow(string title = null);

        void CloseWaitingWindow();

        void OpenDataMigratingWindow();

        void CloseDataMigratingWindow();

        /// <summary>
        /// 按通知配置显示顶部横幅
        /// </summary>
        void ShowTopBanner();

        /// <summary>
        /// 按通知配置弹出通知，弹出时返回 true
        /// </summary>
        bool ShowNotice();

        /// <summary>
        /// 隐藏由该触发类型显示的横幅和通知
        /// </summary>
        void HideAllNotice(NoticeTriggerType triggerType);

        /// <summary>
        /// 显示通知详情
        /// </summary>
        void ShowNoticeDetail();
    }
}
