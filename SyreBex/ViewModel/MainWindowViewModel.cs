/*
 * Acts as the main window's view model and implements IContactsManager and IGlobal. Most members
 * only turn requests into events the main window subscribes to (log out, export dialogs, windows
 * to open), so nothing happens while no handler is attached. Calls toward the portal page go
 * through RefreshRequest, which carries a script method name and arguments. Calls coming from the
 * page arrive through PortalCallPCCommand and are passed to PortalCaller. The class also owns the
 * module bar view model, the page's wait and error visibility, and the transfer list assigned from
 * outside.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Portal;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 主窗口: module switching, masks and the requests the main window carries out for it.
    /// </summary>
    public class MainWindowViewModel : BindableBase, IContactsManager, IGlobal
    {
        private Visibility _mainModuleUIVisibility = Visibility.Visible;
        private Visibility _maskVisibility = Visibility.Collapsed;
        private Visibility _maskOpenWaitingWindowVisibility = Visibility.Collapsed;
        private Visibility _pcadVisibility = Visibility.Collapsed;
        private TransferWindowViewModel _transferWindowViewModel;

        public MainWindowViewModel()
        {
            // The child view models are created once here, and the shown code never replaces them,
            // so bindings made to them stay valid.
            MainWindowIndexControlViewModel = new MainWindowIndexControlViewModel();
            Model = new MainWindowModel();
            PortalViewModel = new PortalViewModel();
            RefreshRequest = new InteractionRequest<Notification>();
            ShowTransferWindowCommand = new RelayCommand(() => ShowTransferWindowAction?.Invoke());
            ShowSetupWindowCommand = new RelayCommand(() => ShowSetupWindowAction?.Invoke());
            // Calls from the portal page go straight to PortalCaller.Call with their event
            // arguments.
            PortalCallPCCommand = new RelayCommand<PortalCallPCEventArgs>(PortalCaller.Call);
            // A finished navigation swaps the waiting view for the browser. The event argument is
            // not read.
            NavigatedCommand = new RelayCommand<NavigateEventArgs>(e =>
            {
                Model.WaitVisibility = Visibility.Collapsed;
                Model.BrowserVisibility = Visibility.Visible;
            });
            // A failed navigation hides the waiting view and shows the network-error message.
            // Browser visibility is left unchanged.
            NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(e =>
            {
                Model.WaitVisibility = Visibility.Collapsed;
                Model.ShowInterMessage = Visibility.Visible;
            });
        }

        /// <summary>
        /// 门户页：调用 PC 的业务类，载入完成显示页面，载入失败显示网络异常
        /// </summary>
        public RelayCommand<PortalCallPCEventArgs> PortalCallPCCommand { get; private set; }

        public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }

        public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }

        /// <summary>
        /// 标题栏的传输列表、设置按钮
        /// </summary>
        public RelayCommand ShowTransferWindowCommand { get; private set; }

        public RelayCommand ShowSetupWindowCommand { get; private set; }

        /// <summary>
        /// ConfirmLogOut receives the flag passed to On_LogInOrOut. LogOut's two flags come from
        /// callers such as ChangeUser, which passes true and false.
        /// </summary>
        public event Action<bool> ConfirmLogOut;
        public event Action<bool, bool> LogOut;
        public event Action LogOutHasTransferTaskAction;
        public event Action ActiveOpenSyncDiskWindowAction;
        public event Action ActiveSyncDiskToastAction;
        public event Action ShowTransferWindowAction;
        public event Action PauseTasksNotificationEnabledAction;
        public event Action ShowSetupWindowAction;
        public event Action<Action<string>> ShowExportFolderBrowserDialogAction;
        public event Action<PopupType.PopupEnum, string> ExportLoadingAction;
        public event Action<PageType> ChangeModulesAction;
        public event Action<PageType> WebModulesLoadedAction;
        public event Action StopTaskShowMessageWindowAction;

        public MainWindowIndexControlViewModel MainWindowIndexControlViewModel { get; private set; }

        /// <summary>
        /// 传输列表（与传输窗口共用）
        /// </summary>
        public TransferWindowViewModel TransferWindowViewModel
        {
            get { return _transferWindowViewModel; }
            // Assigned from outside with change notification, so the view rebinds when the shared
            // transfer list arrives.
            set { SetProperty(ref _transferWindowViewModel, value); }
        }

        public MainWindowModel Model { get; private set; }

        public PortalViewModel PortalViewModel { get; private set; }

        /// <summary>
        /// 让门户页执行脚本方法（Method/Parameter）
        /// </summary>
        public InteractionRequest<Notification> RefreshRequest { get; private set; }

        /// <summary>
        /// 门户页面的 cookie
        /// </summary>
        public Dictionary<string, string> DicCookies { get; set; }

        /// <summary>
        /// 门户页需要重新加载
        /// </summary>
        public bool IsRefresh { get; set; }

        public Visibility MainModuleUIVisibility
        {
            get { return _mainModuleUIVisibility; }
            set { SetProperty(ref _mainModuleUIVisibility, value); }
        }

        public Visibility MaskVisibility
        {
            get { return _maskVisibility; }
            set { SetProperty(ref _maskVisibility, value); }
        }

        public Visibility MaskOpenWaitingWindowVisibility
        {
            get { return _maskOpenWaitingWindowVisibility; }
            set { SetProperty(ref _maskOpenWaitingWindowVisibility, value); }
        }

        public Visibility PCADVisibility
        {
            get { return _pcadVisibility; }
            set { SetProperty(ref _pcadVisibility, value); }
        }

        /// <summary>
        /// 托盘/菜单的登出：有传输任务时先询问，否则直接登出
        /// </summary>
        public void On_LogInOrOut(bool isLogOut)
        {
            // Only a logout is checked for pending work. Any queued upload or download (a count
            // above 0) diverts to LogOutHasTransferTaskAction, and ConfirmLogOut is not raised. A
            // login request (false) always reaches ConfirmLogOut.
            if (isLogOut && (TaskManager<UploadTask>.Instance.TaskListCount > 0 || TaskManager<DownloadTask>.Instance.TaskListCount > 0))
            {
                LogOutHasTransferTaskAction?.Invoke();
                return;
            }
            ConfirmLogOut?.Invoke(isLogOut);
        }

        /// <summary>
        /// 切换用户：保留登录信息登出
        /// </summary>
        public void ChangeUser()
        {
            // Skips the transfer-task check that On_LogInOrOut makes and raises LogOut directly.
            LogOut?.Invoke(true, false);
        }

        /// <summary>
        /// 联系人导出：主窗口询问导出文件
        /// </summary>
        public void ShowExportFolderBrowserDialog(Action<string> callBack)
        {
            // The dialog lives in the window; this view model only relays the callback that
            // receives the chosen path.
            ShowExportFolderBrowserDialogAction?.Invoke(callBack);
        }

        /// <summary>
        /// 联系人导出：主窗口显示导出中、导出结果的弹框
        /// </summary>
        public void ExportLoading(PopupType.PopupEnum popupType, string folderPath)
        {
            ExportLoadingAction?.Invoke(popupType, folderPath);
        }

        /// <summary>
        /// 最近操作设备：门户页读取
        /// </summary>
        public void GetLastOperationDevices()
        {
            // The page script is named by Method and receives an empty argument array, not null.
            RefreshRequest.Raise(new Notification { Method = "GetLastOperationDevices", Parameter = new object[0] });
        }

        /// <summary>
        /// 首次进入页面时通知门户页打开设备开关
        /// </summary>
        public void SetDeviceSwitch(PageType pageType)
        {
            // The page type is sent as the text of its enum name.
            RefreshRequest.Raise(new Notification { Method = "SetDeviceSwitch", Parameter = new object[] { pageType.ToString() } });
        }
    }
}
