/*
 * Starts the program as a single instance; an instance started for a restart waits for the old one
 * to exit and can take its pending transfer task data from the arguments. Startup then loads the
 * config, device identity, user settings and language, hooks up error logging and cross-thread
 * message boxes, and creates the tray window. It then either logs in through an off-screen window,
 * when auto-login is on and an RT config entry is saved, or shows the login window. The static
 * helpers let other code bring the main, transfer and sync-disk windows forward, switch the
 * language and show or hide the tray icon.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex
{
    /// <summary>
    /// App.xaml 的交互逻辑：程序的启动。只运行一个实例；打开设置与数据库，载入语言，创建托盘窗口，
    /// 有保存的登录信息时自动登录，否则打开登录窗口
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Key passed to SingleInstance; every instance uses the same key, so only the first one to
        /// take it continues.
        /// </summary>
        private const string UniqueName = "SyreBex";

        /// <summary>
        /// 托盘窗口
        /// </summary>
        public static NotificationWindow notificationWindow;

        /// <summary>
        /// 传输列表窗口，主窗口载入后创建
        /// </summary>
        public static TransferWindow _transferWindow;

        /// <summary>
        /// 自动登录窗口，自动登录失败后为 null
        /// </summary>
        public static AutoLoginWindow autoLogin;

        protected override void OnStartup(StartupEventArgs e)
        {
            // A restart ("OnlyRestart", or "Restart TaskType AcceptId haveRecycle TaskId...") is
            // started by the instance that is about to end, so it waits for that one to go.
            bool isRestart = e.Args.Length > 0 && e.Args[0].EndsWith("Restart");
            bool isFirst = SingleInstance<App>.InitializeAsFirstInstance(UniqueName);
            // Only a restart retries: up to 20 more attempts 500 ms apart, which is roughly ten
            // seconds for the old instance to exit.
            for (int i = 0; !isFirst && isRestart && i < 20; i++)
            {
                Thread.Sleep(500);
                isFirst = SingleInstance<App>.InitializeAsFirstInstance(UniqueName);
            }
            if (!isFirst)
            {
                // Any other second launch ends here before any config or window is touched.
                Shutdown();
                return;
            }
            // Only the exact "Restart" form carries task data ("OnlyRestart" does not); Args[3]
            // must read True or False, and every argument from index 4 on is a task id.
            if (e.Args.Length > 3 && e.Args[0] == "Restart")
            {
                ShareData.TaskType = e.Args[1];
                ShareData.AcceptId = e.Args[2];
                ShareData.haveRecycle = bool.Parse(e.Args[3]);
                ShareData.TaskId = e.Args.Skip(4).ToList();
            }
            base.OnStartup(e);
            // Logged exceptions on the UI thread are marked handled, so the program keeps running
            // instead of exiting.
            DispatcherUnhandledException += (sender, args) =>
            {
                LogHelper.WriteErrorLog(args.Exception);
                args.Handled = true;
            };
            LogHelper.WriteTraceLog("[App.OnStartup] start");

            // The config file has to be loaded here, because the saved RT entry is read from it
            // further down.
            ConfigEntityManager.GetInstance().LoadConfigFile();
            // 设备标识与机型：使用日志、请求 id、同步盘消息都带上
            ShareData.MacAddressEncrypt = OSHelper.GetUniqueIdentifier();
            ShareData.MacAddressEncryptHash = EncryptHelper.SHA256Encrypt(ShareData.MacAddressEncrypt);
            ShareData.PCModel = OSHelper.GetSystemInfo("Model");
            ShareData.LoadUserProperties();
            // The language has to be loaded before the FindResource calls below, otherwise they
            // would return the wrong language's strings or null.
            LoadLanguage(ShareData.UserPropertiesShow.Language);
            UserInfoModel.LoginText = () => FindResource("MainWindowMenu_Login") as string;
            ShareData.UserInfo.CountryCode = FindResource("CountryCode") as string;
            ShareData.UserInfo.IsAutoLogin = ShareData.UserPropertiesShow.IsAutoLogin;
            ShareData.NotLoginTrayTip = FindResource("NotifyIconNotLogin") as string;
            DispatcherHelper.InitDispatcher(Dispatcher);

            notificationWindow = new NotificationWindow();
            AppManager.Instance.MenuAction = notificationWindow;
            AppManager.Instance.SoundPlayManager = new SoundPlayManager();
            // ShowBox can be raised from any thread, so each request is queued onto the UI
            // dispatcher.
            ShowBoxEventArgs.ShowBox += args => Dispatcher.BeginInvoke(new Action(() => ShowBox(args)));

            byte[] savedRT = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.RT) as byte[];
            // Auto-login needs both the user setting and a non-empty saved RT entry; otherwise the
            // login window is shown.
            if (ShareData.UserPropertiesShow.IsAutoLogin && savedRT != null && savedRT.Length > 0)
            {
                // 自动登录：窗口只承载登录页，不显示在屏幕上
                MainWindow = notificationWindow;
                notificationWindow.LoadNotifyIcon();
                // The window is 1x1 pixels at -10000,-10000 and hidden from the taskbar, so it can
                // host the login page without being seen.
                autoLogin = new AutoLoginWindow
                {
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    Left = -10000,
                    Top = -10000,
                    Width = 1,
                    Height = 1
                };
                autoLogin.Show();
            }
            else
            {
                var loginWindow = new NewLoginWindow();
                MainWindow = loginWindow;
                notificationWindow.LoadNotifyIcon();
                loginWindow.Show();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SingleInstance<App>.Cleanup();
            base.OnExit(e);
        }

        /// <summary>
        /// 弹框请求：有提示内容时为确认框，否则为继续上次未完成传输的提示
        /// </summary>
        private static void ShowBox(ShowBoxEventArgs args)
        {
            if (args.PromptModel != null)
            {
                var result = MessageBoxHelper.MessageOKCancel(Current.MainWindow, args.PromptModel.Text, args.PromptModel.BtnOkContent, args.PromptModel.BtnCancelContent);
                args.CallbackAction(result == MessageBoxResult.OK);
                return;
            }
            // This branch uses the transfer window, which is only created after the main window
            // has loaded.
            var viewModel = _transferWindow._viewModel;
            new NotificationAutoStartTasksWindow(viewModel.DownloadingCount + viewModel.UploadingUncompleteCount).ShowNotificationWindow(args);
        }

        /// <summary>
        /// 载入语言字典(例如 "zh-CN" 载入 Language/zh-CN.xaml)，替换已载入的语言字典
        /// </summary>
        public static void LoadLanguage(string language)
        {
            ResourceDictionary dictionary;
            try
            {
                // Setting Source loads the dictionary; if that fails, the error is logged and the
                // current language stays as it is.
                dictionary = new ResourceDictionary { Source = new Uri("pack://application:,,,/SyreBex;component/Language/" + language + ".xaml") };
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                return;
            }
            var merged = Current.Resources.MergedDictionaries;
            // Only the first merged dictionary whose source contains "Language/" is replaced. The
            // new one is added last, so its keys take precedence over earlier merged dictionaries.
            var old = merged.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("Language/"));
            if (old != null)
            {
                merged.Remove(old);
            }
            merged.Add(dictionary);
        }

        /// <summary>
        /// 显示并激活主窗口；isShow 为 true 时隐藏的窗口也显示出来；自动登录失败后打开登录窗口
        /// </summary>
        public static void ActiveWindow(bool isShow = false)
        {
            Window window = Current.MainWindow;
            // autoLogin is null only after auto-login has failed; in that case the tray window is
            // the main window, so a login window replaces it.
            if (window == notificationWindow && autoLogin == null)
            {
                // 自动登录失败后托盘窗口为主窗口：同启动时一样打开登录窗口
                window = Current.MainWindow = new NewLoginWindow();
            }
            // The tray window is never shown or activated as a window.
            if (window == null || window == notificationWindow)
            {
                return;
            }
            // 关闭到托盘时主窗口移出了任务栏
            window.ShowInTaskbar = true;
            if (isShow || window.Visibility != Visibility.Visible)
            {
                window.Show();
            }
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            // Turning Topmost on and then off pulls the window to the front without keeping it
            // above other windows.
            window.Topmost = true;
            window.Topmost = false;
        }

        /// <summary>
        /// 登录后托盘回到已登录的样子
        /// </summary>
        public static void Restore()
        {
            notificationWindow?.LoadNotifyIcon();
        }

        /// <summary>
        /// 显示传输列表窗口
        /// </summary>
        public static void ActiveTransferWindow()
        {
            if (_transferWindow == null)
            {
                return;
            }
            // The navigation selection is reset each time the transfer window is shown.
            _transferWindow._viewModel.InitNavigationSelectStatus();
            _transferWindow.Visibility = Visibility.Visible;
            if (_transferWindow.WindowState == WindowState.Minimized)
            {
                _transferWindow.WindowState = WindowState.Normal;
            }
            _transferWindow.Activate();
        }

        /// <summary>
        /// 打开同步盘引导窗口；已打开时激活它
        /// </summary>
        public static void ActiveOpenSyncDiskWindow()
        {
            // Reuses an open sync-disk window if there is one, so repeated calls never create a
            // second one.
            var window = Current.Windows.OfType<OpenSyncDisk>().FirstOrDefault() ?? new OpenSyncDisk();
            window.Show();
            window.Activate();
        }

        /// <summary>
        /// isShow 为 true 时显示托盘图标，false 时隐藏它(程序退出前)
        /// </summary>
        public static void HideNotifyIcon(bool isShow)
        {
            if (isShow)
            {
                notificationWindow?.LoadNotifyIcon();
            }
            else
            {
                notificationWindow?.HideNotifyIcon();
            }
        }
    }
}
