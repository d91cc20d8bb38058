/*
 * Implements the dialog and overlay side of the main window: waiting, migration, update, download
 * and export popups, the drag-and-drop upload path, the storage space check, and a Win32 hook for
 * horizontal wheel tilt on the album page. Window work is routed through Dispatcher.BeginInvoke
 * when it can be queued, or Dispatcher.Invoke when the caller needs a result. Open and close pairs
 * share fields such as _waitingWindow and _dataMigratingWindow plus ShareData flags, and a null
 * field means no dialog is open. The portal overlay needs two steps: Portal_FrameLoadEndAction
 * injects a hidden element with id _div into the page, and ShowMask later shows or hides that
 * element.
 */
using CefSharp;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.WebBrowser;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using OleDataFormats = System.Windows.DataFormats;
using OperationLog = SyreBex.Service.OperationLog;

namespace SyreBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 一级窗口类
    public partial class MainWindow : BaseWindow, IApp, IPopupOperate, IUpgrade
    {
        /// <summary>
        /// 打开开通空间窗口
        /// </summary>
        public void ShowPurchaseSpaceWindow(string adParameter = "")
        {
            // Only ad parameters containing this exact substring record the popup time; with the
            // default empty parameter the block is skipped and the window simply opens.
            if (adParameter.Contains("capacity=2048&productType"))
            {
                var now = DateTime.Now;
                // The current time is converted to a long, then stored as text both in memory and
                // in the UserProperties row keyed EquityActivitiePopupTime. The database write is
                // started without waiting for it.
                ShareData.UserPropertiesShow.EquityActivitiePopupTime = now.ConvertDateTimeToLong().ToString();
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.EquityActivitiePopupTime, "EquityActivitiePopupTime"));

                // Only the channel=2 variant of the ad link also logs an immediate popup web click
                // event.
                if (adParameter.Contains("channel=2"))
                {
                    OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PopupWebClick, OperateType.WebEvent, 1, null, 0, OprTypeDelayedFlag.OprImmediately);
                }
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Setting Topmost to true and then back to false brings the window to the front
                // without leaving it pinned above other windows.
                Topmost = true;
                Topmost = false;

                App.notificationWindow.ShowPurchaseSpaceWindow(adParameter);
            }));
        }

        /// <summary>
        /// 关闭开通空间窗口，并置为null
        /// </summary>
        private void ResetPurchaseSpaceWindow()
        {
            try
            {
                // The close runs synchronously on the UI thread through Invoke. The field is
                // cleared in the catch block as well, so a failed close still lets the next open
                // create a fresh window.
                LogHelper.WriteTraceLog(ModuleType.PcApplication, UpLogType.DataSynLogout, GetType().Name, MethodBase.GetCurrentMethod().Name,
                    "close PurchaseSpaceWindow");
                this.Dispatcher.Invoke(() =>
                {
                    upgradeSpaceWindow?.Close();
                    upgradeSpaceWindow = null;
                });
            }
            catch (Exception ex)
            {
                upgradeSpaceWindow = null;
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:" + MethodBase.GetCurrentMethod().Name + "-Exception:" + ex.Message);
            }
        }

        private void BaseWindow_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // File drags are refused as they enter. PreviewDragOver then decides, on each move,
            // whether this page accepts them.
            if (e.Data.GetDataPresent(OleDataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void BaseWindow_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(OleDataFormats.FileDrop))
            {
                // The default is to refuse the drop. Copy is allowed only on the Album page while
                // no gallery picture detail view is open.
                e.Effects = DragDropEffects.None;

                if (PageType.Album.Equals(ShareData.CurrentPageType) && !App._transferWindow._viewModel.IsGalleryPicDetail)
                {
                    e.Effects = DragDropEffects.Copy;
                }

                e.Handled = true;//其他板块关闭拖入上传
            }
        }

        private async void Portal_WebDragOver(object sender, WebDrapOverEventArgs e)
        {
            // The space check runs first and, with its defaults, shows its own message, so a full
            // account stops here before any file is inspected.
            if (!await HasEnoughSpace())
                return;


            // While a gallery picture detail view is open, dropped files are ignored without any
            // message.
            if (App._transferWindow._viewModel.IsGalleryPicDetail)
            {
                return;
            }

            int errorCount = 0;
            string[] dragFiles = e.FileNames.ToArray();
            List<string> correctFiles = new List<string>();
            if (dragFiles != null && dragFiles.Length > 0)
            {
                // If there are too many files, none are uploaded. The limit is shown with group
                // separators through {0:N0}, for example "1,000" under an English culture.
                if (dragFiles.Length > ShareData.PcclientProperties.UploadMaxCount)
                {
                    //一次上传{0}个文件
                    MessageBoxHelper.MessageError(this, string.Format(FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), FindResource("FullPrompt_Btn") as string);
                    return;
                }
                foreach (var filePath in dragFiles)
                {
                    // The extension is the text after the last dot, in lower case. For
                    // "C:\a\IMG.JPG" it is "jpg", which is tested as ".jpg". A path with no dot
                    // has LastIndexOf equal to -1, so the whole path becomes the extension and is
                    // normally counted as an error.
                    string filePathLastName = filePath.Substring(filePath.LastIndexOf(".") + 1, filePath.Length - filePath.LastIndexOf(".") - 1).ToLower();
                    if (!GlobalConstDescription.UPLOADIMAGEFORMAT.Contains("." + filePathLastName))
                    {
                        errorCount = errorCount + 1;
                    }
                    else
                    {
                        correctFiles.Add(filePath);
                    }
                }
                if (errorCount > 0)
                {
                    // If every file is rejected, only a notice is shown and nothing is uploaded.
                    // With some valid files, a singular or plural resource asks for confirmation,
                    // and only the valid files are uploaded on OK.
                    if (errorCount == dragFiles.Length)
                    {
                        MessageBoxHelper.MessageNormal(this, (FindResource("Error_MainWindowGalleryWebDragAllFileCountFormat") as string) + FindResource("Error_MainWindowGalleryWebDragFileContent"), FindResource("FullPrompt_Btn") as string);
                    }
                    else if (errorCount == 1)
                    {
                        if (MessageBoxHelper.MessageOKCancel(this, string.Format(FindResource("Error_MainWindowGalleryWebDragPartFileCountFormat") as string, errorCount, " ") + FindResource("Error_MainWindowGalleryWebDragFileContent")
                            , FindResource("Button_Confirm") as string, FindResource("Button_Cancel") as string) == MessageBoxResult.OK)
                        {
                            App._transferWindow.DragFilesIntoPC(correctFiles);
                        }
                    }
                    else
                    {
                        if (MessageBoxHelper.MessageOKCancel(this, string.Format(FindResource("Error_MainWindowGalleryWebDragPartFileCountFormats") as string, errorCount, " ") + FindResource("Error_MainWindowGalleryWebDragFileContent"), FindResource("Button_Confirm") as string,
                            FindResource("Button_Cancel") as string) == MessageBoxResult.OK)
                        {
                            App._transferWindow.DragFilesIntoPC(correctFiles);
                        }
                    }
                }
                else
                {
                    // With no rejected files, the full list is uploaded without asking.
                    App._transferWindow.DragFilesIntoPC(dragFiles.ToList());
                }
            }
        }

        private void MainUserInfoHeaderLogOut()
        {
            _viewModel.On_LogInOrOut(true);
        }

        /// <summary>
        /// 打开等待窗口
        /// </summary>
        public void OpenWaitingWindow(string title = null)
        {
            // The mask and the hasWaitingWindow flag are set on the calling thread before the
            // dialog is queued, so other code sees the waiting state at once.
            _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Visible;
            ShareData.hasWaitingWindow = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveWindow(true);
                // A waiting window that is already open is kept. ShowDialog blocks this dispatcher
                // callback in a nested message loop until CloseWaitingWindow closes it.
                if (_waitingWindow == null)
                {
                    if (string.IsNullOrEmpty(title))
                    {
                        // A null or empty title falls back to the Data_Loading resource.
                        title = FindResource("Data_Loading") as string;
                    }
                    _waitingWindow = new LoadingBoxWindow()
                    {
                        Owner = this,
                        Title = title
                    };
                    _waitingWindow.ShowDialog();
                }
            }));

        }

        public void OpenWaitingWindow(int count, string title = null)
        {
            _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Visible;
			ShareData.hasWaitingWindow = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveWindow(true);
                if (_waitingWindow == null)
                {
                    // This variant shows a countdown and never applies the Data_Loading fallback,
                    // so a null title stays null.
                    _waitingWindow = new LoadingBoxWithCountWindow(count, title)
                    {
                        Owner = this,
                        Title = title
                    };
                    _waitingWindow.ShowDialog();
                }
            }));
        }

        public void SetRemainingCount()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only the count variant can be decremented. If a plain LoadingBoxWindow or no
                // window is open, the call does nothing.
                if (_waitingWindow != null && _waitingWindow is LoadingBoxWithCountWindow)
                {
                    ((LoadingBoxWithCountWindow)_waitingWindow).SetRemainingCount();
                }
            }));
        }

        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        public void CloseWaitingWindow()
        {
            // The close is queued through BeginInvoke behind any earlier queued open. If Close is
            // called right after Open, the open runs first and is then closed, not left showing.
            ShareData.hasWaitingWindow = false;
            _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Collapsed;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_waitingWindow != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.PcApplication, UpLogType.ALL, GetType().Name, nameof(CloseWaitingWindow), "CloseWaitingWindow Title:" + _waitingWindow.Title);
                    _waitingWindow.Close();
                    _waitingWindow = null;
                }
                else
                {
                    LogHelper.WriteTraceLog(ModuleType.PcApplication, UpLogType.ALL, GetType().Name, nameof(CloseWaitingWindow), "CloseWaitingWindow is null");

                }
            }));
        }

        /// <summary>
        /// 打开数据迁移等待窗口
        /// </summary>
        public void OpenDataMigratingWindow()
        {
            // Unlike the waiting window, the flag, mask and app mask are all set inside the
            // dispatcher callback, so they change only when the UI thread runs it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Visible;
                AppManager.Instance.App.ShowMask(true);
                ShareData.hasDataMigratingWindow = true;
                App.ActiveWindow(true);
                // Uploads refused for the migration are queued again once it ends.
                _viewModel.TransferWindowViewModel?.CheckDataMigratingState();
                // Only one migration dialog exists at a time. ShowDialog blocks here until
                // CloseDataMigratingWindow closes it and clears the field.
                if (_dataMigratingWindow == null)
                {
                    LogHelper.WriteTraceLog(ModuleType.PcApplication, UpLogType.ALL, GetType().Name, nameof(OpenDataMigratingWindow), "OpenDataMigratingWindow");
                    _dataMigratingWindow = new DataMigratingWindow()
                    {
                        Owner = this,
                    };
                    _dataMigratingWindow.ShowDialog();
                }

            }));

        }

        /// <summary>
        /// 关闭数据迁移等待窗口
        /// </summary>
        public void CloseDataMigratingWindow()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // State is cleared before the window check, so the mask and flag are reset even
                // when no migration window exists, which is only logged.
                ShareData.hasDataMigratingWindow = false;
                _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Collapsed;
                AppManager.Instance.App.ShowMask(false);
                if (_dataMigratingWindow != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.PcApplication, UpLogType.ALL, GetType().Name, nameof(CloseDataMigratingWindow), "CloseDataMigratingWindow");
                    _dataMigratingWindow.Close();
                    _dataMigratingWindow = null;
                }
                else
                {
                    LogHelper.WriteTraceLog(ModuleType.PcApplication, UpLogType.ALL, GetType().Name, nameof(CloseDataMigratingWindow), "CloseDataMigratingWindow is null");

                }
            }));

        }

        /// <summary>
        /// 打开试用下载窗口，并返回对话框执行结果
        /// </summary>
        /// <returns></returns>
        public bool? ShowDownloadWindow()
        {
            bool? downloadWindowResult = null;
            // Invoke blocks the caller until the dialog closes, which lets the dialog result be
            // returned from any thread.
            Dispatcher.Invoke(() =>
            {
                DownloadWindow downloadWindow = new DownloadWindow(false);
                downloadWindow.Owner = Application.Current.MainWindow;
                // The dialog is owned by this window only while it is visible; otherwise it is
                // owned by the application's main window.
                if (this.Visibility == Visibility.Visible)
                    downloadWindow.Owner = this;
                else
                    downloadWindow.Owner = Application.Current.MainWindow;
                downloadWindowResult = downloadWindow.ShowDialog();
            });
            return downloadWindowResult;
        }

        #region portal

        private void Portal_FrameLoadEndAction()
        {
            // The index page and the album plugin do not display the portal (they load about:blank).
            if (ShareData.CurrentPageType != PageType.Index && ShareData.CurrentPageType != PageType.MediaAlbum)
            {
                ShowPortal();
            }

            // A load caused by a refresh only clears the IsRefresh flag; the module reset and the
            // overlay injection below are skipped.
            if (_viewModel.IsRefresh)
            {
                _viewModel.IsRefresh = false;
            }
            else
            {
                // Away from Home, module clicks are enabled again, the module loading indicator is
                // hidden, and the native module UI is collapsed in favour of the portal page.
                if (PageType.Home != ShareData.CurrentPageType)
                {
                    _viewModel.MainWindowIndexControlViewModel.IsModuleCanClick = true;
                    _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
                    _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                }

                // Adds a hidden, full-page overlay div with id _div to the loaded page. ShowMask
                // looks this element up by id to dim the web content, so it relies on this
                // injection having run on the current page.
                portal.Mask("var _div=document.createElement('div');_div.id='_div';_div.style.cssText='left:0;top:0;position:fixed;display:none;background:#000000;opacity:0.1;width:0;height:0;zIndex:-1';document.body.appendChild(_div);");
            }

        }
        #endregion

        private void btnSkipToMain_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.MainModuleUIVisibility = Visibility.Visible;
            // The native main module UI is shown in place of the portal, which is hidden but not
            // unloaded.
            portal.Visibility = Visibility.Hidden;
        }

        public void DirectoryNotExist()
        {
            // Runs on the UI thread through Invoke. Only confirming the message reloads the portal
            // at the Files page path.
            Dispatcher.Invoke(() =>
            {
                if (MessageBoxResult.OK.Equals(MessageBoxHelper.MessageNormal(this, FindResource("CloudDisk_FileNotExist") as string, FindResource("FullPrompt_Btn") as string)))
                {
                    portal.Refresh(InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.Files));
                }
            });
        }

        private void _viewModel_ShowExportFolderBrowserDialogAction(Action<string> callBack)
        {
            // The browser cookies are copied to the view model and set as global cookies before
            // the file dialog opens, and the dialog waits for that step to finish.
            _viewModel.DicCookies = portal._cookieVisitor.AllCookies;
            portal.SetGlobalCookieAsync(portal.Url).ContinueWith(t =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    using (var dialog = new System.Windows.Forms.OpenFileDialog())
                    {
                        dialog.Filter = "vCard File (*.vcf)|*.vcf";
                        dialog.RestoreDirectory = true;
                        dialog.FileName = "contacts.vcf";
                        // CheckFileExists is false, so the user can type a new file name; the
                        // dialog serves as a save picker with contacts.vcf as the default name.
                        dialog.CheckFileExists = false;
                        dialog.Multiselect = false;
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            callBack(dialog.FileName);
                        }
                        else
                        {
                            // A cancelled dialog does not call the callback. It logs an export
                            // result with num set to 0.
                            OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ExportContactResult, OperateType.WebEvent, 0, OperationLog.OperationLogManger.GetExtend(new KeyValuePair<string, object>("num", 0)), 0, OprTypeDelayedFlag.OprImmediately);
                        }
                    }
                }));
            });
        }

        private void _viewModel_ExportLoadingAction(Common.Enum.PopupType.PopupEnum enumPopupType, string folderPath)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    // Any popup still open is closed before a new one is created, so only one
                    // popup from this path exists at a time.
                    ClosePopup();
                    // Only the VCF export loading popup and the tips window receive the folder
                    // path as a constructor argument; other popup types get an empty argument
                    // array.
                    if (enumPopupType == Common.Enum.PopupType.PopupEnum.ExportVcf_Loading || enumPopupType == Common.Enum.PopupType.PopupEnum.TipsWindow)
                    {
                        CreatePopup(enumPopupType, new object[] { folderPath });
                        _popup.ShowDialog();
                    }
                    else
                    {
                        CreatePopup(enumPopupType, new object[0]);
                        _popup.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    ClosePopup();
                    LogHelper.WriteErrorLog(ex.Message);
                }
                finally
                {
                    // ShowDialog blocks until the popup ends, so the finally block closes it after
                    // a normal return as well as after an error.
                    ClosePopup();
                }
            }));
        }

        //test
        private void test_Click(object sender, RoutedEventArgs e)
        {
            // Starts a contact export with a null argument directly from a button click, bypassing
            // the view model actions above.
            Portal.Business.Contacts contacts = new Portal.Business.Contacts();
            contacts.ExportContacts(null);
        }

        public void ShowPortal()
        {
            portal.Visibility = Visibility.Visible;
        }
        public void HidePortal()
        {
            portal.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 检查剩余空间是否充足
        /// </summary>
        /// <param name="isShowMessage"></param>
        public async Task<bool> HasEnoughSpace(bool isShowMessage = true, bool querySpace = true)
        {
            //是否有足够空间
            bool hasEnough = true;
            // With querySpace set, the upload task manager's own check decides. Otherwise the
            // remaining space must be strictly greater than UploadMinSpace, so a value exactly
            // equal to it counts as not enough.
            if (querySpace)
                hasEnough = TaskManager<UploadTask>.Instance.HasEnoughSpace();
            else
                hasEnough = TaskManager<UploadTask>.Instance.GetLeaveSpace(null) > ShareData.PcclientProperties.UploadMinSpace;


            if (hasEnough)
            {
                // When space is sufficient, the home page space message flag is cleared; it is
                // never set here.
                ShareData.ShowSpaceMessageInHome = false;
            }

            if (isShowMessage)
            {
                if (!hasEnough)
                {
                    // When the total space is zero or negative, the method returns true even
                    // though the check failed, and no message is shown. This happens only when
                    // isShowMessage is true; otherwise the raw result is returned.
                    if (ShareData.AllSpace > 0)
                    {
                        string warningSource = "UserSpaceInfo_Use_AlmostFullWarning";

                        // If the free space (AllSpace minus UsedSpace) is under this fixed
                        // threshold, the purchase-space prompt replaces the almost-full error
                        // message.
                        if (ShareData.AllSpace - ShareData.UsedSpace < 16106127.36)
                        {
                            ShowPurchaseSpaceMessage();
                            return hasEnough;
                        }

                        MessageBoxHelper.MessageError(Application.Current.MainWindow, Application.Current.FindResource(warningSource) as string, Application.Current.FindResource("Prompt_ConfirmButton") as string);
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return hasEnough;
        }



        /// <summary>
        /// 关闭更新界面
        /// </summary>
        private void UpdateWindow_UpdateErrorEvent()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Brings the application window back and calls HideNotifyIcon(true) on the UI
                // thread.
                App.ActiveWindow(true);
                App.HideNotifyIcon(true);
            }));
        }

        /// <summary>
        /// 控制遮罩层显示或隐藏
        /// </summary>
        /// <param name="isShowMask">是否显示遮罩</param>
        public void ShowMask(bool isShowMask)
        {
            // Returns before the window has loaded. While hiding, if owned dialogs are still
            // visible and the mask is showing, the mask is kept so it stays under those dialogs.
            if (!IsLoaded)
                return;
            if (!isShowMask && CertifyOwnedWindow() && _viewModel.MaskVisibility == Visibility.Visible)
                return;

            if (_viewModel.MaskVisibility == Visibility.Visible)
            {
                _viewModel.MaskVisibility = isShowMask ? Visibility.Visible : Visibility.Collapsed;
                // The web overlay is toggled only off the Home and Album pages and only while the
                // portal is visible, because elsewhere no _div may be showing. The native mask is
                // set first in either case.
                if (ShareData.CurrentPageType != PageType.Home && ShareData.CurrentPageType != PageType.Album && portal.Visibility == Visibility.Visible)
                {
                    if (isShowMask)
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='block';_div.style.zIndex=999;_div.style.width='100%';_div.style.height='100%'");
                    else
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='none';_div.style.zIndex=-1;_div.style.width=0;_div.style.height=0");
                }
            }
            else
            {
                _viewModel.MaskVisibility = isShowMask ? Visibility.Visible : Visibility.Collapsed;
                if (ShareData.CurrentPageType != PageType.Home && ShareData.CurrentPageType != PageType.Album && portal.Visibility == Visibility.Visible)
                {
                    if (isShowMask)
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='block';_div.style.zIndex=999;_div.style.width='100%';_div.style.height='100%'");
                    else
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='none';_div.style.zIndex=-1;_div.style.width=0;_div.style.height=0");
                }
            }
        }

        public bool CertifyOwnedWindow()
        {
            int ownedWindowCount = 0;
            bool hasOwnedWindow = false;
            // Counts visible windows owned by the application's main window, not necessarily by
            // this one. Windows named glowWindow are skipped, and only CommonWindow or BaseWindow
            // types count.
            foreach (Window wd in Application.Current.MainWindow.OwnedWindows)
            {
                if (wd.Name != "glowWindow" && (wd is CommonWindow || wd is BaseWindow) && wd.Visibility == Visibility.Visible)
                {
                    ownedWindowCount++;
                }
            }
            if (ownedWindowCount > 0)
            {
                hasOwnedWindow = true;
            }
            return hasOwnedWindow;
        }

        /// <summary>
        /// 判断是否存在公共窗口
        /// </summary>
        public bool CertifyOwnedCommonWindow()
        {
            int ownedWindowCount = 0;
            bool hasOwnedWindow = false;
            // Same count as CertifyOwnedWindow, but any visible owned window except glowWindow
            // counts, whatever its type.
            foreach (Window wd in Application.Current.MainWindow.OwnedWindows)
            {
                if (wd.Name != "glowWindow" && wd.Visibility == Visibility.Visible)
                {
                    ownedWindowCount++;
                }
            }
            if (ownedWindowCount > 0)
            {
                hasOwnedWindow = true;
            }
            return hasOwnedWindow;
        }

        /// <summary>
        /// 显示更新提示窗
        /// </summary>
        /// <param name="updateParameterModel"></param>
        public async void ShowUpdateReminderWindow(Model.UpdateModels.UpdateParameterModel updateParameterModel)
        {
            // Awaiting the dispatcher operation makes this method finish only after the callback,
            // including any modal dialog it shows, has returned. Exceptions are logged, not
            // rethrown.
            await Dispatcher.BeginInvoke(new Action(() =>
           {
               try
               {
                   // A new reminder is created when none exists or the previous one is hidden.
                   // Otherwise the visible reminder is asked to bring up its download window.
                   if (updateReminderWindow == null || !updateReminderWindow.IsVisible)
                   {
                       updateReminderWindow = new Update.UpdateReminderWindow(updateParameterModel);
                       updateReminderWindow.Owner = this;
                       updateReminderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                       updateReminderWindow.ShowDialog();
                   }
                   else
                   {
                       updateReminderWindow.ActiveUpdateDownloadWindow();
                   }
               }
               catch (Exception ex)
               {
                   LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:" + nameof(ShowUpdateReminderWindow) + "-Exception:" + ex.Message);
               }
           }));
        }


        /// <summary>
        /// 显示更新下载窗口
        /// </summary>
        /// <param name="updateParameterModel"></param>
        public async void ShowUpdateDownLoadWindow(Model.UpdateModels.UpdateParameterModel updateParameterModel)
        {
            await Dispatcher.BeginInvoke(new Action(() =>
           {
               try
               {
                   // The download window is created once and kept in the field for later calls.
                   // Errors while showing it are logged.
                   if (updateDownloadWindow == null)
                   {
                       updateDownloadWindow = new Update.UpdateDownloadWindow(updateParameterModel);
                   }
                   updateDownloadWindow.Owner = this;
                   updateDownloadWindow.ShowDialog();
                   updateDownloadWindow?.Activate();
                   updateDownloadWindow.Topmost = true;
                   updateDownloadWindow.Topmost = false;
               }
               catch (Exception ex)
               {
                   LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:" + nameof(ShowUpdateDownLoadWindow) + "-Exception:" + ex.Message);
               }
           }));
        }

        /// <summary>
        /// 获取主窗口窗体状态
        /// </summary>
        /// <returns></returns>
        public bool GetMainWindowState()
        {
            bool state = false;
            // A hidden window counts as minimized and returns true without reaching the
            // dispatcher. Otherwise true means the state is neither Normal nor Maximized, and a
            // failed Invoke returns false.
            if (!this.IsVisible)
                return true;
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (this.WindowState != WindowState.Normal && this.WindowState != WindowState.Maximized)
                    {
                        state = true;
                    }
                }));
                return state;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 关闭更新下载窗口并置为null
        /// </summary>
        private void ResetUpdateReminderWindow()
        {
            try
            {
                // Closes synchronously on the UI thread. As with the purchase window, the field is
                // also cleared on failure so that a new reminder can be created.
                this.Dispatcher.Invoke(() =>
                {
                    updateReminderWindow?.Close();
                    updateReminderWindow = null;
                });
            }
            catch (Exception ex)
            {
                updateReminderWindow = null;
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:UpdateDownloadWindowClose-Exception:" + ex.Message);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Logs only double clicks that land directly on a Grid or StackPanel of the main
            // window. The event logged depends on the window state at that moment: Normal logs a
            // restore and Maximized logs a maximize.
            if (e.Source is MainWindow && (e.OriginalSource is Grid || e.OriginalSource is StackPanel))
            {
                if (this.WindowState == WindowState.Normal)
                    OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.WinRestore, OperateType.ClickEvent, 1, null, 0, OprTypeDelayedFlag.OprDelayed);
                else if (this.WindowState == WindowState.Maximized)
                    OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.WinMaximize, OperateType.ClickEvent, 1, null, 0, OprTypeDelayedFlag.OprDelayed);
            }
        }
        // [AWD-972]
        /// <summary>
        /// mouse scrolling hook
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) //於MainWindow中hook事件
        {
            // The HwndSource exists only after the source is initialized, so the hook is added
            // here rather than in the constructor.
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(gridMainwindow) as HwndSource;
            source?.AddHook(new HwndSourceHook(Hook));
        }

        // [AWD-972]
        /// <summary>
        /// win32 callback for horizontal mouse scrolling (album page)
        /// </summary>
        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) //接收callback
        {
            // Horizontal wheel messages are taken over only on the Album page while its
            // full-screen or detail view is visible. All other messages return IntPtr.Zero and
            // pass through.
            if (PageType.Album == ShareData.CurrentPageType && (ShareData.isAlbumFullScreenVisibility || ShareData.isAlbumDetailVisibility))
            {
                switch (msg)
                {
                    case WM_MOUSEHWHEEL: // mouse horizentally scroll
                        LogHelper.WriteTraceLog(ModuleType.PcclientsBusiness, UpLogType.MouseHWheel, GetType().Name, MethodBase.GetCurrentMethod().Name,
                            "wParam:" + wParam.ToString());
                        BiLogManager.Instance.OperateLog(UpLogType.MouseHWheel, new Dictionary<string, object> { { MethodBase.GetCurrentMethod().Name, WM_MOUSEHWHEEL.ToString() } });
                        // The signed tilt is the high word of wParam. HIWORD returns it as an
                        // unsigned value from 0 to 65535, and the cast to short restores the sign;
                        // for example, wParam 0xFF880000 gives 0xFF88, which is -120.
                        int delta = (short)HIWORD(wParam);
                        OnMouseTilt(delta);
                        return new IntPtr(1); // must handle message system wont forward this message to scrollviewer
                }
            }
            return IntPtr.Zero;
        }

        // [AWD-972]
        private static int HIWORD(IntPtr ptr)
        {
            try
            {
                // ToInt64 fits any pointer value; only its low 32 bits, which hold the tilt, are
                // kept, so a 64-bit wParam above the int range gives its real delta.
                int val = unchecked((int)ptr.ToInt64());
                // Takes bits 16 to 31 of the low 32 bits. The arithmetic shift can leave sign bits
                // above them, so the mask keeps only 16 bits and the caller reapplies the sign.
                return (val >> 16) & 0xFFFF;
            }
            catch (Exception)
            {
                // Returns -1 if the conversion throws; the caller's short cast passes -1 through
                // unchanged.
                return -1;
            }
        }

    }
}
