/*
 * Handles logging out and the forced exits of the main window, all of which end with the current
 * process killed. MainLogOut may ask for confirmation and then calls RunLogout. RunLogout turns
 * off auto-login, tells the sync side about the logout, stops the client through
 * MainLogOutStopClientAsync, closes the PC manager SDK session and finally calls
 * MainLogOutRestartClientAsync, which starts the same executable again. LoginSuccessed prepares
 * the transfer window and starts RefreshSystemDiskSpace, a polling loop that calls
 * ForceExitApplication when free space falls below a threshold. Callers of ForceExitApplication
 * show a dialog, await the cleanup task it returns, and only then kill the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.Update;
using SyreBex.WebBrowser;
using System.Security.Cryptography;

namespace SyreBex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 注销
        /// <param name="needKeepUserLoginInfo">false 清除iam的Rt、Skynetid和curUserId true 默认保留Rt并且保留用户登录信息</param>
        /// </summary>
        public async void MainLogOut(bool needKeepUserLoginInfo = false, bool IsShowDeleteLocalCacheWindow = true)
        {
            // The dialog texts come from resources, and exitText places the sync cloud folder,
            // with a space on each side, into the Sync_LogoutText format.
            string btnOkContent = this.FindResource("Button_Confirm") as string;
            string btnCancelContent = this.FindResource("Prompt_CancelButton") as string;
            string exitText = string.Format(this.FindResource("Sync_LogoutText") as string, " " + ShareData.UserPropertiesShow.SyncCloudFolder + " "); ;
            string exitTitle = Application.Current.FindResource("LogoutSync_Title") as string;

            // While the database is being rebuilt or the cache folder is being changed, no dialog
            // is shown and the logout below runs at once.
            if (!ShareData.IsRestartDatabase && !ShareData.IsChangeCacheFolder)
            {
                bool IsSyncSwitchOpen = SQLiteDBHelper.Instance.StringReader("Select Value FROM UserProperties WHERE Key='IsSyncSwitchOpen';") == "1" ? true : false;

                // A confirmation is asked only when sync is switched on. On Cancel nothing else
                // happens.
                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen) 
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.OperateLogoutNoifyingEvent, OperateType.BasicEvent, EventResult.Success, null);
                    // A hidden window is activated first, because the dialog is owned by this
                    // window.
                    if (Visibility == Visibility.Hidden)
                    {
                        App.ActiveWindow();
                    }
                    MessageBoxResult logoutResult = MessageBoxHelper.MessageOKCancelRedButton(this, exitText, exitTitle, btnOkContent, btnCancelContent, Visibility.Hidden, Visibility.Hidden);
                    if (logoutResult == MessageBoxResult.OK)
                    {
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.OperateLogoutConfirmEvent, OperateType.BasicEvent, EventResult.Success, null);
                        RunLogout(needKeepUserLoginInfo);
                        LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AppTraceLog, GetType().Name, "Logout");
                    }
                    // Both dialog outcomes return here, so the unconditional logout below runs
                    // only on paths that showed no dialog.
                    return;
                }
            }

            RunLogout(needKeepUserLoginInfo);
            LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AppTraceLog, GetType().Name, "Logout");
        }

        /// <summary>
        /// 注销并重启客户端，needKeepUserLoginInfo 为 true 时保留用户登录信息
        /// </summary>
        /// <param name="needKeepUserLoginInfo"></param>
        public async void RunLogout(bool needKeepUserLoginInfo = false)
        {
            try
            {
                // IsAutoLogin is stored as the text string.Format makes of false, and this write
                // is the first step of every logout.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", false, "IsAutoLogin"));

                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
                    // With sync on, the sync settings path is written, the logout status is pushed
                    // over IPC without a token check, and the monitor is reset. Errors are logged
                    // inside the task, so a failure here does not stop the logout, and the task is
                    // awaited before the client is stopped.
                    await Task.Factory.StartNew(()=>
                                    {
                                        try
                                        {
                                            WriteSyncIniPath(FileHelper.SettingSyncPath);
                                            IPCClient.GetInstance().PushStatusCommand(StatusCode.LogoutCode, IgnoreToken: true);
                                            MonitorHelper.Instance.MonitorReset(true);
                                            LogHelper.WriteTraceLog(ModuleType.App, UpLogType.LogoutLog, GetType().Name, "Logout Notification and Stop Sync Monitor");
                                        }
                                        catch (Exception ex)
                                        {
                                            LogHelper.WriteTraceLog(ex.Message);
                                        }
                                    });
                }

                // The rest runs on a pool thread in a fixed order: stop the client, end the PC
                // manager session, then restart, which kills this process.
                await Task.Run(async () =>
                {
                    //注销并且退出
                    await MainLogOutStopClientAsync();

                    // Only a 64-bit process with PCManagerIsLogin set looks at the SDK. The cached
                    // user id is used if present, otherwise it is asked from the SDK. The SDK's
                    // cloud logout runs only when that id equals the current user's id.
                    if (Environment.Is64BitProcess && ShareData.PCManagerIsLogin)
                    {
                        string pcManagerUserid;
                        if (string.IsNullOrEmpty(ShareData.PCManagerUserid))
                        {
                            pcManagerUserid = LoginBySDK.Instance.GetUserid();
                        }
                        else
                        {
                            pcManagerUserid = ShareData.PCManagerUserid;
                        }
                        if (!string.IsNullOrEmpty(pcManagerUserid))
                        {
                            if (pcManagerUserid.Equals(ShareData.UserInfo.UserId))
                            {
                                LoginBySDK.Instance.Logout(LogOutType.Cloud);
                                LogHelper.WriteTraceLog("PCMangerUserID is same with PCCloud UserID");
                            }
                        }

                    }
                    // Whatever the bitness, an installed PC manager gets its login flag cleared
                    // and the SDK uninitialized before the restart.
                    if (LoginBySDK.Instance.HasInstallPCManager)
                    {
                        ShareData.PCManagerIsLogin = false;
                        LogHelper.WriteTraceLog("PCManger UninitSDK");
                        LoginBySDK.Instance.UninitSDK();
                    }

                    await MainLogOutRestartClientAsync(needKeepUserLoginInfo);
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Ends the session without ending the process: it hides the tray icon, unregisters the
        /// device, records logs, fails open transfers, may delete the cache or empty tables, and
        /// then awaits CloseTasks. Exceptions are logged and swallowed, so RunLogout always goes on
        /// to the restart.
        /// </summary>
        public async Task MainLogOutStopClientAsync(bool isShowLogout = true)
        {
            try
            {
                LogHelper.WriteBeginTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "MainLogOutStopClientAsync", "Logout:Start");

                App.HideNotifyIcon(false);

                // The unregister request is sent only while online, so an offline logout skips it
                // without error.
                if (CheckNetHelper.Instance.OnlineStatus) PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.PCUnRegisterResource, new object(), nameof(HttpMethod.POST));
                LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "MainLogOutStopClientAsync", "HideNotifyIcon Over");
                BiLogManager.Instance.OperateLog(UpLogType.LogoutLog);
                LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "MainLogOutStopClientAsync", "SetBILogPCOperateLogout Over");
                // Transfers are failed only when the view model exists and the transfer window has
                // been created. isShowLogout is passed through to Failure.
                if (_viewModel != null)
                {

                    if (App._transferWindow != null)
                    {
                        await App._transferWindow.Failure(true, isShowLogout);
                    }
                }


                // The logout event is logged with a delayed flag and carries the IsDelCacheFile
                // setting in its extend data.
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.LogoutCloudLog, OperateType.BasicEvent, EventResult.Success, OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), 0L, OprTypeDelayedFlag.Delayed);
                OperationLogActionWithLock<OperateSpecialEventType>.GetLocker(OperateSpecialEventType.DeleteLocalCacheLog, true);

                // The local cache is deleted only when IsDelCacheFile is 1 and no cache folder
                // change, database restart or ATLost state is active. For example, IsDelCacheFile
                // 1 with IsRestartDatabase true keeps the cache, and the tables below are emptied
                // instead.
                if (ShareData.UserPropertiesShow.IsDelCacheFile == 1 && ShareData.IsChangeCacheFolder == false && ShareData.IsRestartDatabase == false && DataTimingCheck.ATLost == false)
                {
                    DeleteLocalCache();
                }

                // On a database restart the GalleryFile, Album and AlbumLocalVersion tables are
                // emptied, and each deletion gets a trace line and a BI log entry.
                if (ShareData.IsRestartDatabase)
                {
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM GalleryFile");
                    LogHelper.WriteTraceLog(ModuleType.LocalFolder, UpLogType.DeleteDBFile, this.GetType().Name, "MainLogOutStopClientAsync", "RestartDatabase:Truncate GalleryFile");
                    BiLogManager.Instance.OperateLog(UpLogType.DeleteDBFile, new Dictionary<string, object> { { "MainLogOutStopClientAsync", "RestartDatabase:Truncate GalleryFile" } });
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM Album");
                    LogHelper.WriteTraceLog(ModuleType.LocalFolder, UpLogType.DeleteDBFile, this.GetType().Name, "MainLogOutStopClientAsync", "RestartDatabase:Truncate Album");
                    BiLogManager.Instance.OperateLog(UpLogType.DeleteDBFile, new Dictionary<string, object> { { "MainLogOutStopClientAsync", "RestartDatabase:Truncate Album" } });
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");
                    LogHelper.WriteTraceLog(ModuleType.LocalFolder, UpLogType.DeleteDBFile, this.GetType().Name, "MainLogOutStopClientAsync", "RestartDatabase:Truncate AlbumLocalVersion");
                    BiLogManager.Instance.OperateLog(UpLogType.DeleteDBFile, new Dictionary<string, object> { { "MainLogOutStopClientAsync", "RestartDatabase:Truncate AlbumLocalVersion" } });
                    LogHelper.WriteEndTraceLog(ModuleType.LocalFolder, UpLogType.DeleteDBFile, this.GetType().Name, "MainLogOutStopClientAsync", "Restart Database");
                    BiLogManager.Instance.OperateLog(UpLogType.DeleteDBFile, new Dictionary<string, object> { { "MainLogOutStopClientAsync", "Restart Database" } });
                }
                // CloseTasks runs last, after the cache and table work above.
                await CloseTasks();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Builds the command line for the new instance, deletes the RT unless login info is kept,
        /// starts the same executable, and kills the current process. Exceptions before the restart
        /// task are logged to both the error log and the BI log.
        /// </summary>
        public async Task MainLogOutRestartClientAsync(bool needKeepUserLoginInfo = false)
        {
            try
            {
                string reStartParameter = string.Empty;
                // For the "protalTask" change type the argument is "Restart", then task type,
                // accept id, haveRecycle and every task id, separated by spaces. For example,
                // values A, B and C with ids x and y give "Restart A B C x y".
                if ("protalTask".Equals(_changeType))
                {
                    reStartParameter = "Restart " + ShareData.TaskType + " " + ShareData.AcceptId + " " + ShareData.haveRecycle;
                    foreach (var item in ShareData.TaskId)
                    {
                        reStartParameter = reStartParameter + " " + item;
                    }
                }
                // This is empty only when the change type is not "protalTask", and then the
                // argument becomes "OnlyRestart".
                if (string.IsNullOrEmpty(reStartParameter))
                {
                    reStartParameter = "OnlyRestart";
                }
                LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "MainLogOutRestartClientAsync", "SetReStartParameter Over");
                BiLogManager.Instance.OperateLog(UpLogType.LogoutLog, new Dictionary<string, object> { { GetType().Name, "SetReStartParameter Over" } });
                // The inner catch logs a failed RT deletion or process start. The finally hides
                // the icon, closes the waiting window and kills this process, so the current
                // instance ends even when the new one failed to start.
                await Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            try
                            {
                                if (!needKeepUserLoginInfo)
                                {
                                    // Unless login info is kept, the RT is deleted before the new
                                    // instance starts.
                                    RTChangeAT.DeleteRT();
                                }
                                // Starts this process's own main module file, with
                                // reStartParameter as its command-line arguments.
                                Process.Start(Process.GetCurrentProcess().MainModule.FileName, reStartParameter);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex.Message);
                                BiLogManager.Instance.OperateLog(UpLogType.LogoutLog, new Dictionary<string, object> { { GetType().Name, ex.Message } });
                            }
                        }
                        finally
                        {
                            App.HideNotifyIcon(false);
                            CloseWaitingWindow();
                            Process.GetCurrentProcess().Kill();
                        }
                    },
                    CancellationToken.None,
                    TaskCreationOptions.PreferFairness,
                    TaskScheduler.Current);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.LogoutLog, new Dictionary<string, object> { { GetType().Name, ex.Message } });
            }
        }

        #region 检查磁盘空间

        /// <summary>
        /// 检查系统盘空间是否不小于200M
        /// </summary>
        /// <param name="systemDrive"></param>
        /// <returns></returns>
        private bool CheckSystemDiskSpace(string systemDrive)
        {
            // Returns false only when the free space reading is below 200, which the trace writes
            // with an "M" suffix. For example, "C:" is read as "C:\". A failed reading is logged
            // and treated as enough space.
            try
            {
                //检查系统盘空间设置为200M
                long systemDisk = FileHelper.GetDiskFreeSpace(systemDrive + Path.DirectorySeparatorChar);
                LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.GalleryModuleLog, GetType().Name, "CheckSystemDiskSpace", "CheckSystemDiskSpace:" + systemDrive + systemDisk.ToString() + "M");
                if (systemDisk < 200)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }

            return true;
        }

        #endregion

        #region IApp Members

        /// <summary>
        /// Runs after login. It creates the transfer window only once, hidden, with its data and
        /// the notify icon loaded, and links the view model to it. Then one pool task checks the
        /// disk and removes an old cache folder, and another starts the disk polling loop.
        /// </summary>
        private void LoginSuccessed()
        {
            SetAlignment();
            try
            {
                if (App._transferWindow == null)
                {
                    App._transferWindow = new TransferWindow();
                    App._transferWindow.LoadTransferData();
                    App._transferWindow.Visibility = Visibility.Hidden;
                    App.notificationWindow.LoadNotifyIcon();
                }
                // The view model is linked on every call, including when the window already
                // existed.
                _viewModel.TransferWindowViewModel = App._transferWindow?._viewModel;
                Task.Run(() =>
                {
                    // The systemdrive environment variable holds a drive name such as "C:".
                    string systemDrive = System.Environment.GetEnvironmentVariable("systemdrive");

                    if (!CheckSystemDiskSpace(systemDrive))
                    {
                        DispatcherHelper.RunAsync(() =>
                        {
                            MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_NotEnoughSystemDiskSpace") as string, systemDrive), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        });
                    }

                    // A recorded earlier cache folder is deleted. The property is cleared and
                    // stored as empty only when the deletion succeeded, so a failed deletion
                    // leaves it recorded.
                    if (!string.IsNullOrEmpty(ShareData.UserPropertiesShow.OriginalCacheFileRealFolder))
                    {
                        try
                        {
                            if (FileHelper.DeleteFolderAndFiles(ShareData.UserPropertiesShow.OriginalCacheFileRealFolder))
                            {
                                ShareData.UserPropertiesShow.OriginalCacheFileRealFolder = string.Empty;
                                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.OriginalCacheFileRealFolder, PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.OriginalCacheFileRealFolder)));
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                    }
                });
                // The polling loop runs on its own pool task, apart from the one-time check above.
                Task.Run(new Action(RefreshSystemDiskSpace));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
        #region 数据库情况

        /// <summary>
        /// Handles a database error by starting exit cleanup, then on the UI thread it shows an
        /// error naming the system drive, shows a waiting window, awaits the cleanup, hides the
        /// icon, stops the sync monitor and kills the process.
        /// </summary>
        private void _viewModel_StopTaskShowMessageWindowAction()
        {
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.GalleryModuleLog, GetType().Name, "DatabaseErrorStartExitApplication");
            // Exit cleanup starts before the dialog, and the process is killed once it has ended.
            Task exitTask = ForceExitApplication();
            DispatcherHelper.RunAsync(async () =>
            {
                // The drive name has its colon replaced by a space, so "C:" appears as "C ".
                MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_NotEnoughSystemDiskSpaceRunGallery") as string, System.Environment.GetEnvironmentVariable("systemdrive").ToString().Replace(":", " ")), Application.Current.FindResource("Error_EndProcess") as string, string.Empty, Visibility.Collapsed);
                OpenWaitingWindow(this.FindResource("Exit_Loading") as string);
                await exitTask;
                App.HideNotifyIcon(false);
                CloseWaitingWindow();
                MonitorHelper.Instance.StopSyncMonitor();
                Process.GetCurrentProcess().Kill();
                Environment.Exit(0);
            });
        }
        #endregion

        /// <summary>
        /// 定时检查系统盘可用空间
        /// </summary>
        private void RefreshSystemDiskSpace()
        {
            // Polls the system drive's free space once a second. The loop ends either when the
            // reading is below SystemDiskRunSpace, which forces an exit, or when a reading throws.
            bool mRefreshSystemDiskSpace = true;
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.GalleryModuleLog, GetType().Name, "RefreshSystemDiskSpace");
            while (mRefreshSystemDiskSpace)
            {
                // The sleep comes first, so the first reading is taken one second after start.
                Thread.Sleep(1000);
                try
                {
                    string systemDrive = System.Environment.GetEnvironmentVariable("systemdrive");
                    long systemDisk = FileHelper.GetDiskFreeSpace(systemDrive + Path.DirectorySeparatorChar);
                    // For example, with a threshold of 500 and a reading of 480, the flag is
                    // cleared and the loop ends after this pass.
                    if (systemDisk < ShareData.PcclientProperties.SystemDiskRunSpace)
                    {
                        mRefreshSystemDiskSpace = false;
                        LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.GalleryModuleLog, GetType().Name, "RefreshSystemDiskSpace");
                        // Cleanup starts here on the pool thread, and the UI-thread handler awaits
                        // it after the dialog and waiting window are shown.
                        Task exitTask = ForceExitApplication();
                        DispatcherHelper.RunAsync(async () =>
                        {
                            MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_NotEnoughSystemDiskSpaceRunSoftWare") as string, ShareData.PcclientProperties.SystemDiskRunSpace.ToString(), System.Environment.GetEnvironmentVariable("systemdrive").ToString().Replace(":", " ")), Application.Current.FindResource("Error_EndProcess") as string, string.Empty, Visibility.Collapsed);
                            OpenWaitingWindow(this.FindResource("Exit_Loading") as string);
                            await exitTask;
                            App.HideNotifyIcon(false);
                            CloseWaitingWindow();
                            // This path also pushes the exit status over IPC before it stops the
                            // monitor, which the database-error path does not.
                            IPCClient.GetInstance().PushStatusCommand(StatusCode.ExitCode, IgnoreToken: true);
                            MonitorHelper.Instance.StopSyncMonitor();
                            Process.GetCurrentProcess().Kill();
                            Environment.Exit(0);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the polling for good without a forced exit, and the end
                    // trace is still written.
                    mRefreshSystemDiskSpace = false;
                    LogHelper.WriteErrorLog(ex.Message);
                    LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.GalleryModuleLog, GetType().Name, "RefreshSystemDiskSpace");
                    return;
                }
            }
        }

        /// <summary>
        /// 强制退出应用
        /// </summary>
        public Task ForceExitApplication()
        {
            // May be called from the UI thread or from a pool thread. The returned task is the
            // cleanup that callers await before killing the process.
            LogHelper.WriteBeginTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "ForceExitApplication", "Exit:Start");

            // The disk monitor calls this from a pool thread, so the window is read and activated
            // on the UI thread.
            if (Dispatcher.Invoke(() => Visibility) == Visibility.Hidden)
            {
                Dispatcher.Invoke(() => App.ActiveWindow());
            }

            // ForceExitSet returns at its first await. Cleanup is still running when the caller
            // goes on to show the dialog, and the caller awaits the returned task before it kills
            // the process. Exceptions inside it are logged and never reach this method.
            Task exitSet = ForceExitSet();
            // This trace line is written while cleanup may still be pending.
            LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "ForceExitApplication", "StopAsync");
            return exitSet;
        }

        /// <summary>
        /// The cleanup for a forced exit: it logs the close event, fails open transfers with both
        /// flags false, unregisters the device when online, runs DecryptGetAT(true), which its
        /// trace calls refreshing the RT time, and then awaits CloseTasks. It deletes no cache and
        /// no RT. Exceptions are logged and the task still completes.
        /// </summary>
        private async Task ForceExitSet()
        {
            LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "ExitSet", "ExitSet");

            try
            {
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.CloseCloudLog, OperateType.BasicEvent, EventResult.Success, OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), 0L, OprTypeDelayedFlag.Delayed);

                if (App._transferWindow != null)
                {
                    // Passing false for both flags, where logout passes true and isShowLogout.
                    await App._transferWindow.Failure(false, false);
                }

                LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "ExitSet", "HideNotifyIcon");
                BiLogManager.Instance.OperateLog(UpLogType.AllExceptionLog, new Dictionary<string, object> { { "ExitSet", "HideNotifyIcon" } });

                if (CheckNetHelper.Instance.OnlineStatus) PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.PCUnRegisterResource, new object(), nameof(HttpMethod.POST));

                LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus.ToString());
                BiLogManager.Instance.OperateLog(UpLogType.AllExceptionLog, new Dictionary<string, object> { { "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus.ToString() } });
                // Its trace calls this step a refresh of the RT time.
                RTChangeAT.DecryptGetAT(true);
                LogHelper.WriteTraceLog(ModuleType.App, UpLogType.AllExceptionLog, GetType().Name, "ExitSet", "Refresh RT Time");
                BiLogManager.Instance.OperateLog(UpLogType.AllExceptionLog, new Dictionary<string, object> { { "ExitSet", "Refresh RT Time" } });

                await CloseTasks();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 设置菜单的靠边方式
        /// 修复低概率菜单弹出不对齐问题
        /// </summary>
        public static void SetAlignment()
        {
            // When MenuDropAlignment is true, the private static field _menuDropAlignment of
            // SystemParameters is set to false through reflection, and the property is then read
            // again. When it is already false, nothing changes.
            bool oldValue = SystemParameters.MenuDropAlignment;
            if (oldValue)
            {
                var type = typeof(SystemParameters);
                var field = type.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                field.SetValue(null, false);
                bool newValue = SystemParameters.MenuDropAlignment;//这行比较神奇，需要调用该值效果才会正确
            }
        }

        #endregion
    }
}
