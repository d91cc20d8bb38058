/*
 * Runs the main window's shutdown path. ExitApplication looks at transfer state and the user's
 * settings, decides whether to ask before quitting, and then starts ExitSet on a task. ExitSet
 * shows a waiting window, tells the sync process to exit over IPC, unregisters the device when
 * online and then awaits CloseTasks. CloseTasks cancels the shared token and stops photo channels,
 * upload, sync, log upload and the save manager, in that order. ExitSet ends in a finally block
 * that kills the process. The closing and visibility handlers hide every window to the tray until
 * _comFirmClose is set, and they log window state changes.
 */
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.WebBrowser;
using Microsoft.Win32;
using Path = System.IO.Path;
using SyreBex.Model.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace SyreBex
{
    #region Shutdown
    public partial class MainWindow : BaseWindow, IApp, IPopupOperate, IUpgrade
    {
        /// <summary>
        /// Has several outcomes. With transfers running, the user first confirms a transfer prompt,
        /// and Cancel keeps the app running. If the sync switch is open and IsRemindLater is 0, a
        /// second prompt follows, and only its OK exits. In every other case the method falls
        /// through to the unconditional ExitSet at the end. Being async void, it gives callers
        /// nothing to await, and exceptions are not returned to them.
        /// </summary>
        public async void ExitApplication()
        {
            #region SyncDisk information display
            string exitText = "";
            // Auto-login users get a fixed text; others get a format string filled with the sync
            // folder, padded by one space on each side.
            if (ShareData.UserPropertiesShow.IsAutoLogin)
                exitText = FindResource("Sync_ExitText_AutoLogin").ToString();
            else
                exitText = string.Format((FindResource("Sync_ExitText") as string), " " + ShareData.UserPropertiesShow.SyncCloudFolder + " ");

            string btnOkContent = "";
            // This OK label is only a first value; the transfer branch replaces it before its
            // second prompt.
            if (ShareData.UserPropertiesShow.IsAutoLogin)
            {
                btnOkContent = FindResource("ExitPrompt_OkButton") as string;
            }
            else
            {
                btnOkContent = FindResource("HasContinueTask_Title") as string;
            }

            string btnCancelContent = FindResource("Prompt_CancelButton") as string;
            string exitTitle = FindResource("HasTransferTask_Title") as string;
            string SyncDiskOpenTitle = FindResource("Exit_Client") as string;
            #endregion
            LogHelper.WriteBeginTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, GetType().Name, "ExitApplication", "Exit:Start");

            #region Check transmission task

            bool driveTransferTasks = false;
            // Asks the other process over IPC whether it has file transfers. Its answer is
            // combined with the local ShareData flag, so either source reporting transfers leads
            // to the prompt.
            driveTransferTasks = IPCClient.GetInstance().PushMessageCommand(2, CommandType.GetFileTransStatus);
            if (ShareData.HasTransferTasks | driveTransferTasks)
            {
                LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "ExitApplication", "HasTaskPrompt");

                string transferTaskText = "";
                if (ShareData.UserPropertiesShow.IsAutoLogin)
                    transferTaskText = string.Format((FindResource("Exit_Text_AutoLogin") as string),"");
                else
                    transferTaskText = string.Format((FindResource("Exit_Text") as string), "");

                // Brings the main window up when it is hidden, because the prompt below is shown
                // with this window as its owner.
                if (Visibility == Visibility.Hidden)
                {
                    App.ActiveWindow(true);
                }

                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CloseMainWindow, type: OperateType.Left, stacks: 1);

                // The visibility check is repeated after the operation log call, just before the
                // message box is opened.
                if (Visibility == Visibility.Hidden)
                {
                    App.ActiveWindow(true);
                }

                MessageBoxResult boxResult = MessageBoxHelper.MessageOKCancelRedButton(this, transferTaskText, exitTitle, btnOkContent,
                    btnCancelContent, Visibility.Hidden, Visibility.Hidden, MessageBoxStyle.YesDefault);

                // OK on the transfer prompt means quit anyway; Cancel goes to the else branch and
                // leaves the application running.
                if (boxResult == MessageBoxResult.OK)
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CloseSyncDisk, type: OperateType.Left);

                    // A second confirmation is shown only while syncing is on and the user has not
                    // chosen to stop being reminded. Otherwise control leaves this if and reaches
                    // the final ExitSet call.
                    if (ShareData.UserPropertiesShow.IsSyncSwitchOpen &&
                        ShareData.UserPropertiesShow.IsRemindLater == 0)
                    {
                        // Replaces the transfer-prompt label, so the second prompt uses the plain
                        // exit button text.
                        btnOkContent = FindResource("ExitPrompt_OkButton") as string;

                        MessageBoxResult result;
                        if (ShareData.UserPropertiesShow.IsAutoLogin)
                        {
                            // Only the auto-login variant passes the extra option text. The user's
                            // choice is read afterwards from ShareData.isChooseNotRemind.
                            result = MessageBoxHelper.MessageOKCancelSpButton(this, exitText,
                            SyncDiskOpenTitle, btnOkContent, btnCancelContent, Visibility.Hidden, Visibility.Visible, MessageBoxStyle.YesDefault, false, true, (System.Windows.Application.Current.FindResource("Prompt_NoLonger") as string));
                        }
                        else
                        {
                            result = MessageBoxHelper.MessageOKCancelRedButton(this, exitText,
                            SyncDiskOpenTitle, btnOkContent, btnCancelContent, Visibility.Hidden, Visibility.Hidden, MessageBoxStyle.YesDefault);
                        }

                        if (result == MessageBoxResult.OK)
                        {
                            // Writes only when the choice changed. The value is updated in memory
                            // first. The database row key comes from the property name, so
                            // renaming IsRemindLater also changes the stored key. The update is
                            // started without being awaited, so exit continues at once.
                            if (ShareData.UserPropertiesShow.IsRemindLater != ShareData.isChooseNotRemind)
                            {
                                ShareData.UserPropertiesShow.IsRemindLater = ShareData.isChooseNotRemind;
                                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(@"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';", ShareData.UserPropertiesShow.IsRemindLater,
                                                                           PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsRemindLater)));
                                LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "Not Remind Later");
                            }
                            // Passes false as the state, so ExitSet skips the transfer-failure
                            // step. ExitSet is async void, so this await finishes once ExitSet
                            // reaches its first await, not when shutdown is done.
                            await Task.Factory.StartNew(ExitSet, false, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
                        }
                        // Returns whatever the second prompt's result was. Only OK, handled above,
                        // starts shutdown.
                        return;
                    }
                }
                else
                {
                    // The user cancelled the transfer prompt, so nothing is closed.
                    return;
                }
            }
            #endregion
            else
            {
                // With no transfers, a prompt appears only when syncing is on and reminders are
                // still enabled. Otherwise the code goes straight to the final ExitSet without
                // asking.
                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen &&
                        ShareData.UserPropertiesShow.IsRemindLater == 0)
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RunClientOnBackground, type: OperateType.Left);

                    MessageBoxResult result;
                    if (ShareData.UserPropertiesShow.IsAutoLogin)
                    {
                        result = MessageBoxHelper.MessageOKCancelSpButton(this, exitText,
                        SyncDiskOpenTitle, btnOkContent, btnCancelContent, Visibility.Hidden, Visibility.Visible, MessageBoxStyle.YesDefault, false, true, (System.Windows.Application.Current.FindResource("Prompt_NoLonger") as string));
                    }
                    else
                    {
                        result = MessageBoxHelper.MessageOKCancelRedButton(this, exitText,
                        SyncDiskOpenTitle, btnOkContent, btnCancelContent, Visibility.Hidden, Visibility.Hidden, MessageBoxStyle.YesDefault);
                    }

                    if (result == MessageBoxResult.OK)
                    {
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.NoAlarm, type: OperateType.Left);

                        if (ShareData.UserPropertiesShow.IsRemindLater != ShareData.isChooseNotRemind)
                        {
                            ShareData.UserPropertiesShow.IsRemindLater = ShareData.isChooseNotRemind;
                            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(@"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';", ShareData.UserPropertiesShow.IsRemindLater,
                                                           PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsRemindLater)));
                        }
                        // As in the transfer branch, false means no transfer-failure handling
                        // during exit.
                        await Task.Factory.StartNew(ExitSet, false, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
                        return;
                    }
                    else return;
                }
            }
            //Applicaiton Exit DO NOT CONTAIN UPLOADING FAILURE

            //WE DIDN'T ASK  USER ABOUT UPLOADING PROCESS
            await Task.Factory.StartNew(ExitSet, false, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
        }

        /// <summary>
        /// The two steps sit in separate try blocks, so a failure while deleting the file cache is
        /// logged and the browser cache cleanup still runs.
        /// </summary>
        private void DeleteLocalCache()
        {
            try
            {
                //Bug:DTS2019080100049 loacal cache
                if (Directory.Exists(ShareData.UserPropertiesShow.CacheFileRealFolder))
                {
                    LogHelper.WriteBeginTraceLog(Common.Enum.ModuleType.PC_CLOD, Common.Enum.UpLogType.CTDAppLog, GetType().Name, "DeleteLocalCache");
                    BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.SyncDiskLog, new Dictionary<string, object>
                        {
                            { "msg", GetType().Name + "DeleteLocalCache begin" }
                        });

                    // DeleteADirectory keeps a SyncThumbnailFile subfolder. When one exists, the
                    // cache root itself stays on disk.
                    DeleteADirectory(ShareData.UserPropertiesShow.CacheFileRealFolder);

                    LogHelper.WriteEndTraceLog(Common.Enum.ModuleType.PC_CLOD, Common.Enum.UpLogType.CTDAppLog, GetType().Name, "DeleteLocalCache");
                    BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.SyncDiskLog, new Dictionary<string, object>
                        {
                            { "msg", GetType().Name + "DeleteLocalCache end" }
                        });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }

            try
            {
                DeleteLocalCefsharp();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        private void DeleteLocalCefsharp()
        {
            //Bug:DTS2019080100049 loacal
            if (Directory.Exists(FileHelper.UserLocalPath + "CefSharp"))
            {
                LogHelper.WriteBeginTraceLog(Common.Enum.ModuleType.PC_CLOD, Common.Enum.UpLogType.CTDAppLog, GetType().Name, "DeleteWebBrowserCache");
                // CefSharp must be shut down on the thread that initialized it, which is the UI
                // thread here. The blocking Invoke makes the directory deletion wait until
                // shutdown has finished.
                Dispatcher.Invoke(() =>
                {
                    LogHelper.WriteBeginTraceLog(Common.Enum.ModuleType.PC_CLOD, Common.Enum.UpLogType.CTDAppLog, GetType().Name, "CefSharp Shutdown");
                    CefSharp.Cef.Shutdown();
                    LogHelper.WriteEndTraceLog(Common.Enum.ModuleType.PC_CLOD, Common.Enum.UpLogType.CTDAppLog, GetType().Name, "CefSharp Shutdown");
                });

                DeleteADirectory(FileHelper.UserLocalPath + "CefSharp");
                LogHelper.WriteEndTraceLog(Common.Enum.ModuleType.PC_CLOD, Common.Enum.UpLogType.CTDAppLog, GetType().Name, "DeleteWebBrowserCache");
            }
        }

        /// <summary>
        /// Kills only those CefSharp.BrowserSubprocess processes whose executable path and the app
        /// base directory contain one another. The filter is lazy and runs during the foreach, so
        /// an exception from Kill ends the loop and is logged by the outer catch.
        /// </summary>
        private void KillBrowserSubprocess()
        {
            try
            {
                string baseDir = System.AppDomain.CurrentDomain.BaseDirectory;
                var processs = System.Diagnostics.Process.GetProcessesByName("CefSharp.BrowserSubprocess")?.Where(s =>
                {
                    // Reading MainModule can throw for processes that cannot be inspected; such a
                    // process is skipped, so the remaining ones are still checked and killed.
                    try
                    {
                        if (s.MainModule == null)
                        {
                            return false;
                        }
                        string fileName = s.MainModule.FileName;
                        // Containment is checked both ways. For example, base "C:\App\" and file
                        // "C:\App\CefSharp.BrowserSubprocess.exe" match through the second test,
                        // while a subprocess of another install under "D:\Other\" matches neither.
                        return baseDir.Contains(fileName) || fileName.Contains(baseDir);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
                foreach (var p in processs)
                {
                    p.Kill();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the folder's files, then each subfolder recursively. A subfolder named
        /// SyncThumbnailFile is kept, and keeping it also keeps the parent folder. Any exception
        /// stops the remaining deletions and is only logged, so the folder may be left partly
        /// emptied.
        /// </summary>
        public void DeleteADirectory(string strDirectoryPath)
        {
            try
            {
                string[] strFiles;
                var deleteFolder = true;

                strFiles = Directory.GetFiles(strDirectoryPath);
                foreach (string strFile in strFiles)
                {
                    File.Delete(strFile);
                }

                strFiles = Directory.GetDirectories(strDirectoryPath);

                foreach (string strFile in strFiles)
                {
                    // The match uses the name without extension and is case-sensitive.
                    // "SyncThumbnailFile" and "SyncThumbnailFile.bak" are both kept, but
                    // "syncthumbnailfile" is deleted.
                    if (Path.GetFileNameWithoutExtension(strFile).Equals("SyncThumbnailFile"))
                        deleteFolder = false;
                    else
                        Directory.Delete(strFile, true);
                }

                // Reached only when no thumbnail folder was found. Deleting the folder recursively
                // then removes anything left in it.
                if (deleteFolder)
                {
                    Directory.Delete(strDirectoryPath, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// The order matters. The shared token is cancelled first so token-aware work stops before
        /// upload and sync are stopped, and SaveManager is destroyed last, after the log tasks have
        /// been closed.
        /// </summary>
        private async Task CloseTasks()
        {
            ShareData.TaskCancelToken.Cancel();

            #region CloudPhoto
            // Calling Equals on the literal makes a null CloudPhotoVersion simply fail the check.
            // The comparison is exact, so only the string "v2.0" stops the photo channels.
            if ("v2.0".Equals(ShareData.CloudPhotoVersion))
            {
                LogHelper.WriteBeginTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "Channels.stop");
                CloudPhotoV2Helper.Instance.ChanncelStop();
                LogHelper.WriteEndTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "Channels.stop");
                BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object>
                    {
                        { "CloseTasks", "Channels.stop" }
                    });
            }

            #endregion

            BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object>
                    {
                        {"CloseTasks", "PushQuit"}
                    });
            LogHelper.WriteBeginTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "StopUpload");
            SyncUploadFiles.Instance.StopUpload();
            LogHelper.WriteEndTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "StopUpload");
                    BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object>
                    {
                        { "CloseTasks", "StopUpload" }
                    });

            #region SyncDisk

            LogHelper.WriteBeginTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "StopSync");
            // Awaited, so the log upload and save manager steps below start only after sync has
            // stopped.
            await SyncHelper.StopSync();
            LogHelper.WriteEndTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "StopSync");
            BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object>
                    {
                        { "CloseTasks", "StopSync" }
                    });

            BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object>
                    {
                        {"CloseTasks", "Destory SqliteConnection"}
                    });

            #endregion

            LogHelper.WriteBeginTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "CloseBia OprTask");
            BiLogManager.Instance.CloseBiTask();
            OperationLogService.Instance.StopOperateLogUpload();
            LogHelper.WriteEndTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "CloseBia OprTask");

            await SaveManager.Instance.Destory();
            LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "Exit Over");
        }

        /// <summary>
        /// Writes the current sync folder under section SyncSetting, key SyncPath, in the given INI
        /// file.
        /// </summary>
        private void WriteSyncIniPath(string syncSettingPath)
        {
            IniFileHelper iniSyncFile = new IniFileHelper(syncSettingPath);
            iniSyncFile.IniWriteValue("SyncSetting", "SyncPath", ShareData.UserPropertiesShow.SyncCloudFolder);
        }

        /// <summary>
        /// The parameter is an object because it arrives as the Task.Factory.StartNew state.
        /// Whatever happens in the try block, the finally block hides the tray icon, closes the
        /// waiting window and ends the process, so this method never returns to a running app.
        /// </summary>
        private async void ExitSet(object isTransferFailure)
        {
            LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "ExitSet", "ExitSet");

            try
            {
                // Opens before the slower steps below and is closed in the finally block, just
                // before the process is killed.
                OpenWaitingWindow(FindResource("Exit_Loading") as string);

                //the application will wait we inform the SyncDisk to exit
                //so this function must be in ExitSet function

                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.ExitClient, type: OperateType.Left, extend:
                    OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)),
                    delay: OprTypeDelayedFlag.ClientRelatedStopOrLogout);

                LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "Notify SyncCloud Exit");
                // Writes the sync path to the INI file first, so it is on disk before the sync
                // process is told to exit.
                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
                    //DTS2019031311984 ,That auto login and user start syncdisk at the same time
                    //because SettingSyncPath didn't be written 
                    //this operation will cause syncdisk error
                    WriteSyncIniPath(FileHelper.SettingSyncPath);

                    //we should wait to inform syncdisk exit
                    await Task.Run(() =>
                    {
                        // The IPC exit command runs on a pool thread. The await keeps the calling
                        // thread free until it returns, and only then is the monitor reset.
                        IPCClient.GetInstance().PushStatusCommand(StatusCode.ExitCode, true);
                    });

                    // The monitor is reset once the exit command has returned.
                    MonitorHelper.Instance.MonitorReset(true);
                    //send a flag to prevent exception

                    LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.CTDAppLog, this.GetType().Name, "Stop SyncDisk Process Monitor");
                }

                #region Operation
                // true.Equals on the boxed state is true only for a boxed true. Null or false skip
                // the transfer-failure step, and every caller shown here passes false.
                if (true.Equals(isTransferFailure))
                    await App._transferWindow.Failure(false, false);
                #endregion

                LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "ExitSet", "HideNotifyIcon");
                BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object> {
                        { "ExitSet", "HideNotifyIcon" }
                });

                // Device unregistration is sent only when the network check reports online, and
                // its result is not used.
                if (CheckNetHelper.Instance.OnlineStatus)
                    PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.UserDeviceUnRegister, new object());

                LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus);
                BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object> {
                        { "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus }
                });

                // The token call and its log entry come before CloseTasks, while the network
                // services are still running.
                RTChangeAT.DecryptGetAT(true);
                LogHelper.WriteTraceLog(ModuleType.PC_CLOD, UpLogType.SyncDiskLog, this.GetType().Name, "ExitSet", "Refresh RT Time");

                BiLogManager.Instance.OperateLog(UpLogType.SyncDiskLog, new Dictionary<string, object> {
                        { "ExitSet", "Refresh RT Time" }
                });

                // Any exception from the steps above skips straight to the catch block, so
                // CloseTasks may not run before the process is killed.
                await CloseTasks();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            finally
            {
                #region Exit
                // Hides the tray icon and closes the waiting window before the kill, so neither is
                // left on screen.
                App.HideNotifyIcon(false);
                //Stop the waiting window before we exit the app
                CloseWaitingWindow();

                // Killing the current process ends it at once, whatever foreground threads or
                // pending writes remain.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
                Environment.Exit(0);
                #endregion
            }
        }

        /// <summary>
        /// Application.Current.Windows may only be used on the UI thread, so the loop goes through
        /// Dispatcher.Invoke and can be called from any thread.
        /// </summary>
        private void HideShutDown()
        {
            Dispatcher.Invoke(() =>
            {
                foreach (Window element in Application.Current.Windows)
                {
                    element.Hide();
                }
            });
        }

        /// <summary>
        /// Marks the transfer window's tasks as failed only when the setup window reports tasks.
        /// The returned task is not awaited, so the browser plugin shutdown and the exit follow
        /// right after it starts.
        /// </summary>
        private void ForcedUpdateExit()
        {
            if (App.notificationWindow != null && App.notificationWindow.setUpWindow != null &&
                 App.notificationWindow.setUpWindow.HasTasks)
            {
                App._transferWindow?.Failure(true, true);
            }
            WebBrowserPlugin.Shutdown();
            Environment.Exit(0);
        }

        private void ApplicationExitSet()
        {
            //MainWindowClosingJust用于窗口最小化，系统退出，升级退出时使用
            //升级退出时点击立即退出，确认关闭 = true用于确保立即退出没有问题
            //升级退出时非强制（稍后）退出，确认关闭 = true用于系统自定义优雅退出流程
            //窗口最小化系统托盘 不退出 ，确认关闭 = false
            //系统退出，确认关闭 = true
            _comFirmClose = true;
            // Setting the flag first lets BaseWindow_Closing allow the close instead of hiding the
            // window to the tray.
            App.HideNotifyIcon(false);
        }
        #endregion

        /// <summary>
        /// Activates the app first and then opens the capacity window as a modal dialog owned by
        /// the main window, so this call blocks until that dialog closes.
        /// </summary>
        private void OpenCloudStorageCommand()
        {
            var window = new CloudCapacity();
            App.ActiveWindow(true);
            window.Owner = this;

            window.ShowDialog();
        }

        /// <summary>
        /// Until _comFirmClose is set, closing is cancelled and the app goes to the tray. The tray
        /// icon is shown, every window is hidden and the taskbar entry is removed.
        /// </summary>
        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_comFirmClose)
            {
                e.Cancel = true;
                App.HideNotifyIcon(true);


                // If the upload manager is open, it is swapped for the mini pop-up, so that view
                // is what remains when the window is shown again.
                if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility)
                {
                    _viewModel.TransferWindowViewModel.PopUpWindowMiniVisibility = true;
                    _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                }

                //bug DTS2018110112543
                foreach (Window element in Application.Current.Windows)
                {
                    element.Hide();
                }
                //Hide the Show in taskbar icon
                this.ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// _nowWindowState keeps the previous state, so the Normal branch can tell a restore from
        /// minimized apart from other changes. It is updated last, after every branch.
        /// </summary>
        private void BaseWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                BiLogManager.Instance.OperateLog(UpLogType.MainClickEvent, null, null);
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.Minimise,
                    type: OperateType.Left, stacks: 1, delay: OprTypeDelayedFlag.ClientRelatedStopOrLogout);
            }
            else if (this.WindowState == WindowState.Maximized)
            {
                // For example, with 3 upload tasks on the upload page, the manager is shown and
                // the primary pop-up is hidden. With 0 tasks or another page, nothing changes.
                if (((BaseListViewModel<UploadViewModel, UploadTask>)_viewModel.TransferWindowViewModel.UploadTaskListViewModel).TotalCount > 0
                   && ShareData.CurrentPageType == PageType.Up)
                {
                    // Setting false and then true makes the value pass through a change even when
                    // it was already true.
                    _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                    _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                    _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                }

                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RestartMainWindow, type: OperateType.Left, stacks: 1, delay: OprTypeDelayedFlag.ClientRelatedStopOrLogout);
            }
            else // pc version not support resume minimise button
            {
                // Only a restore from minimized writes the show entry; every restore writes the
                // taskbar maximize operation log.
                if (_nowWindowState == WindowState.Minimized)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.MaxinumStateShow, null, null);
                }
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ClickTaskBarIconToMaximize, type: OperateType.Left, stacks: 1, delay: OprTypeDelayedFlag.ClientRelatedStopOrLogout);
            }
            _nowWindowState = this.WindowState;
        }

        /// <summary>
        /// Visibility changes are logged the same way as state changes: becoming visible counts as
        /// a maximize from the taskbar, and becoming hidden counts as a minimise.
        /// </summary>
        private void BaseWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                BiLogManager.Instance.OperateLog(UpLogType.MaxinumStateShow, null, null);
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ClickTaskBarIconToMaximize, type: OperateType.Left);
            }
            else
            {
                BiLogManager.Instance.OperateLog(UpLogType.MainClickEvent, null, null);
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.Minimise, type: OperateType.Left);
            }
        }

        /// <summary>
        /// Does nothing unless the user confirmed. The logout request result is not checked before
        /// MainLogOut runs, so local logout happens even if the request fails.
        /// </summary>
        private void MainConfirmLogout(bool isConfirmed)
        {
            if (isConfirmed)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ClickConfirmToLogout, type: OperateType.Left);

                //call api to logout
                var logoutResult = PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.LogoutUrl, null);
                MainLogOut(false, true);
            }
        }
    }
}
