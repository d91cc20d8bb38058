/*
 * Hosts the transfer list around one TransferWindowViewModel, which the constructor publishes as
 * AppManager.Instance.TransferManager. The constructor then subscribes window methods to the view
 * model's actions: file and folder pickers for uploads, drag-drop and portal task intake, error
 * and tip prompts, and used-space refreshes. Actions that touch the UI are posted through the
 * Dispatcher because the view model may raise them from other threads. Closing is cancelled and
 * the window is only hidden, so the same window and view model stay alive. Toolbar and per-row
 * buttons forward straight to the list view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using Application = System.Windows.Application;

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
            // uploadType 1 opens a folder picker and any other value opens a multi-file picker. A
            // null filter leaves the file dialog unrestricted, and the chosen files go to the
            // cloud disk path as CloudDiskUpload tasks.
            _viewModel.UploadCloudDiskTasksAction += (uploadType, serverPath) => Upload(uploadType, null, serverPath, (target, files) => _viewModel.UploadTasks(target, files, TaskType.CloudDiskUpload));
            _viewModel.UploadCloudDriveTasksAction += (uploadType, parentFolderId) => Upload(uploadType, null, parentFolderId, (target, files) => _viewModel.UploadDriveTasks(target, files, TaskType.DriveUpload));
            // Drag-drop opens no dialog: it consumes the files already gathered in
            // DragSelectFiles. TakeDragSelectFiles empties that list, so the next drop starts from
            // nothing.
            _viewModel.DragDropUploadCloudDiskTasksAction += serverPath => _viewModel.UploadTasks(serverPath, TakeDragSelectFiles(), TaskType.CloudDiskUpload);
            _viewModel.DragDropUploadDriveTasksAction += parentFolderId => _viewModel.UploadDriveTasks(parentFolderId, TakeDragSelectFiles(), TaskType.DriveUpload);
            _viewModel.UploadGalleryTasksAction += UploadGallery;
            _viewModel.SelectGalleryUploadFilesAction += () => UploadGallery(_viewModel.PortalSelectAlbumId);
            _viewModel.TaskFromPortalAction += TaskFromPortal;
            // The error box is posted asynchronously and owned by the main window, so the thread
            // raising the action does not wait for the user.
            _viewModel.ShowPortalTriggerTransferErrorAction += error => Dispatcher.BeginInvoke(new Action(() =>
                MessageBoxHelper.MessageError(Application.Current.MainWindow, error, FindResource("FullPrompt_Btn") as string)));
            _viewModel.StartCountAction += () => Dispatcher.BeginInvoke(new Action(_viewModel.InitNavigationSelectStatus));
            _viewModel.ShowTipsAction += ShowTips;
            _viewModel.ControlTransferWindowVisibility += () => Dispatcher.BeginInvoke(new Action(App.ActiveTransferWindow));
            _viewModel.LoginDifUser += () => Dispatcher.BeginInvoke(new Action(() =>
                MessageBoxHelper.MessageNormal(Application.Current.MainWindow, FindResource("Transfer_DifUser") as string, FindResource("FullPrompt_Btn") as string)));
            _viewModel.UpDateSpace += UpDateSpace;
        }

        /// <summary>
        /// Cancelling the close keeps this window and the view model that AppManager references
        /// alive. Reopening only has to make it visible again.
        /// </summary>
        private void TransferWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 登录后载入任务并启动上传、下载；设好传输中退出登录时主窗口的提示
        /// </summary>
        public void LoadTransferData()
        {
            // The prompt texts are window resources, so they are resolved here and handed to the
            // view model before LoginLoad starts loading tasks.
            _viewModel.SetPromptModel(FindResource("HasTransferTask_Title") as string, FindResource("Logout_Text") as string,
                FindResource("LogoutPrompt_OkButton") as string, FindResource("Prompt_CancelButton") as string, PromptType.LoginOut);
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
            // Runs nothing itself; it only broadcasts the StartTaskFromPortalAction message
            // through Messenger.
            Messenger.Instance().Notify("StartTaskFromPortalAction");
        }

        /// <summary>
        /// 拖入的文件上传到门户所选相册
        /// </summary>
        public void DragFilesIntoPC(List<string> files)
        {
            // PCDragUpload runs before the files are queued. The files then go to
            // PortalSelectAlbumId as CloudDiskUpload tasks, the same route the gallery picker
            // uses.
            _viewModel.PCDragUpload();
            _viewModel.UploadTasks(_viewModel.PortalSelectAlbumId, files.ToArray(), TaskType.CloudDiskUpload);
        }

        /// <summary>
        /// 选择要上传的内容交给 upload 传到 target：uploadType 为 1 时选一个文件夹（见 UploadFolder），
        /// 否则选文件（filter 为空时不限类型）；取消时不上传
        /// </summary>
        private void Upload(int uploadType, string filter, string target, Action<string, string[]> upload)
        {
            string folder = null;
            // Invoke is synchronous: the dialogs run on the UI thread and the caller waits until
            // the user picks or cancels, so folder is final when it is checked below.
            Dispatcher.Invoke(() =>
            {
                string[] files = null;
                if (uploadType == 1)
                {
                    using (var dialog = new FolderBrowserDialog())
                    {
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            folder = dialog.SelectedPath;
                        }
                    }
                }
                else
                {
                    using (var dialog = new OpenFileDialog { Multiselect = true, Filter = filter })
                    {
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            files = dialog.FileNames;
                        }
                    }
                }
                // files stays null in folder mode and when the file dialog is cancelled. Picked
                // files are handed to upload while still on the UI thread.
                if (files != null)
                {
                    upload(target, files);
                }
            });
            // 建目录要请求服务器，不在界面线程上做
            if (folder != null)
            {
                UploadFolder(folder, target, upload);
            }
        }

        /// <summary>
        /// 在云盘目录 folderId 下建同名目录，把文件夹中的文件传到新目录，子文件夹在新目录下同样处理；
        /// 目录没有建成时其中的内容不上传
        /// </summary>
        private void UploadFolder(string path, string folderId, Action<string, string[]> upload)
        {
            // Creates a directory named after the last path segment, so "C:\a\trip" creates "trip"
            // under folderId. A null or empty id stops this folder and everything below it.
            string id = _viewModel.DriveCreateDirectory(Path.GetFileName(path), folderId);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            // Only this folder's own files are sent here. For a folder trip holding x.jpg and a
            // sub-folder day1, x.jpg goes to trip's new id, and the recursive call creates day1
            // under that id.
            upload(id, Directory.GetFiles(path));
            foreach (var directory in Directory.GetDirectories(path))
            {
                UploadFolder(directory, id, upload);
            }
        }

        /// <summary>
        /// 选择图片和视频上传到相册
        /// </summary>
        private Task UploadGallery(string albumId)
        {
            var formats = GlobalConstDescription.UPLOADIMAGEFORMAT.Concat(GlobalConstDescription.UPLOADVIDEOFORMAT).Select(x => "*" + x);
            // Type 0 opens the multi-file dialog. The filter uses the same pattern list for both
            // the description and the patterns, so for formats ".png" and ".mp4" it reads
            // "*.png;*.mp4|*.png;*.mp4".
            Upload(0, string.Join(";", formats) + "|" + string.Join(";", formats), albumId, (target, files) => _viewModel.UploadTasks(target, files, TaskType.CloudDiskUpload));
            return Task.FromResult(0);
        }

        /// <summary>
        /// 取走拖入的文件
        /// </summary>
        private string[] TakeDragSelectFiles()
        {
            // Copies the list before replacing it, so files dropped later go into the new list
            // rather than into the returned array.
            var files = _viewModel.DragSelectFiles.ToArray();
            _viewModel.DragSelectFiles = new List<string>();
            return files;
        }

        /// <summary>
        /// 门户下发的任务（重启参数中的任务）逐个交给 ViewMessageQueue 按任务类型载入，交出后清除
        /// </summary>
        private void TaskFromPortal()
        {
            // The portal values are read and then cleared before any work, so a second call finds
            // nothing left to queue.
            var taskIds = ShareData.TaskId;
            var taskType = ShareData.TaskType;
            ShareData.TaskId = null;
            ShareData.TaskType = null;
            ShareData.AcceptId = null;
            foreach (var taskId in taskIds)
            {
                // Each id becomes its own query string carrying the SHA-256 of the user id, for
                // example "userid=<hash>&taskidlist=42&tasktype=<type>". ViewMessageQueue runs
                // after every enqueue.
                ShareData.portalTaskIdQueue.Enqueue(string.Format("userid={0}&taskidlist={1}&tasktype={2}", EncryptHelper.SHA256Encrypt(ShareData.UserInfo.UserId), taskId, taskType));
                _viewModel.ViewMessageQueue();
            }
        }

        /// <summary>
        /// 新加入下载任务时(isShow)托盘提示加入的个数
        /// </summary>
        private void ShowTips(bool isShow, TaskType taskType, int count, int dirCount)
        {
            // Nothing is shown unless isShow is true and at least one task was added. The balloon
            // shows count through the Transfer_TasksAdded format string for 3000 ms.
            if (isShow && count > 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    App.notificationWindow.ShowMessage(FindResource("MainWindow_Title") as string, string.Format(FindResource("Transfer_TasksAdded") as string, count), ToolTipIcon.None, 3000)));
            }
        }

        /// <summary>
        /// 已用空间加上 size，主窗口按它重建容量显示
        /// </summary>
        private void UpDateSpace(long size)
        {
            // The shared total changes on the calling thread; only the main window refresh is
            // posted to the UI thread. The refresh is skipped when Global is not a
            // MainWindowViewModel.
            ShareData.UsedSpace += size;
            Dispatcher.BeginInvoke(new Action(() => (AppManager.Instance.Global as MainWindowViewModel)?.MainWindowIndexControlViewModel.ReInitCloudData()));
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

        /// <summary>
        /// A row's DataContext is either an UploadViewModel or a DownloadViewModel. The 'as' cast
        /// yields null for the other type, so only the matching call runs.
        /// </summary>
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
