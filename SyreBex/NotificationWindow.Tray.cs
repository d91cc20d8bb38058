/*
 * Runs the tray side of the application. The constructor builds a NotifyIconViewModel and hands it
 * delegates that open the main, transfer, set-up and purchase windows; the update events are
 * posted back through Dispatcher.BeginInvoke. LoadNotifyIcon creates the WinForms tray icon
 * lazily, and ShowMessage calls it so a balloon can be shown at any point. The set-up, feedback
 * and purchase windows are kept in fields that their Closed handlers reset to null, so a request
 * while one is open only activates it. The update-download and about windows are looked up among
 * the application's open windows instead.
 */
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Update;
using SyreBex.ViewModel;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Window = System.Windows.Window;

namespace SyreBex
{
    /// <summary>
    /// The tray window of the application: it owns the tray icon, whose menu runs the
    /// NotifyIconViewModel commands, and opens the windows the tray and the main window ask for
    /// (the menu actions of AppManager).
    /// </summary>
    public partial class NotificationWindow : IMenuAction
    {
        private readonly NotifyIconViewModel _viewModel;

        private NotifyIcon notifyIcon;

        private Window problemFeedbackWindow;

        private Window purchaseSpaceWindow;

        /// <summary>
        /// 设置窗口，未打开时为 null
        /// </summary>
        public SetUpWindow setUpWindow;

        /// <summary>
        /// 确认退出登录（true 为确认）
        /// </summary>
        public event Action<bool> MainConfirmLogout;

        /// <summary>
        /// 托盘窗口
        /// </summary>
        public NotificationWindow()
        {
            InitializeComponent();
            _viewModel = new NotifyIconViewModel();
            DataContext = _viewModel;
            _viewModel.ActiveWindow = () => App.ActiveWindow(true);
            _viewModel.ShowTransferWindow = App.ActiveTransferWindow;
            _viewModel.ShowSetUpWindow = ShowSetUpWindow;
            _viewModel.ShowPurchaseWindowAction = ShowPurchaseSpaceWindow;
            // Posted with BeginInvoke so the window code runs on this window's dispatcher,
            // whichever thread raises the event. When Upgrade is null, no reminder is shown.
            _viewModel.ShowUpdateReminderEventHandler += model => Dispatcher.BeginInvoke(new Action(() => AppManager.Instance.Upgrade?.ShowUpdateReminderWindow(model)));
            // Both the no-network message and the up-to-date notice appear as a 3000 ms tray
            // balloon titled with the MainWindow_Title resource.
            _viewModel.UpdateNoNetConnectAction += message => Dispatcher.BeginInvoke(new Action(() => ShowMessage(FindResource("MainWindow_Title") as string, message, ToolTipIcon.None, 3000)));
            _viewModel.ShowUpToDateNoticeAction += () => Dispatcher.BeginInvoke(new Action(() =>
                ShowMessage(FindResource("MainWindow_Title") as string, FindResource("Update_Notice_Newest") as string, ToolTipIcon.None, 3000)));
        }

        /// <summary>
        /// 显示托盘图标：双击打开主窗口，右键打开托盘菜单。The tip names the program once signed in.
        /// </summary>
        public void LoadNotifyIcon()
        {
            if (notifyIcon == null)
            {
                // The image is the associated icon of the entry executable, so the tray shows the
                // program's own icon.
                notifyIcon = new NotifyIcon { Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location) };
                // Only a left double-click opens the main window; other buttons are ignored.
                notifyIcon.MouseDoubleClick += (s, e) =>
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        _viewModel.ActiveMainWindowCommand.Execute(null);
                    }
                };
                notifyIcon.MouseUp += (s, e) =>
                {
                    if (e.Button == MouseButtons.Right)
                    {
                        // The TrayMenu resource is opened by hand on right-button up. Its
                        // DataContext is set on each opening because a menu taken from Resources
                        // sits outside this window's element tree.
                        var menu = (System.Windows.Controls.ContextMenu)Resources["TrayMenu"];
                        menu.DataContext = _viewModel;
                        menu.IsOpen = true;
                    }
                };
            }
            // Set on every call, even when the icon already exists, so calling again after login
            // or logout updates the tip text.
            notifyIcon.Text = ShareData.LoginSuccess ? FindResource("MainWindow_Title") as string : ShareData.NotLoginTrayTip;
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// 隐藏托盘图标（程序退出前）
        /// </summary>
        public void HideNotifyIcon()
        {
            if (notifyIcon != null)
            {
                // The icon object stays in the field, so a later LoadNotifyIcon shows the same
                // icon again instead of creating one.
                notifyIcon.Visible = false;
            }
        }

        /// <summary>
        /// 托盘菜单的登录/退出登录
        /// </summary>
        public void LoadLogInOrOut(Action<bool> logInOrOut)
        {
            // Stored on the view model for the tray menu's command; a later call replaces the
            // earlier delegate.
            _viewModel.LogInOrOut = logInOrOut;
        }

        /// <summary>
        /// 托盘菜单的退出
        /// </summary>
        public void LoadExitApplication(Action exitApplication)
        {
            _viewModel.ExitApplication = exitApplication;
        }

        /// <summary>
        /// 托盘气泡提示，timeout 为毫秒
        /// </summary>
        public void ShowMessage(string title, string message, ToolTipIcon icon, int timeout)
        {
            // Makes sure the icon exists and is visible before the balloon is requested; without
            // this notifyIcon could still be null here.
            LoadNotifyIcon();
            notifyIcon.ShowBalloonTip(timeout, title, message, icon);
        }

        /// <summary>
        /// 打开设置窗口；已打开时激活它
        /// </summary>
        public void ShowSetUpWindow()
        {
            if (setUpWindow == null)
            {
                setUpWindow = new SetUpWindow();
                // Clearing the field on Closed lets the next call create a new window, since a
                // closed WPF window cannot be shown again.
                setUpWindow.Closed += (s, e) => setUpWindow = null;
                setUpWindow.Show();
            }
            setUpWindow.Activate();
        }

        /// <summary>
        /// 打开问题反馈窗口；已打开时激活它
        /// </summary>
        public void ShowProblemFeedbackWindow()
        {
            if (problemFeedbackWindow == null)
            {
                problemFeedbackWindow = new ProblemFeedbackWindow();
                problemFeedbackWindow.Closed += (s, e) => problemFeedbackWindow = null;
                problemFeedbackWindow.Show();
            }
            problemFeedbackWindow.Activate();
        }

        /// <summary>
        /// 打开购买空间窗口，adParameter 附加在购买页地址后；已打开时激活它
        /// </summary>
        public void ShowPurchaseSpaceWindow(string adParameter)
        {
            if (purchaseSpaceWindow == null)
            {
                purchaseSpaceWindow = new PurchaseSpaceWindow(adParameter);
                purchaseSpaceWindow.Closed += (s, e) => purchaseSpaceWindow = null;
                purchaseSpaceWindow.Show();
            }
            purchaseSpaceWindow.Activate();
        }

        /// <summary>
        /// 激活已打开的更新下载窗口，没有时返回 false
        /// </summary>
        public bool ActiveUpdateDownloadWindow()
        {
            // Searches the application's open windows rather than a field, so a download window
            // opened elsewhere is found too; only the first match is activated.
            Window window = System.Windows.Application.Current.Windows.OfType<UpdateDownloadWindow>().FirstOrDefault();
            window?.Activate();
            return window != null;
        }

        /// <summary>
        /// 打开关于窗口；已打开时激活它
        /// </summary>
        public void ShowAboutWindow()
        {
            // Reuses an open AboutWindow if there is one; Show has no further effect on a visible
            // window, and Activate brings it forward.
            Window window = System.Windows.Application.Current.Windows.OfType<AboutWindow>().FirstOrDefault() ?? new AboutWindow();
            window.Show();
            window.Activate();
        }
    }
}
