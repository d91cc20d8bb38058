/*
 * Handles a set of main-window behaviours that all work through the static ShareData state.
 * Horizontal touchpad tilts become "SwitchPhoto" messages while the gallery's full-screen or
 * album-detail view is visible. Window activation starts or stops the capacity refresh. Notice
 * configuration is turned into a top banner, a notification popup or a detail dialog. The
 * recycle-bin page is opened on request: ShowRecentlyDeletePage sets IsIPCMessage and either loads
 * the portal itself or calls LoadedCollectionEnd, which consumes and clears that flag and reloads
 * the page once or twice depending on IsThroughLoginPortal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.ViewModel;
using System.Windows.Shell;

using SyreBex.Utils;
using SyreBex.Model.OM;
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser;

namespace SyreBex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow, IApp, IPopupOperate, IUpgrade
    {
        /// <summary>
        /// Turns a horizontal tilt into a photo switch for whichever gallery view is visible. Tilts
        /// arriving within 50 ms of the last accepted tilt are dropped, and ShareData.LastTime only
        /// advances on accepted tilts. For example, tilts at 0, 30 and 60 ms give: accepted,
        /// dropped (30 &lt; 50), accepted (60 ≥ 50).
        /// </summary>
        private void OnMouseTilt(int tilt)
        {

            TimeSpan sinceLastTilt = DateTime.Now.Subtract(ShareData.LastTime);

            if (sinceLastTilt.TotalMilliseconds < 50)
            {
                return;
            }
            else
            {
                ShareData.LastTime = DateTime.Now;
            }
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.gallery020100, GetType().Name, "OnMouseTilt", "tilt:" + tilt);

            // The position is relative to TheWnd and is used by both branches below to ignore
            // tilts over the window's edges.
            Point point = Mouse.GetPosition(TheWnd);
            if (ShareData.isAlbumFullScreenVisibility)
            {
                BiLogManager.Instance.OperateLog(UpLogType.gallery020100, new Dictionary<string, object> { { "OnMouseTilt", "AlbumFullScreenVisibility" } });
                // In full-screen view, tilts with the pointer in the top 32 units of the window
                // are ignored.
                if (point.Y > 32)
                {
                    String[] switchPhotoArgs = new String[2];
                    // A positive tilt maps to "right" and a negative one to "left". A tilt of
                    // exactly zero leaves both array entries null, but the message is still sent.
                    if (tilt > 0)
                    {

                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.gallery020140, GetType().Name, "OnMouseTilt", "The touchpad slides to the left");
                        BiLogManager.Instance.OperateLog(UpLogType.gallery020100, new Dictionary<string, object> { { "OnMouseTilt:FullScreen ", "The touchpad slides to the left" } });
                        switchPhotoArgs[0] = "full";
                        switchPhotoArgs[1] = "right";
                    }
                    if (tilt < 0)
                    {
                        switchPhotoArgs[0] = "full";
                        switchPhotoArgs[1] = "left";
                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.gallery020140, GetType().Name, "OnMouseTilt", "The touchpad slides to the right");
                        BiLogManager.Instance.OperateLog(UpLogType.gallery020100, new Dictionary<string, object> { { "OnMouseTilt:FullScreen ", "The touchpad slides to the right" } });
                    }
                    Messenger.Instance().Notify("SwitchPhoto", switchPhotoArgs);
                }

            }
            // This check is independent of the full-screen one, so if both visibility flags are
            // set, one tilt sends two SwitchPhoto messages: "full" and then "detail".
            if (ShareData.isAlbumDetailVisibility)
            {
                BiLogManager.Instance.OperateLog(UpLogType.gallery020100, new Dictionary<string, object> { { "OnMouseTilt", "AlbumDetailVisibility" } });
                bool isOK = false;
                // The left margin depends on the window width, and the top margin is 80 either
                // way. A pointer at (220, 100) counts in a 1200-wide window (220 > 200) but not in
                // a 1500-wide one (220 ≤ 240).
                if (this.Width > 1400)
                {
                    if (point.X > 240 && point.Y > 80)
                    {
                        isOK = true;
                    }
                }
                else
                {
                    if (point.X > 200 && point.Y > 80)
                    {
                        isOK = true;
                    }
                }
                if (isOK)
                {
                    String[] switchPhotoArgs = new String[2];
                    if (tilt > 0)
                    {

                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.gallery020140, GetType().Name, "OnMouseTilt:AlbumDetail ", "The touchpad slides to the left");
                        BiLogManager.Instance.OperateLog(UpLogType.gallery020100, new Dictionary<string, object> { { "OnMouseTilt:AlbumDetail ", "The touchpad slides to the right" } });
                        switchPhotoArgs[0] = "detail";
                        switchPhotoArgs[1] = "right";
                    }
                    if (tilt < 0)
                    {
                        switchPhotoArgs[0] = "detail";
                        switchPhotoArgs[1] = "left";
                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.gallery020140, GetType().Name, "OnMouseTilt", "The touchpad slides to the Right");
                    }
                    Messenger.Instance().Notify("SwitchPhoto", switchPhotoArgs);
                }
            }


        }
        #region Window操作
        /// <summary>
        /// Clicking the title returns to the PersonalCloud page. The wait indicator and the
        /// inter-message are hidden first, and nothing happens if that page is already current.
        /// </summary>
        private void TxtTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ShareData.CurrentPageType == PageType.PersonalCloud)
            {
                return;
            }
            _viewModel.Model.WaitVisibility = Visibility.Collapsed;
            _viewModel.Model.ShowInterMessage = Visibility.Collapsed;
            MainWindowIndexControlViewModel_ChangeModulesAction(PageType.PersonalCloud);
        }
        #endregion

        #region 激活窗口
        /// <summary>
        /// 激活窗口后启动容量刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheWnd_Activated(object sender, EventArgs e)
        {
            // Capacity refresh restarts only when PersonalCloud is the current page, but the
            // notice status is re-evaluated on every activation.
            if (ShareData.CurrentPageType == PageType.PersonalCloud)
                SyreBex.Service.Static.RefaceSpace.Instance.StartReface();
            //激活时判断当前是否有未处理提示
            SetNotice.RefaceStatus();

        }
        #endregion

        #region 失活窗口
        /// <summary>
        /// 失活窗口后停止容量刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TheWnd_Deactivated(object sender, EventArgs e)
        {
            // Deactivation stops the refresh whenever it is running, whatever page is current.
            if (!SyreBex.Service.Static.RefaceSpace.Instance.IsStopReface)
                SyreBex.Service.Static.RefaceSpace.Instance.StopReface();
        }
        #endregion


        #region IApp 成员
        /// <summary>
        /// The lock covers only the check and the creation, so concurrent callers create at most
        /// one dialog. ShowDialog runs outside the lock, so a second caller sees a non-null
        /// upSpaceWindow and returns at once instead of blocking. The field is cleared after the
        /// modal dialog closes, which lets the next call open it again.
        /// </summary>
        public void ShowPurchaseSpaceMessage()
        {
            lock (lock_object)
            {
                if (upSpaceWindow != null)
                    return;
                // Brings the main window forward before the modal dialog is created with it as
                // owner.
                App.ActiveWindow(true);
                ShareData.ShowSpaceMessageInHome = true;
                upSpaceWindow = new CustomDialog();
                upSpaceWindow.Owner = Application.Current.MainWindow;
            }
            upSpaceWindow.ShowDialog();
            upSpaceWindow = null;
        }

        /// <summary>
        /// Shows the top banner only when the notice config has an ontop entry whose showPages
        /// includes the Home page and whose content key exists in NoticeLanguage. If any of these
        /// is missing, the banner state is left unchanged. Exceptions are logged, not rethrown.
        /// </summary>
        public void ShowTopBanner()
        {
            if (ShareData.NoticeConfig == null)
                return;
            try
            {
                Ontop top = ShareData.NoticeConfig.ontop;
                if (top != null)
                {
                    if (top.showPages != null && top.showPages.Count > 0)
                    {
                        if (top.showPages.Contains(TopBannerPages.Home.ToString()))
                        {
                            if (top.content != null && ShareData.PcclientProperties.NoticeLanguage != null)
                            {
                                if (ShareData.PcclientProperties.NoticeLanguage.Keys.Contains(top.content))
                                {
                                    string topText = ShareData.PcclientProperties.NoticeLanguage[top.content];
                                    // Invoke is synchronous, so the banner text, its visibility
                                    // and HasShowTop are all set before this method returns, even
                                    // when it is called off the UI thread.
                                    Dispatcher.Invoke(() =>
                                    {
                                        var viewModel = DataContext as MainWindowViewModel;

                                        viewModel.MainWindowIndexControlViewModel.TopBanner = Visibility.Visible;
                                        viewModel.MainWindowIndexControlViewModel.TopBannerString = topText;
                                        ShareData.HasShowTop = true;

                                    });
                                }
                            }

                        }
                    }


                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Returns true once a notification window has been created and shown for the configured
        /// notice. It returns false when there is no notice, or when the lookup throws, for example
        /// when NoticeConfig is null or the content key is missing from NoticeLanguage.
        /// </summary>
        public bool ShowNotice()
        {
            try
            {
                Notice notice = ShareData.NoticeConfig.notice;
                if (notice != null)
                {

                    // The translated text gets " >" appended before it is passed to the window.
                    string message = ShareData.PcclientProperties.NoticeLanguage[notice.content] + " >";
                    Dispatcher.Invoke(() =>
                    {
                        var notificationWindow = new NotificationWindow(message)
                        {
                            Topmost = true
                        };
                        // The main window is activated before the topmost notification is shown.
                        Activate();
                        notificationWindow.Show();

                    });
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            return false;
        }

        /// <summary>
        /// Clears the banner only for the trigger type that is currently recorded in
        /// ShareData.TriggerType; calls for any other type do nothing.
        /// </summary>
        public void HideAllNotice(NoticeTriggerType triggerType)
        {
            if (triggerType != ShareData.TriggerType)
            {
                return;
            }
            // For operation-triggered notices, the banner stays while any interface is still
            // listed in errorInterfaceName.
            if (triggerType == NoticeTriggerType.Operation)
            {
                if (ShareData.errorInterfaceName.Count != 0)
                {
                    return;
                }
            }
            // Only the banner visibility and the two "has shown" flags are reset here; the window
            // created by ShowNotice is not touched.
            Dispatcher.Invoke(() =>
            {
                var viewModel = DataContext as MainWindowViewModel;
                viewModel.MainWindowIndexControlViewModel.TopBanner = Visibility.Collapsed;
                ShareData.HasShowTop = false;
                ShareData.HasShowNotice = false;
            });
        }

        /// <summary>
        /// Opens a modal dialog for the configured notice detail. The title and message are looked
        /// up in NoticeLanguage, and the buttons are taken directly from the config. Missing detail
        /// or language data is logged and the dialog is not opened. A key missing from
        /// NoticeLanguage throws and is logged by the catch.
        /// </summary>
        public void ShowNoticeDetail()
        {
            try
            {
                if (ShareData.NoticeConfig.detail == null)
                {
                    LogHelper.WriteErrorLog("Get Notice Detail Failed");
                    return;
                }
                if (ShareData.PcclientProperties.NoticeLanguage == null)
                {
                    LogHelper.WriteErrorLog("Get Language Message Failed");
                    return;
                }
                embeddedDetailWindow = new NoticeDetailWindow();
                embeddedDetailWindow.Owner = this;


                NoticeDetailViewModel viewModel = embeddedDetailWindow.DataContext as NoticeDetailViewModel;

                Model.OM.Detail detail = ShareData.NoticeConfig.detail;
                viewModel.Model.TitleString = ShareData.PcclientProperties.NoticeLanguage[detail.title];
                viewModel.Model.MessageString = ShareData.PcclientProperties.NoticeLanguage[detail.content];
                viewModel.Model.Buttons = detail.operButtons;
                // The "go to" action is offered only when a detail link is configured; otherwise
                // its button is collapsed.
                if (detail.detailLink != null)
                {
                    viewModel.Model.GotoVisibility = Visibility.Visible;
                    viewModel.GotoCommand = new RelayCommand(() =>
                    {
                        string url = detail.detailLink;
                        if (!url.StartsWith("http"))
                        {
                            url = "https://" + url;
                        }
                        // The URL is opened through the shell's default handler for it.
                        Process.Start(new ProcessStartInfo(url));

                    });
                }
                else
                {
                    viewModel.Model.GotoVisibility = Visibility.Collapsed;
                }
                // ShowDialog blocks here until the dialog is closed, with this window as its
                // owner.
                embeddedDetailWindow.ShowDialog();


            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Delegates to ShowPurchaseSpaceWindow with an empty argument.
        /// </summary>
        public void ShowUpSpaceWindow()
        {
            ShowPurchaseSpaceWindow("");
        }

        /// <summary>
        /// Asks the user, with resource-based texts, whether to activate. Only an OK result goes on
        /// to SilentUserActive.
        /// </summary>
        public void ShowSilentUserMessage()
        {
            LogHelper.WriteTraceLog(ModuleType.Upload, UpLogType.upload050010, GetType().Name, "ShowSilentUserMessage", "CloudDisk Upload Cancel", "UserStatus is " + ShareData.UserStatus);
            string title = Application.Current.FindResource("SilentUser_Title").ToString();
            string content = Application.Current.FindResource("SilentUser_Content").ToString();
            string ok = Application.Current.FindResource("SilentUser_Ok").ToString();
            string cancle = Application.Current.FindResource("SilentUser_Cancel").ToString();
            MessageBoxResult result = MessageBoxHelper.MessageOKCancelSpButton(this, content, title, ok, cancle, Visibility.Visible, Visibility.Collapsed, Common.Enum.MessageBoxStyle.orangeButton, true, true);
            if (result == MessageBoxResult.OK)
            {
                SilentUserActive();
            }
        }
        /// <summary>
        /// Opens the activation page for silent users. The URL is the ontop goto uri of the first
        /// policy whose scenario userStatus list contains "I". If no config or no matching policy
        /// is found, the URL stays empty and only an error is logged.
        /// </summary>
        public void SilentUserActive()
        {
            string gotoUrl = string.Empty;
            if (ShareData.PcclientProperties.NoticeOMConfig != null && ShareData.PcclientProperties.NoticeOMConfig.PCConfig != null)
            {
                // The break makes the first matching policy win, even if later policies also
                // match.
                foreach (Policies policies in ShareData.PcclientProperties.NoticeOMConfig.PCConfig.policies)
                {
                    if (policies.scenario.userStatus.Count > 0)
                    {
                        if (policies.scenario.userStatus.Contains("I"))
                        {
                            gotoUrl = policies.ontop.@goto.uri;
                            break;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(gotoUrl))
            {
                LogHelper.WriteErrorLog("SilentUser Goto Url Is Empty");
            }
            else
                Process.Start(gotoUrl);
        }
        /// <summary>
        /// Topmost is set and then cleared to bring the window to the front without leaving it
        /// always on top. BeginInvoke queues this, so the method returns before the setup window
        /// opens.
        /// </summary>
        public void ShowSetupWindow()
        {

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Topmost = true;
                Topmost = false;
                App.notificationWindow.ShowSetUpWindow();
            }));
        }

        /// <summary>
        /// Same bring-to-front sequence as ShowSetupWindow, then the feedback window is opened
        /// through the notification window.
        /// </summary>
        public void ShowFeedbackWindow()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Topmost = true;
                Topmost = false;
                App.notificationWindow.ShowProblemFeedbackWindow();
            }));
        }

        #endregion

        #region IPopupOperate 成员

        /// <summary>
        /// 显示主窗口
        /// </summary>
        public void ShowMainWindow()
        {
            // Queued on the dispatcher, so it can be called from any thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveWindow(true);
            }));
        }

        /// <summary>
        /// 显示最近删除
        /// </summary>
        public void ShowRecentlyDeletePage()
        {
            // The flag is set before the work is queued. LoadedCollectionEnd checks it and clears
            // it, so a load completion only triggers the recycle-page reload when this request is
            // pending.
            IsIPCMessage = true;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveWindow(true);
                PageType pageType = PageType.Collection_Recycle;
                // 暂停搜索音乐
                AppManager.Instance.SoundPlayManager.End();

                // Base portal URL for the recycle page; a data-version-specific suffix may be
                // appended below.
                string refreshUrl = InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(pageType);

                // If the recycle page is already current, the page is only refreshed; otherwise
                // the module switch below runs first.
                if (ShareData.CurrentPageType == pageType)
                {
                    // This request runs synchronously on the dispatcher thread; its dataVersion
                    // decides which recycle path suffix is used.
                    var result = PCInterfaceFactory.Instance.HttpRequest<DataMigratingModel>(DriveRequestType.GetRecycleRootVersion,
                                null, "Get", null, null);
                    string dataVersion = "";
                    string relativeRececleRecyclePath = "";
                    if (result != null && result.dataVersion != null)
                    {
                        // V2 keeps only the last segment of deletedV2RelativePath and prefixes
                        // "/v2". With "/a/b/recycle", LastIndexOf gives 4 and length 12 − 4 = 8,
                        // so Substring yields "/recycle" and the suffix is "/v2/recycle".
                        if (result.dataVersion == "V2.0")
                        {
                            dataVersion = "v2";
                            int index = ShareData.PcclientProperties.deletedV2RelativePath.LastIndexOf('/');
                            int length = ShareData.PcclientProperties.deletedV2RelativePath.Length - index;
                            relativeRececleRecyclePath = "/" + dataVersion + ShareData.PcclientProperties.deletedV2RelativePath.Substring(index, length);
                        }
                        // V1 also keeps the last segment but adds no version prefix: "/x/trash"
                        // becomes "/trash".
                        if (result.dataVersion == "V1.0")
                        {
                            dataVersion = "v1";
                            int index = ShareData.PcclientProperties.deletedV1RelativePath.LastIndexOf('/');
                            int length = ShareData.PcclientProperties.deletedV1RelativePath.Length - index;
                            relativeRececleRecyclePath = ShareData.PcclientProperties.deletedV1RelativePath.Substring(index, length);
                        }
                    }
                    LogHelper.WriteTraceLog("ShowRecentlyDeletePage:" + dataVersion);
                    // Any other or missing version leaves dataVersion empty, and the plain base
                    // URL is loaded.
                    if (string.IsNullOrWhiteSpace(dataVersion))
                    {
                        portal.Refresh(refreshUrl);
                        LogHelper.WriteTraceLog(ModuleType.Portal, UpLogType.portal020, GetType().Name, "refreshUrl:" + refreshUrl);
                    }
                    else
                    {
                        portal.Refresh(refreshUrl + relativeRececleRecyclePath);
                        LogHelper.WriteTraceLog(ModuleType.Portal, UpLogType.portal020, GetType().Name, "refreshUrl:" + refreshUrl + relativeRececleRecyclePath);
                    }
                }
                else
                {
                    // Switching path: the module switch is logged against the page being left, and
                    // "Collection" is used as the name for the recycle page.
                    var operationType = OperationLogManger.GetOprLogTypeByPageType<OperateSwitchModuleEventType>(ShareData.CurrentPageType, true);
                    OperationLogManger.Instance.OperateSwitchModuleLog(
                        operationType,
                        OperateType.Click,
                        pageType == PageType.Collection_Recycle ? "Collection" : pageType.ToString(), 1, null);

                    // The previous page is kept in OriginalPageType before the current page
                    // changes; ResetGallery restores CurrentPageType from it on failure.
                    ShareData.OriginalPageType = ShareData.CurrentPageType;
                    ShareData.CurrentPageType = pageType;
                    gridMask.Margin = new Thickness(0, 0, 0, 0);

                    BiLogManager.Instance.OperateLog(UpLogType.portal020, new Dictionary<string, object>{{ "Module",pageType.ToString()}});
                    SetCollectionViewPop(pageType);
                    // This already runs on the dispatcher thread, so Invoke executes the collapse
                    // immediately.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        gdModule.Visibility = Visibility.Collapsed;
                    }));

                    LogHelper.WriteBeginTraceLog(ModuleType.Portal, UpLogType.portal020, GetType().Name, "ChangeModulesAction", "ModuleChange:" + pageType);
                    Messenger.Instance().Notify("PageChangeCloseVideo");
                    //关闭刷新
                    RefaceSpace.Instance.StopReface();
                    //登录Portal页面，第一次加载，主界面有阴影
                    if (!ShareData.LoginPortalPageLoaded)
                    {
                        // First portal load: the wait indicator is shown, the browser is hidden
                        // and the URL is loaded. IsThroughLoginPortal makes LoadedCollectionEnd
                        // perform two reloads instead of one.
                        IsThroughLoginPortal = true;
                        _viewModel.Model.ShowInterMessage = Visibility.Collapsed;
                        _viewModel.Model.WaitVisibility = Visibility.Visible;
                        _viewModel.Model.BrowserVisibility = Visibility.Hidden;
                        _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                        SetMainWindowTitleLeftBackground(pageType);
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;

                        //加载Url
                        string loginPortalUrl = InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(pageType);
                        BiLogManager.Instance.OperateLog(UpLogType.portal020, new Dictionary<string, object>{{ "refreshUrl",loginPortalUrl}});
                        OperationLogManger.Instance.OperateBisicLog(
                            OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false),
                            OperateType.Click, 1, null);

                        // Same version lookup and suffix derivation as in the already-on-page
                        // branch above.
                        var result = PCInterfaceFactory.Instance.HttpRequest<DataMigratingModel>(DriveRequestType.GetRecycleRootVersion,
                                null, "Get", null, null);
                        string dataVersion = "";
                        string relativeRececleRecyclePath = "";
                        if (result != null && result.dataVersion != null)
                        {
                            if (result.dataVersion == "V2.0")
                            {
                                dataVersion = "v2";
                                int index = ShareData.PcclientProperties.deletedV2RelativePath.LastIndexOf('/');
                                int length = ShareData.PcclientProperties.deletedV2RelativePath.Length - index;
                                relativeRececleRecyclePath = "/" + dataVersion + ShareData.PcclientProperties.deletedV2RelativePath.Substring(index, length);
                            }
                            if (result.dataVersion == "V1.0")
                            {
                                dataVersion = "v1";
                                int index = ShareData.PcclientProperties.deletedV1RelativePath.LastIndexOf('/');
                                int length = ShareData.PcclientProperties.deletedV1RelativePath.Length - index;
                                relativeRececleRecyclePath = ShareData.PcclientProperties.deletedV1RelativePath.Substring(index, length);
                            }
                        }
                        // The derived suffix is stored in ShareData as well as used here. Unlike
                        // the other branches, it is appended even when empty, which gives the
                        // plain base URL.
                        ShareData.FirstLoginRelativePath = relativeRececleRecyclePath;
                        portal.Refresh(loginPortalUrl + relativeRececleRecyclePath);
                        LogHelper.WriteTraceLog(ModuleType.Portal, UpLogType.portal020, GetType().Name, "refreshUrl:" + loginPortalUrl + relativeRececleRecyclePath);
                    }
                    else
                    {
                        // Portal already loaded once: no initial load is issued, and the reload is
                        // handed straight to LoadedCollectionEnd.
                        IsThroughLoginPortal = false;
                        LoadedCollectionEnd();
                    }
                }
            }));
        }

        /// <summary>
        /// Completes a pending recycle-bin request. It does nothing unless IsIPCMessage is set, and
        /// clears the flag first so repeated calls reload only once per request.
        /// </summary>
        public void LoadedCollectionEnd()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(IsIPCMessage)
                {
                    IsIPCMessage = false;
                    // The loop runs 2 − count times: twice (i = 0, 1) after a first load through
                    // the login portal, and once (i = 1) otherwise.
                    int count = IsThroughLoginPortal ? 0 : 1;
                    for (int i = count; i< 2;i++)
                    {
                        // Each pass repeats the full sequence: wait UI, logs, a fresh version
                        // request and a refresh, so every pass uses the version the server returns
                        // at that time.
                        PageType pageType = PageType.Collection_Recycle;
                        string refreshUrl = InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(pageType);
                        _viewModel.Model.ShowInterMessage = Visibility.Collapsed;
                        _viewModel.Model.WaitVisibility = Visibility.Visible;
                        _viewModel.Model.BrowserVisibility = Visibility.Hidden;
                        _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                        SetMainWindowTitleLeftBackground(pageType);
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                        BiLogManager.Instance.OperateLog(UpLogType.portal020, new Dictionary<string, object> { { "refreshUrl", refreshUrl } });
                        OperationLogManger.Instance.OperateBisicLog(
                             OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false),
                             OperateType.Click, 1, null);
                        //加载Url
                        var result = PCInterfaceFactory.Instance.HttpRequest<DataMigratingModel>(DriveRequestType.GetRecycleRootVersion,
                                null, "Get", null, null);
                        string dataVersion = "";
                        string relativeRececleRecyclePath = "";
                        if (result != null && result.dataVersion != null)
                        {
                            if (result.dataVersion == "V2.0")
                            {
                                dataVersion = "v2";
                                int index = ShareData.PcclientProperties.deletedV2RelativePath.LastIndexOf('/');
                                int length = ShareData.PcclientProperties.deletedV2RelativePath.Length - index;
                                relativeRececleRecyclePath = "/" + dataVersion + ShareData.PcclientProperties.deletedV2RelativePath.Substring(index, length);
                            }
                            if (result.dataVersion == "V1.0")
                            {
                                dataVersion = "v1";
                                int index = ShareData.PcclientProperties.deletedV1RelativePath.LastIndexOf('/');
                                int length = ShareData.PcclientProperties.deletedV1RelativePath.Length - index;
                                relativeRececleRecyclePath = ShareData.PcclientProperties.deletedV1RelativePath.Substring(index, length);
                            }
                        }
                        LogHelper.WriteTraceLog("ShowRecentlyDeletePage:" + dataVersion);
                        // As in ShowRecentlyDeletePage, an unknown version loads the base URL
                        // without a suffix.
                        if (string.IsNullOrWhiteSpace(dataVersion))
                        {
                            portal.Refresh(refreshUrl);
                            LogHelper.WriteTraceLog(ModuleType.Portal, UpLogType.portal020, GetType().Name, "refreshUrl:" + refreshUrl);
                        }
                        else
                        {
                            portal.Refresh(refreshUrl + relativeRececleRecyclePath);
                            LogHelper.WriteTraceLog(ModuleType.Portal, UpLogType.portal020, GetType().Name, "refreshUrl:" + refreshUrl + relativeRececleRecyclePath);
                        }
                    }
                    
                }

            }));
        }
        #endregion

        /// <summary>
        /// 相册向上移动时重绘
        /// </summary>
        public void ResetGallery()
        {
            // Rebuilds the gallery module in place. It acts only when the current plugin reports
            // ModuleType.Gallery.
            if (_currentPlugin != null && _currentPlugin.GetModuleType() == ModuleType.Gallery)
            {
                // The lambda is async, so Invoke returns once it reaches the first incomplete
                // await; the rest resumes on the dispatcher.
                this.Dispatcher.Invoke(new Action(async () =>
                {
                    // The old control is detached before the plugin is disposed and re-entered.
                    // The new control is attached only after EnterModuleHandle succeeds.
                    this.gdModule.Content = null;
                    _currentPlugin.Dispose();
                    bool isOK = await _currentPlugin.EnterModuleHandle();
                    if (isOK == false)
                    {
                        // On failure, the view goes back to PersonalCloud, a system-exception
                        // popup is shown and CurrentPageType is restored from OriginalPageType.
                        // Nothing is attached to gdModule in this case.
                        ChangeModules(PageType.PersonalCloud);
                        CreatePopup(PopupType.PopupEnum.SystemException);
                        ShareData.CurrentPageType = ShareData.OriginalPageType;

                        return;
                    }
                    this.gdModule.Content = _currentPlugin.GetMainControl();
                }));
            }
        }


    }
}
