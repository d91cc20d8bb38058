/*
 * Runs the silent auto-login window. Once the embedded browser reports it is initialized, the view
 * model's login is started on the UI thread. LoginClose then runs the post-login setup and closes
 * the window: it starts the IPC server, tries SDK login, saves the PC model, launches the sync
 * process, fetches user info and pushes name, avatar and brand over IPC. It also picks between the
 * tray and a new MainWindow, reads the user status and checks for updates. ShowErrorMessage is the
 * other exit: it shows a tray message, makes the notification window the main window and closes
 * this one.
 */
using SyreBex.Model;
using SyreBex.Model.Basic;
using SyreBex.Model.UpdateModels;
using SyreBex.ViewModel;
using System.Windows;
using SyreBex.Interface;
using SyreBex.Utils.Helpers;
using SyreBex.Service;
using SyreBex.Service.Static;
using System;
using SyreBex.Global;
using System.Windows.Forms;
using SyreBex.Common.Enum;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using SyreBex.Service.SyncCommunicate;
using SyreBex.WebBrowser;
using SyreBex.Utils;
using SyreBex.Update;

namespace SyreBex
{
    // <summary>
    // AutoLogin.xaml 的交互逻辑
    // </summary>
    public partial class AutoLoginWindow : Window, ILoginClose, IAutoLoginOperation
    {
        /// <summary>
        /// Created with the window, so the XAML binding and the browser callback share one
        /// instance.
        /// </summary>
        AtuoLoginViewModel _viewModel = new AtuoLoginViewModel();

        public AutoLoginWindow()
        {
            Loaded += AutoLoginWindow_Loaded;
            InitializeComponent();
            DataContext = _viewModel;
            autoLogin.WebBrowserInitialized += AutoLogin_WebBrowserInitialized;
        }

        private void AutoLogin_WebBrowserInitialized()
        {
            // Invoke runs synchronously on the window's dispatcher, so the log and the login start
            // happen on the UI thread whichever thread raised the event.
            this.Dispatcher.Invoke(new Action(delegate
            {
                LogHelper.WriteNetLog("[Chrome] BrowserInitialized End.");
                _viewModel.LoadedLoginWindow();
            }));
        }

        public void LoginClose()
        {
            try
            {
                LoginOperation.Instance.LoginEnd();

                App.notificationWindow.LoadNotifyIcon();
                ShareData.IsMainwindow = true;

                //准备启动SyncClient
                try
                {
                    // A failure to start the IPC server is only written to the console, and
                    // post-login setup carries on without it.
                    IPCServer.GetInstance().StartServe();
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex);
                }

                // SDK login is tried only in a 64-bit process and only when both bundled DLLs pass
                // the signature check. ButlerLogin is set whenever the SDK init was attempted,
                // even if it failed, while PCManagerIsLogin is set only on success.
                if (Environment.Is64BitProcess)
                {
                    bool verifyToken =
                    VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + "HWAccountOauthSdk.dll");
                    bool verifyTokenIpc =
                    VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + "IPCMessage.dll");
                    if (!verifyTokenIpc || !verifyToken)
                    {
                        LogHelper.WriteTraceLog("AutoLogin Can not By PCManager");
                    }
                    else
                    {
                        OauthErrorType errType = LoginBySDK.Instance.InitSDK();

                        if (errType == OauthErrorType.SUCESS)
                        {
                            ShareData.PCManagerIsLogin = true;
                        }
                        else
                        {
                            LogHelper.WriteTraceLog("Init PCManager SDK Failed : " + errType.ToString());
                        }
                        ShareData.ButlerLogin = true;
                    }
                }
                ConfigEntityManager.GetInstance().SavePCModel(ShareData.PCModel);
                // The sync process starts only when isFirstLogin is 1 and the sync switch is on.
                // It receives the sync cloud folder, passed through FileHelper.GetUtf8, as its
                // argument.
                if (ShareData.UserPropertiesShow.isFirstLogin == 1 && ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
                    //启动同步盘
                    #region 启动同步盘
                    string programPath = AppDomain.CurrentDomain.BaseDirectory;
                    string syncPath = "";
                    // The program path comes from BaseDirectory, so SyncFile.exe is expected
                    // beside the application.
                    syncPath = string.Format("{0}\\{1}.exe", programPath, "SyncFile");
                    try
                    {
                        // Invoke runs the launch before returning, so the catch below logs
                        // exceptions thrown from Process.Start.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            DirectoryInfo syncFileInfo = new DirectoryInfo(syncPath);
                            string args = ShareData.UserPropertiesShow.SyncCloudFolder;
                            System.Diagnostics.Process.Start(syncFileInfo.FullName, FileHelper.GetUtf8(args));

                            // Folder monitoring is pointed at the same sync folder, and its timer
                            // started, only after Process.Start has returned.
                            MonitorHelper.Instance.SetSyncRoot(ShareData.UserPropertiesShow.SyncCloudFolder);
                            MonitorHelper.Instance.InitTimer();
                        }));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                    #endregion
                }

                //获取userinfo
                var loginUserInfo = UIDInterface.GetUserInfo(ShareData.UserInfo.AT);
                // When no user info comes back, name and avatar are left as they were, but the
                // account brand is still pushed below with the value ShareData already holds.
                if (loginUserInfo != null)
                {
                    // Only a well-formed absolute URL replaces the avatar; otherwise the previous
                    // image and path remain.
                    if (Uri.IsWellFormedUriString(loginUserInfo.headPictureURL, UriKind.Absolute))
                    {
                        ShareData.UserInfo.HeadImg = new Uri(loginUserInfo.headPictureURL);
                        ShareData.UserInfo.UserHeadImagePath = loginUserInfo.headPictureURL;
                        LogHelper.WriteDebugLog("[AutoLoginWindow::LoginClose]" + "UserHeadUrl="+ ShareData.UserInfo.UserHeadImagePath);
                    }
                    if (loginUserInfo.displayName != null)
                    {
                        ShareData.UserInfo.UserNameTransfer = loginUserInfo.displayName;
                        ShareData.UserInfo.UserName = loginUserInfo.displayName;
                        LogHelper.WriteDebugLog("[AutoLoginWindow::LoginClose]" + "UserName=" + ShareData.UserInfo.UserNameTransfer);
                    }
                    // The brand is copied from the response without any check.
                    ShareData.UserInfo.Account_brand_id = loginUserInfo.accountBrand;
                    LogHelper.WriteDebugLog("accountBrand:" + ShareData.UserInfo.Account_brand_id);
                    // 磁贴消息相关
                    LogHelper.WriteDebugLog("[AutoLoginWindow::LoginClose]" + " push UserHeadUrl and UserName, UserName=" + ShareData.UserInfo.UserNameTransfer+"UserHeadUrl="+ ShareData.UserInfo.UserHeadImagePath);
                    // Name and avatar are pushed even if neither was updated above, so the values
                    // already in ShareData are sent.
                    IPCClient.GetInstance().PushMessageCommand(IPCConstant.EventType.set_UserName, ShareData.UserInfo.UserNameTransfer);
                    IPCClient.GetInstance().PushMessageCommand(IPCConstant.EventType.set_UserHeadUrl, ShareData.UserInfo.UserHeadImagePath);
                }
                IPCClient.GetInstance().PushMessageCommand(IPCConstant.EventType.set_Account_brand, ShareData.UserInfo.Account_brand_id);

                // 不管首次自动登陆，首次登陆需要显示主界面。
                if (ShareData.UserPropertiesShow.isFirstLogin == 0 && OSHelper.IsQualifiedOsVersion())
                {
                    // With isFirstLogin 0 on a qualifying OS version, the app stays in the tray
                    // with the notification window as the main window. Any other case constructs a
                    // MainWindow.
                    ShareData.LoginSuccess = true;
                    System.Windows.Application.Current.MainWindow = App.notificationWindow;
                }
                else
                {
                    // The instance is not kept or shown by this method.
                    MainWindow mainWindow = new MainWindow();
                }

                // Both userStatus and validToTime are requested, but only userStatus is read. A
                // null response, a nonzero result or an empty map leaves UserStatus unchanged.
                var resultModel = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.getUserState, "{\"params\": [\"userStatus\",\"validToTime\"]}");
                if (resultModel != null && resultModel.result == 0 && resultModel.resultMap.Count > 0)
                {
                    if (resultModel.resultMap.ContainsKey("userStatus"))
                    {
                        ShareData.UserStatus = resultModel.resultMap["userStatus"];
                    }
                }
                LogHelper.WriteTraceLog("auto login check update");
                // A non-null result is stored in ShareData.ForceUpdateParameterModel, and a
                // topmost reminder window is shown at the bottom right on the UI thread.
                UpdateParameterModel needUpdate = UpdateSoftwareManager.Instance.CheckUpdate(CheckUpdaeStatuTimeTypes.UpdateLogin);
                if(needUpdate != null)
                {
                    LogHelper.WriteTraceLog("needUpdate is not null");
                    ShareData.ForceUpdateParameterModel = needUpdate;
                    this.Dispatcher.Invoke(() =>
                    {
                        var window = new UpdateReminderWindow(needUpdate);
                        window.Activate();
                        window.Focus();
                        window.Topmost = true;
                        window.showRightBottom(true);
                    }); 
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

            // The window closes even when a step above threw, because the catch only logs.
            this.Close();
        }

        public void OpenAgreement(string title, string services)
        {
            // Auto-login never shows the agreement, so this request is ignored.
            return;
        }

        public void ShowErrorMessage(string title, string message)
        {
            // The notification window must become the main window before this one closes, and
            // App.autoLogin is cleared.
            System.Windows.Application.Current.MainWindow = App.notificationWindow;
            App.notificationWindow.ShowMessage(title, message, ToolTipIcon.None, 3000);
            App.autoLogin = null;
            this.Close();
        }

        /// <summary>
        /// 自动登陆页面加载完成
        /// </summary>
        private void AutoLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The application dispatcher is given to DispatcherHelper once this window has loaded.
            DispatcherHelper.InitDispatcher(System.Windows.Application.Current.Dispatcher);
        }
    }
}
