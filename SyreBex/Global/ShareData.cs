using SyreBex.Common.Enum;
using SyreBex.Model;
using SyreBex.Model.OM;
using SyreBex.Model.UpdateModels;
using SyreBex.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace SyreBex.Global
{
    /// <summary>
    /// 全局共享数据：当前用户、用户设置、服务端下发的属性和各窗口之间的状态
    /// </summary>
    public static class ShareData
    {
        #region 用户

        private static UserInfoModel _userInfo;

        /// <summary>
        /// 当前用户。Created on first use, because the model reads the application resources.
        /// </summary>
        public static UserInfoModel UserInfo
        {
            get { return _userInfo ?? (_userInfo = new UserInfoModel()); }
            set { _userInfo = value; }
        }

        /// <summary>
        /// 用户设置，LoadUserProperties 从 UserProperties 表读入
        /// </summary>
        public static UserPropertiesShow UserPropertiesShow = new UserPropertiesShow();

        /// <summary>
        /// 其他保存在 UserProperties 表中的属性
        /// </summary>
        public static OtherUserProperties OtherUserProperties = new OtherUserProperties();

        /// <summary>
        /// 用户状态，例如 "I" 为未激活的静默用户
        /// </summary>
        public static string UserStatus = string.Empty;

        public static bool LoginSuccess;
        public static bool IsFirstLogin;
        public static bool RefreshLogin;
        public static bool IsMainwindow;
        public static bool IsNotifyLogOut;

        /// <summary>
        /// 通过电脑管家登录
        /// </summary>
        public static bool ButlerLogin;
        public static bool PCManagerIsLogin;
        public static string PCManagerUserid;

        /// <summary>
        /// 未登录时托盘的提示文字
        /// </summary>
        public static string NotLoginTrayTip;

        #endregion

        #region 服务端下发

        /// <summary>
        /// 客户端属性，服务端下发前为默认值
        /// </summary>
        public static PcclientPropertiesModel PcclientProperties = new PcclientPropertiesModel();

        /// <summary>
        /// 服务端返回的用户空间
        /// </summary>
        public static UserSpaceInfo UserSpaceFromServer = new UserSpaceInfo();

        /// <summary>
        /// 总空间和已用空间，单位 Byte
        /// </summary>
        public static long AllSpace;
        public static long UsedSpace;

        /// <summary>
        /// 当前用户适用的通知策略；没有时为 null
        /// </summary>
        public static Policies NoticeConfig;
        public static NoticeTriggerType TriggerType;
        public static bool HasShowTop;
        public static bool HasShowNotice;

        /// <summary>
        /// 出错的接口名，不为空时操作触发的通知不隐藏
        /// </summary>
        public static List<string> errorInterfaceName = new List<string>();

        /// <summary>
        /// 登录时检查到的强制升级
        /// </summary>
        public static UpdateParameterModel ForceUpdateParameterModel;

        /// <summary>
        /// 云相册版本，"v1.0" 或 "v2.0"
        /// </summary>
        public static string CloudPhotoVersion;

        #endregion

        #region 提示

        public static PromptModel LoginInPrompt;
        public static PromptModel LoginOutPrompt;
        public static PromptModel ChangeUserPrompt;

        #endregion

        #region 页面和窗口

        public static PageType CurrentPageType;

        /// <summary>
        /// 切换前的页面，切换失败时恢复
        /// </summary>
        public static PageType OriginalPageType;
        public static bool HasInit;
        public static bool MainWindowLoaded;
        public static bool LoginPortalPageLoaded;
        public static bool OpenSyncWindowLoaded;
        public static bool hasWaitingWindow;
        public static bool hasDataMigratingWindow;
        public static bool isAlbumDetailVisibility;
        public static bool isAlbumFullScreenVisibility;
        public static bool ShowSpaceMessageInHome;
        public static bool IsChangeLanguage;
        public static bool IsChangeCacheFolder;
        public static bool IsRestartDatabase;
        public static bool IsSqliteInitSuccess;
        public static bool IsNeedCheckDataMigratingState;

        /// <summary>
        /// 退出时“不再提醒”的选择，1 为不再提醒
        /// </summary>
        public static int isChooseNotRemind;

        /// <summary>
        /// 上次处理横向滚轮的时间
        /// </summary>
        public static DateTime LastTime;
        public static string CloudDiskPath;
        public static string FirstLoginRelativePath;

        #endregion

        #region 传输

        public static bool HasTransferTasks;
        public static bool IsFirstDown;

        /// <summary>
        /// 退出时取消所有后台任务
        /// </summary>
        public static CancellationTokenSource TaskCancelToken = new CancellationTokenSource();

        /// <summary>
        /// 下载写本地文件时的锁
        /// </summary>
        public static readonly object LocalFileLocker = new object();

        /// <summary>
        /// 目标路径上的云盘任务数
        /// </summary>
        public static Dictionary<string, int> CloudDiskTaskFileLock = new Dictionary<string, int>();

        /// <summary>
        /// 更新云相册文件时的锁令牌
        /// </summary>
        public static string LockToken;
        public static string CacheThumbNailFolder;

        /// <summary>
        /// Portal 下发的任务，"userid=…&amp;taskidlist=…&amp;tasktype=…"
        /// </summary>
        public static ConcurrentQueue<string> portalTaskIdQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// 待处理的 Portal 任务，重启客户端时作为参数传给新进程
        /// </summary>
        public static List<string> TaskId;
        public static string TaskType;
        public static string AcceptId;
        public static bool haveRecycle;

        #endregion

        #region 相册同步

        /// <summary>
        /// 服务端限流的时间；此后 LimitingSleepTime 秒内不同步
        /// </summary>
        public static DateTime LimitedTime = DateTime.MinValue;
        public static int LimitingSleepTime = 60;

        /// <summary>
        /// 一批上传的相册或文件数
        /// </summary>
        public static int BatchLimit = 100;

        /// <summary>
        /// 同步出错被限流的时间，MinValue 为没有
        /// </summary>
        public static DateTime ErrorLimitingTime = DateTime.MinValue;

        #endregion

        #region 同步盘和进程通信

        public static int MainPort;
        public static int SyncPort;

        /// <summary>
        /// 同步程序的调用须带上的签名
        /// </summary>
        public static string IPCSignSrc;
        public static string MacAddressEncrypt;
        public static string MacAddressEncryptHash;
        public static string PCModel;
        public static string SyncDriveSubscribeChannelId;
        public static string SyncDiskDocumentation = string.Empty;
        public static bool IsDriveSyncing;
        public static bool IsDriveTransfering;
        public static bool isRegisteredWithShell;

        #endregion

        #region UserProperties 表

        /// <summary>
        /// Reads the UserProperties table (Key, Value) into UserPropertiesShow and
        /// OtherUserProperties, for their properties tagged SqlData(IsSave = true). A key not stored
        /// yet is written with its default value, so that the callers'
        /// "Update UserProperties Set Value=... where Key=..." statements find their row.
        /// </summary>
        public static void LoadUserProperties()
        {
            var stored = new Dictionary<string, string>();
            DataTable dt = SQLiteDBHelper.Instance.ExecuteDataTable("SELECT Key, Value FROM UserProperties;");
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    stored[dr["Key"].ToString()] = dr["Value"].ToString();
                }
            }

            var userProperties = new UserPropertiesShow();
            var otherProperties = new OtherUserProperties();
            foreach (object model in new object[] { userProperties, otherProperties })
            {
                foreach (PropertyInfo property in model.GetType().GetProperties().Where(p => p.GetCustomAttribute<SqlDataAttribute>()?.IsSave == true))
                {
                    string value;
                    if (stored.TryGetValue(property.Name, out value))
                    {
                        property.SetValue(model, ParseValue(property.PropertyType, value));
                    }
                    else
                    {
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync("INSERT OR IGNORE INTO UserProperties (Key, Value) VALUES (@Key, @Value);",
                            new[] { new SQLiteParameter("@Key", property.Name), new SQLiteParameter("@Value", FormatValue(property.GetValue(model))) });
                    }
                }
            }
            UserPropertiesShow = userProperties;
            OtherUserProperties = otherProperties;
        }

        /// <summary>
        /// Stores one value of the UserProperties table (its row exists once LoadUserProperties has run).
        /// </summary>
        public static void SaveUserProperty(string key, string value)
        {
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync("UPDATE UserProperties SET Value = @Value WHERE Key = @Key;",
                new[] { new SQLiteParameter("@Value", value), new SQLiteParameter("@Key", key) });
        }

        /// <summary>
        /// A bool is stored as "1"/"0" and a time as "yyyy/MM/dd HH:mm:ss", as the callers read them.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString(@"yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A bool reads "1" and "True" (in any case) as true: the callers store it both ways.
        /// </summary>
        private static object ParseValue(Type type, string value)
        {
            if (type == typeof(bool))
            {
                return value == "1" || bool.TrueString.Equals(value, StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
