using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// 传输列表窗口：创建一次，关闭时只隐藏，任务由 TransferWindowViewModel 管理
    /// </summary>
    public partial class TransferWindow : CommonWindow
    {
        public TransferWindowViewModel _viewModel;

        public TransferWindow()
        {
            InitializeComponent();
            _viewModel = new TransferWindowViewModel();
            AppManager.Instance.TransferManager = _viewModel;
            DataContext = _viewModel;
            Closing += TransferWindow_Closing;
        }

        private void TransferWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 登录后载入任务并启动上传、下载
        /// </summary>
        public void LoadTransferData()
        {
            _viewModel.LoginLoad();
        }

        /// <summary>
        /// 退出或掉线：暂停全部任务
        /// </summary>
        public Task Failure(bool isout, bool isShowLogout = true)
        {
            return _viewModel.Failure(isout, isShowLogout);
        }

        /// <summary>
        /// 执行门户下发的任务
        /// </summary>
        public void LoadTaskFromPortalActionAsync()
        {
            Messenger.Instance().Notify("StartTaskFromPortalAction");
        }

        /// <summary>
        /// 拖入的文件上传到门户所选相册
        /// </summary>
        public void DragFilesIntoPC(List<string> files)
        {
            _viewModel.PCDragUpload();
            _viewModel.UploadTasks(_viewModel.PortalSelectAlbumId, files.ToArray(), TaskType.CloudDiskUpload);
        }

        private void StartAllUploads_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.UploadTaskListViewModel.StartAll(true);
        }

        private void PauseAllUploads_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.UploadTaskListViewModel.PauseAll(true);
        }

        private void StartAllDownloads_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DownloadTaskListViewModel.StartAll(true);
        }

        private void PauseAllDownloads_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DownloadTaskListViewModel.PauseAll(true);
        }

        private void ClearCompleted_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.TransferTaskCompleteListViewModel.DeletePrompt(true);
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            (((FrameworkElement)sender).DataContext as UploadViewModel)?.StartToThreadPool();
            (((FrameworkElement)sender).DataContext as DownloadViewModel)?.StartToThreadPool();
        }

        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            (((FrameworkElement)sender).DataContext as UploadViewModel)?.Pause(false);
            (((FrameworkElement)sender).DataContext as DownloadViewModel)?.Pause(false);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            (((FrameworkElement)sender).DataContext as UploadViewModel)?.Delete();
            (((FrameworkElement)sender).DataContext as DownloadViewModel)?.Delete();
        }
    }
}
