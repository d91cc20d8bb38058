/*
 * Holds the state of a self-update flow: which side is updating, where the package goes and the
 * URL it comes from, download progress, change-log text, an integrity hash, force and version
 * flags, pending query tasks, the check response and the current operation. The rest are
 * Visibility switches for parts of the update window, and every one of them starts Collapsed. Each
 * property writes a private field through BindableBase.SetProperty, but the task dictionary's
 * field is public. No property updates another, so moving between steps means setting the relevant
 * switches together.
 */
using SyreBex.Common.Mvvm;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SyreBex.Model
{
    /// <summary>
    /// 自升级功能数据模型
    /// </summary>
    public class SelfUpdateModel : BindableBase
    {
        /// <summary>
        /// 自升级的类型，分Client自升级和Service自升级
        /// </summary>
        private SelfCheckType _selfCheckType;
        /// <summary>
        /// SelfCheckType starts at its enum's zero value until a caller sets it.
        /// </summary>
        public SelfCheckType SelfCheckType
        {
            get { return _selfCheckType; }
            set
            {
                SetProperty(ref _selfCheckType, value);
            }
        }

        /// <summary>
        /// 升级包文件路径(下载到所保存的文件路径)
        /// </summary>
        private string _excuteFilePath;
        /// <summary>
        /// ExcuteFilePath and DownDirectory are separate strings; nothing here derives one from the
        /// other, so a caller that moves the package must update both.
        /// </summary>
        public string ExcuteFilePath
        {
            get { return _excuteFilePath; }
            set
            {
                SetProperty(ref _excuteFilePath, value);
            }
        }

        /// <summary>
        /// 升级包所放置的目录（可能和_excuteFilePath在同一目录）
        /// </summary>
        private string _downDirectory;
        public string DownDirectory
        {
            get { return _downDirectory; }
            set
            {
                SetProperty(ref _downDirectory, value);
            }
        }

        /// <summary>
        /// 进度条上限值
        /// </summary>
        private double _downloadPgMaximum;
        /// <summary>
        /// DownloadPgMaximum and DownloadProgressBarValue pair as limit and current value: with a
        /// maximum of 200 and a value of 50 the download is a quarter done. Both start at 0, so
        /// dividing value by maximum before the maximum is set gives NaN for doubles.
        /// </summary>
        public double DownloadPgMaximum
        {
            get { return _downloadPgMaximum; }
            set
            {
                SetProperty(ref _downloadPgMaximum, value);
            }
        }

        /// <summary>
        /// 进度条当前值
        /// </summary>
        private double _downloadProgressBarValue;
        public double DownloadProgressBarValue
        {
            get { return _downloadProgressBarValue; }
            set
            {
                SetProperty(ref _downloadProgressBarValue, value);
            }
        }

        /// <summary>
        /// 下载连接URL
        /// </summary>
        private string _url;
        /// <summary>
        /// Url starts null and is stored as a plain string, so no URI validation happens here.
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                SetProperty(ref _url, value);
            }
        }

        /// <summary>
        /// 更新日志文件标题（脱机自升级更新界面没有此内容，中心获取的升级文件也未返回）
        /// </summary>
        private string _updateLogTitle;
        public string UpdateLogTitle
        {
            get { return this._updateLogTitle; }
            set
            {
                SetProperty(ref _updateLogTitle, value);
            }
        }

        /// <summary>
        /// 具体的升级版本feature，是个Json格式数据
        /// </summary>
        private string _featuresDetails;
        /// <summary>
        /// FeaturesDetails keeps the JSON as raw text; nothing in this class parses or validates
        /// it.
        /// </summary>
        public string FeaturesDetails
        {
            get { return this._featuresDetails; }
            set
            {
                SetProperty(ref _featuresDetails, value);
            }
        }

        /// <summary>
        /// 升级包SHA256值，esp脱机升级使用，目的是为了检测升级包完整性
        /// 如果与在线升级一样没有此值，则不验证升级包
        /// </summary>
        private string _packageSHA256;
        /// <summary>
        /// No hash is computed or compared in this class; the value is only stored.
        /// </summary>
        public string PackageSHA256
        {
            get { return this._packageSHA256; }
            set
            {
                SetProperty(ref _packageSHA256, value);
            }
        }

        /// <summary>
        /// 是否使用常量区的版本号作为本地升级组件的版本号信息
        /// </summary>
        private bool _isUseConstVersion;
        /// <summary>
        /// IsUseConstVersion and IsForceUpate both start false.
        /// </summary>
        public bool IsUseConstVersion
        {
            get { return this._isUseConstVersion; }
            set
            {
                SetProperty(ref _isUseConstVersion, value);
            }
        }

        /// <summary>
        /// 是否强制升级
        /// </summary>
        private bool _isForceUpate;
        public bool IsForceUpate
        {
            get { return this._isForceUpate; }
            set
            {
                SetProperty(ref _isForceUpate, value);
            }
        }

        /// <summary>
        /// Client对象要查询的任务列表(Key=CMDID,Value=QueryCMDID查询中的值)
        /// </summary>
        public Dictionary<int, QueryCMDID> _queryTaskList = new Dictionary<int, QueryCMDID>();
        /// <summary>
        /// The map starts empty. Its backing field is public, so code that assigns _queryTaskList
        /// directly skips the SetProperty call this setter makes, and adding entries to the
        /// dictionary does not call this setter either.
        /// </summary>
        public Dictionary<int, QueryCMDID> QueryTaskList
        {
            get { return this._queryTaskList; }
            set
            {
                SetProperty(ref _queryTaskList, value);
            }
        }

        /// <summary>
        /// Client自升级检查更新的请求响应内容
        /// </summary>
        private string _checkNewVersionResponse;
        /// <summary>
        /// CheckNewVersionResponse holds the response as raw text and starts null.
        /// </summary>
        public string CheckNewVersionResponse
        {
            get { return this._checkNewVersionResponse; }
            set
            {
                SetProperty(ref _checkNewVersionResponse, value);
            }
        }

        /// <summary>
        /// 当前操作类型
        /// </summary>
        private CurrentOperationType _currentOperationType;
        public CurrentOperationType CurrentOperationType
        {
            get { return _currentOperationType; }
            set
            {
                SetProperty(ref _currentOperationType, value);
            }
        }

        /// <summary>
        /// 当前窗口关闭按钮Visibility
        /// </summary>
        private Visibility _closeWindowVisibility = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed, so the window offers no close button until a step shows it.
        /// </summary>
        public Visibility CloseWindowVisibility
        {
            get { return _closeWindowVisibility; }
            set
            {
                SetProperty(ref _closeWindowVisibility, value);
            }
        }

        /// <summary>
        /// 当发生网络连接操作（检测新版本、下载、升级准备），联网失败时的重试连接按钮
        /// </summary>
        private Visibility _retryNetworkVisibility = Visibility.Collapsed;
        /// <summary>
        /// A single switch serves the check, download and preparation steps, so whichever step
        /// shows it, a later step must hide it again.
        /// </summary>
        public Visibility RetryNetworkVisibility
        {
            get { return _retryNetworkVisibility; }
            set
            {
                SetProperty(ref _retryNetworkVisibility, value);
            }
        }

        /// <summary>
        /// 联网检测到新版本时，用户选择立即更新的按钮
        /// </summary>
        private Visibility _updateVisibility = Visibility.Collapsed;
        public Visibility UpdateVisibility
        {
            get { return _updateVisibility; }
            set
            {
                SetProperty(ref _updateVisibility, value);
            }
        }

        /// <summary>
        /// 显示下载进度条控制
        /// </summary>
        private Visibility _showDownloadProgress = Visibility.Collapsed;
        public Visibility ShowDownloadProgress
        {
            get { return _showDownloadProgress; }
            set
            {
                SetProperty(ref _showDownloadProgress, value);
            }
        }

        /// <summary>
        /// 显示带有图片通知控制
        /// </summary>
        private Visibility _showWithImageNotice = Visibility.Collapsed;
        public Visibility ShowWithImageNotice
        {
            get { return _showWithImageNotice; }
            set
            {
                SetProperty(ref _showWithImageNotice, value);
            }
        }

        /// <summary>
        /// 图片通知，用于客户端10.3版本
        /// </summary>
        private BitmapImage _imageNotice;
        /// <summary>
        /// ImageNotice and ShowWithImageNotice are set separately: assigning an image does not make
        /// the notice visible.
        /// </summary>
        public BitmapImage ImageNotice
        {
            get { return _imageNotice; }
            set
            {
                SetProperty(ref _imageNotice, value);
            }
        }

        /// <summary>
        /// 显示磁盘空间不足，最小值控制
        /// </summary>
        private Visibility _showHasNotEnoughDiskSpaceNotice = Visibility.Collapsed;
        public Visibility ShowHasNotEnoughDiskSpaceNotice
        {
            get { return _showHasNotEnoughDiskSpaceNotice; }
            set
            {
                SetProperty(ref _showHasNotEnoughDiskSpaceNotice, value);
            }
        }

        /// <summary>
        /// 取消下载，中心用Critical类型通知客户端升级时，不能继续使用之前的版本
        /// </summary>
        private Visibility _showCancelDownload = Visibility.Collapsed;
        public Visibility ShowCancelDownload
        {
            get { return _showCancelDownload; }
            set
            {
                SetProperty(ref _showCancelDownload, value);
            }
        }

        /// <summary>
        /// 自升级升级倒计时数据(默认5秒)
        /// </summary>
        private int _countDownNumber = 5;
        /// <summary>
        /// CountDownNumber starts at 5 and is a plain int; whatever counts it down must write each
        /// value through this property (5, 4, 3 and so on), and nothing here stops it from going
        /// below 0.
        /// </summary>
        public int CountDownNumber
        {
            get { return _countDownNumber; }
            set
            {
                SetProperty(ref _countDownNumber, value);
            }
        }

        /// <summary>
        /// 显示倒计时
        /// </summary>
        private Visibility _showCountdownNotice = Visibility.Collapsed;
        public Visibility ShowCountdownNotice
        {
            get { return _showCountdownNotice; }
            set
            {
                SetProperty(ref _showCountdownNotice, value);
            }
        }

        /// <summary>
        /// 显示现在安装
        /// </summary>
        private Visibility _showInstallNow = Visibility.Collapsed;
        /// <summary>
        /// ShowInstallNow and ShowCountdownNotice are independent switches, and nothing here
        /// prevents both from being visible at once.
        /// </summary>
        public Visibility ShowInstallNow
        {
            get { return _showInstallNow; }
            set
            {
                SetProperty(ref _showInstallNow, value);
            }
        }

        /// <summary>
        /// CurrentVersion starts as an empty string, while every other string property of this
        /// model starts null.
        /// </summary>
        private string _currentVersion = "";
        /// <summary>
        /// 当前版本
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                return this._currentVersion;
            }
            set
            {
                SetProperty(ref _currentVersion, value);
            }
        }
    }
}
