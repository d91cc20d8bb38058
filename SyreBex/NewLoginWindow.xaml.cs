/*
 * Drives the login window, which hosts a browser-based `login` control, and decides which window
 * follows a successful login. The view model's `LoadedLoginWindow` runs only after the browser
 * reports it is initialized. Messenger keys trigger tray-icon hiding and language reloads.
 * `LoginClose` marks the login done in `ShareData` and starts the IPC server. It then opens either
 * the automatic-login and `OpenSyncDisk` path or `MainWindow`. Each path assigns
 * `Application.Current.MainWindow` before this window closes, so `ClosedWindow` does not exit the
 * process.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using SyreBex.Controls;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Common.Enum;
using static SyreBex.Common.Enum.PopupType;
using SyreBex.Model.UpdateModels;
using SyreBex.Service.Static;
using SyreBex.Service.OperationLog;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Update;
using SyreBex.WebBrowser;
using Window = System.Windows.Window;

namespace SyreBex
{
    /// <summary>
    /// NewLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewLoginWindow : BaseWindow, ILogin, ILoginClose, IClosed, IPopupOperate, IUpgrade
    {
        private LoginWindowViewModel _viewModel;
        private Window _popup;
        private LoadingBoxWindow loadingBoxWindow;
        private UpdateReminderWindow updateReminderWindow = null;

        public NewLoginWindow()
        {
            InitializeComponent();
            _viewModel = new LoginWindowViewModel();
            DataContext = _viewModel;

            // `ApplicationExitSet` and `LoadLanguage` run whenever another part of the app sends
            // these message keys through the shared `Messenger`.
            Messenger.Instance().Register("ExitSetCommand", ApplicationExitSet);
            Messenger.Instance().Register("LoginWindowChangeLanguageCommand", LoadLanguage);
            Closed += NewLoginWindow_Closed;
            Loaded += NewLoginWindow_Loaded;

            // Loading the view model waits for this event, so the login page does not start before
            // the browser control can show it.
            login.WebBrowserInitialized += Login_BrowserInitialized;
            // Registers this window as the application's `IUpgrade` handler in `AppManager`.
            AppManager.Instance.Upgrade = this;
        }

        private void Login_BrowserInitialized()
        {
            // `Dispatcher.Invoke` runs the log entry and the view-model call on this window's UI
            // thread and blocks the raising thread until they finish.
            Dispatcher.Invoke(() =>
            {
                LogHelper.WriteNetLog(@"[Chrome] BrowserInitialized End.");

                _viewModel.LoadedLoginWindow();
            });
        }

        private void NewLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow = this;
            // `DispatcherHelper` is given the application dispatcher once the window has loaded,
            // alongside making this window the main window.
            DispatcherHelper.InitDispatcher(Application.Current.Dispatcher);
        }

        private void NewLoginWindow_Closed(object sender, EventArgs e)
        {
            // The browser control is released together with the window.
            login.Dispose();
        }

        public new void ClosedWindow()
        {
            // The process exits only while no main window is set or the login window is still the
            // main window. `LoginClose` assigns another window first, so closing after a
            // successful login passes this check and the app keeps running.
            if (null == Application.Current.MainWindow || Application.Current.MainWindow.GetType() == typeof(NewLoginWindow))
            {
                OperationLogManger.Instance.OperateLog(OperateSpecialEventType.CloseBySelf, OperateType.CloseLogin, 1, null, "Login");
                App.HideNotifyIcon(false);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Returns an unshown `ThirdPartLoginWindow` owned by this window, with the URL put into
        /// its view model. `DataContext` must be a `ThirdPartLoginViewModel`, or the member access
        /// throws.
        /// </summary>
        public Window CreateThirdPartLoiginWindow(string url)
        {
            var window = new ThirdPartLoginWindow()
            {
                Owner = this
            };

            (window.DataContext as ThirdPartLoginViewModel).Model.Url = url;
            return window;
        }

        public void LoginClose()
        {
            LoginOperation.Instance.LoginEnd();
            ShareData.LoginSuccess = true;
            ShareData.IsMainwindow = true;

            // A failure to start the IPC server is only written to the console and does not stop
            // the switch to the next window.
            try
            {
                IPCServer.GetInstance().StartServe();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // The automatic-login path is taken only when `isFirstLogin` is 0 and the OS version
            // check passes; otherwise `MainWindow` opens.
            if (0 == ShareData.UserPropertiesShow.isFirstLogin && OSHelper.IsQualifiedOsVersion())
            {
                var automaticLoginWindow = new AutomaticLoginWindow();
                // The new window becomes `MainWindow` before `Close`, so closing the login window
                // does not end the process.
                Application.Current.MainWindow = automaticLoginWindow;
                Close();
                bool isAutoLogin = false;

                // A null `IsAutoLogin` on the control counts as false.
                if (login.IsAutoLogin != null)
                {
                    isAutoLogin = login.IsAutoLogin.Value;
                }

                // The automatic-login dialog is shown only when neither the control nor the saved
                // user properties request auto login. `ShowDialog` blocks until it closes.
                if (isAutoLogin == false && ShareData.UserPropertiesShow.IsAutoLogin == false)
                {
                    automaticLoginWindow.ShowInTaskbar = true;
                    automaticLoginWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // Turning `Topmost` on and straight off brings the dialog to the front without
                    // keeping it above other windows.
                    automaticLoginWindow.Topmost = true;
                    automaticLoginWindow.Topmost = false;
                    automaticLoginWindow.ShowDialog();
                }

                // The silent-user check runs after the automatic-login dialog and before
                // `OpenSyncDisk` takes over as the main window.
                ShowSilentUserWindow();
                var openSyncDisk = new OpenSyncDisk();
                openSyncDisk.Show();
                openSyncDisk.ShowInTaskbar = true;
                Application.Current.MainWindow = openSyncDisk;
                openSyncDisk.Activate();
                openSyncDisk.Topmost = true;
                openSyncDisk.Topmost = false;
                LogHelper.WriteEndTraceLog(ModuleType.Service, UpLogType.EnterMainUI, GetType().Name, "Open SyncDisk");
            }
            else
            {
                // After a refresh login, auto login is switched off both in the current user info
                // and in the saved properties.
                if (ShareData.RefreshLogin == true)
                {
                    ShareData.UserInfo.IsAutoLogin = false;
                    ShareData.UserPropertiesShow.IsAutoLogin = false;
                }

                var mainWindow = new MainWindow();
                Application.Current.MainWindow = mainWindow;

                LogHelper.WriteEndTraceLog(ModuleType.Service, UpLogType.EnterMainUI, GetType().Name, "LoginClose");
                Close();
                ShowSilentUserWindow();

                // `ShowSilentUserWindow` may have made its activation dialog the main window, so
                // `MainWindow` is reset to the new main window before it is shown.
                if (Application.Current.MainWindow != mainWindow)
                    Application.Current.MainWindow = mainWindow;

                mainWindow.Show();
            }
        }

        /// <summary>
        /// Loads system configuration, then asks users whose status is "I" or "W" to activate in a
        /// modal dialog. A false dialog result logs the close and exits the process; a true or null
        /// result lets the caller continue. Any other status shows nothing.
        /// </summary>
        private void ShowSilentUserWindow()
        {
            SysConfInitManger.SysConfInit();

            if ("I".Equals(ShareData.UserStatus) || "W".Equals(ShareData.UserStatus))
            {
                var silentUserActiveWindow = new SilentUserActiveWindow();
                silentUserActiveWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                silentUserActiveWindow.Topmost = true;
                silentUserActiveWindow.Topmost = false;
                Application.Current.MainWindow = silentUserActiveWindow;
                var result = silentUserActiveWindow.ShowDialog();

                if (result.HasValue && !result.Value)
                {
                    OperationLogManger.Instance.OperateLog(OperateSpecialEventType.CloseBySelf, OperateType.CloseLogin, 1, null, "Login");
                    App.HideNotifyIcon(false);
                    Environment.Exit(0);
                }
            }
        }

        private void ApplicationExitSet()
        {
            App.HideNotifyIcon(false);
        }

       
        //防止拖拽文件到登录框触发登录按钮绑定事件
        private void TheWnd_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Compares the `lang` query value of the browser URL with the saved language, ignoring
        /// case, and reloads the page when they differ. For example, "…?lang=en&amp;x=1" with the
        /// saved language "ZH" becomes "…?lang=zh&amp;x=1". An empty URL returns at once.
        /// </summary>
        private void LoadLanguage()
        {

            var url = login.Url;

            if (string.IsNullOrEmpty(url))
                return;

            Uri uri = new Uri(url);
            var qurey = uri.Query;

            if (qurey.Contains(@"lang"))
            {
                var lang = NetHelper.GetQueryString(qurey)[@"lang"];

                if (lang != null && lang.ToLower() != ShareData.UserPropertiesShow.Language.ToLower())
                {
                    // Only the value of the lang query parameter is replaced, so the same short
                    // code elsewhere in the URL is left as it is.
                    var newUrl = Regex.Replace(url, @"(?<=[?&]lang=)" + Regex.Escape(lang) + @"(?=[&#]|$)", (ShareData.UserPropertiesShow.Language.ToLower()));
                    login.Refresh(newUrl);
                }

                // The app's own resources are reloaded whenever the query contains "lang", even
                // when the page needed no refresh.
                App.LoadLanguage(ShareData.UserPropertiesShow.Language);
            }
        }

        /// <summary>
        /// Hides the login window while the agreement dialog is modal. Only an accepted agreement
        /// makes the window visible again, restores it as main window and shows the tray icon;
        /// otherwise it stays hidden.
        /// </summary>
        public void OpenAgreement(string title, string services)
        {
            App.HideNotifyIcon(false);
            var agreementUpdateWindow = new AgreementUpdateWindow(title, services);
            agreementUpdateWindow.Topmost = true;
            Application.Current.MainWindow = agreementUpdateWindow;
            Visibility = Visibility.Hidden;
            var agreed = agreementUpdateWindow.ShowDialog();

            if (agreed != null && agreed.Value)
            {
                Visibility = Visibility.Visible;
                Application.Current.MainWindow = this;
                App.HideNotifyIcon(true);
            }
        }

        public Window CreatePopup(SyreBex.Common.Enum.PopupType.PopupEnum popupType, params object[] param)
        {
            switch (popupType)
            {
                // For an existing-account error, shows a modal error box whose text comes from the
                // resources "Account_Error" and "Button_Confirm".
                case PopupEnum.AccountExitsPopup:
                    if (MessageBoxHelper.MessageError(this, FindResource("Account_Error").ToString(), FindResource("Button_Confirm").ToString()) == MessageBoxResult.OK)
                    { }

                    break;
            }

            return _popup;
        }

        public void ClosePopup()
        {
            _popup.Close();
        }

        public void ShowUpdateReminderWindow(UpdateParameterModel updateParameterModel)
        {
        }

        public void ShowUpdateDownLoadWindow(UpdateParameterModel updateParameterModel)
        {
        }

        public bool GetMainWindowState()
        {
            return false;
        }
    }
}
