/*
 * Code-behind for the application's main window. The constructor creates the view model, starts
 * the virtualization action pump, subscribes handlers to view-model, messenger, system-power and
 * upload-expander events, and registers this window with AppManager and Application.Current. After
 * that the window only reacts: handlers open the sync-disk guide, logout and cache prompts, and
 * toasts on the dispatcher, and log operations. They also flip the upload-manager panel between
 * its docked and popup forms when the window moves or resizes. Static flags in ShareData, chiefly
 * OpenSyncWindowLoaded, CurrentPageType and UserPropertiesShow, are read and written across
 * handlers. The isSizeChanged field links the resize and move handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.ViewModel;
using SyreBex.Controls;
using SyreBex.WebBrowser;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Service.UpDownLoad;
using System.Windows.Input;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Common;
using SyreBex.Common.EventParameter;
using SyreBex.Utils.SyncDriver;
using SyreBex.Service.OperationLog;
using SyreBex.Common.VirtualizingCollection;
using SyreBex.Update;

using Microsoft.Win32;

namespace SyreBex
{
    public partial class MainWindow : BaseWindow, IApp, IPopupOperate, IUpgrade
    {
        /// <summary>
        /// Created once in the constructor, then used as DataContext and registered with AppManager
        /// as both ContactsManager and Global, so other code reaches this same instance.
        /// </summary>
        private readonly MainWindowViewModel _viewModel;
        private Window _popup;
        /// <summary>
        /// Starts as a bare window whose DataContext is null, so the first Instance_ClearDisk call
        /// always shows the tip; after that it holds the window that MessageShowTips returned.
        /// </summary>
        private MessageBoxWindow cacheNoEnoughWindow = new MessageBoxWindow();
        /// <summary>
        /// Set by MainWindow_SizeChanged and consumed by the next MainWindow_LocationChanged, which
        /// then skips its own screen check once and clears the flag.
        /// </summary>
        private bool isSizeChanged;
        private IPlugin _currentPlugin;
        private string _changeType = string.Empty;
        private Object userSpaceLocker = new Object();
        private Object upSpace_lock = new Object();
        private bool _comFirmClose;
        /// <summary>
        /// Static because ActiveOpenSyncWindow is static; each call replaces it with a newly
        /// constructed dialog.
        /// </summary>
        private static OpenSyncDisk _openSyncDisk;
        private WindowState _nowWindowState;
        private PurchaseSpaceWindow upgradeSpaceWindow;
        // Status of loading window
        private LoadingBoxWindow _waitingWindow;
        // Status of data migrating window
        private DataMigratingWindow _dataMigratingWindow;
        //update
        private UpdateReminderWindow updateReminderWindow;
        private UpdateDownloadWindow updateDownloadWindow;
        private const int WM_MOUSEHWHEEL = 526;
        private CustomDialog upSpaceWindow;
        private readonly object lock_object = new object();
        private NoticeDetailWindow embeddedDetailWindow;

        [DllImport("user32.dll", EntryPoint = "ShowCursor", CharSet = CharSet.Auto)]
        public static extern void ShowCursor(int status);

        /// <summary>
        /// Main Window Constructor
        /// </summary>
        public MainWindow()
        {
            // Opening trace entry for window construction, written before any UI or view-model
            // work starts.
            LogHelper.WriteBeginTraceLog(ModuleType.UploadModule, UpLogType.OfflineLog, GetType().Name, "MainWindow", "MainWindow Load Start");
 
            #region Virtualization Init

            // Only when the virtualization manager reports it is not initialized does the window
            // install a UI-thread invoker and a pump timer.
            if (!VirtualizationManager.IsInitialized)
            {
                // Dispatcher.Invoke is synchronous, so a background caller that hands an action to
                // the manager blocks until the UI thread has run it.
                VirtualizationManager.Instance.UiThreadExcecuteAction =
                     a => Application.Current.Dispatcher.Invoke(a);

                // The timer's constructor overload takes the tick handler and starts at once on
                // this window's dispatcher. It ticks every 10 ms at Background priority, so queued
                // virtualization actions run after input and rendering work.
                new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Background, (a, d) =>
                {
                    VirtualizationManager.Instance.ProcessActions();
                }, this.Dispatcher).Start();
            }
            #endregion

            // Must run before any later line that touches named XAML elements such as
            // mainModulesUI, portal and uploadingManagerControl.
            InitializeComponent();

            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GALLERY, OperateType.BEGIN);

            // Exposes the space-query singleton and this window, as IUpgrade, through AppManager
            // for code that does not hold a reference to the window.
            AppManager.Instance.QuerySpace = RefaceSpace.Instance as IQuerySpace;
            AppManager.Instance.Upgrade = this as IUpgrade;

            _viewModel = new MainWindowViewModel();
            DataContext = _viewModel;
           
            _viewModel.ConfirmLogOut += MainConfirmLogout;
            _viewModel.LogOut += MainLogOut;
            _viewModel.ActiveOpenSyncDiskWindowAction += _viewModel_ActiveOpenSyncDiskWindowAction;
         
            _viewModel.ShowTransferWindowAction += _viewModel_ShowTransferWindowAction;
            _viewModel.PauseTasksNotificationEnabledAction += _viewModel_PauseTasksNotificationEnabledAction;
            _viewModel.ShowSetupWindowAction += _viewModel_ShowSetupWindowAction;
            _viewModel.ShowExportFolderBrowserDialogAction += _viewModel_ShowExportFolderBrowserDialogAction;
            _viewModel.ExportLoadingAction += _viewModel_ExportLoadingAction;
            // The same handler is attached to the root view model and to its index view model, so
            // a module switch raised by either ends up in one method.
            _viewModel.ChangeModulesAction += MainWindowIndexControlViewModel_ChangeModulesAction;
            _viewModel.MainWindowIndexControlViewModel.ChangeModulesAction += MainWindowIndexControlViewModel_ChangeModulesAction;
            _viewModel.MainWindowIndexControlViewModel.HideModuleItemloadingAction += MainWindowIndexControlViewModel_HideModuleItemloadingAction;
            // The index view model drives the gradient of the modules control directly, without
            // going through this window.
            _viewModel.MainWindowIndexControlViewModel.ChangeGradientStopColorAction += mainModulesUI.ChangeGradientStopColor;
            _viewModel.WebModulesLoadedAction += _viewModel_WebModulesLoadedAction;
            _viewModel.StopTaskShowMessageWindowAction += _viewModel_StopTaskShowMessageWindowAction;
            _viewModel.LogOutHasTransferTaskAction += _viewModel_LogOutHasTransferTaskAction;
            _viewModel.MainWindowIndexControlViewModel.RetryGetUserInfo += MainWindowIndexControlViewModel_RetryGetUserInfo;

            GetAlbumsStatus.ShowAlbumDeleteInfo += ShowAlbumDeleteInfo;

            _viewModel.ActiveSyncDiskToastAction += _viewModel_ActiveSyncDiskToastAction;

            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

            AppManager.Instance.ContactsManager = _viewModel;
            AppManager.Instance.Global = _viewModel;

            // Without a notification window, login/exit callbacks are never handed over, the
            // App.Restore call is skipped, and the tray logout confirmation is never wired.
            if (App.notificationWindow != null)
            {
                App.notificationWindow.LoadLogInOrOut(_viewModel.On_LogInOrOut);
                App.notificationWindow.LoadExitApplication(ExitApplication);

                App.Restore();
                App.notificationWindow.MainConfirmLogout += MainConfirmLogout;
            }

            // Messenger routes string-keyed commands to handlers here; each key must match exactly
            // what the sender sends, or the command is silently not handled.
            Messenger.Instance().Register("ExitSetCommand", ApplicationExitSet);
            Messenger.Instance().Register("ForcedUpdateExitCommand", ForcedUpdateExit);
            Messenger.Instance().Register("MainUserInfoHeaderExitCommand", ExitApplication);
            Messenger.Instance().Register("MainUserInfoHeaderLogOutCommand", MainUserInfoHeaderLogOut);
            Messenger.Instance().Register("RefreshPortalCommand", RefreshPortal);
            Messenger.Instance().Register("OpenCloudStorageCommand", OpenCloudStorageCommand);
            AppManager.Instance.App = this;
            // Play, pause and end sound commands all share the SoundPCCall handler, which receives
            // the event arguments to tell them apart.
            Messenger.Instance().Register<PCCallPortalEventArgs>("SoundPlayPCCallCommand", SoundPCCall);
            Messenger.Instance().Register<PCCallPortalEventArgs>("SoundPausePCCallCommand", SoundPCCall);
            Messenger.Instance().Register<PCCallPortalEventArgs>("SoundEndPCCallCommand", SoundPCCall);
            Messenger.Instance().Register<PCCallPortalEventArgs>("TransferCompletePCCallCommand", TransferCompletePCCall);
            Messenger.Instance().Register("ResetUpdateReminderWindow", ResetUpdateReminderWindow);
            Messenger.Instance().Register("OpenSyncDiskGuideFromCollectionCommand", OpenCloudDiskGuideFromCollection);
            Messenger.Instance().Register("OpenCloudDiskGuideFromNetDiskCommand", OpenCloudDiskGuideFromNetDisk);
            Messenger.Instance().Register<string>("OpenPurchaseSpaceWindow", ShowPurchaseSpaceWindow);
            Messenger.Instance().Register("ResetPurchaseSpaceWindow", ResetPurchaseSpaceWindow);
            Messenger.Instance().Register("SilentUserActive", SilentUserActive);

            Messenger.Instance().Register("LoadedCollectionEnd", LoadedCollectionEnd);

            // Pushes the two user-property flags to the IPC client under command codes 7 and 8.
            IPCClient.GetInstance().PushStatusCommand(7, ShareData.UserPropertiesShow.ShowGalvorioDriveTray);
            IPCClient.GetInstance().PushStatusCommand(8, ShareData.UserPropertiesShow.ShowGalvorioDriveLink);

            ShareData.LoginSuccess = true;


            // The null-conditional leaves CloudDiskPath null when the resource cannot be found,
            // instead of throwing.
            ShareData.CloudDiskPath = this.TryFindResource("CloudDiskPath")?.ToString();
            Loaded += BaseWindow_Loaded;

            ContentRendered += MainWindow_ContentRendered;
            // The portal starts collapsed and is shown later by module switching.
            portal.Visibility = Visibility.Collapsed;

            SyncUploadFiles.Instance.ClearDisk += Instance_ClearDisk;

            // The initial title background matches PageType.GalleryLocal;
            // _viewModel_WebModulesLoadedAction changes it as pages load.
            SetMainWindowTitleLeftBackground(PageType.GalleryLocal);

            SetNotice.GetPush();

            uploadingManagerControl.UploadExpander.Expanded += UploadExpander_Expanded;
            uploadingManagerControl.UploadExpander.Collapsed += UploadExpander_Collapsed;

            // Set last so that ActiveOpenSyncWindow and the toast, which use
            // Application.Current.MainWindow as owner, point at this fully built window.
            Application.Current.MainWindow = this;
        }

        /// <summary>
        /// Runs once the first frame is rendered. If the link is missing it is created and the
        /// auto-login prompt is skipped on this launch. If the link exists, the prompt appears only
        /// when auto-login, butler login and the already-shown flag are all false. The
        /// advertisement step follows separately.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            if (!ChecklinkExist())
            {
                CreateLink();
            }
            else
            {
                if (!ShareData.UserPropertiesShow.IsAutoLogin && !ShareData.ButlerLogin && !ShareData.UserPropertiesShow.IsAppearAutomaticLoginWindow)
                {
                    ShowAutomaticLoginWindow();
                }
            }

            if (CanShowPCAdvertisementWindow())
            {
                // A toast failure is only logged, so the advertisement window below is still shown
                // on systems that cannot show toasts.
                try
                {
                    SyncDriveToastNotificationProvider.Instance.PCADToastNotification();
                }
                catch (Exception ee)
                {
                    LogHelper.WriteErrorLog("Current System Can't Provider Toast" + ee.Message);
                }
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ACTPROWIN_WILL_RECOMMENDE, OperateType.BEGIN);
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ACTPROWIN_DID_RECOMMENDE, OperateType.BEGIN);
                ShowPCAdvertisementWindow();
            }
        }

        /// <summary>
        /// Opens the guide only on first entry (flag 0), with sync switched off and the sync-disk
        /// tab visible. The flag is set to 1 in memory and also written asynchronously to the
        /// UserProperties table, so the guide does not reopen on later entries or launches.
        /// </summary>
        private void OpenCloudDiskGuideFromCollection()
        {
            if (ShareData.UserPropertiesShow.IsFirstEnterCloudView == 0
                   && !ShareData.UserPropertiesShow.IsSyncSwitchOpen
                    && ShareData.UserPropertiesShow.IsSyncDiskTabShow)
            {
                ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.IsFirstEnterCloudView, "IsFirstEnterCloudView"));
                OpenCloudDiskGuide();
            }
        }
        /// <summary>
        /// Unlike the collection route, this ignores the first-entry flag and is guarded by
        /// OpenSyncWindowLoaded instead. The flag is set to 1 only in memory, not persisted.
        /// </summary>
        private void OpenCloudDiskGuideFromNetDisk()
        {
            if (!ShareData.UserPropertiesShow.IsSyncSwitchOpen
                        && ShareData.UserPropertiesShow.IsSyncDiskTabShow && !ShareData.OpenSyncWindowLoaded)
            {
                ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
                OpenCloudDiskFromExplorer();
            }
        }

        /// <summary>
        /// Queued on the dispatcher so callers on other threads can raise it; the owner is assigned
        /// after Show.
        /// </summary>
        private void _viewModel_ActiveSyncDiskToastAction()
        {
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ToastPrompt toastPrompt = new ToastPrompt();
                    toastPrompt.Activate();
                    toastPrompt.Show();
                    toastPrompt.Owner = Application.Current.MainWindow;
                }));
        }

        /// <summary>
        /// A hidden window is restored first so the modal prompt has a visible owner. OK passes
        /// true to MainConfirmLogout and any other result passes false, so the same method handles
        /// both answers.
        /// </summary>
        private void _viewModel_LogOutHasTransferTaskAction()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.LOGOUT, OperateType.BEGIN);
            if (this.Visibility==Visibility.Hidden)
            {
                App.ActiveWindow(true);
            }
            MessageBoxResult result = SyreBex.Controls.MessageBoxHelper.MessageOKCancelRedButton(this, ShareData.LoginOutPrompt.Text,
                            ShareData.LoginOutPrompt.Caption, ShareData.LoginOutPrompt.BtnOkContent, ShareData.LoginOutPrompt.BtnCancelContent,
                            Visibility.Hidden, Visibility.Collapsed, MessageBoxStyle.Default);

            MainConfirmLogout(result == MessageBoxResult.OK);
        }

        /// <summary>
        /// The flag is set before queuing, so a second trigger arriving while the dialog is pending
        /// already sees it as loaded. Awaiting the dispatcher operation resumes this async void
        /// method only after the queued action has finished.
        /// </summary>
        private async void _viewModel_ActiveOpenSyncDiskWindowAction()
        {
            ShareData.OpenSyncWindowLoaded = true;
            await Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ShareData.CurrentPageType = PageType.Gallery;
                    MainWindow.ActiveOpenSyncWindow();
                    _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
                }

            ));
        }


        /// <summary>
        /// Builds a new dialog on each call and restores the application window first. When the
        /// dialog has an owner, it is centred on it: a maximized owner uses only its size,
        /// otherwise its Left/Top are added. Example: owner Left 100, ActualWidth 1200, dialog
        /// Width 600 gives Left = 100 + 600 − 300 = 400.
        /// </summary>
        public static void ActiveOpenSyncWindow()
        {
            _openSyncDisk = new OpenSyncDisk();
            _openSyncDisk.ShowInTaskbar = false;
            App.ActiveWindow(true);
            if (_openSyncDisk.Owner == null)
                _openSyncDisk.Owner = Application.Current.MainWindow;
            
            else
            {
                if (_openSyncDisk.Owner.WindowState == WindowState.Maximized)
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.ActualWidth / 2 - _openSyncDisk.Width / 2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.ActualHeight / 2 - _openSyncDisk.Height / 2;
                }
                else
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.Left + _openSyncDisk.Owner.ActualWidth / 2 - _openSyncDisk.Width / 2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.Top + _openSyncDisk.Owner.ActualHeight / 2 - _openSyncDisk.Height / 2;
                }
            }

            // ShowDialog blocks until the dialog closes, so the Activate call and Topmost toggle
            // below run only after it returns.
            _openSyncDisk.ShowDialog();
            _openSyncDisk.Activate();
            _openSyncDisk.Topmost = true;
            _openSyncDisk.Topmost = false;
        }

        /// <summary>
        /// Goes through App.ActiveOpenSyncDiskWindow and sets CurrentPageType to Gallery.
        /// OpenCloudDiskFromExplorer instead calls the static ActiveOpenSyncWindow and leaves the
        /// page type unchanged.
        /// </summary>
        private void OpenCloudDiskGuide()
        {
            //保证OpenSyncWindow的加载次数为一次 ，4 在迁移到记录行为的时候遇到 将标志位注释放在开始位置与onopenSyncWindowLoaded 放在一起
            ShareData.OpenSyncWindowLoaded = true;
            //操作引导
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ShareData.CurrentPageType = PageType.Gallery;
                    App.ActiveOpenSyncDiskWindow();
                    _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
                }));
        }


        // 打开同步盘引导
        private void OpenCloudDiskFromExplorer()
        {
            //保证OpenSyncWindow的加载次数为一次 ，4 在迁移到记录行为的时候遇到 将标志位注释放在开始位置与onopenSyncWindowLoaded 放在一起
            ShareData.OpenSyncWindowLoaded = true;
            //操作引导
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ActiveOpenSyncWindow();
                    _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
                }));
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the prompt shows whenever isLogin is false,
        /// and when isLogin is true only if this is not the first login. For example, isLogin true
        /// with IsFirstLogin true shows nothing.
        /// </summary>
        private void ShowAlbumDeleteInfo(bool isLogin)
        {
            if (!ShareData.IsFirstLogin && isLogin || !isLogin)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SyreBex.Controls.MessageBoxHelper.MessageNone(this,
                        this.FindResource("Gallery_EnableDeleteInfo") as string,
                        this.FindResource("Button_Confirm") as string, "", Visibility.Collapsed);
                }));
            }
        }


        /// <summary>
        /// Only Suspend and Resume are logged, to both the trace log and the BI log; other power
        /// modes such as StatusChange are ignored.
        /// </summary>
        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                LogHelper.WriteTraceLog("Computer sleep begin");
                BiLogManager.Instance.OperateLog(UpLogType.ComputerSleepBegin, "0", "Computer sleep begin", null);
            }
            if (e.Mode == PowerModes.Resume)
            {
                LogHelper.WriteTraceLog("Computer resume from sleep");
                BiLogManager.Instance.OperateLog(UpLogType.ComputerResumeFromSleep, "0", "Computer resume from sleep", null);
            }
        }

        private void UploadExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.COLLAPSE_UPLOADMANAGEMENT, OperateType.BEGIN);
        }

        private void UploadExpander_Expanded(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.PAGE_APPEAR_UPLOADMANAGEMENT, OperateType.BEGIN, "UploadManagement");
        }

        /// <summary>
        /// Shares its message text with DropOutDeleteLocalCacheChoice and differs only in title and
        /// OK text. The third-from-last argument is Visible here but Collapsed in
        /// _viewModel_LogOutHasTransferTaskAction. A hidden window is restored first so the dialog
        /// has a visible owner.
        /// </summary>
        MessageBoxResult LogOutChoiceDeleteLocalCache()
        {
            string message = FindResource("Prompt_LogoutText") as string;
            string title = FindResource("Prompt_LogoutTitle") as string;
            string okContent = FindResource("LogoutPrompt_OkButton") as string;
            string cancelContent = FindResource("Prompt_CancelButton") as string;
            if (this.Visibility==Visibility.Hidden)
            {
                App.ActiveWindow(true);
            }
            return SyreBex.Controls.MessageBoxHelper.MessageOKCancelRedButton(this, message,
                 title, okContent, cancelContent, Visibility.Hidden, Visibility.Visible, MessageBoxStyle.Default);
        }

        /// <summary>
        /// Exit variant of the logout prompt: same message and cancel text, with exit-specific
        /// title and OK text.
        /// </summary>
        MessageBoxResult DropOutDeleteLocalCacheChoice()
        {
            string message = FindResource("Prompt_LogoutText") as string;
            string title = FindResource("Prompt_ExitTitle") as string;
            string okContent = FindResource("ExitPrompt_OkButton") as string;
            string cancelContent = FindResource("Prompt_CancelButton") as string;
            if (this.Visibility == Visibility.Hidden)
            {
                App.ActiveWindow(true);
            }
          
            return SyreBex.Controls.MessageBoxHelper.MessageOKCancelRedButton(this, message,
                 title, okContent, cancelContent, Visibility.Hidden, Visibility.Visible, MessageBoxStyle.Default);
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the calling sync thread waits for the dialog
        /// logic. A new tip opens only when no tip has been shown yet or the last one ended in
        /// Cancel. The method always reports true.
        /// </summary>
        private bool Instance_ClearDisk()
        {
            DispatcherHelper.RunSync(new Action(() =>
            {
                if (cacheNoEnoughWindow.DataContext == null ||
                      (cacheNoEnoughWindow.DataContext as MessageBoxWindowViewModel).Result == MessageBoxResult.Cancel)
                {
                    cacheNoEnoughWindow = SyreBex.Controls.MessageBoxHelper.MessageShowTips(this,
                        FindResource("CacheNoEnough").ToString(), "", FindResource("Button_Confirm").ToString(), Visibility.Collapsed);
                }
            }));

            return true;
        }

        /// <summary>
        /// async void, so an exception from MainLogOutStopClientAsync(false) is not returned to the
        /// view model that raised the action.
        /// </summary>
        private async void _viewModel_PauseTasksNotificationEnabledAction()
        {
            await MainLogOutStopClientAsync(false);
        }

        /// <summary>
        /// Records that a resize happened, then, unless maximized, checks whether the upload
        /// manager fits on screen. If it does not, the docked manager is swapped for the popup; if
        /// it does, the popup is swapped back. A maximized window changes neither.
        /// </summary>
        private void MainWindow_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            isSizeChanged = true;
            if (this.WindowState != WindowState.Maximized)
            {
                if (!CheckTheScreen())
                {
                    if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility)
                    {

                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = true;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                    }
                }
                else
                {

                    if (_viewModel.TransferWindowViewModel.PopUpPrimaryVisibility)
                    {
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                    }
                }
            }
        }

        /// <summary>
        /// Measures the window against the primary screen and stores the outcome in
        /// UploadingManagerInScreen as a side effect. Example: screen 1920×1080, Left 1000, Top
        /// 100, window 800×700 gives right = 1920 − 1800 + 15.8 = 135.8, left = 1800 − 460 − 15.8 =
        /// 1324.2, bottom = 1080 − 800 = 280. All are positive, so it returns true.
        /// </summary>
        private bool CheckTheScreen()
        {
            var point = new System.Windows.Point(0, 0);

            System.Windows.Point windowSize = new System.Windows.Point(this.ActualWidth, this.ActualHeight);

            double height = System.Windows.SystemParameters.PrimaryScreenHeight;

            double width = System.Windows.SystemParameters.PrimaryScreenWidth;

            double virtualHeight = System.Windows.SystemParameters.WorkArea.Size.Height;

            double virtualWidth = System.Windows.SystemParameters.WorkArea.Size.Width;

            double right = width - (this.Left + windowSize.X) + 15.8;
            double left = this.Left + windowSize.X - 460d - 15.8;
            double buttom = height - (this.Top + windowSize.Y);
            // Any margin at or below zero means the panel would spill past an edge of the primary
            // screen, so it is treated as off-screen.
            if (right <= 0 || buttom <= 0 || left <= 0)
            {
                _viewModel.TransferWindowViewModel.UploadingManagerInScreen = false;
                return false;
            }
            else
            {
                _viewModel.TransferWindowViewModel.UploadingManagerInScreen = true;
                return true;
            }
        }

        /// <summary>
        /// A resize also fires LocationChanged. When isSizeChanged is set, the size handler has
        /// already done the check, so this call only clears the flag. Otherwise it performs the
        /// same docked/popup swap as MainWindow_SizeChanged.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            if (!isSizeChanged)
            {
                if (!CheckTheScreen())
                {
                    if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility)
                    {

                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = true;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                    }
                }
                else
                {

                    if (_viewModel.TransferWindowViewModel.PopUpPrimaryVisibility)
                    {
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                    }
                }
            }
            else
            {
                isSizeChanged = false;
            }
        }

        /// <summary>
        /// Collapses the loading indicator on each index item control that TreeHelper finds under
        /// mainModulesUI.
        /// </summary>
        private void MainWindowIndexControlViewModel_HideModuleItemloadingAction()
        {
            foreach (var item in TreeHelper.FindChildren<MainWindowIndexItemControl>(mainModulesUI, false))
            {
                if (item is MainWindowIndexItemControl)
                {
                    item._viewModel.LoadingVisibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// 进入首页/相册页 进行逻辑控制
        /// </summary>
        /// <param name="pageType">web页面点击状态</param>
        private void _viewModel_WebModulesLoadedAction(PageType pageType)
        {
            LogHelper.WriteTraceLog("[MainWindow]_viewModel_WebModulesLoadedAction:" + pageType.ToString());
            BiLogManager.Instance.OperateLog(UpLogType.MainActionType, new Dictionary<string, object>{ { "msg","_viewModel_WebModulesLoadedAction," + pageType.ToString() }
            });

            // MoveToAlbum is redirected to a module change and skips the page-type, title and
            // popup updates below.
            if (PageType.MoveToAlbum.Equals(pageType))
            {
                MainWindowIndexControlViewModel_ChangeModulesAction(PageType.MoveToAlbum);
            }
            else
            {
                // TrashRecovery leaves CurrentPageType at the page it was opened from, while the
                // title and popup still follow pageType.
                if (pageType != PageType.TrashRecovery) ShareData.CurrentPageType = pageType;
               

                SetMainWindowTitleLeftBackground(pageType);


                ///回到首页 相册 时恢复popup显示
                SetCollectionViewPop(pageType);

                if (!PageType.MoveToAlbum.Equals(pageType))
                {
                    // Clears the album the portal had selected in the transfer window, so a later
                    // upload does not reuse it after leaving the move-to-album flow.
                    App._transferWindow._viewModel.PortalSelectAlbumId = string.Empty;
                }
            }
        }
    }
}
