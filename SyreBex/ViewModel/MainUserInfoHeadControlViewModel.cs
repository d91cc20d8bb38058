/*
 * Backs the header area of the main window: it exposes the user info, storage-space figures and a
 * low-space warning, and turns header clicks into commands. The constructor creates empty models,
 * subscribes to "ShowSpace" messages, loads user info and space totals from ShareData, then wires
 * each command to a private handler. Space totals flow from ShareData.AllSpace and UsedSpace
 * through RefreshSpaceReturn into the spaceReturn setter, which writes them into Userspacemodel,
 * while the low-space properties read ShareData.UserSpaceFromServer on every get. Many handlers
 * record operation or BI logs and then open a browser, call AppManager, or broadcast a Messenger
 * notification for whichever component registered for it. The update check runs on a worker thread
 * and reports its outcome only through three events.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyreBex.Common.Mvvm;
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Service.OperationLog;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// MUserInfoHeadControl界面的逻辑
    /// </summary>
    public class MainUserInfoHeadControlViewModel : BindableBase
    {
        /// <summary>
        /// 界面模型
        /// </summary>
        public UserInfoModel Model { get; set; }

        /// <summary>
        /// Receives the totals pushed by the spaceReturn setter, so it must exist before
        /// spaceReturn is first assigned, which is why the constructor creates it first.
        /// </summary>
        UserSpaceModel userspacemodel;
        public UserSpaceModel Userspacemodel { get => userspacemodel; set => userspacemodel = value; }

        /// <summary>
        /// Each command below is created in the constructor and bound to a private handler; until
        /// then they are null.
        /// </summary>
        public RelayCommand OPenCloudStorageCommand { get; set; }
        //访问出动能门户
        public RelayCommand OpneAccessPortalCommand { get; set; }
        //使用帮助
        public RelayCommand OpneHelpCommand { get; set; }

        public RelayCommand LogOutCommand { get; set; }
        public RelayCommand ExitWindowCommand { get; set; }

        public RelayCommand ProxyMyGalvoRioAccountCommand { get; set; }

        public RelayCommand ShowAboutWindowCommand { get; set; }

        public RelayCommand ShowProblemFeedbackCommand { get; set; }
        /// <summary>
        /// 购买空间
        /// </summary>
        public RelayCommand PurchaseWindowCommand { get; set; }

        public RelayCommand MouseEnterCommand { get; set; }
        public RelayCommand MouseLeaveCommand { get; set; }
        public RelayCommand RefreshSpaceCommand { get; set; }
        public RelayCommand OpenMenu { get; set; }

        /// <summary>
        /// Public backing fields parsed from hex colour strings; assigning these fields directly
        /// bypasses SetProperty, so only the properties below raise change notification.
        /// </summary>
        public SolidColorBrush _mainLogoutForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));//退出登陆字体的颜色
        public SolidColorBrush _mainCloseForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));//关闭程序字体的颜色

        public bool _mainLogoutEnabled = true;//退出登陆是否可点击
        public bool _mainCloseEnabled = true;//关闭程序是否可点击

        /// <summary>
        /// These three events are raised from inside the Task.Run worker in NewShowUpdateWindow, so
        /// subscribers that touch UI elements run off the dispatcher thread.
        /// </summary>
        public event Action<string> UpdateNoNetConnectAction;
        public event Action<UpdateParameterModel> ShowUpdateReminderEventHandler;
        public event Action ShowUpToDateNoticeAction;
        public RelayCommand ShowUpdateWindowCommand { get; set; }

        /// <summary>
        /// The setter dereferences both value and Userspacemodel, so assigning null or assigning
        /// before Userspacemodel exists throws; it raises no change notification of its own and
        /// relies on Userspacemodel for display updates.
        /// </summary>
        public SpaceReturn spaceReturn
        {
            get => _spaceReturn;
            set
            {
                _spaceReturn = value;
                // usedSpace goes to UserSpace and allSpace to AllStorage; assigning a fresh
                // SpaceReturn copies its default values in.
                Userspacemodel.UserSpace = value.usedSpace;
                Userspacemodel.AllStorage = value.allSpace;
            }
        }
        private SpaceReturn _spaceReturn;

        public SolidColorBrush MainLogoutForeground
        {
            get => _mainLogoutForeground;
            set => SetProperty(ref _mainLogoutForeground, value);
        }
        public SolidColorBrush MainCloseForeground
        {
            get => _mainCloseForeground;
            set => SetProperty(ref _mainCloseForeground, value);
        }

        public bool MainLogoutEnabled
        {
            get => _mainLogoutEnabled;
            set => SetProperty(ref _mainLogoutEnabled, value);
        }
        public bool MainCloseEnabled
        {
            get => _mainCloseEnabled;
            set => SetProperty(ref _mainCloseEnabled, value);
        }

        public Visibility _cloudFullVisibility = Visibility.Collapsed;
        /// <summary>
        /// 主界面头部剩余空间不足提示控件是否可见
        /// </summary>
        public Visibility CloudFullVisibility
        {
            get
            {
                // Recomputed on every read, overwriting whatever the setter stored. Example:
                // allStorage 20971520 and usedSpace 15728640 leave 5242880, which is at most
                // 10485760 (10 × 1024 × 1024), so the result is Visible; an allStorage of 0 always
                // gives Collapsed, so an unset total never shows the warning.
                if (ShareData.UserSpaceFromServer.allStorage - ShareData.UserSpaceFromServer.usedSpace <= 10485760 && ShareData.UserSpaceFromServer.allStorage != 0)
                {
                    //否则红点显示不出来
                    _cloudFullVisibility = Visibility.Visible;
                }
                else
                {
                    _cloudFullVisibility = Visibility.Collapsed;
                }
                return _cloudFullVisibility;
            }
            // The setter's change notification makes bindings re-read the getter, which applies
            // the threshold test again.
            set => SetProperty(ref _cloudFullVisibility, value);
        }

        public string _cloudFullRedTag;
        /// <summary>
        /// 主界面空间不足红点显示
        /// </summary>
        public string CloudFullRedTag
        {
            get
            {
                // Same threshold test as CloudFullVisibility; the "Cloud" tag is what MouseEnter
                // and MouseLeave compare against, and null is returned otherwise.
                if (ShareData.UserSpaceFromServer.allStorage - ShareData.UserSpaceFromServer.usedSpace <= 10485760 && ShareData.UserSpaceFromServer.allStorage != 0)
                {
                    _cloudFullRedTag = "Cloud";
                }
                else
                {
                    _cloudFullRedTag = null;
                }
                return _cloudFullRedTag;
            }
            set => SetProperty(ref _cloudFullRedTag, value);
        }

        private bool _popupVisible;
        /// <summary>
        /// 空间不足提示框是否可见
        /// </summary>
        public bool PopupVisible
        {
            get => _popupVisible;
            set => SetProperty(ref _popupVisible, value);
        }

        double _progressValue;
        /// <summary>
        /// 主界面头部显示进度条
        /// </summary>
        public double ProgressValue
        {
            get { return _progressValue; }
            set { SetProperty(ref _progressValue, value); }
        }

        long _hasUsed;
        /// <summary>
        /// 主界面头部已使用空间
        /// </summary>
        public long HasUsedSpace
        {
            get { return _hasUsed; }
            set { SetProperty(ref _hasUsed, value); }
        }

        long _allStorage;
        /// <summary>
        /// 主界面头部实际可用空间
        /// </summary>
        public long AllStorageSpace
        {
            get { return _allStorage; }
            set { SetProperty(ref _allStorage, value); }
        }

        SolidColorBrush _progressbarBrush;
        /// <summary>
        /// 主界面进度条颜色
        /// </summary>
        public SolidColorBrush ProgressbarBrush
        {
            get { return _progressbarBrush; }
            set { SetProperty(ref _progressbarBrush, value); }
        }

        /// <summary>
        /// The order matters: Userspacemodel must be created before spaceReturn is assigned, and
        /// both before GetUserInfo refreshes the space totals.
        /// </summary>
        public MainUserInfoHeadControlViewModel()
        {
            Model = new UserInfoModel();
            Userspacemodel = new UserSpaceModel();
            spaceReturn = new SpaceReturn();

            // ShowThis is then called with the bool of every "ShowSpace" message, toggling the
            // space display.
            Messenger.Instance().Register<bool>("ShowSpace", ShowThis);

            // Replaces Model with ShareData.UserInfo and loads the current space totals.
            GetUserInfo();

            OpneAccessPortalCommand = new RelayCommand(_UrlAccessPortal);          
            OPenCloudStorageCommand = new RelayCommand(On_OPenCloudStorage);
            OpneHelpCommand = new RelayCommand(_UrlHelp);
            ExitWindowCommand = new RelayCommand(ExitWindows);
            LogOutCommand = new RelayCommand(ProxyLogOut);
            ProxyMyGalvoRioAccountCommand = new RelayCommand(ProxyMyGalvoRioAccount);
            ShowAboutWindowCommand = new RelayCommand(ShowAboutWindow);
            ShowProblemFeedbackCommand = new RelayCommand(ShowProblemFeedback);
            PurchaseWindowCommand = new RelayCommand(ShowPurchase);
            MouseEnterCommand = new RelayCommand(MouseEnter);
            MouseLeaveCommand = new RelayCommand(MouseLeave);

            RefreshSpaceCommand = new RelayCommand(RefreshSpace);
            ShowUpdateWindowCommand = new RelayCommand(NewShowUpdateWindowByUpdateEnabled);
        }

        //刷新空间大小
        private void RefreshSpace()
        {
            // The returned task is not awaited, so the method returns before the query finishes
            // and no failure is observed here.
            DataTimingCheck.QuerySpaceAsync(true, false);
        }
        /// <summary>
        /// 占位图显示
        /// </summary>
        private void MouseEnter()
        {
            // Only acts while the low-space tag is set, so hovering with enough space never opens
            // the popup.
            if (CloudFullRedTag == "Cloud")
            {
                // Passing through false before true makes the property change even if it was
                // already true, so the popup is re-triggered rather than left as an unchanged
                // value.
                PopupVisible = false;
                PopupVisible = true;
            }
        }
        /// <summary>
        /// 占位图消失
        /// </summary>
        private void MouseLeave()
        {
            if (CloudFullRedTag == "Cloud")
            {
                // Pauses the calling thread for 500 ms before hiding the popup.
                System.Threading.Thread.Sleep(500);
                PopupVisible = false;
            }
        }
        /// <summary>
        /// 获取空间
        /// </summary>
        private void RefreshSpaceReturn()
        {
            // Builds a new SpaceReturn from ShareData rather than editing the current one, so the
            // setter runs and pushes both totals into Userspacemodel.
            SpaceReturn space = new SpaceReturn();
            space.allSpace = ShareData.AllSpace;
            space.usedSpace = ShareData.UsedSpace;

            spaceReturn = space;
        }
        /// <summary>
        /// Gets UserInfo
        /// </summary>
        private void GetUserInfo()
        {
            Model = ShareData.UserInfo;
            RefreshSpaceReturn();
        }

        private void Logout()
        {
            // Clears the header to a blank user and zeroes both space totals directly on
            // Userspacemodel, without going through spaceReturn.
            Model = new UserInfoModel();
            Userspacemodel.AllStorage = 0;
            Userspacemodel.UserSpace = 0;
        }
        /// <summary>
        /// Controls MSpace MiControl
        /// </summary>
        /// <param name="isShow"></param>
        private void ShowThis(bool isShow)
        {
            if (isShow)
            {
                // Hidden, unlike Collapsed, keeps the control's layout space reserved while it is
                // not shown.
                Userspacemodel.IsShow = Visibility.Visible;
            }
            else
            {
                Userspacemodel.IsShow = Visibility.Hidden;
                // Resetting to a fresh SpaceReturn also pushes its default totals into
                // Userspacemodel, so hidden space figures do not linger.
                spaceReturn = new SpaceReturn();
            }
        }
        /// <summary>
        /// 访问出动能门户
        /// </summary>
        private void _UrlAccessPortal()
        {
            //$统计
            BiLogManager.Instance.OperateLog(UpLogType.Pro_MainWindow_MainUserInfoHead_AccessPortal);
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.OpenCloudseeWeb, OperateType.CLICK, null, 1);
            // Logging happens before the browser is opened, so a click is recorded even if
            // Process.Start fails.
            Process.Start(InterfaceDescription.PortalUrl);
        }
        //使用帮助
        private void _UrlHelp()
        {
            // The fixed appId query is appended to the help base URL; the same full URL is passed
            // to the page-switch log afterwards.
            Process.Start(InterfaceDescription.HelpAndServiceUrl + "/index.html?appId=22011");
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.ContactWebEvent, OperateType.CLICK, InterfaceDescription.HelpAndServiceUrl + "/index.html?appId=22011", 1);
        }

        private void On_OPenCloudStorage()
        {
            // Carries no data; whatever is registered for this key performs the actual opening.
            Messenger.Instance().Notify("OpenCloudStorageCommand");
        }
        /// <summary>
        /// 退出程序
        /// </summary>
        private void ExitWindows()
        {
            // The payload serializes to {"type":1}; the exit itself is left to the subscriber of
            // the notification sent next.
            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.ClickButton, OperateType.EXIT, 1, JsonConvert.SerializeObject(new Dictionary<string, object> { { "type", 1 } }), 0, OprTypeDelayedFlag.NoDelayed);
            Messenger.Instance().Notify("MainUserInfoHeaderExitCommand");
        }

        /// <summary>
        /// 代理退出登录
        /// </summary>
        private void ProxyLogOut()
        {
            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.ClickLogout, OperateType.CLICK, 1, JsonConvert.SerializeObject(new Dictionary<string, object> { { "type", 1 } }), 0, OprTypeDelayedFlag.NoDelayed);
            Messenger.Instance().Notify("MainUserInfoHeaderLogOutCommand");
        }

        /// <summary>
        /// 跳转我的华为账号
        /// </summary>
        private void ProxyMyGalvoRioAccount()
        {
            //$统计
            BiLogManager.Instance.OperateLog(UpLogType.Pro_MainWindow_MainUserInfoHead_ProxyMyGalvoRioAccount);
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.OpenUserCenterWeb, OperateType.CLICK, InterfaceDescription.CASBaseUrl + "/CAS/portal/userCenter/index.html", 1);
            // Language is lower-cased at every use, so "EN" becomes "en"; a null Language would
            // throw here before any URL is opened.
            string service = InterfaceDescription.CASBaseUrl + "/AMW/portal/userCenter/index.html?lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1&loginChannel=1000002";
            // Encoded once here; it is embedded again in the login URL below and encoded a second
            // time there.
            service = EncoderHelper.UrlEncode(service);
            //loginUrl
            string loginUrl = InterfaceDescription.CASBaseUrl + "/CAS/portal/login.html?validated=true&themeName=red&lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1&loginChannel=1000002&lang=" + ShareData.UserPropertiesShow.Language.ToLower();
            // The first part is the encoded loginUrl, while the "&service=" joiner stays unencoded
            // and so becomes its own parameter of the outer logout URL, carrying a second encoded
            // login URL that itself contains the already encoded service.
            string logoutLoginUrl = EncoderHelper.UrlEncode(loginUrl) + "&service=" + EncoderHelper.UrlEncode(InterfaceDescription.CASBaseUrl + "/CAS/portal/login.html?validated=true&themeName=red&lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1&loginChannel=1000002&lang=" + ShareData.UserPropertiesShow.Language.ToLower() + "&service=" + service);
            // Opens the logout endpoint with countryCode set to the lower-cased language and the
            // composed loginUrl chain appended.
            Process.Start(InterfaceDescription.CASBaseUrl + "/AMW/logout?countryCode=" + ShareData.UserPropertiesShow.Language.ToLower() + "&reqClientType=1&loginChannel=1000002&loginUrl=" + logoutLoginUrl);
        }
        /// <summary>
        /// 如果刷新失败将回复为之前的数据
        /// </summary>
        private async void RefreshUserSpace()
        {
            // The loading indicator replaces the space figures while the query runs.
            try
            {
                Userspacemodel.ShowLoading = Visibility.Visible;
                Userspacemodel.ShowUserSpace = Visibility.Collapsed;

                // Unlike RefreshSpace, this call is awaited with both flags true, so the finally
                // block runs only after the query ends.
                await DataTimingCheck.QuerySpaceAsync(true, true);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
            finally
            {
                // Runs on success and failure alike: it reloads totals from ShareData, so after a
                // failed query the previous figures are shown again, and restores the normal
                // display.
                RefreshSpaceReturn();
                Userspacemodel.ShowLoading = Visibility.Collapsed;
                Userspacemodel.ShowUserSpace = Visibility.Visible;
            }
        }

        private void ShowAboutWindow()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CLICK_ABOUT, OperateType.CLICK, 1);
            BiLogManager.Instance.OperateLog(UpLogType.Pro_MainWindow_MainUserInfoHead_AboutWindow);
            // Logging happens first; the window itself is handled by AppManager's menu actions.
            AppManager.Instance.MenuAction.ShowAboutWindow();
        }

        private void ShowProblemFeedback()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CLICK_FEEDBACK, OperateType.CLICK, 1);
            BiLogManager.Instance.OperateLog(UpLogType.Pro_MainWindow_MainUserInfoHead_ProblemWindow);
            AppManager.Instance.MenuAction.ShowProblemFeedbackWindow();
        }
        /// <summary>
        /// 购买空间
        /// </summary>
        private void ShowPurchase()
        {
            // Opens the purchase window through the application object with an empty string
            // argument.
            AppManager.Instance.App.ShowPurchaseSpaceWindow("");
        }
        /// <summary>
        /// 检查更新
        /// </summary>
        public void NewShowUpdateWindowByUpdateEnabled()
        {
            // When this returns true, no new check is started.
            if (AppManager.Instance.MenuAction.ActiveUpdateDownloadWindow() == true)
            {
                //存在更新窗口 激活窗口
                return;
            }
            NewShowUpdateWindow();
        }
        /// <summary>
        /// async void, so callers cannot await it; exceptions thrown inside the worker, including
        /// from event subscribers, are rethrown at the await and handled by the catch below.
        /// </summary>
        public async void NewShowUpdateWindow()
        {
            string methodName = "NewShowUpdateWindow";
            BiLogManager.Instance.OperateLog(UpLogType.UpdataLog);
            try
            {
                // The whole check, including its blocking RequestCheckUpgrade call and the event
                // raising, runs on a thread-pool thread.
                await Task.Run(() =>
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CHECK_FOR_UPDATE, OperateType.CLICK, 1);
                    LogHelper.WriteTraceLog(ModuleType.ModuleMainWdinow, UpLogType.UpdataLog, GetType().Name, methodName, "[Setting CheckForUpdates]", "Start");
                    BiLogManager.Instance.OperateLog(UpLogType.ExceptionLog, new Dictionary<string, object>() { { GetType().Name, "[Setting CheckForUpdates]" }, { methodName, "Start" } });
                    //获取更新升级对象
                    UpdateParameterModel model = UpdateSoftwareManager.Instance.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Manualcheck);
                    {
                        // Groups the states into three outcomes: no network, an update reminder
                        // carrying the model, or an up-to-date notice; any state not listed raises
                        // no event, and a null model throws into the catch.
                        switch (model.UpdateStateType)
                        {
                            case UpdateStateTypes.CheckError:
                            case UpdateStateTypes.Timeout:
                                UpdateNoNetConnectAction?.Invoke(Application.Current.FindResource("Update_Notice_NoNetwork") as string);
                                break;
                            case UpdateStateTypes.HasNewer:
                            case UpdateStateTypes.UserIgnore:
                                ShowUpdateReminderEventHandler?.Invoke(model);
                                break;
                            case UpdateStateTypes.BetterMust:
                            case UpdateStateTypes.UserIngnore:
                            case UpdateStateTypes.NoNewer:
                                ShowUpToDateNoticeAction?.Invoke();
                                break;
                        }
                    }
                    LogHelper.WriteTraceLog(ModuleType.ModuleMainWdinow, UpLogType.UpdataLog, GetType().Name, methodName, "[Setting CheckForUpdates]", "CheckForUpdates:Over");
                    BiLogManager.Instance.OperateLog(UpLogType.ExceptionLog, new Dictionary<string, object>() { { methodName, "CheckForUpdates:Over" } });
                });
            }
            catch (Exception e)
            {
                // Only the exception message is logged, then the user gets the same no-network
                // notice as for CheckError and Timeout.
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:NewShowUpdateWindow-Exception:" + e.Message);
                BiLogManager.Instance.OperateLog(UpLogType.ExceptionLog, new Dictionary<string, object>() { { methodName, e.Message } });
                UpdateNoNetConnectAction?.Invoke(Application.Current.FindResource("Update_Notice_NoNetwork") as string);
            }
        }
    }
}
