using SyreBex.Common.CustomCmd;

namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 页面跳转事件
    /// </summary>
    public enum OperateSwitchPageEventType
    {
        /// <summary>上传管理页面显示</summary>
        [OperateEvent("上传管理页面显示", currentModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        PAGE_APPEAR_UPLOADMANAGEMENT,
        /// <summary>下载列表</summary>
        [OperateEvent("下载列表", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DonwloadList,
        /// <summary>下载完成列表</summary>
        [OperateEvent("下载完成列表", currentModule = "DownloadingList", BaseType = BaseCmd.DownloadManagement)]
        DonwloadCompleted,
        /// <summary>选择同步文件夹</summary>
        [OperateEvent("选择同步文件夹", currentModule = "Setting", BaseType = BaseCmd.Setting)]
        SelectSyncFolder,
        /// <summary>资源管理器中购买空间</summary>
        [OperateEvent("资源管理器中购买空间", currentModule = "SyncDisk", BaseType = BaseCmd.Pay)]
        BrowserBuySpaceSwitchEvent,
        /// <summary>资源管理器中帮助与反馈</summary>
        [OperateEvent("资源管理器中帮助与反馈", currentModule = "SyncDisk", BaseType = BaseCmd.FeedBack)]
        BrowserHelpFeedbackEvent,
        /// <summary>资源管理器中最近删除</summary>
        [OperateEvent("资源管理器中最近删除", currentModule = "SyncDisk", BaseType = BaseCmd.Collection)]
        BrowserClearRecycleBinSwitchEvent,
        /// <summary>托盘打开个人中心</summary>
        [OperateEvent("托盘打开个人中心", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OpenPersonalCenter,
        /// <summary>托盘访问云空间门户</summary>
        [OperateEvent("托盘访问云空间门户", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OpenCloudPortal,
        /// <summary>托盘打开帮助中心</summary>
        [OperateEvent("托盘打开帮助中心", currentModule = "Home", BaseType = BaseCmd.FeedBack)]
        OpenHelpCenter,
        /// <summary>访问云空间门户</summary>
        [OperateEvent("访问云空间门户", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OpenCloudseeWeb,
        /// <summary>使用帮助</summary>
        [OperateEvent("使用帮助", currentModule = "Home", BaseType = BaseCmd.FeedBack)]
        ContactWebEvent,
        /// <summary>打开帐号中心</summary>
        [OperateEvent("打开帐号中心", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OpenUserCenterWeb
    }
}
