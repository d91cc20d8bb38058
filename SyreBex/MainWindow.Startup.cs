/*
 * Runs the main window's startup once it has loaded. The Loaded handler starts a background login
 * sequence that it does not wait for, may launch the sync helper process, attaches size, location
 * and portal-frame handlers, and then logs a navigation entry. LoginInit reads client properties
 * into shared state, registers the device, fetches the user's profile through GetUserInfo and
 * pushes the results to the sync client over IPC; GetUserInfo serialises its runs with lock_object
 * and hands view-model updates to the UI thread. Other members decide whether the promotional
 * window may open, offer and detect a desktop shortcut tracked by the NoticeCreateLink setting,
 * and carry the IApp and IPopupOperate calls that other modules use to log out, exit or open
 * popups. ShareData is read and written by both background threads and the UI thread.
 */
using CefSharp.WinForms;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Controls;
using SyreBex.Controls.Converters;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.Interface;
using SyreBex.Service.SyncCommunicate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SyreBex.Global;
using SyreBex.Service.Static;
using WshShortcut = IWshRuntimeLibrary.WshShortcut;
using SyreBex.Model.Business;
using SyreBex.Model.ServiceModel;
using FileInfo = System.IO.FileInfo;
using SyreBex.Service.OperationLog;
namespace SyreBex
{
    public partial class MainWindow : IApp, IPopupOperate, IUpgrade
    {
        /// <summary>
        /// LoginInit starts on a thread-pool task, so everything below runs alongside it.
        /// ShareData.HasInit is set by LoginInit, not by this handler.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(LoginInit);
            // Only qualifying OS versions turn the sync-disk tab on, and nothing here turns it
            // off.
            if (OSHelper.IsQualifiedOsVersion())
            {
                ShareData.UserPropertiesShow.IsSyncDiskTabShow = true;
            }
            // The sync helper starts only on a first login while the sync switch is open.
            if (ShareData.UserPropertiesShow.isFirstLogin == 1 && ShareData.UserPropertiesShow.IsSyncSwitchOpen)
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string syncPath = string.Format("{0}\\{1}.exe", baseDirectory, "SyncFile");
                try
                {
                    // Invoke runs the launch before returning, so this catch logs exceptions
                    // thrown inside it.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Only FullName is used, which turns the built executable path into an
                        // absolute one.
                        var syncExe = new DirectoryInfo(syncPath);
                        string syncFolder = ShareData.UserPropertiesShow.SyncCloudFolder;
                        // The sync folder goes to the helper as its only command-line argument,
                        // after conversion by FileHelper.GetUtf8.
                        Process.Start(syncExe.FullName, FileHelper.GetUtf8(syncFolder));
                        // The monitor is given the same folder as its root before its timer is set
                        // up.
                        MonitorHelper.Instance.SetSyncRoot(ShareData.UserPropertiesShow.SyncCloudFolder);
                        MonitorHelper.Instance.InitTimer();
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
            // Unsubscribing keeps this setup from running a second time if WPF raises Loaded
            // again, for example when the window is reattached.
            Loaded -= BaseWindow_Loaded;
            // The size and location handlers are attached only now, so layout changes during the
            // first load never reach them.
            SizeChanged += MainWindow_SizeChanged;
            LocationChanged += MainWindow_LocationChanged;
            ResizeMode = ResizeMode.CanResize;
            // Removing the handler before adding it keeps Portal_FrameLoadEndAction from being
            // subscribed twice.
            portal.FrameLoadEndAction -= Portal_FrameLoadEndAction;
            portal.FrameLoadEndAction += Portal_FrameLoadEndAction;
            // The application dispatcher is registered with DispatcherHelper before LoginSuccessed
            // runs.
            DispatcherHelper.InitDispatcher(Application.Current.Dispatcher);
            LoginSuccessed();
            LogHelper.WriteEndTraceLog(ModuleType.All, UpLogType.UP0001, GetType().Name, "BaseWindow_Loaded", "MainWindow Load End");
            // The stored OOBELog entry chooses what is logged. A non-empty byte array gives
            // SelectSkipButton with IsAutoLogin 1, while null or an empty array gives
            // SelectNextButton with IsAutoLogin 0.
            var hasRead = (ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.OOBELog) as byte[]);
            bool onlyRead = false;
            var operType = OperateType.SelectNextButton;
            if (hasRead != null && hasRead.Length != 0)
            {
                operType = OperateType.SelectSkipButton;
                onlyRead = true;
            }
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Navigation, operType, 1,
                OperationLogManger.GetExtend(new KeyValuePair<string, object>("lang", ShareData.UserPropertiesShow.Language),
                    new KeyValuePair<string, object>("IsAutoLogin", Convert.ToInt32(onlyRead))));
            // This flag is set last, so code that checks MainWindowLoaded sees true only after all
            // of the setup above.
            ShareData.MainWindowLoaded = true;
        }
        /// <summary>
        /// Runs on a background task started by BaseWindow_Loaded. An exception at any step is
        /// logged and skips every later step, so HasInit, device registration and the user-status
        /// push may never happen.
        /// </summary>
        private void LoginInit()
        {
            try
            {
                #region 获取pcclient接口属性
                GetPcclientProperties.GetProperties();
                // The HMAC keys must be copied after GetProperties has filled PcclientProperties.
                ShareData.UserInfo.G_HMAC_MK1_KEY = ShareData.PcclientProperties.G_HMAC_MK1_KEY;
                ShareData.UserInfo.G_HMAC_MK2_KEY = ShareData.PcclientProperties.G_HMAC_MK2_KEY;
                //发送公钥给syncclient
                IPCClient.GetInstance().PushMessageCommand(9, ShareData.PcclientProperties.RSAPublicKey);
                #endregion
                // HasInit turns true once properties are loaded and the key is pushed, before
                // device registration starts.
                ShareData.HasInit = true;
                // Invoke blocks this background thread until the UI thread has updated the
                // capacity panel.
                Dispatcher.Invoke(() =>
                {
                    var vm = DataContext as MainWindowViewModel;
                    var model = vm.MainWindowIndexControlViewModel.CapacityUsageModel;
                    // The gradient flag is true exactly when FullStatus is Visible; the panel is
                    // then shown and its loading indicator hidden.
                    mainModulesUI.ChangeGradientStopColor(model.FullStatus == Visibility.Visible ? true : false);
                    model.Visibility = Visibility.Visible;
                    model.ShowLoading = Visibility.Collapsed;
                });
                //登录
                LogHelper.WriteBeginTraceLog(ModuleType.All, UpLogType.UP0001, GetType().Name, "ContinueLoginOperation", "UserDeviceRegister");
                BiLogManager.Instance.OperateLog(UpLogType.UP0001, new Dictionary<string, object>() { { "ContinueLoginOperation", "UserDeviceRegister" } });
                // Device registration runs before the last-operation devices and the user info are
                // fetched.
                LoginErrorCode loginres = LoginOperation.Instance.UserDeviceRegister();
                _viewModel.GetLastOperationDevices();
                GetUserInfo();
                LogHelper.WriteEndTraceLog(ModuleType.All, UpLogType.UP0001, GetType().Name, "ContinueLoginOperation", "GetGOpenUser");
                BiLogManager.Instance.OperateLog(UpLogType.UP0001, new Dictionary<string, object>() { { "ContinueLoginOperation", "GetGOpenUser" } });
                //userInfo
                IPCClient.GetInstance().PushMessageCommand(10086, ShareData.UserStatus);
                // The notice status is refreshed last, after the user status has been pushed.
                SetNotice.RefaceStatus();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// The retry runs GetUserInfo on a new background thread so the network call does not block
        /// the UI thread. IsBackground keeps this thread from holding the process open at exit.
        /// </summary>
        private void MainWindowIndexControlViewModel_RetryGetUserInfo()
        {
            new Thread(() =>
            {
                GetUserInfo();
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// Called from LoginInit and from the retry handler. lock_object keeps two runs from
        /// interleaving their writes to ShareData.UserInfo and their IPC pushes. The network fetch
        /// and the image download run on the calling thread; only the view-model and display fields
        /// are set inside Dispatcher.Invoke.
        /// </summary>
        private void GetUserInfo()
        {
            LogHelper.WriteBeginTraceLog(ModuleType.All, UpLogType.UP0001, GetType().Name, "ContinueLoginOperation", "GetGOpenUser");
            //获取用户头像信息接口
            lock (lock_object)
            {
                // A null result takes the else branch, which clears UserName and shows the retry
                // control.
                GOpenUser userInfo = UIDInterface.GetUserInfo(ShareData.UserInfo.AT);
                if (userInfo != null)//PC客户端登录成功后调用
                {
                    if (!String.IsNullOrEmpty(userInfo.displayName))
                    {
                        ShareData.UserInfo.UserNameTransfer = userInfo.displayName;
                        LogHelper.WriteDebugLog("[MainWindow::GetUserInfo]UserName=" + ShareData.UserInfo.UserNameTransfer);
                    }
                    if (!String.IsNullOrEmpty(userInfo.headPictureURL))
                    {
                        ShareData.UserInfo.UserHeadImagePath = userInfo.headPictureURL;
                        LogHelper.WriteDebugLog("[MainWindow::GetUserInfo]UserHeadUrl=" + ShareData.UserInfo.UserHeadImagePath);
                    }
                    BitmapImage image = null;
                    // The head image is downloaded only for an absolute, well-formed URI.
                    // Otherwise image stays null, and the UI step below sets neither HeadImg nor
                    // BackgroundImage.
                    if (Uri.IsWellFormedUriString(userInfo.headPictureURL, UriKind.Absolute))
                    {
                        image = LoginOperation.Instance.GetCutHeadImage(new Uri(userInfo.headPictureURL));
                    }
                    Dispatcher.Invoke(new Action(() =>
                    {
                        (DataContext as MainWindowViewModel).MainWindowIndexControlViewModel.LoadingVisibility = Visibility.Collapsed;
                        _viewModel.MainWindowIndexControlViewModel.UserInfoRetry = Visibility.Collapsed;
                        if (Uri.IsWellFormedUriString(userInfo.headPictureURL, UriKind.Absolute))
                        {
                            ShareData.UserInfo.HeadImg = new Uri(userInfo.headPictureURL);
                            // The background is cut from the downloaded head image by
                            // HeadImageCutConverter, with 300 and 656 passed as its arguments.
                            ShareData.UserInfo.BackgroundImage = HeadImageCutConverter.Instance.CutImage(image, 300, 656);
                            if (!String.IsNullOrEmpty(userInfo.headPictureURL))
                            {
                                ShareData.UserInfo.UserHeadImagePath = userInfo.headPictureURL;
                                LogHelper.WriteDebugLog("[MainWindow::GetUserInfo::Action]UserHeadUrl=" + ShareData.UserInfo.UserHeadImagePath);
                            }
                        }
                        // Unlike the earlier check, an empty but non-null displayName still
                        // overwrites UserName and UserNameTransfer here.
                        if (userInfo.displayName != null)
                        {
                            ShareData.UserInfo.UserName = userInfo.displayName;
                            ShareData.UserInfo.UserNameTransfer = userInfo.displayName;
                            LogHelper.WriteDebugLog("[MainWindow::GetUserInfo::Action]UserName=" + ShareData.UserInfo.UserNameTransfer);
                        }
                    }));
                    // Invoke has returned by now, so the brand is stored and pushed only after the
                    // UI update has finished.
                    ShareData.UserInfo.Account_brand_id = userInfo.accountBrand;
                    LogHelper.WriteDebugLog("accountBrand:" + ShareData.UserInfo.Account_brand_id);
                    IPCClient.GetInstance().PushMessageCommand(IPCConstant.EventType.set_Account_brand, ShareData.UserInfo.Account_brand_id);
                }
                else
                {
                    // On failure UserName is cleared, but UserNameTransfer and UserHeadImagePath
                    // keep their values from any earlier run.
                    ShareData.UserInfo.UserName = string.Empty;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        (DataContext as MainWindowViewModel).MainWindowIndexControlViewModel.LoadingVisibility = Visibility.Collapsed;
                        _viewModel.MainWindowIndexControlViewModel.UserInfoRetry = Visibility.Visible;
                    }));
                }
                // These pushes run on both branches, so on failure the sync client gets whatever
                // name and head URL an earlier run left.
                LogHelper.WriteDebugLog("[MainWindow::GetUserInfo] push UserHeadUrl and UserName, UserName=" + ShareData.UserInfo.UserNameTransfer
               + "UserHeadUrl=" + ShareData.UserInfo.UserHeadImagePath);
                IPCClient.GetInstance().PushMessageCommand(IPCConstant.EventType.set_UserName, ShareData.UserInfo.UserNameTransfer);
                IPCClient.GetInstance().PushMessageCommand(IPCConstant.EventType.set_UserHeadUrl, ShareData.UserInfo.UserHeadImagePath);
            }
        }
        /// <summary>
        /// Modal and owned by this window; the call returns only when the dialog closes.
        /// </summary>
        private void ShowAutomaticLoginWindow()
        {
            var window = new AutomaticLoginWindow();
            window.Owner = this;
            window.ShowDialog();
        }
        /// <summary>
        /// Modal and owned by this window, like the automatic-login dialog.
        /// </summary>
        private void ShowPCAdvertisementWindow()
        {
            var pcad = new PCAdvertisement();
            pcad.Owner = this;
            pcad.ShowDialog();
        }
        /// <summary>
        /// Returns true only when every check passes, in this order: the activity switch, the
        /// optional BIOS filter, the activity time window, the package and order checks, then the
        /// popup interval. Any exception, including from the HTTP requests or date parsing, gives
        /// false.
        /// </summary>
        private bool CanShowPCAdvertisementWindow()
        {
            try
            {
                if (ShareData.PcclientProperties.EquityActivitiesSwitch != 1)
                    return false;
                // When this switch is 1, only machines whose BIOS manufacturer contains "galvorio"
                // (case-insensitive) may show the promotion.
                if (ShareData.PcclientProperties.PCADGalvorioDeviceSwitch == 1)
                {
                    var res = OSHelper.GetBiosManufacturer();
                    if (!res.ToLower().Contains("galvorio"))
                    {
                        return false;
                    }
                }
                // Both bounds must be non-empty, or the result is false. The current time must lie
                // strictly between them, so a time equal to either bound counts as outside.
                if (ShareData.PcclientProperties.EquityActivitiesBeginTime != "" && ShareData.PcclientProperties.EquityActivitiesEndTime != "")
                {
                    DateTime nowDate = DateTime.Now;
                    DateTime beginDate = Convert.ToDateTime(ShareData.PcclientProperties.EquityActivitiesBeginTime);
                    DateTime endDate = Convert.ToDateTime(ShareData.PcclientProperties.EquityActivitiesEndTime);
                    if (nowDate <= beginDate || nowDate >= endDate)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                //先查询权益包,有2T权益包不显示，显示过则一个月内不在显示
                UserPackageResponse pakresp = PCInterfaceFactory.Instance.HttpRequest<UserPackageResponse>(BusinessType.GETUSERPACKAGE, new UserPackageRequest
                {
                    clientVer = "1"
                }, "POST", null);
                //查询订单
                QueryOrderPageResponse orderresp = PCInterfaceFactory.Instance.HttpRequest<QueryOrderPageResponse>(BusinessType.QUERYORDERHISTORY, new QueryOrderPageRequest(), "POST", null);
                long capacity = pakresp.effectivePackage.capacity;
                // An effective package with exactly this capacity value blocks the popup.
                if (capacity == 2199023255552)
                {
                    return false;
                }
                // An order with that same capacity and an orderType of 6 or 8 also blocks the
                // popup.
                foreach (var item in orderresp.Orders)
                {
                    long orderCapacity = item.capacity;
                    int orderType = item.orderType;
                    if (orderCapacity == 2199023255552 && (orderType == 6 || orderType == 8))
                    {
                        return false;
                    }
                }
                // PCADVisibility is set before the interval check, so the entry can become visible
                // even when this method returns false.
                _viewModel.PCADVisibility = Visibility.Visible;
                // An empty popup time skips the interval check. Otherwise fewer than 2592000
                // seconds (30 days) since the last popup gives false; for example, 29 days gives
                // 2505600 seconds and returns false.
                if (ShareData.UserPropertiesShow.EquityActivitiePopupTime != "")
                {
                    DateTime nowDate = DateTime.Now;
                    DateTime lastPopupDate = TimeHelper.ConvertStringToDateTime(ShareData.UserPropertiesShow.EquityActivitiePopupTime);
                    TimeSpan ts = nowDate - lastPopupDate;
                    double seconds = ts.TotalSeconds;
                    if (seconds < 2592000)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("CanShowPCAdvertisementWindow" + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Asks whether to put a shortcut on the current user's desktop. OK creates it and writes
        /// NoticeCreateLink=0. Cancel writes that value only when "do not remind" was chosen.
        /// Either way, the automatic-login check at the end still runs.
        /// </summary>
        private void CreateLink()
        {
            var msgboxresult = MessageBoxHelper.ShowWithCheckBox(this, FindResource("CreateShortcut_Message").ToString(), FindResource("Prompt_Title").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.None,
                    FindResource("CreateShortcut_Ok").ToString(), FindResource("DataGrid_Column_Cancel").ToString(), Visibility.Visible, Visibility.Visible, false, MessageBoxStyle.Normal, true, true);
            if (msgboxresult == MessageBoxResult.OK)
            {
                try
                {
                    string linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), FindResource("AppLinkName").ToString() + ".lnk");
                    // The shortcut targets this running executable and uses its folder as the
                    // working directory and the executable itself as the icon.
                    string exePath = Process.GetCurrentProcess().MainModule.FileName;
                    IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShell();
                    IWshRuntimeLibrary.WshShortcut link = (IWshRuntimeLibrary.WshShortcut)shell.CreateShortcut(linkPath);
                    link.TargetPath = exePath;
                    link.Arguments = "";
                    link.Description = FindResource("AppLinkName").ToString();
                    link.WorkingDirectory = Path.GetDirectoryName(exePath);
                    link.IconLocation = exePath;
                    link.WindowStyle = 1;
                    link.Save();
                    IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
                    // With the value 0, ChecklinkExist returns true from then on, so the prompt is
                    // not offered again.
                    iniFileHelper.IniWriteValue("Setting", "NoticeCreateLink", "0");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }
            else
            {
                if (ShareData.isChooseNotRemind == 1)
                {
                    IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
                    iniFileHelper.IniWriteValue("Setting", "NoticeCreateLink", "0");
                }
            }
            // The automatic-login window opens only when auto login is off, this is not a butler
            // login, and the window has not appeared before.
            if (!ShareData.UserPropertiesShow.IsAutoLogin && !ShareData.ButlerLogin && !ShareData.UserPropertiesShow.IsAppearAutomaticLoginWindow)
            {
                ShowAutomaticLoginWindow();
            }
        }
        /// <summary>
        /// Returns true, meaning nothing is needed, when NoticeCreateLink is anything but "1",
        /// including missing. With "1" it checks the common desktop and then the user desktop,
        /// looking for the named link or any .lnk whose target is this executable. It returns false
        /// only when neither desktop has one.
        /// </summary>
        private bool ChecklinkExist()
        {
            IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
            string value = iniFileHelper.IniReadValue("Setting", "NoticeCreateLink");
            if (value != "1") return true;
            string commonDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
            string linkPath = System.IO.Path.Combine(commonDesktopPath, FindResource("AppLinkName").ToString() + ".lnk");
            if (!File.Exists(linkPath))
            {
                string exePath = Process.GetCurrentProcess().MainModule.FileName;
                IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShell();
                // Each .lnk file is opened through WshShell so that its TargetPath can be compared
                // exactly with this executable's path.
                foreach (string s in System.IO.Directory.GetFiles(commonDesktopPath, "*.lnk"))
                {
                    IWshRuntimeLibrary.WshShortcut link = (IWshRuntimeLibrary.WshShortcut)shell.CreateShortcut(s);
                    if (link.TargetPath == exePath)
                    {
                        return true;
                    }
                }
            }
            else
                return true;
            string desktopLinkPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), FindResource("AppLinkName").ToString() + ".lnk");
            if (!File.Exists(desktopLinkPath))
            {
                string exePath = Process.GetCurrentProcess().MainModule.FileName;
                IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShell();
                foreach (string s in System.IO.Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "*.lnk"))
                {
                    IWshRuntimeLibrary.WshShortcut link = (IWshRuntimeLibrary.WshShortcut)shell.CreateShortcut(s);
                    if (link.TargetPath == exePath)
                    {
                        return true;
                    }
                }
            }
            else
                return true;
            return false;
        }
        private void BaseWindow_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The context menu is suppressed for any source element without a BindingGroup, and
            // for content elements such as a hyperlink or a text run.
            if ((e.OriginalSource as FrameworkElement)?.BindingGroup == null)
            {
                e.Handled = true;
            }
        }
        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            // Closing the main window runs SingleInstance<App>.Cleanup.
            SingleInstance<App>.Cleanup();
        }
        private void _viewModel_ShowTransferWindowAction()
        {
            // The basic log entry is written before the transfer window is activated, and the
            // module-switch entry after it.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TrafficMove, OperateType.SelectNextButton,1);

            App.ActiveTransferWindow();

            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.SwitchDisk, OperateType.SelectNextButton, null, 1);
        }
        void _viewModel_ShowSetupWindowAction()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ToSetting, OperateType.SelectNextButton, 1);

            App.notificationWindow.ShowSetUpWindow();
        }
        private void TransferCompletePCCall(PCCallPortalEventArgs args)
        {
            // BeginInvoke queues the portal call on the UI thread without waiting, so the caller
            // returns at once from any thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.PortalViewModel.PCCallPortal(args.ModuleType, args.MethodName, args.ArrParams);
            }));
        }
        private void btnLoad_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.portal.Refresh(tbUrl.Text);
        }
        public void LoadLanguage(string language)
        {
            App.LoadLanguage(language);
        }
        private void btnVideo_Click(object sender, RoutedEventArgs e)
        {
        }
        public void Logout()
        {
            // Like Exit, this queues the work on the UI thread and returns before the work runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.On_LogInOrOut(true);
            }));
        }
        public void Exit()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ExitApplication();
            }));
        }
        /// <summary>
        /// Returns _popup, which only the loading and tips cases assign. Every other case returns
        /// whatever _popup held before, possibly null. The windows created here are not shown by
        /// this method.
        /// </summary>
        public Window CreatePopup(PopupType.PopupEnum popupType, params object[] param)
        {
            switch (popupType)
            {
                case PopupType.PopupEnum.ExportVcf_Loading:
                case PopupType.PopupEnum.LoadingBox:
                    _popup = new LoadingBoxWindow { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    (_popup as LoadingBoxWindow).Title = FindResource("Export_Going").ToString();
                    break;
                case PopupType.PopupEnum.TipsWindow:
                    _popup = new TipsWindow { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    (_popup.DataContext as TipsViewModel).AllString = (Application.Current.FindResource("ExportContact_Sucess").ToString() + Application.Current.FindResource("Export_Sucess_End").ToString());
                    (_popup.DataContext as TipsViewModel).LinkString = Application.Current.FindResource("Export_Sucess_End").ToString();
                    (_popup.DataContext as TipsViewModel).FilePath = (param[0].ToString());
                    // The TipsWindow case needs param[0] to be an existing file path, because that
                    // file's size is logged.
                    BiLogManager.Instance.OperateLog(UpLogType.UP3115, new Dictionary<string, object>() { { "size", new FileInfo(param[0].ToString()).Length.ToString() } });
                    break;
                case PopupType.PopupEnum.TipsFailWindow:
                    _popup = new TipsWindow { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    (_popup.DataContext as TipsViewModel).AllString = (Application.Current.FindResource("ExportContact_Failed").ToString() + Application.Current.FindResource("Export_Failed_End").ToString());
                    break;
                case PopupType.PopupEnum.RetryLoadNotice:
                    // The retry notice is posted from a task to the UI thread, so CreatePopup
                    // returns at once. param[0] is a resource key for the message. A hidden window
                    // is brought forward first, and OK restarts the client through
                    // MainLogOutRestartClientAsync(false).
                    Task.Factory.StartNew(() =>
                    {
                        // Because the lambda is async, Invoke returns once it reaches its first
                        // await.
                        Dispatcher.Invoke(async () =>
                        {
                            if (Visibility == Visibility.Hidden)
                            {
                                App.ActiveWindow(true);
                            }

                            var ret = MessageBoxHelper.MessageError(this, FindResource(param[0] + string.Empty).ToString(), FindResource("FullPrompt_Btn").ToString(), string.Empty, Visibility.Collapsed, Visibility.Collapsed, true);
                            if (ret == MessageBoxResult.OK)
                            {
                                await MainLogOutRestartClientAsync(false);
                            }
                        });
                    });
                    break;
                case PopupType.PopupEnum.NetSkipNotice:
                    // IsModuleCanClick is set back to true before the error message is shown.
                    _viewModel.MainWindowIndexControlViewModel.IsModuleCanClick =true;
                    PopupDialogHelper.MessageError(this, FindResource("NetSkipErrorNotice") as String);
                    break;
                case PopupType.PopupEnum.CloudSpace:
                    // This dialog is owned by App.Current.MainWindow and is modal, so CreatePopup
                    // waits here until it closes.
                    var window = new CloudSpaceManagementWindow() { Owner = App.Current.MainWindow };
                    window.ShowDialog();
                    break;
                case PopupType.PopupEnum.PurchaseSpace:
                    ShowPurchaseSpaceWindow(""); 
                    break;
                default:
                    break;
            }
            return _popup;
        }
        public void ClosePopup()
        {
            // Only the last window stored in _popup is closed, and _popup keeps its reference
            // afterwards.
            if (_popup != null)
            {
                _popup.Close();
            }
        }
    }
}
