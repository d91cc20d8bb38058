/*
 * Keeps the transfer lists for downloads, uploads and finished tasks, and stores them in local
 * SQLite tables. At login it counts and reloads saved tasks, then waits for the user's answer
 * before it resumes or pauses them. Picture, drive and portal requests become DownloadTask rows,
 * and local files become UploadTask rows. New tasks go into the shared CloudTaskCacheSource cache,
 * are batch-inserted, counted on the list view models and started. Completion callbacks from the
 * two task lists move rows into TransferCompleteCloudTask and the finished lists, and a migration
 * path pauses, snapshots and requeues uploads after a server data-version change.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.Base;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Service.OperationLog;
using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;
using FileInfo = System.IO.FileInfo;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// View model behind the transfer window. It keeps the download, upload and finished lists,
    /// saves tasks to the local SQLite tables, resumes them after login and takes download jobs
    /// started from the web portal.
    /// </summary>
    public class TransferWindowViewModel : BindableBase, ITransferManager
    {
        /// <summary>
        /// The two in-progress list view models are built in the constructor. The two finished ones
        /// stay null until tab 2 is first selected, so the code here that adds a finished task
        /// checks for null and falls back to the shared CloudTaskCacheSource cache.
        /// </summary>
        private DownloadTaskListViewModel downloadTaskListViewModel;
        private DownloadTaskCompleteListViewModel downloadTaskCompleteListViewModel;
        private UploadTaskListViewModel uploadTaskListViewModel;
        private UploadTaskCompleteListViewModel uploadTaskCompleteListViewModel;
        /// <summary>
        /// Album id chosen on the portal page, stored by GetSelectAlbumId. Three virtual album ids
        /// are stored as an empty string instead.
        /// </summary>
        private string _portalSelectAlbumId;
        /// <summary>
        /// Bytes already downloaded across pending tasks. LoginLoad seeds it with the sum of
        /// OldPosition over DownloadTask, and RefreshDownLoadSize adds signed deltas to it,
        /// clamping at zero.
        /// </summary>
        private long _downloadSuccessedSize;
        /// <summary>
        /// Row mappers handed to SQLiteDBHelper reads: trans is used for TransferCompleteCloudTask
        /// pages, downTrans for DownloadTask and uploadTrans for UploadTask. GetPageList picks
        /// between the last two by its row type parameter. The inserts use the SaveManager mappers
        /// instead.
        /// </summary>
        public TransferCompleteCloudTaskTrans trans;
        public DownloadTaskTrans downTrans;
        public UploadTaskTrans uploadTrans;
        /// <summary>
        /// Bytes already uploaded, seeded at login from the sum of OldPosition over UploadTask.
        /// RefreshUploadSize replaces the value outright instead of adding a delta, unlike the
        /// download counterpart.
        /// </summary>
        private long _uploadSuccessedSize;
        /// <summary>
        /// PCDragUpload sets this to true and takes no argument, so that method cannot clear it.
        /// </summary>
        private bool _isDragFiles;
        private bool _isGalleryPicDetail;
        /// <summary>
        /// Raised instead of showing the upload manager directly when restored or migrated
        /// unfinished uploads need attention but UploadingManagerInScreen is false.
        /// </summary>
        private bool _popUpPrimaryVisibility;
        private bool _popUpWindowMiniVisibility;
        private bool _closeUploadingManagerIsEnabled;
        private bool _cancelAllIsEnabled;

        public long DownloadSuccessedSize
        {
            get { return this._downloadSuccessedSize; }
            set { this.SetProperty(ref this._downloadSuccessedSize, value); }
        }

        public long UploadSuccessedSize
        {
            get { return this._uploadSuccessedSize; }
            set { this.SetProperty(ref this._uploadSuccessedSize, value); }
        }

        public string PortalSelectAlbumId
        {
            get { return _portalSelectAlbumId; }
            set { SetProperty(ref _portalSelectAlbumId, value); }
        }

        /// <summary>
        /// Backed by a list created with the object, so reads return an empty list rather than null
        /// until something assigns another value.
        /// </summary>
        public List<string> DragSelectFiles
        {
            get { return _dragSelectFiles; }
            set { SetProperty(ref _dragSelectFiles, value); }
        }

        public bool IsDragFiles
        {
            get { return _isDragFiles; }
            set { SetProperty(ref _isDragFiles, value); }
        }

        public bool IsGalleryPicDetail
        {
            get { return _isGalleryPicDetail; }
            set { SetProperty(ref _isGalleryPicDetail, value); }
        }

        public bool PopUpPrimaryVisibility
        {
            get { return _popUpPrimaryVisibility; }
            set { SetProperty(ref _popUpPrimaryVisibility, value); }
        }

        public bool PopUpWindowMiniVisibility
        {
            get { return _popUpWindowMiniVisibility; }
            set { SetProperty(ref _popUpWindowMiniVisibility, value); }
        }

        /// <summary>
        /// Defaults to true. LoginShowUploadingManagement and the migration path read it to choose
        /// between showing the upload manager itself and raising PopUpPrimaryVisibility.
        /// </summary>
        public bool UploadingManagerInScreen
        {
            get { return _uploadingManagerInScreen; }
            set { SetProperty(ref _uploadingManagerInScreen, value); }
        }

        public bool CloseUploadingManagerIsEnabled
        {
            get { return _closeUploadingManagerIsEnabled; }
            set { SetProperty(ref _closeUploadingManagerIsEnabled, value); }
        }

        public bool CancelAllIsEnabled
        {
            get { return _cancelAllIsEnabled; }
            set { SetProperty(ref _cancelAllIsEnabled, value); }
        }

        #region events
        /// <summary>
        /// Event for controling transfer popup
        /// </summary>
        public event Action ControlTransferWindowVisibility;

        /// <summary>
        /// Raised by LoginOrOutPrompt once the logout request has been sent, when neither task
        /// manager reports queued work.
        /// </summary>
        public event Action LogOut;

        /// <summary>
        /// Raised from ViewMessageQueue inside Task.Run when the portal request's user hash does
        /// not match the current user, so handlers run on a thread-pool thread and must reach the
        /// UI through the dispatcher themselves.
        /// </summary>
        public event Action LoginDifUser;
        #endregion

        #region methods
        /// <summary>
        /// Has no backing field. Each read takes the download cache lock and counts its tasks, so a
        /// read from the UI thread waits while another thread holds that lock.
        /// </summary>
        public bool AllPauseDownloadTaskList
        {
            get
            {
                return this.GetHasTaskAndAllPauseList(true);
            }
        }

        public bool AllPauseUploadTaskList
        {
            get
            {
                return this.GetHasTaskAndAllPauseList(false);
            }
        }

        private void GetCloudDiskUploadCount(object obj)
        {
        }

        /// <summary>
        /// Returns true only when the cache holds at least one task and every task in it is
        /// Running. An empty cache gives false.
        /// </summary>
        private bool GetHasTaskAndAllPauseList(bool isDownload)
        {
            var result = false;
            if (isDownload)
            {
                // A null cache instance returns false before any lock is taken.
                if (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance == null)
                {
                    return false;
                }
                // Both counts are taken under the cache lock so that tasks added or removed in
                // between cannot make them disagree.
                lock (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Locker)
                {
                    // Example: 3 cached tasks with 3 Running gives true; 3 tasks with 2 Running,
                    // or 0 tasks, gives false.
                    if (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Count(x => x.Task.TaskStatus == TaskStatus.Running) == CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Count() && CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Count() != 0)
                    {
                        result = true;
                    }
                }
            }
            else
            {
                if (CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance == null)
                {
                    return false;
                }
                lock (CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Locker)
                {
                    if (CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Count(x => x.Task.TaskStatus == TaskStatus.Running) == CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Count() && CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Count() != 0)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one PromptModel from the four strings and stores it in the ShareData slot for the
        /// given type. A PromptType outside LoginIn, LoginOut and ChangeUser leaves all three slots
        /// unchanged.
        /// </summary>
        public void SetPromptModel(string caption, string text, string btnok, string btncancel, PromptType type)
        {
            var promptmodel = new PromptModel(caption, text, btnok, btncancel);
            switch (type)
            {
                case PromptType.LoginIn:
                    ShareData.LoginInPrompt = promptmodel;
                    break;
                case PromptType.LoginOut:
                    ShareData.LoginOutPrompt = promptmodel;
                    break;
                case PromptType.ChangeUser:
                    ShareData.ChangeUserPrompt = promptmodel;
                    break;
            }
        }
        #endregion

        #region property
        public DownloadTaskCompleteListViewModel DownloadTaskCompleteListViewModel
        {
            get { return this.downloadTaskCompleteListViewModel; }
            set { this.SetProperty(ref this.downloadTaskCompleteListViewModel, value); }
        }

        public DownloadTaskListViewModel DownloadTaskListViewModel
        {
            get { return this.downloadTaskListViewModel; }
            set { this.SetProperty(ref this.downloadTaskListViewModel, value); }
        }

        public UploadTaskCompleteListViewModel UploadTaskCompleteListViewModel
        {
            get { return this.uploadTaskCompleteListViewModel; }
            set { this.SetProperty(ref this.uploadTaskCompleteListViewModel, value); }
        }

        public UploadTaskListViewModel UploadTaskListViewModel
        {
            get { return this.uploadTaskListViewModel; }
            set { this.SetProperty(ref this.uploadTaskListViewModel, value); }
        }

        /// <summary>
        /// The combined finished list. LoginLoad creates it before reading finished rows and their
        /// count, so those reads land in it rather than in the cache.
        /// </summary>
        private TransferTaskCompleteListViewModel transferTaskCompleteListViewModel;

        public TransferTaskCompleteListViewModel TransferTaskCompleteListViewModel
        {
            get { return this.transferTaskCompleteListViewModel; }
            set { this.SetProperty(ref this.transferTaskCompleteListViewModel, value); }
        }

        /// <summary>
        /// Arguments are a flag, the task type, the number of file tasks added and the number of
        /// folders. Adds raise it with true and DeleteStartAll; ConfirmLoadModel raises it with
        /// false and zero counts when restored downloads resume.
        /// </summary>
        public event Action<bool, TaskType, int, int> ShowTipsAction;

        #region TabVisibility

        /// <summary>
        /// Starting at 1 matches the initial tab state without running the setter:
        /// DownloadTabVisibility defaults to Visible, the enum's zero value, and
        /// CompleteTabVisibility starts Collapsed.
        /// </summary>
        private int _listViewIndex = 1;
        public int ListViewIndex
        {
            get { return _listViewIndex; }
            set
            {
                // The tab switch, the page-switch log and the lazy list creation below run only
                // when SetProperty reports a change.
                if (SetProperty(ref _listViewIndex, value))
                {
                    // Index 1 is the downloading tab and 2 the finished tab. Other values change
                    // neither tab.
                    if (ListViewIndex == 1)
                    {
                        this.DownloadTabVisibility = System.Windows.Visibility.Visible;
                        this.CompleteTabVisibility = System.Windows.Visibility.Collapsed;
                        // Switches made through this setter are logged as Click events with the
                        // Immediate flag, including those set from code such as DownloadFromPortal
                        // and OperateDownloadList.
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.DonwloadList, OperateType.Click, null, 1, null, 0, OprTypeDelayedFlag.Immediate);
                    }
                    else if (ListViewIndex == 2)
                    {
                        this.CompleteTabVisibility = System.Windows.Visibility.Visible;
                        this.DownloadTabVisibility = System.Windows.Visibility.Collapsed;
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.DonwloadCompleted, OperateType.Click, null, 1, null, 0, OprTypeDelayedFlag.Immediate);
                    }
                    // Called for any changed index; only 2 makes it do anything.
                    this.ListViewIndexSelectChange(ListViewIndex);
                }
            }
        }

        /// <summary>
        /// Set at login to the number of DownloadTask rows whose TaskStatus is not 3. LoadCount
        /// uses it as the download list's TotalCount and to decide whether rows are loaded at all.
        /// </summary>
        private int _downloadingCount;
        public int DownloadingCount
        {
            get { return _downloadingCount; }
            set { SetProperty(ref _downloadingCount, value); }
        }

        /// <summary>
        /// Counts every UploadTask row, finished or not, and becomes the upload list's TotalCount
        /// at login.
        /// </summary>
        private int _uploadingCount;
        public int UploadingCount
        {
            get { return _uploadingCount; }
            set { SetProperty(ref _uploadingCount, value); }
        }

        /// <summary>
        /// Counts only UploadTask rows not yet Completed. Together with DownloadingCount it decides
        /// whether the resume toast appears, and on its own whether the upload manager is shown
        /// after login.
        /// </summary>
        private int _uploadingUnCompleteCount;
        public int UploadingUncompleteCount
        {
            get { return _uploadingUnCompleteCount; }
            set { SetProperty(ref _uploadingUnCompleteCount, value); }
        }

        /// <summary>
        /// These four events pass upload requests on to whatever handles file picking.
        /// UploadCloudDisk, UploadCloudDrive, CloudDiskDragDrop and DragDropUploadCloudDrive raise
        /// them and do nothing when no handler is attached.
        /// </summary>
        public event Action<int, string> UploadCloudDiskTasksAction;

        public event Action<int, string> UploadCloudDriveTasksAction;

        public event Action<string> DragDropUploadCloudDiskTasksAction;

        public event Action<string> DragDropUploadDriveTasksAction;

        /// <summary>
        /// Raised by StartTaskFromPortalAction when a pending portal task belongs to the current
        /// user. The ShareData task fields are left set for the handler to read.
        /// </summary>
        public event Action TaskFromPortalAction;
        /// <summary>
        /// Both Func events return a Task, but UploadGallery and SelectGalleryUploadFiles invoke
        /// them without awaiting, so those methods return as soon as the handler reaches its first
        /// incomplete await.
        /// </summary>
        public event Func<string, Task> UploadGalleryTasksAction;

        public event Func<Task> SelectGalleryUploadFilesAction;

        /// <summary>
        /// Receives text already resolved from resources by NotifyAddEmptyTasksError, or the raw
        /// string passed to ShowPortalTriggerTransferError.
        /// </summary>
        public event Action<string> ShowPortalTriggerTransferErrorAction;

        /// <summary>
        /// Raised at the end of LoginLoad right after LoadCount returns. LoadCount only starts the
        /// table reads, so handlers can run before restored tasks reach the cache.
        /// </summary>
        public event Action StartCountAction;

        private Visibility _downloadTabVisibility;
        public Visibility DownloadTabVisibility
        {
            get { return _downloadTabVisibility; }
            set { SetProperty(ref _downloadTabVisibility, value); }
        }

        private Visibility _uploadTabVisibility;
        public Visibility UploadTabVisibility
        {
            get { return _uploadTabVisibility; }
            set { SetProperty(ref _uploadTabVisibility, value); }
        }

        private Visibility _completeTabVisibility = Visibility.Collapsed;
        public Visibility CompleteTabVisibility
        {
            get { return _completeTabVisibility; }
            set { SetProperty(ref _completeTabVisibility, value); }
        }

        /// <summary>
        /// Set from outside as the current selection in the download list. DeleteTaskByKeyBoard
        /// calls Delete on each entry; a null or empty list does nothing.
        /// </summary>
        public List<DownloadViewModel> SelectedTasks;

        /// <summary>
        /// Both commands are created in the constructor: CloseAllCommand runs CloseAll and
        /// DeleteTaskByKeyCommand runs DeleteTaskByKeyBoard.
        /// </summary>
        public RelayCommand CloseAllCommand { get; set; }
        public RelayCommand DeleteTaskByKeyCommand { get; set; }

        #endregion
        #endregion

        #region funcs
        /// <summary>
        /// Keyed by local file path. UploadTasks and UploadDriveTasks record here why a file could
        /// not be queued. TryAdd keeps the first reason recorded for a path and ignores later ones
        /// for the same path.
        /// </summary>
        public ConcurrentDictionary<string, TaskException> _cloudErrorFile = new ConcurrentDictionary<string, TaskException>();
        private List<string> _dragSelectFiles = new List<string>();
        private bool _uploadingManagerInScreen = true;
        /// <summary>
        /// The answer passed to ConfirmLoadModel: true resumes restored tasks and false pauses
        /// them.
        /// </summary>
        private bool _isOK;
        /// <summary>
        /// Starts unsignalled. ConfirmLoadModel sets it and the LoadCount continuation waits on it;
        /// being auto-reset, one Set releases one wait and the event then resets itself.
        /// </summary>
        private readonly AutoResetEvent _loadConfirmedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Registers the portal handler with the messenger under the name that LoadCount and
        /// ConfirmLoadModel notify. It then builds both in-progress lists and subscribes to their
        /// TaskToCompleteList events, which feed the two completion handlers. The finished lists
        /// are created later, on first visit to tab 2.
        /// </summary>
        public TransferWindowViewModel()
        {
            this.trans = new TransferCompleteCloudTaskTrans();
            this.downTrans = new DownloadTaskTrans();
            this.uploadTrans = new UploadTaskTrans();

            Messenger.Instance().Register("StartTaskFromPortalAction", StartTaskFromPortalAction);
            this.UploadTaskListViewModel = new UploadTaskListViewModel();
            this.UploadTaskListViewModel.TaskToCompleteList += this.UploadTaskListViewModel_TaskComplete;

            this.DownloadTaskListViewModel = new DownloadTaskListViewModel();
            this.DownloadTaskListViewModel.TaskToCompleteList += this.DownloadTaskListViewModel_TaskComplete;

            this.CloseAllCommand = new RelayCommand(CloseAll);
            this.DeleteTaskByKeyCommand = new RelayCommand(this.DeleteTaskByKeyBoard);
        }

        /// <summary>
        /// Walks backwards so that an item removing itself from the list does not shift the ones
        /// still to visit.
        /// </summary>
        private void DeleteTaskByKeyBoard()
        {
            if (SelectedTasks != null && SelectedTasks.Count > 0)
            {
                for (var i = SelectedTasks.Count - 1; i >= 0; i--)
                {
                    SelectedTasks[i].Delete();
                }
            }
        }

        /// <summary>
        /// When every upload has succeeded, the list is cleared and the manager hidden; otherwise
        /// the user is asked to confirm the delete.
        /// </summary>
        private void CloseAll()
        {
            // TransferWindowTitleSuccessedCount is the number of finished uploads. A TotalCount at
            // or below it, such as 4 of 4 or 0 of 0, means nothing is pending, so the list is
            // cleared without asking.
            if (this.uploadTaskListViewModel.TotalCount <= this.uploadTaskListViewModel.TransferWindowTitleSuccessedCount)
            {
                this.uploadTaskListViewModel.ClearAll();
                this.UploadTaskListViewModel.UploadingManagerVisibility = false;
                // The close is logged only in the cleared case; the prompt path logs nothing here.
                OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.File_Upload_Close, OperateType.Click, null, 1, null, 0, OprTypeDelayedFlag.NoDelayed);
            }
            else
            {
                uploadTaskListViewModel.DeletePrompt(true);
            }
        }

        /// <summary>
        /// StartTaskFromPortalAction
        /// </summary>
        private void StartTaskFromPortalAction()
        {
            // The pending job is accepted only when ShareData.TaskId is set and AcceptId equals
            // the MD5 of the current user id. ShareData.UserInfo must be set, since its UserId is
            // read whenever TaskId is not null.
            bool isSuccess = false;
            if (ShareData.TaskId != null && (EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId) == ShareData.AcceptId))
            {
                isSuccess = true;
                this.TaskFromPortalAction?.Invoke();
            }

            // A rejected or absent job has its three ShareData fields cleared, so a later call
            // does not pick it up.
            if (!isSuccess)
            {
                ShareData.TaskId = null;
                ShareData.TaskType = null;
                ShareData.AcceptId = null;
            }
        }

        /// <summary>
        /// 根据门户返回的下载地址添加图片下载任务
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="urlInfoList"></param>
        public void DownloadFromPortal(List<PhotoInfo> fileList, List<DownLoadUrlInfo> urlInfoList)
        {
            // A null list on either side adds nothing, saves nothing and shows no tip.
            if (urlInfoList == null || fileList == null)
            {
                return;
            }
            // addCount and totalsize feed the list totals, tempList holds the view models to start
            // at the end, and insertList holds the rows to save.
            int addCount = 0;
            long totalsize = 0;
            var tempList = new List<DownloadViewModel>();
            var insertList = new List<DownloadTask>();
            foreach (var photo in fileList)
            {
                foreach (var urlInfo in urlInfoList)
                {
                    // Only the part of pCUniqueID before the first '_' is used as the key into the
                    // portal URL map. For example "abc_2" looks up "abc".
                    var uniqueId = photo.pCUniqueID.Split('_')[0];
                    // A photo whose key is absent from this URL set is skipped without a log here.
                    // It may still match another set, and it is reported as missing only by the
                    // check after the UI update.
                    if (!urlInfo.urlList.Keys.Contains(uniqueId))
                    {
                        continue;
                    }
                    var url = urlInfo.urlList[uniqueId];
                    // A present key with an empty URL is logged with its UniqueID and album and
                    // skipped, so that photo gets no task from this set.
                    if (string.IsNullOrEmpty(url))
                    {
                        LogHelper.WriteErrorLog("获取下载地址为空，UniqueID：" + photo.pCUniqueID + ",AlbumID:" + photo.pcAlbumID);
                        continue;
                    }
                    // The file name is the URL segment between the last '/' and the last '?'. For
                    // example ".../p/a%20b.jpg?t=1" decodes to "a b.jpg" and is stored as
                    // "Picture\a b.jpg".
                    var nameStart = url.LastIndexOf('/');
                    var nameEnd = url.LastIndexOf('?');
                    // A URL without '?' takes everything after the last '/'. With no '/' at all,
                    // nameStart is -1 and the text from the start up to '?' is used, so
                    // "x.jpg?t=1" gives "x.jpg".
                    if (nameEnd < 0)
                    {
                        nameEnd = url.Length;
                    }
                    // A fresh GUID per task. It is part of the key that deletes the DownloadTask
                    // row when the download finishes.
                    var taskData = new DownloadTask();
                    taskData.TaskType = TaskType.DownloadPic;
                    taskData.TransferId = Guid.NewGuid().ToString();
                    taskData.FileName = ModuleType.Picture.ToString() + Path.DirectorySeparatorChar + ToLocalFileName(EncoderHelper.UrlDecode(url.Substring(nameStart + 1, nameEnd - nameStart - 1)));
                    taskData.StartTime = System.DateTime.Now;
                    taskData.ServerPath = url;
                    taskData.UniqueId = uniqueId;
                    taskData.AlbumId = photo.pcAlbumID;
                    taskData.TotalLength = photo.pcFileSize;
                    // The total counts each matched URL, so one photo matched by two URL sets adds
                    // its size twice.
                    totalsize += photo.pcFileSize;

                    var newTask = new DownloadViewModel(taskData, true);
                    addCount++;
                    insertList.Add(taskData);
                    // The task enters the shared cache at once, before its row is saved and before
                    // it starts.
                    CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(newTask);
                    tempList.Add(newTask);
                }
            }

            // Rows are queued for insert before the UI is updated and before any task starts, so a
            // task that starts is already in DownloadTask.
            if (insertList.Count > 0)
            {
                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO DownloadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", insertList, SaveManager.Instance.DownloadTaskTrans);
            }

            // When no URL matched, insertList is also empty, so nothing was saved. Returning here
            // also skips the missing-photo log below.
            if (addCount <= 0)
            {
                return;
            }

            // Runs on the UI dispatcher because it changes bound collections and counters. Tasks
            // is cleared so that the list view rebuilds from the cache.
            DispatcherHelper.RunSync(new Action(() =>
            {
                if (this.DownloadTaskListViewModel != null)
                {
                    this.DownloadTaskListViewModel.Tasks.Clear();
                }
                // Switching to the downloading tab here also writes the page-switch log when the
                // index actually changes.
                this.ListViewIndex = 1;
                this.DownloadTaskListViewModel.TotalCount += addCount;
                this.DownloadTaskListViewModel.TotalSize += totalsize;
                // The tip counts file tasks only and reports zero folders.
                this.ShowTipsAction?.Invoke(true, TaskType.DeleteStartAll, addCount, 0);
            }), new object[0]);

            // The missing-photo log compares the part of pCUniqueID before '_' with the UniqueId
            // stored on tasks.
            if (fileList.Count != tempList.Count)
            {
                var missingFiles = fileList.FindAll(x => !tempList.Any(y => y.Task.UniqueId == x.pCUniqueID.Split('_')[0]));
                if (missingFiles != null)
                {
                    var message = new StringBuilder();
                    message.Append("CloudPhoto未返回如下图片地址");
                    foreach (var missing in missingFiles)
                    {
                        message.Append("AlbumID:" + missing.pcAlbumID + "，");
                        message.Append("UniqueID:" + missing.pCUniqueID + "，");
                    }
                    LogHelper.WriteErrorLog(message.ToString());
                }
            }

            // Tasks start only after the view model totals are updated.
            foreach (var transferObj in tempList)
            {
                transferObj.StartToThreadPool();
            }
        }

        /// <summary>
        /// Opens the finished tab only when there is nothing downloading but finished tasks exist;
        /// otherwise the downloading tab.
        /// </summary>
        public void InitNavigationSelectStatus()
        {
            try
            {
                if (this.DownloadTaskListViewModel != null && this.TransferTaskCompleteListViewModel != null
                    && this.DownloadTaskListViewModel.Tasks != null && this.TransferTaskCompleteListViewModel.Tasks != null
                    && this.DownloadTaskListViewModel.Tasks.Count == 0 && this.TransferTaskCompleteListViewModel.Tasks.Count != 0)
                {
                    // Opening the window is logged as Finished with the Delayed flag; setting
                    // ListViewIndex then also logs a Click when the index changes.
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.DonwloadCompleted, OperateType.Finished, null, 1, null, 0, OprTypeDelayedFlag.Delayed);
                    this.ListViewIndex = 2;
                    return;
                }
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.DonwloadList, OperateType.Finished, null, 1, null, 0, OprTypeDelayedFlag.Delayed);
                this.ListViewIndex = 1;
            }
            catch (Exception ex)
            {
                // A failure is logged and the selected tab is left as it was.
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Called from LoginLoad with the counts and byte sums read from SQLite. It seeds the list
        /// totals, starts reading both task tables, and arranges for the restored tasks to be
        /// started or paused only after ConfirmLoadModel has run.
        /// </summary>
        private void LoadCount(int downloadingCount, int uploadingCount, int uploadingUncompleteCount, long dSize, long tSize, long upDsize, long upTsize)
        {
            // Forces the downloading tab before anything loads.
            this.ListViewIndex = 1;
            this.DownloadingCount = downloadingCount;
            this.UploadingCount = uploadingCount;
            this.UploadingUncompleteCount = uploadingUncompleteCount;
            // When nothing is pending, no list is loaded and no confirmation toast is shown. Only
            // the pending portal job is handled, both directly and through the messenger.
            if (this.DownloadingCount + this.UploadingCount == 0)
            {
                StartTaskFromPortalAction();
                Messenger.Instance().Notify("StartTaskFromPortalAction");
                return;
            }
            try
            {
                // The bound totals come from the SQL sums. Rows with OldPosition 100 and 200 and a
                // TotalLength of 500 each give DownloadSuccessedSize 300 and TotalSize 1000.
                if (this.DownloadTaskListViewModel != null)
                {
                    this.DownloadTaskListViewModel.LoadingVisibility = Visibility.Visible;
                    this.DownloadTaskListViewModel.TotalCount = this.DownloadingCount;
                    this.DownloadTaskListViewModel.TotalSize = tSize;
                    this.DownloadSuccessedSize = dSize;
                }
                if (this.UploadTaskListViewModel != null)
                {
                    this.UploadTaskListViewModel.LoadingVisibility = Visibility.Visible;
                    this.UploadTaskListViewModel.TotalCount = this.UploadingCount;
                    this.UploadSuccessedSize = upDsize;
                    this.UploadTaskListViewModel.TotalSize = upTsize;
                }

                // GetPageList returns an already completed Task when its count is 0, so pending
                // downloads with no uploads wait only for the download table. The -1 and false
                // arguments are not used by its query.
                var loadDownloads = this.GetPageList<DownloadViewModel, DownloadTask>(-1, this.DownloadingCount, false);
                var loadUploads = this.GetPageList<UploadViewModel, UploadTask>(-1, this.UploadingCount, false);
                // Runs once both tables are loaded, then blocks on the reset event until
                // ConfirmLoadModel sets it. Whether tasks resume or stay paused therefore depends
                // on the user's answer in the toast, not on when loading finishes.
                Task.WhenAll(loadDownloads, loadUploads).ContinueWith(loaded =>
                {
                    // This blocks a worker thread, not the UI thread. The event is disposed right
                    // after, so it can be waited on only once per view model.
                    _loadConfirmedEvent.WaitOne();
                    _loadConfirmedEvent.Dispose();
                    // The loading indicators stay visible until the user has answered, not just
                    // until the tables are read.
                    this.DownloadTaskListViewModel.LoadingVisibility = Visibility.Collapsed;
                    this.UploadTaskListViewModel.LoadingVisibility = Visibility.Collapsed;
                    LoginShowUploadingManagement();
                    // _isOK is written by ConfirmLoadModel before it sets the event, so the value
                    // read here is the user's answer.
                    if (_isOK)
                    {
                        this.DownloadTaskListViewModel.StartAll(true);
                        this.UploadTaskListViewModel.StartAll(true);
                    }
                    else
                    {
                        this.DownloadTaskListViewModel.PauseAll(true);
                        this.UploadTaskListViewModel.PauseAll(true);
                    }
                });

                // The toast is shown only for unfinished work: pending downloads plus uploads
                // whose status is not 3 (Completed). Finished uploads alone do not ask; the
                // waiting continuation is then released as if the user had agreed.
                if (ShareData.UserInfo != null && this.DownloadingCount + this.UploadingUncompleteCount != 0)
                {
                    // ConfirmLoadModel is passed as the callback that receives the answer.
                    LoadToastWindow(ConfirmLoadModel);
                }
                else
                {
                    // Without a user, or with only finished uploads pending, the load is confirmed
                    // as a resume straight away, so the continuation starts all restored tasks.
                    ConfirmLoadModel(true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Called from the LoadCount continuation, so it runs on a worker thread. It acts only when
        /// unfinished uploads exist and the current page is the cloud disk; on other pages nothing
        /// is shown.
        /// </summary>
        private void LoginShowUploadingManagement()
        {
            if (this.UploadingUncompleteCount > 0 && ShareData.CurrentPageType == PageType.CloudDisk)
            {
                if (this.UploadingManagerInScreen)
                {
                    this.uploadTaskListViewModel.UploadingManagerVisibility = true;
                    return;
                }
                this.PopUpPrimaryVisibility = true;
            }
        }

        /// <summary>
        /// Receives the toast's answer, or true directly from LoadCount. The tip appears only for a
        /// resume with pending downloads; a pause, or a resume with only uploads pending, shows
        /// none.
        /// </summary>
        private void ConfirmLoadModel(bool isOK)
        {
            // Store the answer before Set() below; the waiting continuation in LoadCount reads it
            // as soon as it wakes.
            _isOK = isOK;
            if (_isOK && this.DownloadingCount > 0)
            {
                this.ShowTipsAction(false, TaskType.DeleteStartAll, 0, 0);
            }
            // The pending portal job is checked before the continuation is released.
            StartTaskFromPortalAction();
            Messenger.Instance().Notify("StartTaskFromPortalAction");
            // Releases the continuation in LoadCount that is waiting to start or pause the
            // restored tasks.
            _loadConfirmedEvent.Set();
        }

        /// <summary>
        /// LoginLoad calls this with -1 and 100, so it reads at most the 100 newest finished rows;
        /// isSort is not used. Being async void, it is not awaited, and callers cannot tell when
        /// the rows have arrived.
        /// </summary>
        private async void GetCompletePageList<T, V>(int lastid, int pageCount, bool isSort) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            // transObject is the finished-table mapper; for any V it does not map, the as cast
            // gives null.
            var transObject = this.trans as ITransObject<V>;
            // Reads finished rows (TaskStatus 3), newest EndTime first, at most pageCount rows
            // with Id above lastid. The values are formatted into the SQL text.
            var sql = string.Format("SELECT * FROM {0} where Id > {1} and TaskStatus =3 order by EndTime desc limit 0 , {2}", typeof(V).Name, lastid, pageCount);
            // The loaded list goes through OnCompletedTasksLoaded into LoadCompletedTask, which
            // appends in query order, newest first.
            await SQLiteDBHelper.Instance.ExecuteReaderListAsync<V>(sql, transObject).ContinueWith(new Action<Task<List<V>>>(this.OnCompletedTasksLoaded<T, V>));
        }

        /// <summary>
        /// Counts every row of TransferCompleteCloudTask, whatever its status. The type parameters
        /// do not affect the query.
        /// </summary>
        private async void GetCompletePageListCount<T, V>() where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            var count = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT count(*) FROM TransferCompleteCloudTask");
            // Adding rather than assigning keeps increments that InsertTransferTaskCompleteList
            // made while the count was being read.
            this.TransferTaskCompleteListViewModel.TotalCount += count;
        }

        /// <summary>
        /// Returns a Task so that LoadCount can wait for both tables. Awaiting the ContinueWith
        /// task means this Task completes only after OnTasksLoaded has filled the cache.
        /// </summary>
        private async Task GetPageList<T, V>(int lastid, int allCount, bool isSort) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            if (allCount <= 0)
            {
                return;
            }
            ITransObject<V> transObject = null;
            // The mapper follows the row type; for any other V it stays null.
            if (typeof(V) == typeof(DownloadTask))
            {
                transObject = this.downTrans as ITransObject<V>;
            }
            else if (typeof(V) == typeof(UploadTask))
            {
                transObject = this.uploadTrans as ITransObject<V>;
                // The ServerPath column is added to UploadTask if an older database lacks it. The
                // SELECT * below and the later inserts both expect the column.
                var columns = SQLiteDBHelper.Instance.ExecuteDataTable("PRAGMA table_info([UploadTask]);");
                if (columns != null && !columns.Rows.Cast<DataRow>().Any(row => "ServerPath".Equals(row.ItemArray[1].ToString())))
                {
                    SQLiteDBHelper.Instance.ExecuteNonQuery("alter table UploadTask add column ServerPath varchar;");
                }
            }
            // The whole table is read; lastid and isSort are not used by this query.
            await SQLiteDBHelper.Instance.ExecuteReaderListAsync<V>(string.Format("SELECT * FROM {0}", typeof(V).Name), transObject).ContinueWith(new Action<Task<List<V>>>(this.OnTasksLoaded<T, V>));
        }

        /// <summary>
        /// Completed view models go to the list view model once it exists; before then they are
        /// parked in the shared cache.
        /// </summary>
        private void LoadCompletedTask<T, V>(List<V> tasks) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            foreach (var task in tasks)
            {
                // Activator.CreateInstance passes the row as the only constructor argument, so T
                // needs a public constructor taking V; otherwise a MissingMethodException is
                // thrown.
                var viewModel = (T)Activator.CreateInstance(typeof(T), task);
                // For a T outside the three finished view model types, the view model is created
                // and not stored.
                if (typeof(T) == typeof(DownloadTaskCompleteViewModel))
                {
                    if (this.DownloadTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(viewModel);
                    }
                    else
                    {
                        this.DownloadTaskCompleteListViewModel.Add(viewModel as DownloadTaskCompleteViewModel);
                    }
                }
                else if (typeof(T) == typeof(UploadTaskCompleteViewModel))
                {
                    if (this.UploadTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(viewModel);
                    }
                    else
                    {
                        this.UploadTaskCompleteListViewModel.Add(viewModel as UploadTaskCompleteViewModel);
                    }
                }
                else if (typeof(T) == typeof(TransferTaskCompleteViewModel))
                {
                    if (this.TransferTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(viewModel);
                    }
                    else
                    {
                        this.TransferTaskCompleteListViewModel.Add(viewModel as TransferTaskCompleteViewModel);
                    }
                }
            }
        }

        private void LoadTask<T, V>(List<V> tasks) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            // A null list from the read leaves the cache and the bound list as they were.
            if (tasks == null)
            {
                return;
            }
            foreach (var task in tasks)
            {
                var viewModel = (T)Activator.CreateInstance(typeof(T), task);
                // Only uploads to the cloud disk that are already Completed keep their state and
                // are marked successful. Every other restored task is forced to Pause, so nothing
                // resumes until StartAll runs.
                if (task.TaskType == TaskType.CloudDiskUpload && task.TaskStatus == TaskStatus.Completed)
                {
                    viewModel.IsSuccessed = true;
                }
                else
                {
                    // The status is set on the row object after the view model was built from it.
                    task.TaskStatus = TaskStatus.Pause;
                }
                CloudTaskCacheSource<T, V>.Instance.Add(viewModel);
            }
            // Clearing the bound Tasks lets the list view rebuild from the cache that was just
            // filled.
            if (typeof(T) == typeof(DownloadViewModel))
            {
                if (this.DownloadTaskListViewModel != null)
                {
                    this.DownloadTaskListViewModel.Tasks.Clear();
                }
            }
            else if (typeof(T) == typeof(UploadViewModel) && this.UploadTaskListViewModel != null)
            {
                this.UploadTaskListViewModel.Tasks.Clear();
            }
        }

        /// <summary>
        /// All work happens inside the ShowBoxEventArgs constructor; the created instance is not
        /// kept here.
        /// </summary>
        private void LoadToastWindow(Action<bool> action)
        {
            new ShowBoxEventArgs(action);
        }

        /// <summary>
        /// On logout with tasks still queued, the prompt is shown instead of logging out. With no
        /// tasks, the server logout request is sent and LogOut is raised at once.
        /// </summary>
        private void LoginOrOutPrompt(PromptModel promptModel, Action<bool> action, bool isLogout = true)
        {
            if (isLogout)
            {
                // Any task counted by either TaskManager's TaskListCount blocks the immediate
                // logout and shows the prompt with action as its callback.
                if (TaskManager<UploadTask>.Instance.TaskListCount > 0 || TaskManager<DownloadTask>.Instance.TaskListCount > 0)
                {
                    new ShowBoxEventArgs(promptModel, action);
                    return;
                }
                // The response is not inspected: LogOut is raised whatever the request returns.
                PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.Logout, null, "POST");
                this.LogOut?.Invoke();
                return;
            }
            // When isLogout is false, the prompt is shown without checking for queued tasks.
            new ShowBoxEventArgs(promptModel, action);
        }

        /// <summary>
        /// Pauses downloads, then uploads, each awaited before the next. Errors are only logged.
        /// </summary>
        public async Task Failure(bool isout, bool isShowLogout = true)
        {
            try
            {
                // isShowLogout opens the waiting window with the Logout_Loading resource text.
                // isout is not read.
                if (isShowLogout)
                {
                    AppManager.Instance.App.OpenWaitingWindow(Application.Current.FindResource("Logout_Loading") as string);
                }
                LogHelper.WriteTraceLog("Failure:Start");
                if (this.DownloadTaskListViewModel != null)
                {
                    // An exception while pausing downloads jumps to the catch, so the uploads are
                    // then not paused.
                    await this.DownloadTaskListViewModel.PauseAllAsync(false);
                    LogHelper.WriteTraceLog("Failure:Pause DownloadTaskList");
                }
                if (this.UploadTaskListViewModel != null)
                {
                    await this.UploadTaskListViewModel.PauseAllAsync(false);
                    LogHelper.WriteTraceLog("Failure:Pause UploadTaskList");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance of this view model.
        /// </summary>
        private static readonly object _lock = new object();

        #region NSP接口调用

        /// <summary>
        /// 浏览器请求NSP
        /// </summary>
        public void ViewMessageQueue()
        {
            // Takes at most one queued portal request per call. The request is an '&'-separated
            // string read by position: userid=…, taskidlist=…, tasktype=….
            Task.Run(() =>
            {
                // IsEmpty and TryDequeue are separate calls. If another run empties the queue in
                // between, TryDequeue fails and sets taskId to null, which the check below
                // handles.
                if (!ShareData.portalTaskIdQueue.IsEmpty)
                {
                    string taskId;
                    ShareData.portalTaskIdQueue.TryDequeue(out taskId);
                    if (taskId != null)
                    {
                        LogHelper.WriteTraceLog("Start ViewMessageQueue");
                        // The static lock serialises portal requests, so two jobs never parse or
                        // dispatch at the same time.
                        lock (_lock)
                        {
                            //截取信息
                            var taskInfos = taskId.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                            // For "userid=H&taskidlist=1,2&tasktype=idisk" the three lines yield
                            // H, "1,2" and "idisk". Replace removes each prefix wherever it
                            // occurs, not only at the start.
                            var userId = taskInfos[0].Replace("userid=", "");
                            var taskIdList = taskInfos[1].Replace("taskidlist=", "");
                            var taskType = taskInfos[2].Replace("tasktype=", "");
                            // The portal sends the SHA-256 of the user id; the request is acted on
                            // only when it matches the current user and the id list is not empty.
                            if (userId == EncryptHelper.SHA256Encrypt(ShareData.UserInfo.UserId) && !string.IsNullOrEmpty(taskIdList))
                            {
                                // Each recognised task type goes to its own loader; an unknown
                                // type is ignored without a log entry.
                                if (taskType == "idisk")
                                {
                                    LogHelper.WriteTraceLog("Start GetLock Suuccess ViewMessageQueue" + taskIdList + ";Tasktype:" + taskType);
                                    AddTasksFromTaskId(taskIdList);
                                }
                                if (taskType == "cloudphoto")
                                {
                                    AddCloudPhotoV2Tasks(taskIdList);
                                    LogHelper.WriteTraceLog("Start GetLock Suuccess ViewMessageQueue" + taskIdList + ";Tasktype:" + taskType);
                                }
                                if (taskType == "cloudphoto1.0")
                                {
                                    AddCloudPhotoV1Tasks(taskIdList);
                                    LogHelper.WriteTraceLog("Start GetLock Suuccess ViewMessageQueue" + taskIdList + ";Tasktype:" + taskType);
                                }
                            }
                            else if (userId != EncryptHelper.SHA256Encrypt(ShareData.UserInfo.UserId))
                            {
                                if (LoginDifUser != null)
                                {
                                    LoginDifUser();
                                }
                            }
                        }
                    }
                }
            });
        }
        /// <summary>
        /// 从任务中添加任务-iDisk
        /// </summary>
        /// <param name="taskId"></param>
        private async void AddTasksFromTaskId(string taskId)
        {
            // Posts {"taskId":…,"taskType":"iDisk"} to GetPortalFileId on a worker thread. Success
            // needs code "0" and info "success"; the id list is then handed to GetDriveFileInfo,
            // which runs on without being awaited.
            await Task.Run(() =>
            {
                var portalData = new { taskId = taskId, taskType = "iDisk" };
                var requestData = JsonConvert.SerializeObject(portalData);
                var result = PCInterfaceFactory.Instance.HttpRequest<PortalReponseData>(PortalRequestType.GetPortalFileId, requestData, "POST");
                if (result != null && result.code == "0" && result.info == "success")
                {
                    LogHelper.WriteTraceLog("Get fileid from portal request success！Code:" + result.code);
                    this.GetDriveFileInfo(result.downloadFileIDList);
                }
                else
                {
                    LogHelper.WriteErrorLog("Get fileid from portal request failed！taskid:" + taskId);
                }
            });
        }
        /// <summary>
        /// 从任务中添加任务-CloudPhotoV2.0
        /// </summary>
        /// <param name="taskId"></param>
        private async void AddCloudPhotoV2Tasks(string taskId)
        {
            await Task.Run(() =>
            {
                // Same request with taskType "CloudPhoto". Success here also needs a non-empty
                // downloadFileIDList.
                var portalData = new { taskId = taskId, taskType = "CloudPhoto" };
                var requestData = JsonConvert.SerializeObject(portalData);
                var result = PCInterfaceFactory.Instance.HttpRequest<PortalReponseData>(PortalRequestType.GetPortalFileId, requestData, "POST");
                if (result != null && result.code == "0" && result.info == "success" && result.downloadFileIDList != null && result.downloadFileIDList.Count > 0)
                {
                    LogHelper.WriteTraceLog("Get fileid from portal request success！Code:" + result.code);
                    this.GetCloudPhotoV2FileInfo(result.downloadFileIDList);
                }
                else
                {
                    LogHelper.WriteErrorLog("Get fileid from portal request failed！taskid:" + taskId);
                }
            });
        }
        /// <summary>
        /// 根据ID获取文件信息-V2.0
        /// </summary>
        /// <param name="fileIds"></param>
        private async void GetCloudPhotoV2FileInfo(List<string> fileIds)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Collects items across all batches; they are handed over for download
                    // together at the end.
                    List<GalleryFile> downloadTasks = new List<GalleryFile>();
                    // Media ids are fetched in batches of 10. For example 25 ids make three
                    // requests of 10, 10 and 5.
                    int batchCount = 10;
                    var count = fileIds.Count();
                    // The counter is advanced in finally, so a batch that throws is skipped
                    // instead of repeated forever.
                    for (int j = 0; j * batchCount < count; )
                    {
                        try
                        {
                            // Skip and Take are lazy, so Count() below enumerates the slice. The
                            // last slice may hold fewer than 10 ids.
                            var batchFileIds = fileIds.Skip(batchCount * j).Take(batchCount);
                            if (batchFileIds != null && batchFileIds.Count() > 0)
                            {
                                var batchReqs = new List<object>();
                                foreach (var id in batchFileIds)
                                {
                                    try
                                    {
                                        // Null or empty ids add no request, so a batch can hold
                                        // fewer requests than ids. Responses are matched against
                                        // batchReqs, not against the id slice.
                                        if (!string.IsNullOrEmpty(id))
                                        {
                                            // Each entry asks for one media item's id, fileName,
                                            // albumId and size. Serialized, it reads
                                            // {"operation":"get","resourceFileId":"/cloudPhoto/v1/media/ID?fields=id,fileName,albumId,size","httpBody":{}}.
                                            var batchReq = new
                                            {
                                                operation = "get",
                                                resourceFileId = string.Format("/cloudPhoto/v1/media/{0}?fields=id,fileName,albumId,size", id),
                                                httpBody = new { }
                                            };
                                            batchReqs.Add(batchReq);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogHelper.WriteErrorLog(ex.Message);
                                    }
                                }
                                var requestBody = new { batchReq = batchReqs };
                                var postString = JsonConvert.SerializeObject(requestBody);
                                // One POST per batch carries all its requests; the last argument
                                // is the batch path.
                                var result = PCInterfaceFactory.Instance.HttpRequest<CloudPhotoBatchFileInfoResponseModel>(CloudPhotoRequestType.BatchRequest, postString, "POST", null, null, "/cloudPhoto/v1/batch");
                                if (result != null && result.batchRes != null && result.batchRes.Count > 0)
                                {
                                    // Responses are matched to requests by position: batchRes[i]
                                    // is taken as the answer to batchReqs[i]. Only entries with
                                    // httpCode "200" and a body become download items.
                                    for (int i = 0; i < batchReqs.Count; i++)
                                    {
                                        // If batchRes is shorter than batchReqs, the indexing
                                        // throws. The batch catch logs it, and items already taken
                                        // from this batch stay in the list.
                                        if (result.batchRes[i].httpCode == "200" && result.batchRes[i].httpBody != null)
                                        {
                                            // The media id fills both UniqueId and FileId.
                                            var file = new GalleryFile();
                                            file.AlbumId = result.batchRes[i].httpBody.albumId;
                                            file.Size = result.batchRes[i].httpBody.size;
                                            file.UniqueId = result.batchRes[i].httpBody.id;
                                            file.FileName = result.batchRes[i].httpBody.fileName;
                                            file.FileId = result.batchRes[i].httpBody.id;

                                            downloadTasks.Add(file);
                                        }
                                    }
                                }
                                else
                                {
                                    LogHelper.WriteErrorLog("Portal pull up pc Get fileInfo batchResponse Failed!");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                        finally
                        {
                            j++;
                        }
                    }
                    LogHelper.WriteTraceLog(ModuleType.Picture, UpLogType.OperateBisicLog, this.GetType().Name, "DownloadSelectPhotos", "Add " + downloadTasks.Count + "tasks to download");
                    if (downloadTasks != null && downloadTasks.Count > 0)
                    {
                        // An empty result is not passed on. Otherwise the whole list goes to the
                        // application's TransferManager as picture downloads.
                        AppManager.Instance.TransferManager.AddDownloadTasks(downloadTasks, TaskType.DownloadPic);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            });
        }
        /// <summary>
        /// 从任务中添加任务-CloudPhotoV1.0
        /// </summary>
        /// <param name="taskId"></param>
        private async void AddCloudPhotoV1Tasks(string taskId)
        {
            await Task.Run(() =>
            {
                // Same request with taskType "CloudPhoto1.0". Success needs a non-empty
                // albumInfoList, which is passed on as pairs of album id and unique id.
                var portalData = new { taskId = taskId, taskType = "CloudPhoto1.0" };
                var requestData = JsonConvert.SerializeObject(portalData);
                var result = PCInterfaceFactory.Instance.HttpRequest<PortalReponseData>(PortalRequestType.GetPortalFileId, requestData, "POST");
                if (result != null && result.code == "0" && result.info == "success" && result.albumInfoList != null && result.albumInfoList.Count > 0)
                {
                    LogHelper.WriteTraceLog("Get fileid from portal request success！Code:" + result.code);
                    this.GetCloudPhotoV1FileInfo(result.albumInfoList);
                }
                else
                {
                    LogHelper.WriteErrorLog("Get fileid from portal request failed！taskid:" + taskId);
                }
            });
        }
        /// <summary>
        /// 根据ID获取文件信息-V1.0
        /// </summary>
        /// <param name="albumInfoList"></param>
        private async void GetCloudPhotoV1FileInfo(List<PortalV1FielInfo> albumInfoList)
        {
            await Task.Run(() =>
            {
                try
                {
                    var fileList = new List<CloudPhotoV1FileInfo>();
                    // error stays null and is passed into every request; nothing here reads it
                    // afterwards.
                    ErrorModel error = null;
                    // Album entries are sent 1000 per request. The batch count is rounded up, so
                    // 2500 entries make 3 requests (1000, 1000, 500).
                    var batchCount = 1000;
                    var bathNum = (int)Math.Ceiling((albumInfoList.Count / (double)batchCount));
                    for (int j = 0; j < bathNum; j++)
                    {
                        var request = new GetFileInfo();
                        // For 2500 entries, j = 0, 1 and 2 take entries 0–999, 1000–1999 and
                        // 2000–2499.
                        var albumIter = albumInfoList.Skip(j * batchCount).Take(batchCount).ToList();
                        var dataList = new List<AlbumFile>();
                        foreach (var album in albumIter)
                        {
                            try
                            {
                                var data = new AlbumFile
                                {
                                    uniqueId = album.uniqueId,
                                    albumId = album.albumId
                                };
                                dataList.Add(data);
                            }
                            catch (Exception)
                            { }
                        }
                        // Each request carries only the uniqueId and albumId of its entries.
                        request.fileList = dataList;
                        var response = PCInterfaceFactory.Instance.CreateHttpRequest<GetFileInfoResponse>(CloudPhotoInterfaceType.GetFileInfo)
                                                                  as CloudPhotoPCRequest<GetFileInfoResponse>;
                        var pcResponse = response.HttpRequest(CloudPhotoInterfaceType.GetFileInfo, request, error);

                        // A failed batch is skipped silently; only files returned by the batches
                        // that succeed are downloaded.
                        if (pcResponse != null && pcResponse.code == 0 && pcResponse.fileSimpleList != null && pcResponse.fileSimpleList.Count > 0)
                        {
                            fileList.AddRange(pcResponse.fileSimpleList);
                        }
                    }
                    // Each returned entry becomes a GalleryFile whose FileId is its uniqueId.
                    var fieInfos = new List<GalleryFile>();
                    foreach (var fileinfo in fileList)
                    {
                        try
                        {
                            var file = new GalleryFile();
                            file.AlbumId = fileinfo.albumId;
                            file.Size = fileinfo.size;
                            file.UniqueId = fileinfo.uniqueId;
                            file.FileName = fileinfo.fileName;
                            file.FileId = fileinfo.uniqueId;
                            fieInfos.Add(file);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                    }
                    LogHelper.WriteTraceLog(ModuleType.Picture, UpLogType.OperateBisicLog, this.GetType().Name, "DownloadSelectPhotos", "Add " + fieInfos.Count + "tasks to download");
                    if (fieInfos != null && fieInfos.Count > 0)
                    {
                        AppManager.Instance.TransferManager.AddDownloadTasks(fieInfos, TaskType.DownloadPic);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            });
        }
        /// <summary>
        /// 根据ID获取文件信息-iDisk
        /// </summary>
        /// <param name="fileIds"></param>
        private async void GetDriveFileInfo(List<string> fileIds)
        {
            // The list is filled on a worker thread, one request per file id. Ids that fail or
            // return null are left out, and the rest are still passed on for download.
            List<DriveFile> driveFileList = new List<DriveFile>();
            await Task.Run(() =>
            {
                foreach (var fileId in fileIds)
                {
                    try
                    {
                        // The request path is "/drive/v1/files/<id>" with no field filter.
                        var queryParam = "/drive/v1/files";
                        queryParam += string.Format("/{0}", fileId);
                        var driveFile = PCInterfaceFactory.Instance.HttpRequest<DriveFile>(DriveRequestType.GetRealDownloadFilesInfo, null, "Get", null, null, queryParam);
                        if (driveFile != null)
                        {
                            driveFileList.Add(driveFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                }
                // Called even when every lookup failed; the application's TransferManager then
                // receives an empty list.
                AppManager.Instance.TransferManager.DriveDownloadFilesAsync(driveFileList);
            });
        }

        #endregion

        /// <summary>
        /// Init Data
        /// </summary>
        public async void LoginLoad()
        {
            // Order matters here. The migration flags are read from the server before the task
            // managers start, and thread counts come from user settings.
            SyncUserKeyService.InitSyncUserKey();
            // IsCompleteDataMigrating makes one blocking request and is true when the drive
            // reports "V2.0".
            ShareData.UserInfo.IsV2User = this.IsCompleteDataMigrating();
            // A drive not yet in V2.0 may be migrated: failed drive requests are then checked for DATA_MIGRATING.
            ShareData.IsNeedCheckDataMigratingState = !ShareData.UserInfo.IsV2User;
            // The photo service check compares with lowercase "v2.0".
            ShareData.UserInfo.IsCloudPhotoV2User = IsCloudPhotoDataMigrating();
            // Thread counts come from the user settings; the finished-task manager gets 0.
            TaskManager<DownloadTask>.Instance.Init(ShareData.UserPropertiesShow.DownloadThreadCount);
            TaskManager<UploadTask>.Instance.Init(ShareData.UserPropertiesShow.UploadThreadCount);
            TaskManager<TransferCompleteCloudTask>.Instance.Init(0);

            // Created here, before the finished rows and their count are read, so both land in
            // this view model. The two reads are async void and run alongside the counts below.
            this.TransferTaskCompleteListViewModel = new TransferTaskCompleteListViewModel();
            this.GetCompletePageListCount<TransferTaskCompleteViewModel, TransferCompleteCloudTask>();
            this.GetCompletePageList<TransferTaskCompleteViewModel, TransferCompleteCloudTask>(-1, 100, true);

            // TaskStatus 3 is Completed, so only unfinished downloads are counted. All upload rows
            // are counted, plus the unfinished uploads separately.
            var downloadingcount = await SQLiteDBHelper.Instance.CountReaderAsync("select Count(*)  from DownloadTask where TaskStatus !=3");

            var uploadingcount = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Count(*) FROM UploadTask");
            var uploadingUncompleteCount = await SQLiteDBHelper.Instance.CountReaderAsync("select Count(*)  from UploadTask where TaskStatus !=3");

            long dSize = 0, tSize = 0, upDsize = 0, upTsize = 0;

            // The sums run only when rows exist, so the sizes stay 0 and no SUM over an empty
            // table is read.
            if (downloadingcount > 0)
            {
                // The sums cover every row of the table, not just the rows counted above.
                dSize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(OldPosition) value from DownloadTask;");
                tSize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(TotalLength) value from DownloadTask;");
            }
            if (uploadingcount > 0)
            {
                upDsize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(OldPosition) value from UploadTask;");
                upTsize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(TotalLength) value from UploadTask;");
            }
            // The counts are handed to LoadCount before StartCountAction is raised.
            this.LoadCount(downloadingcount, uploadingcount, uploadingUncompleteCount, dSize, tSize, upDsize, upTsize);
            if (this.StartCountAction != null)
            {
                this.StartCountAction();
            }
        }

        /// <summary>
        /// When a download finishes, it logs statistics, adds the task to the finished lists, moves
        /// its row from DownloadTask to TransferCompleteCloudTask and, for downloaded videos,
        /// records the local path in GalleryFile.
        /// </summary>
        private void DownloadTaskListViewModel_TaskComplete(ITaskAction<DownloadTask> action, bool addToCompleteList)
        {
            try
            {
                // A null action is ignored. Unlike the upload handler, addToCompleteList is not
                // read here.
                if (action == null)
                {
                    return;
                }
                var taskData = action.GetTask();
                // The suffix is the text after the last '.'. A name without a dot yields the whole
                // name, for example "a.tar.gz" gives "gz" and "notes" gives "notes".
                var suffix = taskData.FileName.Substring(taskData.FileName.LastIndexOf(".") + 1, taskData.FileName.Length - taskData.FileName.LastIndexOf(".") - 1);
                // The statistics payload is JSON such as {"size":2048,"suf":"jpg"}.
                OperationLogManger.Instance.OperateLog(OperateBisicEventType.PCStatistics_EverytimeDownloadComplete, OperateType.Finished, 1, JsonConvert.SerializeObject(new Dictionary<string, object>() { { "size", taskData.TotalLength }, { "suf", suffix } }));
                if (this.DownloadTaskCompleteListViewModel == null)
                {
                    // Inserted at index 0, so the newest finished task comes first.
                    CloudTaskCacheSource<DownloadTaskCompleteViewModel, DownloadTask>.Instance.Insert(0, new DownloadTaskCompleteViewModel(taskData));
                }
                else
                {
                    this.DownloadTaskCompleteListViewModel.Insert(0, new DownloadTaskCompleteViewModel(taskData));
                }
                // The finished row is built by copying matching properties from the DownloadTask,
                // so it keeps the original TransferId and TaskType.
                SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT INTO TransferCompleteCloudTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", ConvertCloudTaskToTransferCompleteCloudTask(taskData), SaveManager.Instance.TransferCompleteCloudTaskTrans);

                // The finished row is deleted by the combination of TaskType, IsFastUpload,
                // TransferId and IsLocalFileDownload, so every part of that key must match the
                // values stored on insert.
                SQLiteDBHelper.Instance.ExecuteUpdateAsync(@"DELETE FROM DownloadTask WHERE TaskType = @TaskType AND IsFastUpload=@IsFastUpload AND TransferId = @TransferId AND IsLocalFileDownload = @IsLocalFileDownload", SaveManager.Instance.DownloadTaskTrans.DeleteSQLParameter((int)taskData.TaskType, taskData.IsFastUpload, taskData.TransferId, Convert.ToInt32(taskData.IsLocalFileDownload)));

                // Also adds the task to the combined finished list and, for picture downloads,
                // logs its local file size.
                this.InsertTransferTaskCompleteList(taskData);

                try
                {
                    if (taskData.TaskType == TaskType.DownloadPic)
                    {
                        // Only picture downloads whose extension is in the upload video format
                        // list update GalleryFile and the gallery's in-memory video path.
                        if (taskData.FileName.Contains("."))
                        {
                            // The suffix keeps its dot and is lowercased before the lookup, so
                            // "Picture\clip.MP4" is looked up as ".mp4".
                            string suf = "." + taskData.FileName.Substring(taskData.FileName.LastIndexOf(".") + 1);
                            if (SyreBex.Common.GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(suf.ToLower()))
                            {
                                // Both values go in as parameters; only GalleryFile rows with the
                                // same UniqueId are updated.
                                SQLiteDBHelper.Instance.ExecuteNonQueryAsync("UPDATE GalleryFile SET VideoDownloadLocalPath = @LocalPath WHERE UniqueId = @UniqueId;",
                                    new[] { new SQLiteParameter("@LocalPath", taskData.LocalPath), new SQLiteParameter("@UniqueId", taskData.UniqueId) });
                                AppManager.Instance.Gallery.UpdateVideoPath(taskData.UniqueId, taskData.LocalPath);
                            }
                        }
                    }
                }catch(Exception ex)
                {
                    // A failure in the gallery update is logged on its own and does not undo the
                    // table changes above.
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Receives an upload's TotalLength when it finished under the DataMigratingIdisk
        /// exception.
        /// </summary>
        public event Action<long> UpDateSpace;

        /// <summary>
        /// When an upload finishes, it logs statistics and either records the task as finished or
        /// deletes its row. It then notifies the portal page of the new cloud disk or drive file.
        /// </summary>
        private void UploadTaskListViewModel_TaskComplete(ITaskAction<UploadTask> action, bool addToCompleteList)
        {
            try
            {
                if (action == null)
                {
                    return;
                }
                // task is the row behind the view model; action is also cast to UploadViewModel
                // below for its exception and cloud disk file info.
                var task = action.GetTask();
                // Uploads that finished under a data-migration exception report their size through
                // UpDateSpace.
                if ((action as UploadViewModel).TaskException == TaskException.DataMigratingIdisk)
                {
                    if (UpDateSpace != null)
                    {
                        UpDateSpace(task.TotalLength);
                    }
                }
                // Same suffix rule as for downloads: "a.b.txt" gives "txt".
                var suffix = task.FileName.Substring(task.FileName.LastIndexOf(".") + 1, task.FileName.Length - task.FileName.LastIndexOf(".") - 1);
                OperationLogManger.Instance.OperateLog(OperateBisicEventType.PCStatistics_EverytimeUploadComplete, OperateType.Finished, 1, JsonConvert.SerializeObject(new Dictionary<string, object>() { { "size", task.TotalLength }, { "suf", suffix } }));
                // If true, the task goes into the finished lists and tables; if false, its
                // UploadTask row is simply deleted.
                if (addToCompleteList)
                {
                    if (this.UploadTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<UploadTaskCompleteViewModel, UploadTask>.Instance.Insert(0, new UploadTaskCompleteViewModel(task));
                    }
                    else
                    {
                        this.UploadTaskCompleteListViewModel.Insert(0, new UploadTaskCompleteViewModel(task));
                    }

                    // The finished row is inserted here, but the UploadTask row is deleted only in
                    // the other branch.
                    SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT INTO TransferCompleteCloudTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", ConvertCloudTaskToTransferCompleteCloudTask(task), SaveManager.Instance.TransferCompleteCloudTaskTrans);

                    this.InsertTransferTaskCompleteList(task);
                }
                else
                {
                    // The delete key here is TaskType and TransferId only.
                    SQLiteDBHelper.Instance.ExecuteUpdateAsync(@"DELETE FROM UploadTask WHERE TaskType = @TaskType AND TransferId = @TransferId", SaveManager.Instance.UploadTaskTrans.DeleteSQLParameter((int)task.TaskType, task.TransferId));
                }

                PCCallPortalEventArgs eventArgs = null;
                // Cloud disk uploads report the file name and RelativePath + FileName as the path.
                // Drive uploads report FileId as name and RelativePath as path.
                if (task.TaskType == TaskType.CloudDiskUpload)
                {
                    var cloudDiskFileInfo = (action as UploadViewModel).CloudDiskFileInfo;
                    if (cloudDiskFileInfo != null)
                    {
                        cloudDiskFileInfo.name = task.FileName;
                        // The format adds no separator, so RelativePath "/docs/" and "a.txt" give
                        // "/docs/a.txt".
                        cloudDiskFileInfo.path = string.Format("{0}{1}", task.RelativePath, task.FileName);
                        var filesJson = JsonConvert.SerializeObject(new List<CloudDiskFileInfo> { cloudDiskFileInfo });
                        // Cloud disk uploads are reported with the method name "Upload", drive
                        // uploads with "DriveUpload".
                        eventArgs = new PCCallPortalEventArgs(ModuleType.CloudDisk, "Upload", new object[] { filesJson });
                    }
                }
                else if (task.TaskType == TaskType.DriveUpload)
                {
                    var cloudDiskFileInfo = (action as UploadViewModel).CloudDiskFileInfo;
                    if (cloudDiskFileInfo != null)
                    {
                        cloudDiskFileInfo.name = task.FileId;
                        cloudDiskFileInfo.path = task.RelativePath;
                        var filesJson = JsonConvert.SerializeObject(new List<CloudDiskFileInfo> { cloudDiskFileInfo });
                        eventArgs = new PCCallPortalEventArgs(ModuleType.CloudDisk, "DriveUpload", new object[] { filesJson });
                    }
                }

                // Without a CloudDiskFileInfo, or for other task types, nothing is sent to the
                // portal.
                if (eventArgs != null)
                {
                    Messenger.Instance().Notify("TransferCompletePCCallCommand", eventArgs);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Adds a finished task to the combined finished list, or to the shared cache while the
        /// list view model does not exist yet. TotalCount changes only in the list case.
        /// </summary>
        private void InsertTransferTaskCompleteList<T>(T transferTask) where T : CloudTask
        {
            try
            {
                if (transferTask == null)
                    return;
                // For picture downloads the statistics use the file size read from LocalPath and
                // the suffix of FileName.
                if (transferTask.TaskType == TaskType.DownloadPic)
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PCStatistics_UploadComplete, OperateType.Click, 1, OperationLogManger.GetExtend(Pairing.PairedWith("size", FileHelper.GetFileLenght(transferTask.LocalPath)), Pairing.PairedWith("suf", FileHelper.GetFileSuffix(transferTask.FileName))));
                }
                // The combined list holds TransferCompleteCloudTask view models, so uploads and
                // downloads are converted first.
                TransferCompleteCloudTask convertedTask = ConvertCloudTaskToTransferCompleteCloudTask(transferTask);
                if (this.TransferTaskCompleteListViewModel == null)
                {
                    CloudTaskCacheSource<TransferTaskCompleteViewModel, TransferCompleteCloudTask>.Instance.Insert(0, new TransferTaskCompleteViewModel(convertedTask));
                }
                else
                {
                    this.TransferTaskCompleteListViewModel.Insert(0, new TransferTaskCompleteViewModel(convertedTask));
                    this.TransferTaskCompleteListViewModel.TotalCount += 1;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        #region methods

        /// <summary>
        /// The finished list view models are created on first visit to tab 2; until then finished
        /// tasks are kept in the shared cache.
        /// </summary>
        private void ListViewIndexSelectChange(int index)
        {
            if (index == 2)
            {
                if (this.DownloadTaskCompleteListViewModel == null)
                {
                    this.DownloadTaskCompleteListViewModel = new DownloadTaskCompleteListViewModel();
                }
                if (this.UploadTaskCompleteListViewModel == null)
                {
                    this.UploadTaskCompleteListViewModel = new UploadTaskCompleteListViewModel();
                }
                if (this.TransferTaskCompleteListViewModel == null)
                {
                    this.TransferTaskCompleteListViewModel = new TransferTaskCompleteListViewModel();
                }
            }
        }

        /// <summary>
        /// Copies every public property whose name and type match from cloudTask onto a new
        /// TransferCompleteCloudTask. Properties that differ in either are left at their defaults.
        /// </summary>
        public static TransferCompleteCloudTask ConvertCloudTaskToTransferCompleteCloudTask<T>(T cloudTask)
        {
            var transferCompleteCloudTask = new TransferCompleteCloudTask();
            var targetProperties = transferCompleteCloudTask.GetType().GetProperties();
            // Uses the runtime type of cloudTask, so properties of a derived class are matched
            // too. A null cloudTask throws a NullReferenceException here.
            var sourceProperties = cloudTask.GetType().GetProperties();
            if (targetProperties.Length == 0 || sourceProperties.Length == 0)
                return transferCompleteCloudTask;
            for (int i = 0; i < targetProperties.Length; i++)
            {
                for (int j = 0; j < sourceProperties.Length; j++)
                {
                    // Name and type must both be equal, so an int property never fills a long one
                    // of the same name. Each target property is compared with every source
                    // property.
                    if (targetProperties[i].Name == sourceProperties[j].Name && targetProperties[i].PropertyType == sourceProperties[j].PropertyType)
                    {
                        var value = sourceProperties[j].GetValue(cloudTask, null);
                        targetProperties[i].SetValue(transferCompleteCloudTask, value, null);
                    }
                }
            }
            return transferCompleteCloudTask;
        }

        private void OnCompletedTasksLoaded<T, V>(Task<List<V>> loaded) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            // The continuation runs after the read has finished, so Result does not block; a
            // failed read throws here instead.
            this.LoadCompletedTask<T, V>(loaded.Result);
        }

        private void OnTasksLoaded<T, V>(Task<List<V>> loaded) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            try
            {
                // A failed read makes Result throw an AggregateException, which the catch logs.
                if (loaded == null || loaded.Result == null)
                {
                    return;
                }
                this.LoadTask<T, V>(loaded.Result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
        #region Download Manager

        /// <summary>
        /// 获取下载文件已成功的文件大小
        /// </summary>
        /// <returns></returns>
        public long GetDownLoadSuccessedSize()
        {
            return this.DownloadSuccessedSize;
        }
        /// <summary>
        /// 获取上传文件已成功的文件大小
        /// </summary>
        /// <returns></returns>
        public long GetUploadSuccessedSize()
        {
            return this.UploadSuccessedSize;
        }

        /// <summary>
        /// The message depends on the network check: "no download URL" when online, and the
        /// server-failure message plus the network hint when offline.
        /// </summary>
        private void NotifyAddEmptyTasksError()
        {
            // CheckNet decides which text is shown; with no handler attached, nothing is shown.
            if (SyreBex.Service.Static.DataTimingCheck.CheckNet())
            {
                if (this.ShowPortalTriggerTransferErrorAction != null)
                {
                    this.ShowPortalTriggerTransferErrorAction(Application.Current.FindResource("Error_GetNoneDownloadUrl") as string);
                }
            }
            else
            {
                if (this.ShowPortalTriggerTransferErrorAction != null)
                {
                    // The key is built from the enum name, giving "Error_FailedServer", followed
                    // by a comma and the Net_Failed_End text.
                    this.ShowPortalTriggerTransferErrorAction((Application.Current.FindResource("Error_" + TaskException.FailedServer.ToString()) as string) + "," + Application.Current.FindResource("Net_Failed_End"));
                }
            }
        }
        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="transferTask"></param>
        public void AddDownloadTasks<T>(List<T> transferTask, TaskType taskType)
        {
            try
            {
                // An empty list adds nothing; only picture downloads tell the user about it.
                if (transferTask == null || transferTask.Count == 0)
                {
                    if (taskType == TaskType.DownloadPic)
                    {
                        this.NotifyAddEmptyTasksError();
                    }
                    return;
                }
                this.StartDownloadTasks<T>(transferTask);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Writes out the lists that a Start*DownloadTasks call collected. Each call has its own
        /// lists, so calls on several threads do not mix their tasks.
        /// </summary>
        private void OperateDownloadList(List<DownloadViewModel> downloadList, List<DownloadTask> insertdownloadlist, List<TransferCompleteCloudTask> insertcompletelist, int dircount = 0, long totalsize = 0)
        {
            // Folder rows go to the finished table first, then file rows to DownloadTask; only
            // after both inserts are queued are the totals updated and the tasks started.
            if (insertcompletelist.Count > 0)
            {
                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO TransferCompleteCloudTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", insertcompletelist, SyreBex.Service.SaveManager.Instance.TransferCompleteCloudTaskTrans);
            }
            if (insertdownloadlist.Count > 0)
            {
                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO DownloadTask (
                                            FileName,              
                                            RelativePath,          
                                            AlbumId,              
                                            FileId,                
                                            UniqueId,              
                                            TotalLength,           
                                            Speed,                
                                            OldPosition,          
                                            Position,              
                                            LocalPath,             
                                            OriginalFileLocalPath, 
                                            TaskStatus,            
                                            TaskType,              
                                            StartTime,             
                                            EndTime,              
                                            RealTime,              
                                            IsFastUpload,          
                                            TransferId,           
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,              
                                            @RelativePath,          
                                            @AlbumId,              
                                            @FileId,                
                                            @UniqueId,              
                                            @TotalLength,           
                                            @Speed,                
                                            @OldPosition,          
                                            @Position,              
                                            @LocalPath,             
                                            @OriginalFileLocalPath, 
                                            @TaskStatus,            
                                            @TaskType,              
                                            @StartTime,             
                                            @EndTime,              
                                            @RealTime,              
                                            @IsFastUpload,          
                                            @TransferId,           
                                            @IsLocalFileDownload
                                            );", insertdownloadlist, SyreBex.Service.SaveManager.Instance.DownloadTaskTrans);

            }
            // The totals change on the UI dispatcher before the tasks start, and the tip is shown
            // after they start.
            if (downloadList.Count > 0)
            {
                DispatcherHelper.RunSync(new Action(() =>
                {
                    if (this.DownloadTaskListViewModel != null)
                    {
                        this.DownloadTaskListViewModel.Tasks.Clear();
                    }
                    this.ListViewIndex = 1;
                    // Only file tasks are counted. Folders were already recorded as finished, so
                    // the count grows by downloadList.Count and the size by totalsize.
                    this.DownloadTaskListViewModel.TotalCount += downloadList.Count;
                    this.DownloadTaskListViewModel.TotalSize += totalsize;
                }), new object[0]);
                foreach (var transferObj in downloadList)
                {
                    transferObj.StartToThreadPool();
                }
                if (this.ShowTipsAction != null)
                {
                    // The tip gets the file count and the folder count separately, for example 5
                    // files and 2 folders.
                    this.ShowTipsAction(true, TaskType.DeleteStartAll, downloadList.Count, dircount);
                }
            }
        }

        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="transferTask"></param>
        private void StartDownloadTasks<T>(List<T> transferTask)
        {
            // Each call gets fresh lists, which OperateDownloadList writes out at the end.
            var downloadList = new List<DownloadViewModel>();
            var insertdownloadlist = new List<DownloadTask>();
            var insertcompletelist = new List<TransferCompleteCloudTask>();
            long totalsize = 0;
            int dircount = 0;
            // Gallery files become picture downloads under "Picture\". Any other list is treated
            // as a List<DownloadTask>.
            if (transferTask is List<GalleryFile>)
            {
                foreach (var file in (transferTask as List<GalleryFile>))
                {

                    var taskData = new DownloadTask();
                    taskData.TaskType = TaskType.DownloadPic;
                    taskData.TransferId = Guid.NewGuid().ToString();
                    // ToLocalFileName turns the gallery name into a single path segment before it
                    // is put under the picture folder.
                    taskData.FileName = ModuleType.Picture.ToString() + Path.DirectorySeparatorChar + ToLocalFileName(file.FileName);
                    taskData.StartTime = System.DateTime.Now;
                    taskData.UniqueId = file.UniqueId;
                    taskData.AlbumId = file.AlbumId;
                    taskData.TotalLength = file.Size;
                    taskData.FileId = file.FileId;
                    // OriginalFileLocalPath and IsLocalFileDownload carry the gallery's own local
                    // copy, if it has one, into the task.
                    taskData.OriginalFileLocalPath = file.LocalPath;
                    taskData.IsLocalFileDownload = file.IsExistLocalFile;

                    totalsize += taskData.TotalLength;
                    // GalleryDownloadViewModel also keeps the source GalleryFile.
                    var newTask = new GalleryDownloadViewModel(taskData, true, file);
                    insertdownloadlist.Add(taskData);
                    CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(newTask);
                    downloadList.Add(newTask);
                }
            }
            else
            {
                // For an element type other than GalleryFile or DownloadTask, the cast gives null
                // and the loop throws. AddDownloadTasks catches and logs it, and nothing is added.
                foreach (var task in (transferTask as List<DownloadTask>))
                {
                    // A name ending in the directory separator is a folder. It is created locally,
                    // stored as completed at once and never downloaded. The trailing separator is
                    // dropped, so "Docs\" is stored as "Docs".
                    if (task.FileName.EndsWith(Path.DirectorySeparatorChar + string.Empty))
                    {
                        dircount++;
                        // The folder path is built under the user's download folder and passed
                        // through FileHelper.PathTooLong before the folder is created.
                        var localPath = ShareData.UserPropertiesShow.DownLoadFolder + Path.DirectorySeparatorChar + task.FileName;
                        var filePath = FileHelper.PathTooLong(localPath, true);
                        if (!Directory.Exists(filePath))
                        {
                            Directory.CreateDirectory(filePath);
                        }
                        task.LocalPath = filePath;
                        task.EndTime = System.DateTime.Now;
                        task.TaskStatus = TaskStatus.Completed;
                        task.FileName = task.FileName.Remove(task.FileName.LastIndexOf(Path.DirectorySeparatorChar));
                        insertcompletelist.Add(ConvertCloudTaskToTransferCompleteCloudTask(task));
                        // The folder also enters the combined finished list at once; its row is
                        // written later by OperateDownloadList.
                        this.InsertTransferTaskCompleteList(task);
                    }
                    else
                    {
                        var newTask = new DownloadViewModel(task, true);
                        totalsize += task.TotalLength;
                        insertdownloadlist.Add(task);
                        CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(newTask);
                        downloadList.Add(newTask);
                    }
                }
            }
            OperateDownloadList(downloadList, insertdownloadlist, insertcompletelist, dircount, totalsize);
        }
        #endregion

        public void UploadGallery(string albumId)
        {
            if (this.UploadGalleryTasksAction != null)
            {
                this.UploadGalleryTasksAction(albumId);
            }
        }

        public void SelectGalleryUploadFiles()
        {
            if (this.SelectGalleryUploadFilesAction != null)
            {
                this.SelectGalleryUploadFilesAction();
            }
        }

        public void UploadCloudDisk(int uploadtype, string serverpath)
        {
            if (this.UploadCloudDiskTasksAction != null)
            {
                this.UploadCloudDiskTasksAction(uploadtype, serverpath);
            }
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path"></param>
        /// <param name="directories"></param>
        public void CreateDirectory(string path, List<string> directories)
        {
            // Sends the user's AT, the new directory names and the parent path in one request.
            var nspResponse = PCInterfaceFactory.Instance.HttpRequest<NSPResponse>(NSPRequestType.CreateMetaData, new NSPCreateDicrectory(ShareData.UserInfo.AT, directories, path), "Get");
            if (nspResponse != null)
            {
                // Successes and failures are handled as alternatives: the fail list is read only
                // when the success list is null or empty.
                if (nspResponse.successList != null && nspResponse.successList.Count > 0)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.Create_Directory);
                    if (ShareData.CurrentPageType == PageType.CloudDisk)
                    {
                        var infoArray = new List<CloudDiskFileInfo>();
                        foreach (var item in nspResponse.successList)
                        {
                            // The portal is given the last segment as name and the server path as
                            // path, so "/docs/new" gives the name "new".
                            var name = this.DirToTaskCompleteList(item.name, path);
                            // The timestamp is local time formatted as yyyy-MM-dd HH:mm:ss.
                            var file = new CloudDiskFileInfo { name = name, path = item.name, type = "Directory", timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                            infoArray.Add(file);
                        }

                        string filesJson = JsonConvert.SerializeObject(infoArray);
                        Messenger.Instance().Notify("TransferCompletePCCallCommand", new PCCallPortalEventArgs(ModuleType.CloudDisk, "Upload", new object[] { filesJson }));
                    }
                }
                else if (nspResponse.failList != null && nspResponse.failList.Count > 0)
                {
                    foreach (var fail in nspResponse.failList)
                    {
                        this.DirToTaskCompleteList(fail.name, path);
                    }
                }
            }
        }

        private string DirToTaskCompleteList(string dirname, string relativepath)
        {
            // The name is the part after the last '/': "/a/b" gives "b", and a name without '/' is
            // returned whole.
            var name = dirname.Substring(dirname.LastIndexOf('/') + 1);
            var add = new UploadTask
            {
                TransferId = Guid.NewGuid().ToString(),
                TaskType = TaskType.CloudDiskUpload,
                FileName = name,
                LocalPath = name + Path.DirectorySeparatorChar,
                RelativePath = relativepath,
                StartTime = System.DateTime.Now,
                EndTime = System.DateTime.Now,
                TaskStatus = TaskStatus.Completed
            };
            return name;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="targetpath"></param>
        /// <param name="uploadFiles"></param>
        public void UploadTasks(string targetpath, string[] uploadFiles, TaskType taskType, bool iscomplete = true)
        {
            var uploadTasks = new List<UploadTask>();
            // No files, or no target path, adds nothing and records no errors.
            if (uploadFiles == null || uploadFiles.Length == 0 || string.IsNullOrEmpty(targetpath))
            {
                return;
            }

            long totalsize = 0;
            foreach (var file in uploadFiles)
            {
                try
                {
                    // Zero-length files are skipped without being recorded as errors.
                    if (FileHelper.GetFileLenght(file) == 0)
                    {
                        continue;
                    }
                    var taskData = new UploadTask();
                    taskData.TransferId = Guid.NewGuid().ToString();
                    taskData.TaskType = taskType;
                    taskData.FileName = Path.GetFileName(file);
                    // Reading the length can throw FileNotFoundException or PathTooLongException,
                    // which the catches below turn into entries in _cloudErrorFile.
                    taskData.TotalLength = new FileInfo(file).Length;
                    taskData.StartTime = System.DateTime.Now;
                    taskData.LocalPath = file;
                    taskData.RelativePath = targetpath;
                    // AlbumId also holds the target path.
                    taskData.AlbumId = targetpath;

                    var uploadTask = new UploadViewModel(taskData);
                    uploadTasks.Add(taskData);
                    totalsize += taskData.TotalLength;

                    // The view model enters the shared cache before its row is saved.
                    CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Add(uploadTask);
                }
                catch (FileNotFoundException catchedEx)
                {
                    LogHelper.WriteErrorLog(catchedEx.Message);
                    this._cloudErrorFile.TryAdd(file, TaskException.FileNotExists);
                }
                catch (PathTooLongException ptlEx)
                {
                    LogHelper.WriteErrorLog(ptlEx.Message);
                    this._cloudErrorFile.TryAdd(file, TaskException.PathTooLong);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                    this._cloudErrorFile.TryAdd(file, TaskException.Undefined);
                }
            }

            // If every file was empty or failed, nothing is saved or started.
            if (uploadTasks.Count == 0)
            {
                return;
            }
            // The totals are updated on the calling thread, not through the dispatcher.
            this.UploadTaskListViewModel.TotalCount += uploadTasks.Count;
            this.UploadTaskListViewModel.TotalSize += totalsize;
            // Same ServerPath column check as in GetPageList, since the insert below names that
            // column.
            DataTable table = SQLiteDBHelper.Instance.ExecuteDataTable("PRAGMA table_info([UploadTask]);");
            if (table != null)
            {
                bool exits = false;
                foreach (DataRow row in table.Rows)
                {
                    if ("ServerPath".Equals(row.ItemArray[1].ToString()))
                    {
                        exits = true;
                        break;
                    }
                }
                if (!exits)
                {
                    SQLiteDBHelper.Instance.ExecuteNonQuery("alter table UploadTask add column ServerPath varchar;");
                }
            }
            SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO UploadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload,
                                            ServerPath
                                            )
                                            VALUES (
                                               @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload,
                                            @ServerPath
                                            );", uploadTasks, SaveManager.Instance.UploadTaskTrans);

            // When iscomplete is false, the caller is expected to start the queued uploads later.
            if (iscomplete)
            {
                DispatcherHelper.RunSync(new Action(() =>
                {
                    if (this.UploadTaskListViewModel != null)
                    {
                        // StartAllWaitingAsync is not awaited, and Tasks is cleared right after it
                        // is called.
                        this.UploadTaskListViewModel.StartAllWaitingAsync();
                        this.UploadTaskListViewModel.Tasks.Clear();
                    }
                }), new object[0]);
            }
        }

        /// <summary>
        /// A reference count per target path: each call adds one, and the first call creates the
        /// entry with 1.
        /// </summary>
        private void AddFileLockTask(string targetPath)
        {
            // Null or empty paths are not counted. Three calls for "/docs" leave the count at 3.
            if (String.IsNullOrEmpty(targetPath))
            {
                return;
            }
            if (ShareData.CloudDiskTaskFileLock.ContainsKey(targetPath))
            {
                ShareData.CloudDiskTaskFileLock[targetPath] += 1;
            }
            else
            {
                ShareData.CloudDiskTaskFileLock.Add(targetPath, 1);
            }
        }
        #endregion

        public void GetSelectAlbumId(string albumId)
        {
            this.PortalSelectAlbumId = albumId;
            // These three album ids are mapped to an empty selection.
            if ("default-album-virtual-favorite".Equals(albumId) || "default-album-3".Equals(albumId) || "default-album-all-photos".Equals(albumId))
            {
                this.PortalSelectAlbumId = string.Empty;
            }
        }

        #region Gallery
        public void PCDragUpload()
        {
            this.IsDragFiles = true;
        }

        public void GalleryPicDetail(bool isGalleryPicDetail)
        {
            this.IsGalleryPicDetail = isGalleryPicDetail;
        }
        #endregion

        public void ShowPortalTriggerTransferError(string error)
        {
            if (this.ShowPortalTriggerTransferErrorAction != null)
            {
                this.ShowPortalTriggerTransferErrorAction(error);
            }
        }

        public bool ExsitLoadingTask(string uniqueId)
        {
            // Searches the download list view model's Tasks collection, not the shared cache.
            if (this.DownloadTaskListViewModel.Tasks.Count(x => x.Task.UniqueId == uniqueId) > 0)
            {
                return true;
            }
            return false;
        }

        #region migrating
        /// <summary>
        /// Moves queued uploads across a server data migration. It snapshots the cached uploads,
        /// deletes them, waits for the server to report V2.0 and then queues them again.
        /// </summary>
        public void CheckDataMigratingState()
        {
            Task.Run(() =>
            {
                // These unlocked checks skip the lock when migration is not requested or has
                // already begun.
                if (ShareData.UserInfo.DoPreDataMigrating)
                {
                    if (!ShareData.UserInfo.HasDoDataMigrating)
                    {
                        lock (this)
                        {
                            try
                            {
                                // Checked again under the lock, so only one thread does the
                                // migration. HasDoDataMigrating marks that it has begun.
                                if (ShareData.UserInfo.DoPreDataMigrating && !ShareData.UserInfo.HasDoDataMigrating)
                                {
                                    ShareData.UserInfo.HasDoDataMigrating = true;
                                    // Uploads are paused before the snapshot is taken.
                                    this.UploadTaskListViewModel.PauseAll(false);
                                    List<UploadTask> preTask = new List<UploadTask>();
                                    long totalsize = 0;

                                    // The snapshot covers every cached upload, finished or not.
                                    foreach (var item in CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance)
                                    {

                                        // Each copy keeps the TransferId and paths but starts with
                                        // a fresh StartTime and default progress. Only the
                                        // Completed status is carried over.
                                        var add = new UploadTask
                                        {
                                            TransferId = item.Task.TransferId,
                                            TaskType = item.Task.TaskType,
                                            FileName = item.Task.FileName,
                                            TotalLength = item.Task.TotalLength,
                                            StartTime = System.DateTime.Now,
                                            LocalPath = item.Task.LocalPath,
                                            RelativePath = item.Task.RelativePath,
                                            AlbumId = item.Task.AlbumId
                                        };

                                        if (item.Task.TaskStatus == TaskStatus.Completed)
                                        {
                                            add.TaskStatus = TaskStatus.Completed;
                                        }
                                        // totalsize sums all snapshot sizes, so uploads of 100 and
                                        // 250 bytes give 350.
                                        totalsize += item.Task.TotalLength;
                                        preTask.Add(add);
                                    }

                                    // While the cached uploads are deleted and the server is
                                    // polled, preTask holds the only copy of the queued work.
                                    this.UploadTaskListViewModel.DeleteAllWithoutConfirm();

                                    // Polls the server once a minute and blocks this worker thread
                                    // until the migration is reported done.
                                    while (!this.IsCompleteDataMigrating())
                                    {
                                        System.Threading.Thread.Sleep(60 * 1000);
                                    }

                                    foreach (var transferObj in preTask)
                                    {
                                        // New view models are built from the snapshot copies and
                                        // go into the cache before their rows are saved.
                                        CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Add(new UploadViewModel(transferObj));
                                    }

                                    // With nothing to re-add, both flags are reset so that a later
                                    // migration can run again.
                                    if (preTask.Count == 0)
                                    {
                                        ShareData.UserInfo.DoPreDataMigrating = false;
                                        ShareData.UserInfo.HasDoDataMigrating = false;
                                        return;
                                    }

                                    // The totals are raised on this worker thread.
                                    this.UploadTaskListViewModel.TotalCount += preTask.Count;
                                    this.UploadTaskListViewModel.TotalSize += totalsize;

                                    SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO UploadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload,
                                            ServerPath
                                            )
                                            VALUES (
                                               @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload,
                                            @ServerPath
                                            );", preTask, SaveManager.Instance.UploadTaskTrans);

                                    DispatcherHelper.RunSync(new Action(() =>
                                    {
                                        if (this.UploadTaskListViewModel != null)
                                        {
                                            this.UploadTaskListViewModel.StartAllWaitingAsync();
                                            this.UploadTaskListViewModel.Tasks.Clear();
                                        }

                                        // Setting visibility to false then true forces a change
                                        // notification, so the manager is shown again even if it
                                        // was already visible.
                                        if (this.UploadingManagerInScreen)
                                        {
                                            this.UploadTaskListViewModel.UploadingManagerVisibility = false;
                                            this.UploadTaskListViewModel.UploadingManagerVisibility = true;
                                        }
                                        else
                                        {
                                            this.PopUpPrimaryVisibility = true;
                                        }
                                    }), new object[0]);

                                    // StartAll runs after the dispatcher block, then both flags
                                    // are cleared so a later migration can start again.
                                    this.UploadTaskListViewModel.StartAll(false);
                                    ShareData.UserInfo.DoPreDataMigrating = false;
                                    ShareData.UserInfo.HasDoDataMigrating = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure also clears both flags.
                                LogHelper.WriteErrorLog(ex.Message);
                                ShareData.UserInfo.DoPreDataMigrating = false;
                                ShareData.UserInfo.HasDoDataMigrating = false;
                            }
                        }
                    }
                }
            });
        }

        private bool IsCompleteDataMigrating()
        {
            // One blocking request per call.
            var response = PCInterfaceFactory.Instance.HttpRequest<DataMigratingModel>(DriveRequestType.GetDataMigratingInfo);
            // The data version is compared exactly: "V2.0" here, lowercase "v2.0" for the photo
            // service.
            if (response != null && response.dataVersion != null && response.dataVersion == "V2.0")
            {
                LogHelper.WriteTraceLog("IsCompleteDataMigrating");
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool IsCloudPhotoDataMigrating()
        {
            var response = PCInterfaceFactory.Instance.HttpRequest<Model.ServiceModel.CloudPhotoV2.AboutResponse>(CloudPhotoRequestType.GetAbout);
            if (response != null && response.dataVersion != null && response.dataVersion == "v2.0")
            {
                LogHelper.WriteTraceLog("IsCloudPhotoDataMigrating");
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns the local path of the first finished task with this UniqueId, or an empty string
        /// when there is none.
        /// </summary>
        public string ExsitCompleteTask(string uniqueId)
        {
            // Rows loaded at login arrive newest EndTime first and new completions are inserted at
            // the front, so the first match is normally the most recent one.
            var matches = this.TransferTaskCompleteListViewModel.Tasks.Where(x => x.Task.UniqueId == uniqueId).ToList();
            if (matches != null && matches.Count > 0)
            {
                return matches[0].Task.LocalPath;
            }
            return string.Empty;
        }

        public void RefreshDownLoadSize(long size, bool isTaskEmpty = false)
        {
            // isTaskEmpty resets the size to 0 and ignores size.
            if (isTaskEmpty)
            {
                this.DownloadSuccessedSize = 0;
                return;
            }
            // The size is clamped at 0. For example 100 plus -150 gives 0, not -50.
            this.DownloadSuccessedSize = this.DownloadSuccessedSize + size < 0 ? 0 : this.DownloadSuccessedSize + size;
        }

        public void RefreshUploadSize(long size)
        {
            // The value replaces the current one, so callers pass the new total, not a delta.
            this.UploadSuccessedSize = size;
        }

        public void CloudDiskDragDrop(string serverpath)
        {
            if (this.DragDropUploadCloudDiskTasksAction != null)
            {
                this.DragDropUploadCloudDiskTasksAction(serverpath);
            }
        }

        public void UploadCloudDrive(int uploadType, string parentFolderId)
        {
            if (this.UploadCloudDriveTasksAction != null)
            {
                this.UploadCloudDriveTasksAction(uploadType, parentFolderId);
            }
        }

        public void DragDropUploadCloudDrive(string uploadserverpath)
        {
            if (this.DragDropUploadDriveTasksAction != null)
            {
                this.DragDropUploadDriveTasksAction(uploadserverpath);
            }
        }

        /// <summary>
        /// 添加上传至Drive的任务 ParentFolderID为上级文件夹ID（网盘根目录为/）
        /// </summary>
        /// <param name="parentFolderId"></param>
        /// <param name="uploadFiles"></param>
        /// <param name="taskType"></param>
        /// <param name="iscomplete"></param>
        public void UploadDriveTasks(string parentFolderId, string[] uploadFiles, TaskType taskType, bool iscomplete = true)
        {
            var uploadTasks = new List<UploadTask>();
            // Requires files and a parent folder id; otherwise nothing is added.
            if (uploadFiles == null || uploadFiles.Length == 0 || string.IsNullOrEmpty(parentFolderId))
            {
                return;
            }
            long totalsize = 0;
            foreach (var file in uploadFiles)
            {
                try
                {
                    if (FileHelper.GetFileLenght(file) == 0)
                    {
                        continue;
                    }
                    var taskData = new UploadTask();
                    taskData.TransferId = Guid.NewGuid().ToString();
                    taskData.TaskType = taskType;
                    taskData.FileName = Path.GetFileName(file);
                    taskData.TotalLength = new FileInfo(file).Length;
                    taskData.StartTime = System.DateTime.Now;
                    taskData.LocalPath = file;
                    // RelativePath holds the parent folder id, and AlbumId is left unset, unlike
                    // in UploadTasks.
                    taskData.RelativePath = parentFolderId;
                    var uploadTask = new UploadViewModel(taskData);
                    uploadTasks.Add(taskData);
                    totalsize += taskData.TotalLength;

                    CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Add(uploadTask);
                }
                catch (FileNotFoundException catchedEx)
                {
                    LogHelper.WriteErrorLog(catchedEx.Message);
                    this._cloudErrorFile.TryAdd(file, TaskException.FileNotExists);
                }
                catch (PathTooLongException ptlEx)
                {
                    LogHelper.WriteErrorLog(ptlEx.Message);
                    this._cloudErrorFile.TryAdd(file, TaskException.PathTooLong);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                    this._cloudErrorFile.TryAdd(file, TaskException.Undefined);
                }
            }

            if (uploadTasks.Count == 0)
            {
                return;
            }
            this.UploadTaskListViewModel.TotalCount += uploadTasks.Count;
            this.UploadTaskListViewModel.TotalSize += totalsize;

            // Logs the number of queued drive uploads under the upload-complete statistics event.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PCStatistics_EverytimeUploadComplete, OperateType.Click, new Dictionary<string, object> { { "num", uploadTasks.Count } });

            SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO UploadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload,
                                            ServerPath
                                            )
                                            VALUES (
                                               @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload,
                                            @ServerPath
                                            );", uploadTasks, SaveManager.Instance.UploadTaskTrans);

            if (iscomplete)
            {
                DispatcherHelper.RunSync(new Action(() =>
                {
                    if (this.UploadTaskListViewModel != null)
                    {
                        this.UploadTaskListViewModel.StartAllWaitingAsync();
                        this.UploadTaskListViewModel.Tasks.Clear();
                    }
                }), new object[0]);
            }
        }

        /// <summary>
        /// 创建目录 iDrvie
        /// </summary>
        /// <param name="name"></param>
        /// <param name="folderId"></param>
        public string DriveCreateDirectory(string name, string folderId)
        {
            // An empty string is returned when no id comes back.
            string result = "";
            var model = new DriveCreateMetaDataRequest();
            model.description = "createFolder";
            model.fileName = name;
            // The mime type marks the new item as a folder, and parentFolder carries the single
            // parent id.
            model.mimeType = "application/vnd.galvorio-apps.folder";
            model.parentFolder = new string[] { folderId };

            // Only a 403 with SAME_FILENAME_NOT_ALLOWED tries again, with a renamed folder. Every
            // other outcome passes through Retrcycle = false and leaves the loop.
            bool Retrcycle = true;  //循环标志位
            int statusCode = 403;
            while (statusCode == 403 && Retrcycle)
            {
                string data, responseData;  //接口返回值
                // Each attempt creates a new DriveCreateCompleteHttp for the files endpoint.
                // responseData holds the success body and data the error body read below.
                responseData = new SyreBex.Service.DriveCreateCompleteHttp(SyreBex.Service.InterfaceDescription.SyncServerUrl + "/drive/v1/files").GetCreateCompleteResponse(DriveRequestType.CreateMetaData, JsonConvert.SerializeObject(model), out statusCode, out data);
                LogHelper.WriteNetLog("[DriveCreateComplete]:RequestBody:" + JsonConvert.SerializeObject(model) + "ResponseData:" + statusCode + responseData);
                if (statusCode == 200)
                {

                    var Response = JsonConvert.DeserializeObject<SyreBex.Service.UpDownLoad.Drive.DriveCreateDirResponse>(responseData);
                    // A 200 without an id leaves the loop through the reset below and returns the
                    // empty string.
                    if (Response != null && Response.id != null)
                    {
                        result = Response.id;
                        if (ShareData.CurrentPageType == PageType.CloudDisk)
                        {
                            var infoArray = new List<CloudDiskFileInfo>();
                            // On the cloud disk page, the portal is given the new id as name and
                            // the parent id as path.
                            var file = new CloudDiskFileInfo { name = Response.id, path = folderId, type = "Directory", timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                            infoArray.Add(file);

                            string filesJson = JsonConvert.SerializeObject(infoArray);
                            Messenger.Instance().Notify("TransferCompletePCCallCommand", new PCCallPortalEventArgs(ModuleType.CloudDisk, "DriveUpload", new object[] { filesJson }));
                        }
                        return result;
                    }
                }
                else if (statusCode == 403)
                {
                    var Response = JsonConvert.DeserializeObject<SyreBex.Service.UpDownLoad.Drive.DriveCreateErrorReponse>(data);
                    if (Response != null && Response.error != null && Response.error.errorDetail != null && Response.error.errorDetail.Count > 0)
                    {
                        if (Response.error.errorDetail[0].reason != null && Response.error.errorDetail[0].reason.Contains("SAME_FILENAME_NOT_ALLOWED"))
                        {
                            LogHelper.WriteErrorLog("SAME_FILENAME_NOT_ALLOWED");
                            SyreBex.Service.BiLogManager.Instance.OperateLog(SyreBex.Common.Enum.UpLogType.CreateDriveFailed, new Dictionary<string, object> { { "Create Directory！", "SAME_FILENAME_NOT_ALLOWED" } });
                            // Each retry renames the current name again through
                            // FileHelper.RenameFileName, and the loop goes on while the server
                            // keeps answering 403 with that reason.
                            model.fileName = FileHelper.RenameFileName(model.fileName);
                            // continue skips the Retrcycle reset below, so the loop retries with
                            // the new name.
                            continue;
                        }
                        else if (Response != null && Response.error != null && Response.error.errorDetail != null && Response.error.errorDetail.Count > 0 && Response.error.errorDetail[0].reason != null && Response.error.errorDetail[0].reason.Contains("DATA_MIGRATING"))
                        {
                            LogHelper.WriteErrorLog("DATA_MIGRATING");
                            SyreBex.Service.BiLogManager.Instance.OperateLog(SyreBex.Common.Enum.UpLogType.CreateDriveFailed, new Dictionary<string, object> { { "Upload Failed,The Reason is:", "DATA_MIGRATING" } });
                            // DATA_MIGRATING flags the user for pre-migration and opens the
                            // migration window. No folder id is returned.
                            ShareData.UserInfo.DoPreDataMigrating = true;
                            AppManager.Instance.App?.OpenDataMigratingWindow();
                        }
                    }

                }
                Retrcycle = false;
            }

            // An empty string means the folder was not created.
            return result;
        }

        /// <summary>
        /// 下载文件 支持多层文件和文件夹
        /// </summary>
        /// <param name="data"></param>
        public async void DriveDownloadFilesAsync<T>(T data)
        {
            // A value that is not a List<DriveFile> gives null, and the walk below returns at
            // once, so only the waiting window is closed.
            var downloadFilesAndFolders = data as List<DriveFile>;
            List<DownloadTask> downloadTasks = new List<DownloadTask>();
            // The folder tree is walked on a worker thread; the waiting window closes and the
            // tasks are added after that, back on the caller's context.
            await Task.Run(() =>
            {
                GetAllDriveDownloadFiles(downloadFilesAndFolders, downloadTasks);
            });
            // Closes the waiting window whether or not any task was found.
            AppManager.Instance.App.CloseWaitingWindow();
            this.AddDriveDownloadTasks(downloadTasks, TaskType.DriveCloudDiskDownload);
        }

        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="transferTask"></param>
        private void AddDriveDownloadTasks(List<DownloadTask> transferTask, TaskType taskType)
        {
            try
            {
                // An empty list returns without any message, unlike the picture path.
                if (transferTask == null || transferTask.Count == 0)
                {
                    return;
                }
                this.StartDriveDownloadTasks(transferTask);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="transferTasks"></param>
        private void StartDriveDownloadTasks(List<DownloadTask> transferTasks)
        {
            var downloadList = new List<DownloadViewModel>();
            var insertdownloadlist = new List<DownloadTask>();
            var insertcompletelist = new List<TransferCompleteCloudTask>();
            long totalsize = 0;
            int dircount = 0;
            // There is no folder handling here: every entry becomes a file task, so dircount stays
            // 0 and the finished list stays empty.
            foreach (var task in transferTasks)
            {
                var newTask = new DownloadViewModel(task, true);
                totalsize += task.TotalLength;
                insertdownloadlist.Add(task);
                CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(newTask);
                downloadList.Add(newTask);
            }
            OperateDownloadList(downloadList, insertdownloadlist, insertcompletelist, dircount, totalsize);
        }

        #region Sence1
        private void GetAllDriveDownloadFiles(List<DriveFile> driveFilesAndFolders, List<DownloadTask> downloadTasks)
        {
            // A null or empty list adds nothing.
            if (driveFilesAndFolders == null || driveFilesAndFolders.Count <= 0)
            {
                return;
            }
            // Every drive download is placed under this root folder, and subfolders are appended
            // as they are walked.
            string rootPath = "Galvorio Drive" + Path.DirectorySeparatorChar;
            foreach (var downloadFile in driveFilesAndFolders)
            {
                // Folders are walked recursively; other entries become one task each.
                if (string.Equals(downloadFile.mimeType, "application/vnd.galvorio-apps.folder"))
                {
                    GetAllDriveDownload(downloadFile, downloadTasks, rootPath);
                }
                else
                {
                    AddDriveDownloadFile(downloadFile, downloadTasks, rootPath);
                }
            }
        }
        #endregion

        private void GetAllDriveDownload(DriveFile downloadFolder, List<DownloadTask> downloadTasks, string rootPath)
        {
            var queryParam = "/drive/v1/files";
            // The query asks for non-recycled items whose parent is this folder, with spaces
            // written as %20; for id f1 it ends in "'f1'%20in%20parentFolder".
            queryParam += string.Format("?queryParam=recycled=false%20and%20'{0}'%20in%20parentFolder", downloadFolder.id);
            DriveCloudDiskModel fileAndFolders = PCInterfaceFactory.Instance.HttpRequest<DriveCloudDiskModel>(DriveRequestType.GetRealDownloadFileList, null, "Get", null, null, queryParam);
            List<DriveFile> files = new List<DriveFile>();
            // If the first page is empty, no cursor is followed and the folder yields no tasks.
            // Folders themselves never become tasks here, so an empty folder is not created
            // locally.
            if (fileAndFolders != null && fileAndFolders.files != null && fileAndFolders.files.Count() > 0)
            {
                List<DriveFile> cacheResponseList = fileAndFolders.files.ToList();
                files = cacheResponseList;
                // Follows nextCursor until the server stops returning one, adding each page to the
                // list. A page with no files adds nothing, but its cursor is still followed.
                while (fileAndFolders != null && fileAndFolders.nextCursor != null)
                {
                    string queryParamCache = queryParam;
                    // Each cursor is appended to the base query, not to the previous page's query,
                    // so one cursor is sent at a time.
                    queryParamCache += "&cursor=" + fileAndFolders.nextCursor;
                    fileAndFolders = null;
                    fileAndFolders = PCInterfaceFactory.Instance.HttpRequest<DriveCloudDiskModel>(DriveRequestType.GetRealDownloadFileList, null, "Get", null, null, queryParamCache);
                    if (fileAndFolders != null && fileAndFolders.files != null && fileAndFolders.files.Count() > 0)
                    {
                        files = cacheResponseList.Concat(fileAndFolders.files.ToList()).ToList();
                        cacheResponseList = files;
                    }
                }

            }
            // Each level adds "<folder name>\". For example a file f in folder B inside folder A
            // becomes "Galvorio Drive\A\B\f".
            rootPath = rootPath + ToLocalFileName(downloadFolder.fileName) + "\\";
            foreach (var downloadFile in files)
            {
                if (string.Equals(downloadFile.mimeType, "application/vnd.galvorio-apps.folder"))
                {
                    // The recursion depth follows the folder nesting on the server.
                    GetAllDriveDownload(downloadFile, downloadTasks, rootPath);
                }
                else
                {
                    AddDriveDownloadFile(downloadFile, downloadTasks, rootPath);
                }
            }
        }

        private void AddDriveDownloadFile(DriveFile downloadFile, List<DownloadTask> downloadTasks, string rootPath)
        {
            var queryParam = "/drive/v1/files";
            // Each file is fetched again for its size and hashes. The SHA-256 becomes UniqueId; a
            // file whose details come back null is left out.
            queryParam += string.Format("/{0}?fields=id,fileName,size,md5,sha256", downloadFile.id);
            var detailFile = PCInterfaceFactory.Instance.HttpRequest<DriveDownloadFileinfo>(DriveRequestType.GetRealDownloadFilesInfo, null, "Get", null, null, queryParam);
            if (detailFile != null)
            {
                // Name, size and id come from the detail response; the listing entry supplies only
                // the id.
                var task = new DownloadTask
                {
                    TaskType = TaskType.DriveCloudDiskDownload,
                    TransferId = Guid.NewGuid().ToString(),
                    FileName = rootPath + ToLocalFileName(detailFile.fileName),
                    StartTime = System.DateTime.Now,
                    TotalLength = detailFile.size,
                    FileId = detailFile.id,
                    UniqueId = detailFile.sha256
                };
                downloadTasks.Add(task);
            }
        }

        /// <summary>
        /// Makes a server name usable as one local path segment. Both kinds of slash become '_',
        /// and "." or ".." (after trimming) has its dots replaced, so ".." becomes "__". Null or
        /// empty input is returned as is.
        /// </summary>
        private static string ToLocalFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // For example, "a/b\c" becomes "a_b_c".
            var fileName = name.Replace('/', '_').Replace('\\', '_');
            var trimmed = fileName.Trim();
            if (trimmed == "." || trimmed == "..")
            {
                // The dots are replaced in the untrimmed name, so " .. " becomes " __ " with its
                // spaces kept.
                return fileName.Replace('.', '_');
            }
            return fileName;
        }
    }
}
