using System;
using System.IO;

namespace SyreBex.Model
{
    /// <summary>
    /// The user's settings. Properties tagged with SqlData(IsSave = true) are stored in the
    /// UserProperties table, one row per property (Key = property name, Value = text; a bool as
    /// "1"/"0"). The initializers are the values of a user with nothing stored yet.
    /// </summary>
    public class UserPropertiesShow
    {
        /// <summary>
        /// 界面语言，例如 "zh-CN"
        /// </summary>
        [SqlData(IsSave = true)]
        public string Language { get; set; } = "en-US";

        /// <summary>
        /// 是否自动登录
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsAutoLogin { get; set; }

        /// <summary>
        /// 0 until the first login has finished
        /// </summary>
        [SqlData(IsSave = true)]
        public int isFirstLogin { get; set; }

        /// <summary>
        /// 是否已弹出过自动登录窗口
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsAppearAutomaticLoginWindow { get; set; }

        /// <summary>
        /// 下载目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string DownLoadFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        /// <summary>
        /// 1 when downloads go to DownLoadFolder without asking
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsDefaultDownLoadFolder { get; set; }

        [SqlData(IsSave = true)]
        public int DownloadThreadCount { get; set; } = 3;

        [SqlData(IsSave = true)]
        public int UploadThreadCount { get; set; } = 3;

        /// <summary>
        /// 缓存目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string CacheFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreBex");

        /// <summary>
        /// 缓存文件实际所在目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string CacheFileRealFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreBex", "Cache");

        /// <summary>
        /// 更换缓存目录前的目录，删除成功后清空
        /// </summary>
        [SqlData(IsSave = true)]
        public string OriginalCacheFileRealFolder { get; set; } = string.Empty;

        /// <summary>
        /// 1 when the local cache is deleted on logout
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsDelCacheFile { get; set; }

        /// <summary>
        /// 同步盘目录，为空时首次打开同步盘时选定
        /// </summary>
        [SqlData(IsSave = true)]
        public string SyncCloudFolder { get; set; } = string.Empty;

        /// <summary>
        /// 同步盘是否打开
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsSyncSwitchOpen { get; set; }

        /// <summary>
        /// 1 until the sync switch has been opened once
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsSyncSwitchFirstOpen { get; set; } = 1;

        [SqlData(IsSave = true)]
        public bool IsSyncSwitchOnceOpen { get; set; }

        [SqlData(IsSave = true)]
        public bool IsSyncDiskTabShow { get; set; }

        /// <summary>
        /// 1 when the user chose not to be reminded of the running sync disk on exit
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsRemindLater { get; set; }

        /// <summary>
        /// 1 until the album module has been entered once
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsFirstEnterAlbum { get; set; } = 1;

        /// <summary>
        /// 0 until the cloud view has been entered once
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsFirstEnterCloudView { get; set; }

        /// <summary>
        /// 托盘显示同步盘
        /// </summary>
        [SqlData(IsSave = true)]
        public bool ShowGalvorioDriveTray { get; set; } = true;

        /// <summary>
        /// 资源管理器显示同步盘链接
        /// </summary>
        [SqlData(IsSave = true)]
        public bool ShowGalvorioDriveLink { get; set; } = true;

        /// <summary>
        /// 操作日志开关
        /// </summary>
        [SqlData(IsSave = true)]
        public int LogSwitchState { get; set; }

        /// <summary>
        /// 权益活动上次弹出的时间，空为从未弹出
        /// </summary>
        [SqlData(IsSave = true)]
        public string EquityActivitiePopupTime { get; set; } = string.Empty;

        /// <summary>
        /// 运行中的客户端版本，不保存
        /// </summary>
        public string Version { get; set; } = typeof(UserPropertiesShow).Assembly.GetName().Version.ToString();

        /// <summary>
        /// 同步目录警告窗口的提示文字，不保存
        /// </summary>
        public string WarningText { get; set; }
    }
}
