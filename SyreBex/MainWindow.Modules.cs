/*
 * Switches the main window between modules: the Index page, a media album plugin loaded by
 * reflection into gdModule, and the other pages, which are shown by pointing the portal browser at
 * PortalUrl plus a page path. ChangeModules sends every switch through one handler. That handler
 * records the previous and new page in ShareData, hides gdModule, updates the transfer popups,
 * title colours and logs, and then takes the branch for the target page. The album branch reuses a
 * plugin that is already loaded, or calls LoadNativeModule, which sets ShareData.CurrentPageType
 * back to OriginalPageType when the plugin refuses entry. RefreshPortal and SoundPCCall act only
 * while a portal page is current or visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Model;
using SyreBex.ViewModel;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Global;
using SyreBex.Interface;
using System.Windows.Controls.Primitives;
using SyreBex.Common.Enum;
using System.Threading.Tasks;
using SyreBex.Common.Mvvm;
using System.Reflection;
using SyreBex.Common.EventParameter;

namespace SyreBex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : IApp, IPopupOperate, IUpgrade
    {
        #region switch manage media
        /// <summary>
        /// 设置CollectionViewPop
        /// </summary>
        /// <param name="pageType">页类型</param>
        private void SetCollectionViewPop(PageType pageType)
        {
            // Only the Collection page shows upload popups, and every other page hides both. On
            // Collection with a TotalCount of 0 nothing is changed, so whatever visibility was set
            // earlier stays.
            if (PageType.Collection.Equals(pageType))
            {
                if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.TotalCount > 0)
                {
                    // Exactly one of the two popups is shown: the manager when it is flagged as in
                    // screen, otherwise the primary popup.
                    if (_viewModel.TransferWindowViewModel.UploadingManagerInScreen)
                    {
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                    }
                    else
                    {
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = true;
                    }
                }
            }
            else
            {
                _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
            }
        }

        #region 切换模块（C#）

        /// <summary>
        /// 加载模块信息
        /// </summary>
        /// <param name="moduleType">模块类型</param>
        public async void LoadNativeModule(ModuleType moduleType)
        {
            // The method is async void, so callers such as the album branch of the module switch
            // resume at its first await. Every exception, including ones thrown after the await,
            // is caught here and logged by message only. For MediaAlbum the path is the
            // application base folder plus "Cloud.MediaAlbum.dll".
            try
            {
                string strModuleType = moduleType.ToString();
                string pluginPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Cloud." + strModuleType + ".dll";
                // A missing DLL only runs the finally block, so the loading indicator is hidden
                // and the window stays as it was.
                if (System.IO.File.Exists(pluginPath))
                {
                    Assembly pluginAssembly = Assembly.LoadFile(pluginPath);
                    if (pluginAssembly != null)
                    {
                        // The type name is built from the file name: "Cloud.MediaAlbum.dll"
                        // becomes "SyreBex.MediaAlbum.dll" and then
                        // "SyreBex.MediaAlbum.MainPlugin". Replace acts on every "Cloud", so a
                        // module name that itself contains "Cloud" would also be rewritten.
                        string assemblyTypeName = pluginAssembly.ManifestModule.Name.Replace("Cloud", "SyreBex");
                        // The assembly is loaded a second time by its simple name (the manifest
                        // module name without ".dll"), and the instance is created from that load.
                        // CreateInstance gives null when no such type exists, and the as-cast
                        // gives null when the type does not implement IPlugin; both cases end in
                        // the reflection error log.
                        IPlugin plugin = Assembly.Load(pluginAssembly.ManifestModule.Name.Replace(".dll", "")).CreateInstance(assemblyTypeName.Replace(".dll", ".MainPlugin")) as IPlugin;
                        if (plugin != null)
                        {
                            // The plugin is stored before the entry check, so a refused plugin
                            // still stays as _currentPlugin. The album branch reuses it only when
                            // gdModule.Content is also set.
                            _currentPlugin = plugin;

                            //相册模块无效时，返回index
                            bool isOK = await _currentPlugin.EnterModuleHandle();
                            // On refusal a popup is shown and the current page is set back to the
                            // one recorded before the switch, so a later switch to the album
                            // passes the same-page check again.
                            if (!isOK)
                            {
                                CreatePopup(PopupType.PopupEnum.ModuleNotVaildLogin);
                                ShareData.CurrentPageType = ShareData.OriginalPageType;
                                return;
                            }

                            // The previous portal page is replaced by a blank one before the
                            // portal is collapsed.
                            portal.Refresh("about:blank");
                            portal.Visibility = Visibility.Collapsed;
                            gdModule.Visibility = Visibility.Visible;

                            _viewModel.MainModuleUIVisibility = Visibility.Hidden;

                            // The plugin supplies the control shown in gdModule. The album branch
                            // later checks this Content to decide whether the module is already
                            // loaded.
                            gdModule.Content = _currentPlugin.GetMainControl();

                            SetMainWindowTitleLeftBackground(PageType.MediaAlbum);
                        }
                        else
                        {
                            LogHelper.WriteErrorLog("Reflection error:" + assemblyTypeName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            finally
            {
                // This runs on success, refusal, a missing DLL and errors alike, so the module
                // item's loading state is cleared in each case.
                _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
            }
        }


        /// <summary>
        /// 设置主窗体标题栏左边部分的背景
        /// </summary>
        /// <param name="pageType">需要切换的页面类型</param>
        private void SetMainWindowTitleLeftBackground(PageType pageType)
        {
            // Index uses the MainWindowLeftBackground brush with no splitter border, and every
            // other page gets the white brush and the title border brush. FindResource throws when
            // a key is missing, and the as-cast stores null when the resource is not a
            // SolidColorBrush.
            if (pageType == PageType.Index)
            {
                WindowLeftTitleBrush = FindResource("MainWindowLeftBackground") as SolidColorBrush;
                WindowTitleSpliterBorderBrush = null;
            }
            else
            {
                WindowLeftTitleBrush = FindResource("WhiteBrush") as SolidColorBrush;
                WindowTitleSpliterBorderBrush = FindResource("MainTitleBorderBrush") as SolidColorBrush;
            }
        }


        #endregion
        #endregion

        #region 是否在加载云盘空间

        /// <summary>
        /// Public entry point for a module switch; the handler below does all the work.
        /// </summary>
        public void ChangeModules(PageType pageType)
        {
            MainWindowIndexControlViewModel_ChangeModulesAction(pageType);
        }

        /// <summary>
        /// The steps shared by all switches run first, then one branch per target: Index,
        /// MediaAlbum, or a portal page (Collection and all others).
        /// </summary>
        private async void MainWindowIndexControlViewModel_ChangeModulesAction(PageType pageType)
        {
            // Sound playback is ended before the same-page check, so even a repeated click on the
            // current page stops it.
            AppManager.Instance.SoundPlayManager.End();
            // Selecting the page that is already current does nothing more.
            if (ShareData.CurrentPageType == pageType) return;
            // For SafeBox the switch log is skipped, and ShareData.CurrentPageType,
            // OriginalPageType and the mask margin are left unchanged. The rest of the handler
            // still runs.
            if (pageType != PageType.SafeBox)
            {
                // The switch is logged against the page being left, with the target page name as
                // the value.
                OperationLogManger.Instance.OperateSwitchModuleLog(OperationLogManger.GetOprLogTypeByPageType<OperateSwitchModuleEventType>(ShareData.CurrentPageType, true), OperateType.Click,
                    pageType == PageType.Collection ? PageType.Collection.ToString() : pageType.ToString());

                // OriginalPageType keeps the page being left, so LoadNativeModule can return to it
                // when the album refuses entry.
                ShareData.OriginalPageType = ShareData.CurrentPageType;
                ShareData.CurrentPageType = pageType;

                // On Index the mask's top margin is -32, moving it 32 units up. On every other
                // page it sits at zero margin.
                if (ShareData.CurrentPageType == PageType.Index)
                {
                    gridMask.Margin = new Thickness(0, -32, 0, 0);
                }
                else
                {
                    gridMask.Margin = new Thickness(0, 0, 0, 0);
                }
                BiLogManager.Instance.OperateLog(UpLogType.PCCLienetPageBeginLoad, new Dictionary<string, object> { { "Module", pageType.ToString() } });

            }

            this.SetCollectionViewPop(pageType);
            // Invoke runs synchronously, so gdModule is already hidden when the branches below
            // decide whether to show it again.
            this.Dispatcher.Invoke(new Action(() =>
            {
                gdModule.Visibility = Visibility.Hidden;
            }));
            LogHelper.WriteBeginTraceLog(ModuleType.UserInterface, UpLogType.PCCLienetPageBeginLoad, this.GetType().Name, "ChangeModulesAction", "ModuleChange:" + pageType);
            // Every target other than the album closes the video page through the messenger.
            if (pageType != PageType.MediaAlbum)
            {
                //除相册模块关闭视频页面
                Messenger.Instance().Notify("PageChangeCloseVideo");
            }

            // Only the Index page runs RefaceSpace, so leaving it for any other page stops it.
            if (pageType != PageType.Index)
            {
                RefaceSpace.Instance.StopReface();
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false), OperateType.Click, 1);
                RefaceSpace.Instance.StartReface();
            }

            // Index branch: the portal is blanked and collapsed, the user space refresh is
            // started, and the main module UI and the Index title colours are shown.
            if (pageType == PageType.Index)
            {
                ShowCursor(1);
                portal.Refresh("about:blank");
                portal.Visibility = Visibility.Collapsed;

                _viewModel.MainWindowIndexControlViewModel.RunAsyncRefreshUserSpace();

                _viewModel.MainModuleUIVisibility = Visibility.Visible;

                _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();

                SetMainWindowTitleLeftBackground(pageType);
                // A missing user name is fetched again on a worker thread, and the handler awaits
                // it. Nothing runs after it in this method.
                if (String.IsNullOrEmpty(ShareData.UserInfo.UserName))
                {
                    await Task.Run(new Action(() =>
                    {
                        try
                        {
                            LogHelper.WriteTraceLog(ModuleType.UserInterface, UpLogType.PCCLienetPageBeginLoad, this.GetType().Name, "ChangeModulesAction", "ReGetGOpenUser");
                            BiLogManager.Instance.OperateLog(UpLogType.PCCLienetPageBeginLoad, new Dictionary<string, object> { { "Module", pageType.ToString() }, { "UserName", "null" } });
                            // The lookup uses the access token in ShareData.UserInfo.AT. Any
                            // exception falls to the catch, which only logs.
                            var userInfo = UIDInterface.GetUserInfo(ShareData.UserInfo.AT);
                            if (userInfo != null)
                            {
                                // The name and head image are written on the UI thread, while the
                                // account brand below is set on the worker thread.
                                this.Dispatcher.Invoke(new Action(() =>
                                {

                                    ShareData.UserInfo.UserName = userInfo.displayName;
                                    ShareData.UserInfo.UserNameTransfer = userInfo.displayName;
                                    LogHelper.WriteDebugLog("[MainWindow::IndexControlViewModel_ChangeModulesAction]UserName=" + ShareData.UserInfo.UserNameTransfer);
                                    // An invalid or relative head picture URL leaves the previous
                                    // HeadImg and path in place, and that older path is the one
                                    // pushed below.
                                    if (Uri.IsWellFormedUriString(userInfo.headPictureURL, UriKind.Absolute))
                                    {
                                        ShareData.UserInfo.HeadImg = new Uri(userInfo.headPictureURL);
                                        ShareData.UserInfo.UserHeadImagePath = userInfo.headPictureURL;
                                        LogHelper.WriteDebugLog("[MainWindow::MainWindowIndexControlViewModel_ChangeModulesAction]UserHeadUrl=" + ShareData.UserInfo.UserHeadImagePath);
                                    }
                                }));

                                ShareData.UserInfo.Account_brand_id = userInfo.accountBrand;
                                LogHelper.WriteDebugLog("accountBrand:" + ShareData.UserInfo.Account_brand_id);
                            }
                            else
                            {
                                // With no user info the name is cleared, so the pushes below send
                                // an empty name along with the earlier brand and head URL.
                                ShareData.UserInfo.UserName = string.Empty;
                                ShareData.UserInfo.UserNameTransfer = "";
                                LogHelper.WriteNetLog("[MainWindowIndexControlViewModel_ChangeModulesAction] set UserName=\"\"");
                            }
                            //发送给magicbox
                            IPCClient.GetInstance().PushMessageCommand((int)PushServiceType.ModuleAccountBrand, ShareData.UserInfo.Account_brand_id);

                            LogHelper.WriteDebugLog("[MainWindow::MainWindowIndexControlViewModel_ChangeModulesAction] push UserHeadUrl and UserName, UserName=" + ShareData.UserInfo.UserNameTransfer + "UserHeadUrl=" + ShareData.UserInfo.UserHeadImagePath);
                            // The name and head URL are pushed after the account brand. All three
                            // are sent whether or not the lookup returned user info, but an
                            // exception before them skips every push.
                            IPCClient.GetInstance().PushMessageCommand((int)PushServiceType.UserName, ShareData.UserInfo.UserNameTransfer);
                            IPCClient.GetInstance().PushMessageCommand((int)PushServiceType.UserHeadUrl, ShareData.UserInfo.UserHeadImagePath);
                        }
                        catch (Exception e)
                        {
                            //获取用户昵称信息异常
                            LogHelper.WriteTraceLog(ModuleType.UserInterface, UpLogType.PCCLienetPageBeginLoad, this.GetType().Name, "ChangeModulesAction", "ReGetGOpenUser");
                            BiLogManager.Instance.OperateLog(
                                UpLogType.PCCLienetPageBeginLoad,
                                new Dictionary<string, object>
                                {
                                   {"Module", pageType.ToString()},
                                   {"UserName", "null"},
                                   {"errmsg",e.Message}
                                });
                        }
                        finally
                        {
                            // This runs after success or failure and logs the user name as it now
                            // stands.
                            LogHelper.WriteEndTraceLog(ModuleType.UserInterface, UpLogType.PCCLienetPageBeginLoad, this.GetType().Name, "ChangeModulesAction", "ReGetGOpenUser");
                            BiLogManager.Instance.OperateLog(
                                UpLogType.PCCLienetPageBeginLoad,
                                new Dictionary<string, object>
                            {
                                {"Module", pageType.ToString()},
                                {"UserName", ShareData.UserInfo.UserName},
                            });
                        }
                    }));
                }
            }
            else if (pageType == PageType.MediaAlbum)
            {
                // Album branch: the UI work runs through a synchronous Invoke on the dispatcher.
                ShowCursor(1);
                this.Dispatcher.Invoke(new Action(() =>
                {

                    //相册模块已加载, 只展示TITLE
                    if (gdModule.Content != null && _currentPlugin != null && _currentPlugin.GetModuleType() == ModuleType.MediaAlbum)
                    {
                        // An album plugin already loaded into gdModule is shown again without
                        // loading the DLL a second time.
                        portal.Refresh("about:blank");
                        portal.Visibility = Visibility.Collapsed;
                        gdModule.Visibility = Visibility.Visible;
                        _viewModel.MainModuleUIVisibility = Visibility.Hidden;
                        SetMainWindowTitleLeftBackground(PageType.MediaAlbum);

                        var component = gdModule.Content as Control;
                        // The gallery control is refreshed only after a language change; it is
                        // then logged as browsed and its list gets focus. Any other album control
                        // gets the plugin's Loaded call instead.
                        if (component?.GetType().FullName == "SyreBex.Gallery.Gallery")
                        {
                            if (ShareData.IsChangeLanguage)
                            {
                                //第一次切换语言启动应用需要刷新相册状态
                                Messenger.Instance().Notify("LoadingAlbumPageCommand");
                            }
                            AppManager.Instance.GalleryAlbums.OperateAlbumChangeLog(OperateType.Browse);
                            AppManager.Instance.GalleryAlbums.ListBoxFocus();
                        }
                        else
                            _currentPlugin.Loaded();
                    }
                    else
                    {
                        // On the first album visit the device switch is set, and the flag is
                        // written as 0 to the UserProperties table under the property's name.
                        // While the stored value stays 0, later visits skip this step.
                        if (ShareData.UserPropertiesShow.IsFirstEnterAlbum == 1)
                        {
                            _viewModel.SetDeviceSwitch(pageType);
                            ShareData.UserPropertiesShow.IsFirstEnterAlbum = 0;
                            SQLiteDBHelper.Instance.ExecuteNonQuery(
                                string.Format(@"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';", ShareData.UserPropertiesShow.IsFirstEnterAlbum,
                                    PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsFirstEnterAlbum)));
                        }
                        // LoadNativeModule is not awaited and returns at its first await, so the
                        // lines after it run before the plugin's entry check completes.
                        LoadNativeModule(ModuleType.MediaAlbum);
                        // The flag is cleared on a fresh load. The reuse path above only reads it
                        // and leaves it set.
                        ShareData.IsChangeLanguage = false;
                    }
                }));
                // The switch to the album is logged whatever the outcome above: reused, loaded,
                // refused or missing.
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SwitchToAlbulm, OperateType.Click, 1);
            }
            else
            {
                //如果是收藏模块
                if (PageType.Collection == pageType)
                {
                    // Collection gets its own setup and portal refresh here, and the common steps
                    // below then also run for it.
                    _viewModel.Model.ShowInterMessage = Visibility.Hidden;
                    _viewModel.Model.WaitVisibility = Visibility.Visible;
                    _viewModel.Model.BrowserVisibility = Visibility.Collapsed;

                    _viewModel.MainModuleUIVisibility = Visibility.Hidden;

                    SetMainWindowTitleLeftBackground(pageType);
                    _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                    _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;

                    // The collection URL is InterfaceDescription.PortalUrl followed by the path
                    // that PcclientProperties returns for Collection.
                    String collectionRefreshUrl = InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(pageType);
                    BiLogManager.Instance.OperateLog(UpLogType.PCCLienetPageBeginLoad, new Dictionary<string, object> { { "refreshUrl", collectionRefreshUrl } });
                    OperationLogManger.Instance.OperateBisicLog(OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false), OperateType.Click, 1);

                    portal.Refresh(collectionRefreshUrl);
                    LogHelper.WriteTraceLog(ModuleType.UserInterface, UpLogType.PCCLienetPageBeginLoad, this.GetType().Name, "refreshUrl:" + collectionRefreshUrl);
                }

                // Every portal page hides the main module UI, shows the wait indicator and
                // collapses the browser before the navigation.
                _viewModel.Model.ShowInterMessage = Visibility.Hidden;
                _viewModel.Model.WaitVisibility = Visibility.Visible;
                _viewModel.Model.BrowserVisibility = Visibility.Collapsed;

                _viewModel.MainModuleUIVisibility = Visibility.Hidden;

                SetMainWindowTitleLeftBackground(pageType);
                _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                // On the collection page the upload popups hidden above are restored again.
                SetCollectionViewPop(pageType);

                // The target URL is the portal base followed by the page's portal path.
                // RefreshPortal builds the same pair for the current page.
                String refreshUrl = InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(pageType);

                BiLogManager.Instance.OperateLog(UpLogType.PCCLienetPageBeginLoad, new Dictionary<string, object> { { "refreshUrl", refreshUrl } });
                OperationLogManger.Instance.OperateBisicLog(OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false), OperateType.Click, 1);

                // The portal is navigated last, after its visibility flags and title colours are
                // set.
                portal.Refresh(refreshUrl);
                LogHelper.WriteTraceLog(ModuleType.UserInterface, UpLogType.PCCLienetPageBeginLoad, this.GetType().Name, "refreshUrl:" + refreshUrl);
            }              
        }
        #endregion

        #region PortalRefreshAction
        private void RefreshPortal()
        {
            // Index and MediaAlbum have no portal page, so a refresh does nothing on them.
            if (ShareData.CurrentPageType != PageType.Index && ShareData.CurrentPageType != PageType.MediaAlbum)
            {
                //增加语言
                var increateLaungeageUrl = InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(ShareData.CurrentPageType);

                // The lowercased language is raised through RefreshRequest as an InitLanguage
                // request before the reload.
                _viewModel.RefreshRequest.Raise(new Notification { Parameter = new object[] { ShareData.UserPropertiesShow.Language.ToLower() }, Method = "InitLanguage" });

                portal.ReloadUrl();

                // The notify icon is reloaded after each portal refresh.
                App.notificationWindow.LoadNotifyIcon();
            }
        }
        #endregion

        private void SoundPCCall(PCCallPortalEventArgs args)
        {
            // BeginInvoke queues the call on the UI thread without waiting. If the portal is not
            // visible when the queued call runs, the call is dropped.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (portal.Visibility == Visibility.Visible)
                {
                    _viewModel.PortalViewModel.PCCallPortal(args.ModuleType, args.MethodName, args.ArrParams);
                }
            }));
        }

        /// <summary>
        /// Forwards to the transfer window held by App.
        /// </summary>
        public void LoadTaskFromPortalActionAsync()
        {
            App._transferWindow.LoadTaskFromPortalActionAsync();
        }


        /// <summary>
        /// The change type is stored first, so it is kept even when no view model exists yet and
        /// the user change is skipped.
        /// </summary>
        public void ChangeUser(string changeType)
        {
            _changeType = changeType;
            if (_viewModel != null)
            {
                _viewModel.ChangeUser();
            }
        }

        private void ChangeUser_Click(object sender, RoutedEventArgs e)
        {
            // The button starts a user change with an empty change type.
            ChangeUser(string.Empty);
        }
    }
}
