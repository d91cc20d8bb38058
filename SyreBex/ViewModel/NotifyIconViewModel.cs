/*
 * A tray-icon view model: each menu command logs the click and then does one of three things. It
 * may call a delegate the owning view assigned, call AppManager's MenuAction, or open a web
 * address through Process.Start. Delegates are plain public fields that the owner sets after
 * construction, and most handlers skip null ones through "?.Invoke". The update check runs on a
 * thread-pool thread and reports its outcome through three events. The storage and banner
 * properties start from application resources read at construction, so the view model must be
 * built after those resources are loaded.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.UpdateModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;

namespace SyreBex.ViewModel
{
    public class NotifyIconViewModel : BindableBase
    {
        #region Commond
        /// <summary>
        /// 退出命令
        /// </summary>
        public RelayCommand ExitCommand { get; set; }
        /// <summary>
        /// 登录命令
        /// </summary>
        public RelayCommand<bool> LogInOrOutCommand { get; set; }
        /// <summary>
        /// 设置命令
        /// </summary>
        public RelayCommand ShowSetUpWindowCommand { get; set; }    
        /// <summary>
        /// 传输命令
        /// </summary>
        public RelayCommand NotifyIconShowTransferWindowCommand { get; set; }
        /// <summary>
        /// 展示命令
        /// </summary>
        public RelayCommand ActiveMainWindowCommand { get; set; }
        /// <summary>
        /// 访问Portal命令
        /// </summary>
        public RelayCommand AccessPortalCommand { get; set; }
        /// <summary>
        /// 关于命令
        /// </summary>
        public RelayCommand ShowAboutWindowCommand { get; set; }
        /// <summary>
        /// 问题反馈命令
        /// </summary>
        public RelayCommand ShowProblemFeedbackCommand { get; set; }
        /// <summary>
        /// 使用指南命令
        /// </summary>
        public RelayCommand OpneHelpCommand { get; set; }
        /// <summary>
        /// 打开CloudPortal
        /// </summary>
        public RelayCommand OpneAccessPortalCommand { get; set; }
        /// <summary>
        /// 切换我的账户
        /// </summary>
        public RelayCommand ProxyMyGalvoRioAccountCommand { get; set; }
        /// <summary>
        /// 购买
        /// </summary>
        public RelayCommand PurchaseWindowCommand { get; set; }
        /// <summary>
        /// 检查更新命令
        /// </summary>
        public RelayCommand ShowUpdateWindowCommand { get; set; }

        #endregion
        #region Action
        /// <summary>
        /// 退出登录操作
        /// </summary>
        public Action<bool> LogInOrOut;
        /// <summary>
        /// 退出应用程序操作
        /// </summary>
        public Action ExitApplication;
        /// <summary>
        /// 设置窗体操作
        /// </summary>
        public Action ShowSetUpWindow;
        /// <summary>
        /// 显示传输窗体操作
        /// </summary>
        public Action ShowTransferWindow;
        /// <summary>
        /// 展示界面操作
        /// </summary>
        public Action ActiveWindow;
        /// <summary>
        /// 访问Portal
        /// </summary>
        public Action AccessPortal;
        /// <summary>
        /// 更新
        /// </summary>
        public event Action<string> UpdateNoNetConnectAction;
        /// <summary>
        /// 更新
        /// </summary>
        public event Action<UpdateParameterModel> ShowUpdateReminderEventHandler;
        /// <summary>
        /// 更新
        /// </summary>
        public event Action ShowUpToDateNoticeAction;
        /// <summary>
        /// 显示购买窗口
        /// </summary>
        public Action<string> ShowPurchaseWindowAction;

        #endregion
        #region Method
        /// <summary>
        /// 设置命令
        /// </summary>
        private void On_ShowSetUpWindow()
        {
            // With no signed-in user or an empty access token, the click goes through the general
            // OperateLog overload with "Login" and "Setting" as extra values. Otherwise the
            // basic-event log records it. Either way, the log is written before the window opens.
            if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                OperationLogManger.Instance.OperateLog(OperateBisicEventType.ClientSetting, OperateType.Click, 1, null, "Login", "Setting");
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ClientSetting, OperateType.Click, 1);
            }
            // If the owner assigned no handler, only the log entry results from the click.
            ShowSetUpWindow?.Invoke();
        }
        /// <summary>
        /// 传输命令
        /// </summary>
        private void On_ShowTransferWindow()
        {
            ShowTransferWindow?.Invoke();
        }
        /// <summary>
        /// 展示界面
        /// </summary>
        private void On_ActiveWindow()
        {
            ActiveWindow?.Invoke();
        }
        /// <summary>
        ///  访问Portal
        /// </summary>
        private void On_AccessPortal()
        {
            // The BI click record is written first, even when no AccessPortal handler is assigned.
            BiLogManager.Instance.OperateLog(UpLogType.ClickTray31_CloudPortalIcon);

            AccessPortal?.Invoke();
        }
        /// <summary>
        /// 激活已有的更新下载窗口，否则检查更新
        /// </summary>
        public void NewShowUpdateWindowByUpdateEnabled()
        {
            // ActiveUpdateDownloadWindow reporting true means an existing download window was
            // brought forward. A new server check starts only when it reports false.
            if (AppManager.Instance.MenuAction.ActiveUpdateDownloadWindow())
            {
                return;
            }
            NewShowUpdateWindow();
        }
        /// <summary>
        /// 检查更新
        /// </summary>
        public async void NewShowUpdateWindow()
        {
            // Used only as a label in the trace and BI entries below.
            string methodName = "NewShowUpdateWindow";
            // This record is written on the calling thread, before the work moves off it.
            BiLogManager.Instance.OperateLog(UpLogType.ClickTray25_UpgradeClient);
            try
            {
                // Everything inside runs on a thread-pool thread, so all three update events fire
                // there rather than on the UI thread. Subscribers that touch WPF elements must
                // marshal to the dispatcher.
                await Task.Run(() =>
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CheckForClientUpdates, OperateType.Right, 1);
                    LogHelper.WriteTraceLog(ModuleType.UpdateService, UpLogType.ClickTray25_UpgradeClient, this.GetType().Name, methodName, "[Setting CheckForUpdates]", "Start");
                    BiLogManager.Instance.OperateLog(UpLogType.TraceLog22_ProcessTrackLog, new Dictionary<string, object>() { { this.GetType().Name, "[Setting CheckForUpdates]" }, { methodName, "Start" } });
                    // This call blocks the pool thread until a result model returns. UserChecked
                    // marks the check as started by the user rather than by a timer.
                    UpdateParameterModel updateParameterModel = UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.UserChecked);
                    // If the returned model is null, this throws inside the task. The catch below
                    // then reports it as a network failure.
                    // State values not listed here raise no event at all. The user then sees
                    // nothing apart from the trace logs.
                    switch (updateParameterModel.UpdateStateType)
                    {
                        // Both connection states end in the same localized no-network text.
                        case UpdateStateTypes.CheckForUpdates_NoConnection:
                        case UpdateStateTypes.CheckForUpdates_ConnectionFailed:
                            UpdateNoNetConnectAction?.Invoke(Application.Current.FindResource("Update_Notice_NoNetwork") as string);
                            break;
                        // A newer version being found, or one already downloading, both hand the
                        // whole model to the reminder subscriber. The subscriber can read further
                        // details from it.
                        case UpdateStateTypes.CheckForUpdates_Found_Latest:
                        case UpdateStateTypes.CheckForUpdates_Downloading:
                            ShowUpdateReminderEventHandler?.Invoke(updateParameterModel);
                            break;
                        // Three different states all count as already current and show the same
                        // notice.
                        case UpdateStateTypes.CheckForUpdates_UpToDate:
                        case UpdateStateTypes.CheckForUpdates_NotNeedUpdate:
                        case UpdateStateTypes.CheckForUpdates_SameToDownLoadFile:
                            ShowUpToDateNoticeAction?.Invoke();
                            break;
                    }
                    // Event handlers run synchronously on this thread, so this closing trace is
                    // written only after they return.
                    LogHelper.WriteTraceLog(ModuleType.UpdateService, UpLogType.ClickTray25_UpgradeClient, this.GetType().Name, methodName, "[Setting CheckForUpdates]", "CheckForUpdates:Over");
                    BiLogManager.Instance.OperateLog(UpLogType.TraceLog22_ProcessTrackLog, new Dictionary<string, object>() { { methodName, "CheckForUpdates:Over" } });
                });

            }
            catch (Exception ex)
            {
                // Awaiting the task rethrows any exception from inside it here. Because the method
                // is async void, nothing propagates to the command that called it.
                LogHelper.WriteErrorLog("class:" + this.GetType().Name + "-Method:NewShowUpdateWindow-Exception:" + ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.TraceLog22_ProcessTrackLog, new Dictionary<string, object>() { { methodName, ex.Message } });
                // Any failure, whatever its cause, reaches the user as the same no-network message
                // used for a failed connection.
                UpdateNoNetConnectAction?.Invoke(Application.Current.FindResource("Update_Notice_NoNetwork") as string);
            }
        }
        /// <summary>
        /// 显示购买窗口
        /// </summary>
        void ShowPurchase()
        {
            // An empty string is passed as the argument.
            ShowPurchaseWindowAction.Invoke(string.Empty);
        }
        /// <summary>
        /// 切换账户
        /// </summary>
        private void ProxyMyGalvoRioAccount()
        {
            // Without a user id there is no account to switch. The main window is activated
            // instead and no browser is opened.
            if (ShareData.UserInfo == null || (ShareData.UserInfo != null && string.IsNullOrEmpty(ShareData.UserInfo.UserId)))
            {
                ActiveWindow?.Invoke();
                return;
            }
            var casUrl = InterfaceDescription.CASBaseUrl;

            BiLogManager.Instance.OperateLog(UpLogType.ClickTray30_SwitchMyAccountButton);

            #region 打点
            // The page switch is logged before any URL is built or opened.
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.OpenPersonalCenter, OperateType.Right
                , InterfaceDescription.CASBaseUrl + "/CAS/portal/userCenter/index.html", 1);
            #endregion

            // The user-center address carries the current language, lowercased. It is URL-encoded
            // once on the next line.
            string service = casUrl + "/AMW/portal/userCenter/index.html" + "?lang=" + (ShareData.UserPropertiesShow.Language.ToLower()) + "&reqClientType=1" + "&loginChannel=1000002";
            service = EncoderHelper.UrlEncode(service);
            // The login address is encoded and then followed by "&service=" and a second encoded
            // login address. That second address's own service parameter is the already-encoded
            // user-center address, so the user-center address ends up encoded twice.
            string login_url = EncoderHelper.UrlEncode(InterfaceDescription.CASBaseUrl + "/CAS/portal/login.html" + "?validated=true" + "&themeName=red" + "&lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1" + "&loginChannel=1000002" + "&lang=" + ShareData.UserPropertiesShow.Language.ToLower()) + "&service=" + EncoderHelper.UrlEncode(InterfaceDescription.CASBaseUrl + "/CAS/portal/login.html" + "?validated=true" + "&themeName=red" + "&lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1" + "&loginChannel=1000002" + "&lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&service=" + service);
            // The logout address carries login_url as its loginUrl parameter. Process.Start hands
            // the assembled address to the shell to open.
            System.Diagnostics.Process.Start(InterfaceDescription.CASBaseUrl + "/AMW/logout?countryCode=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1" + "&loginChannel=1000002" + "&loginUrl=" + login_url);
        }


        /// <summary>
        /// Opens the portal address directly, unlike On_AccessPortal, which defers to the owner's
        /// delegate. Both write the same BI click type.
        /// </summary>
        private void _UrlAccessPortal()
        {
            BiLogManager.Instance.OperateLog(UpLogType.ClickTray31_CloudPortalIcon);
            #region 打点
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.OpenCloudPortal, OperateType.Right, null, 1);
            #endregion
            Process.Start(InterfaceDescription.PortalUrl);
        }
        /// <summary>
        /// 打开帮助地址
        /// </summary>
        private void OpneHelpUrl()
        {

            // Here the page is opened before the switch is logged, which is the reverse of the
            // other URL handlers.
            Process.Start(InterfaceDescription.HelpAndServiceUrl + "/index.html?appId=YOUR_APP_ID");
            #region 打点
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.OpenHelpCenter, OperateType.Right, InterfaceDescription.HelpAndServiceUrl + "/index.html?appId=YOUR_APP_ID", 1);
            #endregion
        }
        /// <summary>
        /// 显示关于窗口
        /// </summary>
        private void ShowAboutWindow()
        {
            // Same split as the settings command: "Login" and "About" are attached only when there
            // is no access token.
            if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                OperationLogManger.Instance.OperateLog(OperateBisicEventType.AboutProduct, OperateType.Click, 1, null, "Login", "About");
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.AboutProduct, OperateType.Click, 1);
            }
            BiLogManager.Instance.OperateLog(UpLogType.ClickTray32_AboutIcon);
            // MenuAction owns the About window, so no delegate field is needed for it.
            AppManager.Instance.MenuAction.ShowAboutWindow();
        }
        /// <summary>
        /// 问题反馈
        /// </summary>
        private void ShowProblemFeedback()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ProblemFeedback, OperateType.Click, 1);
            BiLogManager.Instance.OperateLog(UpLogType.ClickTray34_FeedbackIcon);
            AppManager.Instance.MenuAction.ShowProblemFeedbackWindow();
        }
        /// <summary>
        /// 退出登录操作
        /// </summary>
        /// <param name="isLogOut"></param>
        private void On_LogInOrOut(bool isLogOut)
        {
            // Every click logs type 0, whether isLogOut is true or false.
            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.ClientLoginoutAct, OperateType.Click, 1, JsonConvert.SerializeObject(
                 new Dictionary<string, object>{
                {"type",0}
                }
            ));
            // An owner-supplied handler receives the flag unchanged.
            if (LogInOrOut != null)
            {
                LogInOrOut(isLogOut);
            }
            else
            {
                // With no handler, the request is recorded in ShareData.IsNotifyLogOut and the
                // main window is brought forward. Acting on the flag is left to other code.
                ShareData.IsNotifyLogOut = true;
                ActiveWindow?.Invoke();
            }
        }
        /// <summary>
        /// 退出应用程序
        /// </summary>
        private void On_ExitApplication()
        {
            // Logging happens only when an owner handler exists. Without one, the process ends at
            // once through Environment.Exit(0) and nothing is logged.
            if (ExitApplication != null)
            {
                if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
                {
                    OperationLogManger.Instance.OperateLog(OperateSpecialEventType.ClientExitAct, OperateType.Click, 1, null, "Login");
                }
                else
                {
                    // For a signed-in user, the exit event carries the Delayed flag.
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.ClientExitAct, OperateType.Click, 1, null, 0, OprTypeDelayedFlag.Delayed);
                }
                ExitApplication();
            }
            else
            {
                System.Environment.Exit(0);
            }
        }
        #endregion
        /// <summary>
        /// Snapshot of ShareData.UserInfo taken in the constructor. Later changes to ShareData are
        /// not seen unless MainUserInfo is assigned again.
        /// </summary>
        private UserInfoModel _mainUserInfo;
        /// <summary>
        /// These field initializers run when the object is constructed. A missing resource key
        /// makes FindResource throw, and construction fails with it.
        /// </summary>
        private string
            _cloudFullStr = Application.Current.FindResource("CloudStorageFull").ToString();
        private string
            _userSpaceInfo = Application.Current.FindResource("UserSpaceInfo_Title").ToString();

        private string
            _upgrade = Application.Current.FindResource("Btn_PurchaseSpace").ToString();
        /// <summary>
        /// Backing fields for the storage display, which the view binds to. This class only stores
        /// values that are assigned from outside.
        /// </summary>
        private bool _popupVisible;
        private double _progressValue;
        private long _hasUsed;
        private long _allStorage;
        private SolidColorBrush _progressbarBrush;


        /// <summary>
        /// 构造函数
        /// </summary>
        public NotifyIconViewModel()
        {
            // Command handlers are bound here. The delegates and events they call are attached by
            // the owner afterwards.
            ShowSetUpWindowCommand = new RelayCommand(On_ShowSetUpWindow);
            NotifyIconShowTransferWindowCommand = new RelayCommand(On_ShowTransferWindow);
            AccessPortalCommand = new RelayCommand(On_AccessPortal);
            ExitCommand = new RelayCommand(On_ExitApplication);
            ActiveMainWindowCommand = new RelayCommand(On_ActiveWindow);
            LogInOrOutCommand = new RelayCommand<bool>(On_LogInOrOut);
            // Assigned through the property, so the snapshot goes through SetProperty like any
            // later change.
            MainUserInfo = ShareData.UserInfo;
            OpneHelpCommand = new RelayCommand(OpneHelpUrl);
            ShowAboutWindowCommand = new RelayCommand(ShowAboutWindow);
            ShowProblemFeedbackCommand = new RelayCommand(ShowProblemFeedback);
            OpneAccessPortalCommand = new RelayCommand(_UrlAccessPortal);
            ProxyMyGalvoRioAccountCommand = new RelayCommand(ProxyMyGalvoRioAccount);
            PurchaseWindowCommand = new RelayCommand(ShowPurchase);
            ShowUpdateWindowCommand = new RelayCommand(NewShowUpdateWindowByUpdateEnabled);
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        public UserInfoModel MainUserInfo
        {
            get => _mainUserInfo;
            // Assignments go through BindableBase.SetProperty, like every other bindable property
            // here.
            set => SetProperty(ref _mainUserInfo, value);
        }

        /// <summary>
        /// 是否显示弹出框
        /// </summary>
        public bool PopupVisible
        {
            get => _popupVisible;
            set => SetProperty(ref _popupVisible, value);
        }

        /// <summary>
        /// 云服务已满
        /// </summary>
        public string CloudFullStr
        {
            get => _cloudFullStr;
            set => SetProperty(ref _cloudFullStr, value);
        }

        /// <summary>
        /// 进度条的值
        /// </summary>
        public double ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        /// <summary>
        /// 已使用空间
        /// </summary>
        public long HasUsedSpace
        {
            get => _hasUsed;
            set => SetProperty(ref _hasUsed, value);
        }

        /// <summary>
        /// 总空间大小
        /// </summary>
        public long AllStorageSpace
        {
            get => _allStorage;
            set => SetProperty(ref _allStorage, value);
        }

        /// <summary>
        /// 进度条颜色
        /// </summary>
        public SolidColorBrush ProgressbarBrush
        {
            get => _progressbarBrush;
            set => SetProperty(ref _progressbarBrush, value);
        }

        /// <summary>
        /// 用户空间信息
        /// </summary>
        public string UserSpaceInfo
        {
            get => _userSpaceInfo;
            set => SetProperty(ref _userSpaceInfo, value);
        }

        /// <summary>
        /// 升级
        /// </summary>
        public string Upgrade
        {
            get => _upgrade;
            set => SetProperty(ref _upgrade, value);
        }
    }
}
