/*
 * Downloads one file for a DownloadTask into the user's download folder. StartTask chooses one of
 * four routes: a drive route that fetches encrypted slices for sync downloads, a cloud-photo V2
 * route for album downloads, a copy from a local original file, and a plain web download whose
 * address comes from GetServerPath. Each route creates a helper, hooks its Started, Progressed and
 * Log events, fixes the local path (SetDownloadUserLocalPath, then RenameDownloadFile), and asks
 * the helper how many bytes a Task.LocalPath + ".download" partial file already holds. It then
 * transfers with a retry budget taken from ShareData.PcclientProperties.RetryCount. Pause, Stop
 * and Delete go through CancelRequest, which stops the shared helper so a running route can notice
 * IsStop and return Waiting or Pause.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ErrorCode;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.ServiceModel.CloudPhotoV2;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Service.UpDownLoad;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using SyreBex.Service.UpDownLoad.NSP;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;
using System.Web;
using Exif = SyreBex.Utils.Exif;
using FileInfo = System.IO.FileInfo;
using PictureMetadata = SyreBex.Model.ServiceModel.CloudPhotoV2.PictureMetadata;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// View model for a single download task, with one helper shared by all four routes. Each route
    /// first checks that field and returns the task's current status when a helper already exists,
    /// so a second start does not begin a parallel transfer. Only DisposeHelper clears the field
    /// and allows another start.
    /// </summary>
    public class DownloadViewModel : CloudTaskViewModel<DownloadTask>
    {
        /// <summary>
        /// Transfer helper for the route in progress: DownloadFromWeb, DownloadFromGallery,
        /// DownloadFromLocal or DownloadFromDrive. Its events feed Helper_Started,
        /// Helper_Progressed and Helper_Log. CancelRequest calls Stop on it, and the routes read
        /// IsStop and IsPauseToWait from it to tell a pause apart from a failure.
        /// </summary>
        private DownLoadHelper helper;
        /// <summary>
        /// Each address request gets a fresh instance, which the request object fills in.
        /// AddErrorMessage later copies its TraceId, Md5 and ErrorMsg into TaskMessage, and the web
        /// route passes its TraceId on to GetStream.
        /// </summary>
        private ErrorModel errorModel;
        /// <summary>
        /// True while the task has a newly chosen local path. RenameDownloadFile picks a fresh name
        /// only while this is set, and GetStartPosition also receives it. Each route clears it
        /// after its first attempt, so later retries resume the partial file instead of treating
        /// the target as new.
        /// </summary>
        private bool _isNew = false;
        /// <summary>
        /// Request objects are kept in fields so CancelRequest can abort a call that is still in
        /// flight. Each is assigned when its request is created and set back to null on cancel.
        /// </summary>
        private CloudPhotoPCRequest<Model.ServiceModel.CloudPhoto.GetUrlResponse> getUrlRequest;
        private CloudPhotoPCRequest<AlbumFilesInfo> albumFilesInfoRequest;
        private NSPPCRequest<NSPResponse> nspRequest;
        /// <summary>
        /// Times each phase for the TaskMessage log and is reset before every attempt. Helper_Log
        /// and the address requests print whole seconds above 1000 ms and milliseconds otherwise;
        /// for example, 2500 ms prints as "2s" because of integer division.
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadViewModel" /> class.
        /// </summary>
        /// <param name="task">The task.</param>
        public DownloadViewModel(DownloadTask task) :
            this(task, false)
        {
        }

        /// <summary>
        /// isNew marks a task that has just been created. When it is true, a file that already
        /// exists at the target path gets a new name in RenameDownloadFile instead of being resumed
        /// or overwritten.
        /// </summary>
        public DownloadViewModel(DownloadTask task, bool isNew)
            : base(task)
        {
            _isNew = isNew;
        }
        /// <summary>
        /// Rebuilds the metadata of the gallery original-source entry whose FileId matches the
        /// task, using the copy found at OriginalFileLocalPath. It fills in the hash, name, size,
        /// type, album ids, an Expand JSON and PictureMetadata, and sets the entry's state to New.
        /// It returns without changing anything when there is no matching entry, the file is
        /// missing, empty or has an unlisted extension, the MD5 is empty, the header check fails,
        /// or an image can be opened neither as a Bitmap nor as a thumbnail. Exceptions are logged.
        /// </summary>
        private void FileDataCompensation()
        {//拉取到相册文件 原始文件信息丢失 需要进行数据补偿
            GalleryFile file = AppManager.Instance.Gallery.GetOriginalSource().FirstOrDefault(x => x.FileId == Task.FileId);
            if (file == null) return;
            string localpath = Task.OriginalFileLocalPath;
            string albumId = Task.AlbumId;
            try
            {
                if (!File.Exists(localpath))//查询文件是否存在，不存在 return；
                {
                    return;
                }
                FileInfo downloadFile = new FileInfo(localpath);
                string downloadFileName = downloadFile.Name;
                string fileextension = downloadFile.Extension;

                // The extension is lowercased and must be in the upload image list or the upload
                // video list; files of any other type are skipped.
                if (!GlobalConstDescription.UPLOADIMAGEFORMAT.Contains(fileextension.ToLower()) && !GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(fileextension.ToLower()))
                {
                    return;
                }

                long md5Fileseze;
                // GetFileMd5 reads the whole file. An empty result means the hash could not be
                // computed, so the entry is left untouched.
                string calculatedMd5Hash = FileHelper.GetFileMd5(localpath, out md5Fileseze);
                if (String.IsNullOrEmpty(calculatedMd5Hash))
                {
                    return;
                }
                // Normalises the hash by dropping hyphens and lowercasing, so "AB-CD-EF" becomes
                // "abcdef".
                string realMD5Hash = calculatedMd5Hash.Replace("-", "").ToLower();
                // The file's last-write time, converted to a long by TimeHelper, becomes the
                // first_update_time value in Expand.
                string lastWriteTime = TimeHelper.ConvertDateTimeToLong(downloadFile.LastWriteTime).ToString();
                //check photo
                using (FileStream fs = new FileStream(localpath, FileMode.Open, FileAccess.Read))
                {
                    // The two ReadByte calls below need data, so an empty file returns here. A
                    // one-byte file makes the second ReadByte throw, and the outer catch logs
                    // that.
                    if (fs.Length <= 0)
                    {
                        return;
                    }

                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        // Each of the first two bytes is written as its decimal number and the two
                        // are joined with no separator; for example, bytes 1 and 23 give "123".
                        string fileHeader = reader.ReadByte().ToString();
                        fileHeader += (reader.ReadByte()).ToString();
                        // The file passes if the joined header equals one of four fixed strings,
                        // or if its extension is .heic or in the video list. Anything else is
                        // skipped without compensation.
                        if (!"255216".Equals(fileHeader) && !"7173".Equals(fileHeader) && !"6677".Equals(fileHeader)
                                && !"13780".Equals(fileHeader) && !".heic".Equals(fileextension.ToLower()) && !GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(fileextension.ToLower()))
                        {
                            return;
                        }
                    }
                }
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("first_update_time", lastWriteTime);

                // Resolution is gathered only for image extensions; videos go straight to the EXIF
                // step.
                if (GlobalConstDescription.UPLOADIMAGEFORMAT.Contains(fileextension.ToLower()))
                {
                    bool getResolutionSuccess = false;
                    try
                    {
                        // A resolution is recorded only when both PhysicalDimension values are
                        // positive, for example "4000 x 3000". Reaching Dispose marks the attempt
                        // as successful even when no resolution was added.
                        Bitmap bmp = new Bitmap(localpath);

                        if (bmp.PhysicalDimension.Width > 0)
                        {
                            if (bmp.PhysicalDimension.Height > 0)
                            {
                                string resolution = bmp.PhysicalDimension.Width.ToString() + " x " + bmp.PhysicalDimension.Height.ToString();
                                dic.Add("resolution", resolution);
                            }
                        }
                        bmp.Dispose();
                        getResolutionSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteTraceLog("get resolution failed:" + ex.ToString());
                    }

                    // When Bitmap could not open the file, a shell thumbnail of at most 1920x1920
                    // is requested only to show that the file can be rendered. No resolution is
                    // taken from it, and if it also fails the entry is left unchanged.
                    if (!getResolutionSuccess)
                    {
                        Bitmap bitmap = null;
                        try
                        {
                            bitmap = WindowsThumbnailProvider.GetThumbnail(localpath, 1920, 1920, ThumbnailOptions.ResizeToFit);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                        if (bitmap == null)
                        {
                            return;
                        }
                        bitmap.Dispose();
                    }
                }



                // PictureMetadata stays at its defaults except for rotation, which is filled only
                // in the non-v1.0 branch below.
                PictureMetadata picMetadata = new PictureMetadata();
                Exif photoExif = CloudPhotoUpLoadHelper.GetExifInstance(localpath);
                CloudPhotoUpLoadHelper.GetCreateTime(localpath, photoExif);//解析创建时间
                // For cloud photo version "v1.0" the rotation string goes into the Expand
                // dictionary. For any other version, when EXIF data exists, it is parsed into
                // picMetadata.rotation; TryParse leaves 0 when the text is not a number.
                if ("v1.0".Equals(ShareData.CloudPhotoVersion))
                {
                    string rotateAngle = CloudPhotoUpLoadHelper.GetRotateAngle(photoExif);
                    dic.Add("rotate", rotateAngle);
                }
                else
                {
                    if (photoExif != null)
                    {
                        int angle;
                        int.TryParse(CloudPhotoUpLoadHelper.GetRotateAngle(photoExif), out angle);
                        picMetadata.rotation = angle;
                    }
                }

                file.FileId = null;//清空资源id  不阻塞上传
                // The album id is written to both the local and the server album field. The file
                // type is video when the extension is in the video list and image otherwise.
                file.GalleryState = GalleryState.New;
                file.AlbumId = albumId;
                file.ServerAlbumId = albumId;
                file.Hash = realMD5Hash;
                file.FileName = downloadFileName;
                file.Size = downloadFile.Length;
                file.FileType = GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(fileextension.ToLower()) ? FileType.VideoFile : FileType.Image;
                file.SavedFileType = GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(fileextension.ToLower()) ? FileType.VideoFile : FileType.Image;
                // Expand is the JSON of the dictionary, for example
                // {"first_update_time":"…","resolution":"4000 x 3000","rotate":"90"}.
                file.Expand = JsonConvert.SerializeObject(dic);
                file.PictureMetadata = JsonConvert.SerializeObject(picMetadata);

                
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }

        }
        /// <summary>
        /// Ensures Task.LocalPath lies under the configured download folder. An empty path is built
        /// from the folder and the file name, and _isNew is set. An existing path outside the
        /// folder is moved under it, keeping its last folder and the file name, the bytes already
        /// counted for it are subtracted from the transfer total, and _isNew is set. Paths already
        /// inside the folder are left alone. Exceptions are logged and reported, and the path then
        /// stays as it was.
        /// </summary>
        private void SetDownloadUserLocalPath()
        {
            if (String.IsNullOrEmpty(Task.LocalPath))
            {
                string strUserLocalPath = ShareData.UserPropertiesShow.DownLoadFolder;
                // A folder ending in a separator is joined directly: "D:\Dl\" + "a.jpg" gives
                // "D:\Dl\a.jpg", and "D:\Dl" gets a separator inserted. For an empty folder
                // string, LastIndexOf returns -1, which equals Length - 1, so the path becomes
                // just the file name.
                if (strUserLocalPath.LastIndexOf(Path.DirectorySeparatorChar) == strUserLocalPath.Length - 1)
                {
                    Task.LocalPath = strUserLocalPath + Task.FileName;
                }
                else
                {
                    Task.LocalPath = strUserLocalPath + Path.DirectorySeparatorChar + Task.FileName;
                }
                Task.LocalPath = FileHelper.PathTooLong(Task.LocalPath);

                LogHelper.WriteDebugLog("[SetDownloadUserLocalPath] strUserLocalPath: " + strUserLocalPath + "；Task.LocalPath：" + Task.LocalPath);
                _isNew = true;
                return;
            }
            try
            {
                LogHelper.WriteDebugLog("[SetDownloadUserLocalPath] Task.LocalPath: " + Task.LocalPath + "；DownLoadFolder：" + ShareData.UserPropertiesShow.DownLoadFolder);


                string downloadPath = Task.LocalPath;
                // Cuts off the last two path segments: "E:\Old\Drive\a.jpg" first becomes
                // "E:\Old\Drive" and then "E:\Old". A path with fewer than two separators, such as
                // "C:\a.jpg", makes Substring receive -1 and throw, and the catch below logs that.
                downloadPath = downloadPath.Substring((0), downloadPath.Substring((0), downloadPath.LastIndexOf(Path.DirectorySeparatorChar)).LastIndexOf(Path.DirectorySeparatorChar));//迁移后的路径
                // When the configured folder is a drive root such as "D:\", a separator is
                // appended so that "D:\x\a.jpg", reduced to "D:", compares as "D:\".
                if (Path.GetPathRoot(ShareData.UserPropertiesShow.DownLoadFolder) == ShareData.UserPropertiesShow.DownLoadFolder)
                {
                    downloadPath += Path.DirectorySeparatorChar;
                }
                // A path already inside the configured folder stays where it is, whether it has
                // no sub-folder ("D:\Dl\a.jpg") or several ("D:\Dl\Drive\A\a.jpg").
                if (downloadPath != ShareData.UserPropertiesShow.DownLoadFolder && !Task.LocalPath.StartsWith(ShareData.UserPropertiesShow.DownLoadFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                {
                    // Keeps what follows the stripped prefix: with a prefix of "E:\Old",
                    // "E:\Old\Drive\a.jpg" leaves "\Drive\a.jpg", which appended to "D:\Dl" gives
                    // "D:\Dl\Drive\a.jpg".
                    string strUserLocalPath = Task.LocalPath.Remove(0, downloadPath.Length);

                    Task.LocalPath = ShareData.UserPropertiesShow.DownLoadFolder + strUserLocalPath;
                    Task.LocalPath = FileHelper.PathTooLong(Task.LocalPath);
                    // The partial data at the old location is not carried over, so the bytes
                    // counted for it come off the transfer manager's total and OldPosition
                    // restarts at 0.
                    AppManager.Instance.TransferManager.RefreshDownLoadSize(-Task.OldPosition);
                    Task.OldPosition = 0;
                    LogHelper.WriteTraceLog("[SetDownloadUserLocalPath] downloadPath: " + downloadPath + "；Task.LocalPath：" + Task.LocalPath + "；strUserLocalPath：" + strUserLocalPath);
                    _isNew = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name, ex.Message } });
            }
        }

        /// <summary>
        /// Gives a new task a name that no other file is using. It always creates the target
        /// directory. If _isNew is set and either the partial or the finished file already exists
        /// at the target path, it asks helper.CreateNewLocalPath for a free name and creates an
        /// empty partial file to reserve it. It then stores the new path through Helper_Started. It
        /// needs helper to be non-null, so every route calls it after creating its helper. Failures
        /// are logged and do not stop the download.
        /// </summary>
        private void RenameDownloadFile()
        {
            try
            {
                bool isRename = false;
                Directory.CreateDirectory(Path.GetDirectoryName(Task.LocalPath));
                // A partial file found on a task that is not new is kept for resuming; only a new
                // task moves to a fresh name.
                if (File.Exists(Task.LocalPath + ".download"))
                {
                    if (_isNew)
                    {
                        isRename = true;
                    }
                }
                else if (File.Exists(Task.LocalPath) && _isNew)
                {
                    isRename = true;
                }
                if (isRename)
                {
                    // The lock is shared by all download view models, so two tasks with the same
                    // file name cannot both take the same free name before either reserves it.
                    lock (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Locker)
                    {
                        Task.LocalPath = helper.CreateNewLocalPath(Task.LocalPath, ".download");
                        LogHelper.WriteTraceLog("[RenameDownloadFile] Task.LocalPath：" + Task.LocalPath);
                        // FileMode.Create leaves a zero-length partial file under the new name, so
                        // the next CreateNewLocalPath call sees that name as taken.
                        FileStream fs = new FileStream(FileHelper.PathTooLong(Task.LocalPath + ".download"), FileMode.Create, FileAccess.ReadWrite);
                        Helper_Started(Task.LocalPath);
                        fs.Dispose();
                        _isNew = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
        }
        /// <summary>
        /// 开始下载
        /// </summary>
        /// <returns>
        /// The start task.
        /// </returns>
        protected override TaskStatus StartTask()
        {
            // Sync downloads always take the drive route. The sync user key is set up first when
            // it is still null.
            if (Task.TaskType == TaskType.SyncDownLoad)
            {
                if (ShareData.UserInfo.G_SyncUserKey == null)
                {
                    LogHelper.WriteTraceLog("DownloadFiles InitSyncUserKey!"); BiLogManager.Instance.OperateLog(UpLogType.SafeboxVerified, new Dictionary<string, object>()
                                {

                                    {"startTask","DownloadFiles InitSyncUserKey!!" }

                    });
                    SyncUserKeyService.InitSyncUserKey();
                }
             return   StartDriveDwonloadTask();
                        
            }

            // A user not yet known to be on V2 is checked against the server's About data on each
            // start; once true, the flag stays set in ShareData.
            if (!ShareData.UserInfo.IsCloudPhotoV2User)
            {
                ShareData.UserInfo.IsCloudPhotoV2User = IsCloudPhotoDataMigrating();
            }
            // Only album downloads of V2 users take the gallery route. Every other task type,
            // including album downloads of V1 users, continues to the web route below.
            if (ShareData.UserInfo.IsCloudPhotoV2User && this.Task.TaskType == TaskType.AlbumDownLoad)
            {
                if (ShareData.UserInfo.G_CloudPhotoUserKey_Sefek == null)
                {
                    LogHelper.WriteTraceLog("DownloadFiles InitSyncUserKey!"); BiLogManager.Instance.OperateLog(UpLogType.SafeboxVerified, new Dictionary<string, object>()
                                {

                                    {"startTask","DownloadFiles InitSyncUserKey!!" }

                    });
                    SyncUserKeyService.InitSyncUserKey();
                }
                return GalleryV2DownloadTask();
            }

            Stream responseStream = null;
            try
            {
                // A non-null helper means a start is already running, so the current status is
                // returned and no second transfer begins.
                if (helper != null)
                {
                    return _task.TaskStatus;
                }
                _task.Speed = 0;
                TaskMessage = string.Empty;

                AddTaskMessage(Task.FileName + "任务开始");
                stopwatch.Start();
                /*********************************************路径已经确定*************************************/
                string serverPath = Task.ServerPath;
                // The helper must exist before RenameDownloadFile, because that method calls
                // helper.CreateNewLocalPath.
                helper = new DownloadFromWeb();
                TaskException tex = TaskException.Success;
                bool fromBeginning = false;
                helper.Started += Helper_Started;
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;

                SetDownloadUserLocalPath(); //获取 下载路径 _task.LocalPath

                RenameDownloadFile();

                bool succeeded = false;
                // The counter starts at 1, so the first attempt counts. With RetryCount 3, up to
                // three address requests are made, and download failures draw on the same counter.
                int retryCount = 1;

                while (true)
                {
                    // Resolves the address again on every pass. For album tasks it may come
                    // straight from Task.ServerPath if a batch request made by another task
                    // already filled it in.
                    Task.ServerPath = GetServerPath(out succeeded);
                    #region 获取地址判断业务失败处理
                    // The server answered but gave no URL. Retrying would not change that, so the
                    // task fails at once: NetBreak when the machine is offline, otherwise
                    // ErrorUrl.
                    if (succeeded && String.IsNullOrEmpty(Task.ServerPath))
                    {
                        if (!CheckNetHelper.Instance.OnlineStatus)
                        {
                            Excepted(TaskException.NetBreak); //已经暂停了，只是改为状态
                        }
                        else
                        {
                            Excepted(TaskException.ErrorUrl);
                        }
                        return TaskStatus.Error;
                    }
                    if (!succeeded)
                    {
                        // An address request can fail because the task was paused or stopped; that
                        // is reported as Waiting or Pause, not as an error.
                        if (helper.IsStop)
                        {
                            return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                        }

                        if (retryCount < ShareData.PcclientProperties.RetryCount)
                        {
                            retryCount += 1;
                            continue;
                        }
                    }
                    #endregion
                    // The retry budget for the address is used up, so the failure is classified as
                    // offline (NetBreak) or as a server request error.
                    if (!succeeded)
                    {
                        if (!CheckNetHelper.Instance.OnlineStatus)
                        {
                            Excepted(TaskException.NetBreak); //已经暂停了，只是改为状态
                        }
                        else  // 与服务器网络断开了
                        {
                            Excepted(TaskException.RequestError);
                        }
                        return TaskStatus.Error;
                    }

                    errorModel = new ErrorModel();

                    serverPath = Task.ServerPath;

                    Task.IsLocalFileDownload = false;

                    AddTaskMessage("开始下载");
                    stopwatch.Reset();
                    stopwatch.Start();

                    string originalLocalpath = Task.LocalPath;
                    // Asks the helper how many bytes the partial file already holds; the helper
                    // may also return a different local path, which is stored back. The last
                    // argument reads tex from the previous attempt, so on the first pass it is
                    // false.
                    long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, Task.LocalPath, _isNew, ".download", out tex, out fromBeginning, out  originalLocalpath, tex == TaskException.SpaceNotEnough);//获取已下载的字节
                    Task.LocalPath = originalLocalpath;
                    int retCode = 0;
                    long contentLength = 0;
                    // Opens the stream from the resume offset and passes the TraceId of the latest
                    // address request with it.
                    responseStream = helper.GetStream(serverPath, out retCode, out contentLength, startPosition, 100000, errorModel.TraceId);
                    if (responseStream != null)
                    {
                        succeeded = helper.Download(Task.UniqueId, serverPath, Task.TotalLength, Task.LocalPath, Task.IsLocalFileDownload,
                            ".download", responseStream, fromBeginning, startPosition, out tex);
                    }
                    else
                    {
                        // No stream was opened. The helper is disposed and the error classified,
                        // and ServerPath is cleared so a later run asks for a fresh address.
                        helper.Dispose();
                        if (!CheckNetHelper.Instance.OnlineStatus)
                        {
                            tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                        }
                        else  // 与服务器网络断开了
                        {
                            tex = TaskException.RequestError;
                        }
                        Task.ServerPath = null;
                    }
                    // Leaves the loop on success, when the helper is gone, or when a pause or stop
                    // was requested. Otherwise the failure is logged and the attempt counts
                    // against the retry budget.
                    if (succeeded || helper == null || helper.IsStop) //请求之前是否被取消 || helper已经被释放 || 已经点击了暂停 退出下载
                    {
                        break;
                    }
                    else
                    {
                        AddTaskMessage("开始重试下载");
                        stopwatch.Reset();
                        stopwatch.Start();
                    }

                    // After the first attempt the path is no longer new, so the next
                    // GetStartPosition resumes from the partial file.
                    _isNew = false;
                    if (retryCount >= ShareData.PcclientProperties.RetryCount)
                    {
                        Excepted(tex);
                        break;
                    }
                    retryCount += 1;
                }

                _isNew = false;

                // Final mapping: if not stopped and tex is Success, the task is Complete and keeps
                // its address. A stop gives Waiting or Pause. Every other outcome falls through to
                // Error at the end of the method.
                if (helper != null)
                {
                    if (!helper.IsStop)
                    {
                        if (tex == TaskException.Success)
                        {
                            TaskException = TaskException.Success;
                            if (String.IsNullOrEmpty(Task.ServerPath))
                            {
                                Task.ServerPath = String.IsNullOrEmpty(serverPath) ? "" : serverPath;
                            }
                            return TaskStatus.Complete;
                        }
                    }
                    #region 点击暂停


                    else
                    {
                        return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                    }
                    #endregion
                }
            }
            catch (HttpListenerException ex)
            {
                // Each exception type maps to a task error: HttpListenerException gives
                // RequestError, a WebException timeout gives TimeOut, other WebExceptions go
                // through NetErrorHelper.CheckNetError, PathTooLongException gives
                // FileNameTooLong, and anything else gives LocaleFileIsOccupied.
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                Excepted(TaskException.RequestError);
            }
            catch (WebException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    Excepted(TaskException.TimeOut);
                }
                else
                {
                    Excepted(NetErrorHelper.CheckNetError(TaskException.RequestError));
                }
            }
            catch (PathTooLongException ex)
            {
                Excepted(TaskException.FileNameTooLong);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            catch (Exception ex)
            {
                Excepted(TaskException.LocaleFileIsOccupied);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            finally
            {
                // The finally block runs for early returns inside the try as well, so the response
                // stream is closed on every exit.
                stopwatch.Stop();
                TaskMessage += "任务执行结束";
                if (responseStream != null)
                    responseStream.Close();


                if (responseStream != null)
                    responseStream.Dispose();

            }

            return TaskStatus.Error;
        }

        #region 对外接口V2，适配type为imgaes数据，cloudphoto返回files字段为attachments信息

        /// <summary>
        /// Album download for V2 users. It asks for the media's attachments and status. Status 2
        /// means the cloud file is offline: the task then falls back to the local copy when one
        /// exists, and otherwise fails with CloudFileOffline. A first attachment whose asset
        /// carries a cipher with an algorithm and keychains is downloaded slice by slice and
        /// decrypted. Otherwise the resource's single download URL is streamed. Retries jump back
        /// to retry, which requests the media info again.
        /// </summary>
        private TaskStatus GalleryV2DownloadTask()
        {
            Stream responseStream = null;
            try
            {
                if (helper != null)
                {
                    return _task.TaskStatus;
                }

                _task.Speed = 0;

                stopwatch.Start();
                helper = new DownloadFromGallery();
                TaskException tex = TaskException.Success;
                bool fromBeginning = false;
                helper.Started += Helper_Started;
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;
                SetDownloadUserLocalPath(); //获取 下载路径 _task.LocalPath

                RenameDownloadFile();


                String fek = "";
                string iv = "";

                // The counter starts at 0 here, so with RetryCount 3 a slice failure can
                // re-request the media info up to three times.
                int retryCount = 0;
            retry:

                string traceid = string.Empty;
                // traceid receives the request's trace id, which the slice loop below uses when it
                // picks how to request each slice.
                Model.CloudPhotoDownloadResponseModel cloudPhotoDownloadResponseModel = PCInterfaceFactory.Instance.HttpRequest<Model.CloudPhotoDownloadResponseModel>(CloudPhotoRequestType.GetDownloadUrl, out traceid, null, "Get", null, null,
                    $"/cloudPhoto/v1/media/{Task.UniqueId}?fields=attachments,status");

                if (cloudPhotoDownloadResponseModel != null && cloudPhotoDownloadResponseModel.status == 2)
                {
                    if (Task.IsLocalFileDownload && File.Exists(Task.OriginalFileLocalPath))
                    {
                        // The helper is disposed and cleared before switching routes, because
                        // DownFileFromLocalAndUpdate returns at once when helper is non-null.
                        helper.Dispose();
                        DisposeHelper();
                        return DownFileFromLocalAndUpdate();
                    }
                    else
                    {
                        Excepted(TaskException.CloudFileOffline);
                        return TaskStatus.Error;
                    }
                }

                if (cloudPhotoDownloadResponseModel != null && cloudPhotoDownloadResponseModel.attachments != null && cloudPhotoDownloadResponseModel.attachments.Count > 0 &&
                                       cloudPhotoDownloadResponseModel.attachments[0].asset != null && cloudPhotoDownloadResponseModel.attachments[0].asset.resource != null)
                {
                    // 数据解密
                    if (cloudPhotoDownloadResponseModel.attachments[0].asset.cipher != null && !String.IsNullOrEmpty(cloudPhotoDownloadResponseModel.attachments[0].asset.cipher.algorithm)
                        && cloudPhotoDownloadResponseModel.attachments[0].asset.cipher.keychains != null)
                    {
                        // The encrypted key comes from a keychain of type 3; if several have that
                        // type the last one wins. If none do, fek keeps its earlier value.
                        foreach (KeyChain keyChain in cloudPhotoDownloadResponseModel.attachments[0].asset.cipher.keychains)
                        {
                            if (keyChain.type == 3)
                            {
                                fek = keyChain.ekey;//获取EFEK
                            }
                        }
                        iv = cloudPhotoDownloadResponseModel.attachments[0].asset.cipher.iv;

                        // Stores the current path and file name before resuming, because
                        // GetStartPosition below may substitute a different path.
                        Helper_Started(Task.LocalPath);
                        string originalLocalpath = Task.LocalPath;
                        long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, Task.LocalPath, _isNew, ".download", out tex, out fromBeginning, out originalLocalpath, tex == TaskException.SpaceNotEnough);//获取已下载的字节
                        Task.LocalPath = originalLocalpath;
                        // Without slice objects there is nothing to fetch, and the method returns
                        // Error without recording an exception.
                        if (cloudPhotoDownloadResponseModel.attachments[0].asset.resource.objects == null || cloudPhotoDownloadResponseModel.attachments[0].asset.resource.objects.Count <= 0)
                        {
                            return TaskStatus.Error;
                        }

                        string decryptFek = helper.GetDecryptFek(KeyUUidType.CloudphotoKey, fek);
                        long sliceSize = cloudPhotoDownloadResponseModel.attachments[0].asset.resource.sliceSize;
                        // Rounds the resume offset down to a slice boundary: 10,500,000 bytes with
                        // a slice size of 4,194,304 gives index 2 (2.50 floored) and a restart at
                        // 8,388,608, so the partly written slice is fetched again from its start.
                        int sliceSizeIndex = (int)Math.Floor((double)startPosition / (double)sliceSize);
                        startPosition = sliceSizeIndex * sliceSize;
                        var objects = cloudPhotoDownloadResponseModel.attachments[0].asset.resource.objects;
                        for (int i = sliceSizeIndex; i < objects.Count; i++)
                        {
                            bool requestTransfer = true;
                            Uri uri = new Uri(objects[i].downloadUrl.url);
                            string host = uri.Host;
                            string directUrl;
                            int retCode;
                            long contentLength;
                            // Each pass starts again from the object's URL. If traceid is empty
                            // only one request is made. Otherwise, a first answer other than 200
                            // gets exactly one more request with requestTransfer false, and the
                            // loop then stops whatever the code.
                            while (true)
                            {
                                directUrl = objects[i].downloadUrl.url;
                                if (!String.IsNullOrEmpty(traceid) && requestTransfer)
                                {
                                    directUrl.Replace(host, traceid);
                                }
                                else
                                {
                                    requestTransfer = false;
                                }

                                responseStream = helper.GetStream(directUrl, out retCode, out contentLength, 0, 100000, "", objects[i].downloadUrl.headers, null);
                                if (retCode == 200 || !requestTransfer)
                                {
                                    break;
                                }
                                requestTransfer = false;
                            }

                            if (responseStream != null)
                            {
                                // lastFrame is true only for the final object. A progress value of
                                // 1 is passed for every slice on this route.
                                bool lastFrame = i >= objects.Count - 1;
                                if (helper.DriveDownload(KeyUUidType.CloudphotoKey, startPosition, Task.TotalLength, Task.LocalPath, decryptFek, iv, contentLength, ".download", responseStream,
                                     1, lastFrame, out tex))
                                {
                                    // After each written slice the offset moves on by one slice
                                    // size, keeping it in step with index i.
                                    startPosition += sliceSize;
                                    continue;
                                }
                                else
                                {
                                    if (helper == null || helper.IsStop)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        AddTaskMessage("开始重试下载");
                                        stopwatch.Reset();
                                        stopwatch.Start();
                                        _isNew = false;
                                        // A download URL limit or a name that is too long will not
                                        // clear up on retry, so these set the counter to the
                                        // maximum and end the run.
                                        if (tex == TaskException.GetDownloadUrlLimit || tex == TaskException.FileNameTooLong)
                                        {
                                            retryCount = ShareData.PcclientProperties.RetryCount;
                                        }
                                        if (retryCount < ShareData.PcclientProperties.RetryCount)
                                        {
                                            // Disposes the helper and jumps back to request the
                                            // media info again, so the slice URLs and keys are
                                            // fetched fresh; the slice index is recomputed from
                                            // the partial file.
                                            retryCount += 1; helper.Dispose();
                                            _isNew = false;
                                            goto retry;
                                        }
                                        else
                                        {
                                            Excepted(tex);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                helper.Dispose();

                                // A 404 marks the URL as wrong. Other failures are classified by
                                // the online check, and the stored address is cleared.
                                if (retCode == 404)
                                {
                                    TaskException = TaskException.ErrorUrl;
                                    tex = TaskException.ErrorUrl;
                                }
                                else
                                {
                                    if (!CheckNetHelper.Instance.OnlineStatus)
                                    {
                                        tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                                    }
                                    else  // 与服务器网络断开了
                                    {
                                        tex = TaskException.RequestError;
                                    }
                                    Task.ServerPath = null;
                                }
                                // A slice that cannot be fetched ends the run, so no later slice is
                                // written at its offset.
                                Excepted(tex);
                                break;
                            }
                        }
                        // Same mapping as the other routes: Complete on an unstopped success,
                        // Waiting or Pause when stopped (TaskException reset to Success), and
                        // Error for anything else.
                        helper.Dispose();
                        _isNew = false;
                        if (helper != null)
                        {
                            if (!helper.IsStop)
                            {
                                if (tex == TaskException.Success)
                                {
                                    TaskException = TaskException.Success;
                                    return TaskStatus.Complete;
                                }
                            }
                            else
                            {
                                TaskException = TaskException.Success;
                                return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                            }
                        }
                        return TaskStatus.Error;
                    }
                    // Unencrypted asset: one stream from the resume offset, with no retry on this
                    // branch. A null stream classifies the error and falls through to Error at the
                    // end of the method.
                    if (!String.IsNullOrEmpty(cloudPhotoDownloadResponseModel.attachments[0].asset.resource.downloadUrl.url))
                    {
                        Task.ServerPath = cloudPhotoDownloadResponseModel.attachments[0].asset.resource.downloadUrl.url;//下载地址
                        string download = Task.ServerPath;
                        stopwatch.Reset();
                        stopwatch.Start();
                        string originalLocalpath = Task.LocalPath;
                        long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, Task.LocalPath, _isNew, ".download", out tex, out fromBeginning, out  originalLocalpath, tex == TaskException.SpaceNotEnough);//获取已下载的字节
                        Task.LocalPath = originalLocalpath;
                        long contentLength = 0;
                        int retCode = 0;
                        responseStream = helper.GetStream(download, out retCode, out contentLength, startPosition, 100000);
                        if (responseStream != null)
                        {
                            helper.Download(Task.UniqueId, download, Task.TotalLength, Task.LocalPath, Task.IsLocalFileDownload,
                                ".download", responseStream, fromBeginning, startPosition, out tex);
                            if (helper == null) //helper已经被释放
                            {
                                return TaskStatus.Error;
                            }
                            if (helper.IsStop)
                            {
                                return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                            }
                            else if (tex != TaskException.Success)
                            {
                                return TaskStatus.Error;
                            }
                            else
                            {
                                TaskException = TaskException.Success;
                                if (String.IsNullOrEmpty(Task.ServerPath))
                                {
                                    Task.ServerPath = String.IsNullOrEmpty(download) ? "" : download;
                                }
                                return TaskStatus.Complete;
                            }
                        }
                        else
                        {
                            helper.Dispose();
                            if (!CheckNetHelper.Instance.OnlineStatus)
                            {
                                tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                            }
                            else  // 与服务器网络断开了
                            {
                                tex = TaskException.RequestError;
                            }
                            Task.ServerPath = null;
                        }
                    }
                    else
                    {
                        // The response had neither a cipher nor a URL. It is only logged, and the
                        // method returns Error without recording an exception.
                        LogHelper.WriteErrorLog("get downloadurl  failer" + Task.FileId);
                    }
                }
                else
                {
                    // No usable media response: the error is classified by the online check and
                    // the task fails without retrying.
                    if (!CheckNetHelper.Instance.OnlineStatus)
                    {
                        tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                    }
                    else  // 与服务器网络断开了
                    {
                        tex = TaskException.RequestError;
                    }
                    LogHelper.WriteErrorLog("cloudPhotoDownloadResponseModel is null,Fileid is " + Task.FileId);
                    Excepted(tex);
                    return TaskStatus.Error;
                }
            }
            catch (HttpListenerException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                Excepted(TaskException.RequestError);
            }
            catch (WebException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    Excepted(TaskException.TimeOut);
                }
                else
                {
                    Excepted(NetErrorHelper.CheckNetError(TaskException.RequestError));
                }
            }
            catch (PathTooLongException ex)
            {
                Excepted(TaskException.FileNameTooLong);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            catch (Exception ex)
            {
                Excepted(TaskException.LocaleFileIsOccupied);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            finally
            {
                stopwatch.Stop();
                TaskMessage += "任务执行结束";
                if (responseStream != null)
                    responseStream.Close();


                if (responseStream != null)
                    responseStream.Dispose();

            }

            return TaskStatus.Error;
        }
        #endregion

        /// <summary>
        /// Copies the file from OriginalFileLocalPath instead of the network, using
        /// DownloadFromLocal and the same retry loop as the web route but with no address step.
        /// FileDataCompensation is started on the thread pool and not awaited, so it reads the
        /// original file while the copy runs, and its outcome does not affect the status returned
        /// here.
        /// </summary>
        private TaskStatus DownFileFromLocalAndUpdate()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                FileDataCompensation();
            });
            Stream responseStream = null;
            try
            {
                if (helper != null)
                {
                    return _task.TaskStatus;
                }
                _task.Speed = 0;
                TaskMessage = string.Empty;
                AddTaskMessage(Task.FileName + "任务开始");
                stopwatch.Start();
                /*********************************************路径已经确定*************************************/
                string downloadFile = Task.OriginalFileLocalPath;
                helper = new DownloadFromLocal();
                TaskException tex = TaskException.Success;
                bool fromBeginning = false;
                helper.Started += Helper_Started;
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;
                SetDownloadUserLocalPath(); //获取 下载路径 _task.LocalPath
                RenameDownloadFile();

                bool succeeded = false;
                // The counter starts at 1 as in the web route, so RetryCount 3 means three copy
                // attempts in all.
                int retryCount = 1;
                while (true)
                {
                    #region 更改参数发起请求
                    Task.IsLocalFileDownload = true;
                    // The DataTimingCheck offline flag fails the task with NetBreak even though
                    // the source is local.
                    if (DataTimingCheck.IsOffLine)
                    {
                        Excepted(TaskException.NetBreak);
                        return TaskStatus.Error;
                    }
                    AddTaskMessage("开始下载");
                    stopwatch.Reset();
                    stopwatch.Start();
                    string originalLocalpath = Task.LocalPath;
                    long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, Task.LocalPath, _isNew, ".download", out tex, out fromBeginning, out  originalLocalpath, tex == TaskException.SpaceNotEnough);//获取已下载的字节
                    Task.LocalPath = originalLocalpath;
                    int retCode = 0;
                    long contentLength = 0;
                    // The source stream is always opened at offset 0. The resume offset goes to
                    // Download, together with IsLocalFileDownload set to true.
                    responseStream = helper.GetStream(downloadFile, out retCode, out contentLength, 0, 0);
                    if (responseStream != null)
                    {
                        succeeded = helper.Download(Task.UniqueId, downloadFile, Task.TotalLength, Task.LocalPath, Task.IsLocalFileDownload,
                            ".download", responseStream, fromBeginning, startPosition, out tex);
                    }
                    else
                    {
                        helper.Dispose();
                        if (!CheckNetHelper.Instance.OnlineStatus)
                        {
                            tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                        }
                        else  // 与服务器网络断开了
                        {
                            tex = TaskException.RequestError;
                        }
                        Task.ServerPath = null;
                    }
                    #endregion

                    if (succeeded || helper == null || helper.IsStop)
                    {
                        break;
                    }
                    else
                    {
                        AddTaskMessage("开始重试下载");
                        stopwatch.Reset();
                        stopwatch.Start();
                        _isNew = false;
                        if (retryCount < ShareData.PcclientProperties.RetryCount)
                        {
                            retryCount += 1;
                        }
                        else
                        {
                            Excepted(tex);
                            break;
                        }

                    }
                }
                _isNew = false;
                if (helper != null)
                {
                    if (!helper.IsStop)
                    {
                        if (tex == TaskException.Success)
                        {
                            TaskException = TaskException.Success;
                            if (String.IsNullOrEmpty(Task.ServerPath))
                            {
                                // A finished local copy records its source path as ServerPath when
                                // no address is stored.
                                Task.ServerPath = String.IsNullOrEmpty(downloadFile) ? "" : downloadFile;
                            }
                            return TaskStatus.Complete;
                        }
                    }
                    #region 点击暂停状态处理


                    else
                    {
                        return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                    }
                    #endregion
                }
            }
            catch (HttpListenerException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                Excepted(TaskException.RequestError);
            }
            catch (WebException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    Excepted(TaskException.TimeOut);
                }
                else
                {
                    Excepted(NetErrorHelper.CheckNetError(TaskException.RequestError));
                }
            }
            catch (PathTooLongException ex)
            {
                Excepted(TaskException.FileNameTooLong);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            catch (Exception ex)
            {
                Excepted(TaskException.LocaleFileIsOccupied);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            finally
            {
                stopwatch.Stop();
                TaskMessage += "任务执行结束";
                if (responseStream != null)
                    responseStream.Close();
                if (responseStream != null)
                    responseStream.Dispose();
            }

            return TaskStatus.Error;
        }


        #region CloudDrive 2.1 仅接口使用

        /// <summary>
        /// Asks the cloud-photo About endpoint for its data version. It returns true only when
        /// dataVersion is exactly "v2.0"; a null response or any other version gives false.
        /// </summary>
        private bool IsCloudPhotoDataMigrating()
        {
            AboutResponse aboutResponse = PCInterfaceFactory.Instance.HttpRequest<AboutResponse>(CloudPhotoRequestType.About, null, "Get", null, null, null);

            if (aboutResponse != null && aboutResponse.dataVersion != null && aboutResponse.dataVersion == "v2.0")
            {
                LogHelper.WriteTraceLog("IsCloudPhotoDataMigrating");
                return true;
            }
            else return false;

        }
        #endregion
        #region CloudDrive 2.1 适配drive,去除SDK使用
        /// <summary>
        /// Sync download of a drive file. It requests the download address for Task.FileId. A
        /// non-empty encFekList means an encrypted file stored in slices: the key and IV come from
        /// the first entry, and each slice gets its own address request before being streamed and
        /// decrypted. A plain downloadURL is streamed in one go instead. Retries jump back to retry
        /// to request the address again. A DownloadFileLimit error allows one restart from the
        /// first slice with a key and IV taken from the file's md5 field.
        /// </summary>
        private TaskStatus StartDriveDwonloadTask()
        {
            Stream responseStream = null;
            try
            {
                if (helper != null)
                {
                    return _task.TaskStatus;
                }
                _task.Speed = 0;
                stopwatch.Start();
                helper = new DownloadFromDrive();
                TaskException tex = TaskException.Success;
                bool fromBeginning = false;
                helper.Started += Helper_Started;
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;


                SetDownloadUserLocalPath(); //获取 下载路径 _task.LocalPath

                RenameDownloadFile();

                String encFek = "";
                string iv = "";
                string fek = "";
                // retryCount counts address re-requests from 0. retried limits the md5 fallback to
                // a single use per start.
                int retryCount = 0;
                DriveDownloadAddressResponseModel driveDownloadAddressResponse;
                string getSliceTraceid = string.Empty;
                bool retried = false;
                retry:

                driveDownloadAddressResponse = PCInterfaceFactory.Instance.HttpRequest<DriveDownloadAddressResponseModel>(DriveRequestType.DriveDownloadAddress, null, "Get", null, null, SetQueryUrl(Task.FileId));
                if (driveDownloadAddressResponse != null)//为自动下载 做准备
                {
                    if (driveDownloadAddressResponse.encFekList != null && driveDownloadAddressResponse.encFekList.Count > 0)
                    {
                        // The cursor, when present, is appended to every slice address query.
                        string recordCursor = "";
                        if (!string.IsNullOrEmpty(driveDownloadAddressResponse.recordCursor))
                        {
                            recordCursor = driveDownloadAddressResponse.recordCursor;
                        }
                        encFek = driveDownloadAddressResponse.encFekList[0].encFek;//获取EFEK
                        iv = driveDownloadAddressResponse.encFekList[0].IV;
                        fek = helper.GetDecryptFek(KeyUUidType.SafeboxKey, encFek);

                        string keyUuid = driveDownloadAddressResponse.encFekList[0].keyUuid;
                        // The user's key of type 1 is found by scanning the key list; the last
                        // match wins. When the file's keyUuid does not contain it, the file info
                        // with attachments is requested; this method does not read the response.
                        if (!String.IsNullOrEmpty(keyUuid))
                        {
                            string userkeysafebox = "";
                            foreach (var item in ShareData.UserInfo.UserKeysInfo.keys)
                            {
                                if (item.keyType == 1)
                                {
                                    userkeysafebox = item.keyUuid;
                                }
                            }
                            if (!string.IsNullOrEmpty(userkeysafebox) && !keyUuid.Contains(userkeysafebox))
                            {
                                string driveQueryUrl = "/drive/v1/files";
                                driveQueryUrl += string.Format("/{0}?fields=id,fileName,size,md5,attachments", Task.FileId);
                                PCInterfaceFactory.Instance.HttpRequest<DriveDownloadFileinfo>(DriveRequestType.DriveDownloadFileInfo, null, "Get", null, null, driveQueryUrl);
                            }
                        }
                        Helper_Started(Task.LocalPath);
                        // With more than one attribute, lineType is 1 and the last object key is
                        // left out of the loop: 5 keys give slices 0 to 3.
                        int lineType = 0;
                        if (driveDownloadAddressResponse.objectInfoList[0].attributes != null && driveDownloadAddressResponse.objectInfoList[0].attributes.Count > 1)
                        {
                            if (driveDownloadAddressResponse.objectInfoList[0].attributes.Count > 1)
                            {
                                lineType = 1;
                            }
                            else
                            {
                                lineType = 0;
                            }
                        }

                        string originalLocalpath = Task.LocalPath;
                        long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, Task.LocalPath, _isNew, ".download", out tex, out fromBeginning, out  originalLocalpath, tex == TaskException.SpaceNotEnough);//获取已下载的字节
                        Task.LocalPath = originalLocalpath;
                        int sliceSizeIndex = 0;
                        if (Task.UniqueId == driveDownloadAddressResponse.sha256)
                        {
                            // The offset is aligned only when the task's UniqueId equals the
                            // sha256 returned for the file. Otherwise sliceSizeIndex stays 0 and
                            // the loop starts at the first slice, written from offset 0.
                            sliceSizeIndex = (int) Math.Floor( (double)startPosition / (double)driveDownloadAddressResponse.objectInfoList[0].sliceSize);
                        }
                        // The offset is moved to the start of the chosen slice. With index 0 it
                        // becomes 0, and the whole file is written again.
                        startPosition = sliceSizeIndex * driveDownloadAddressResponse.objectInfoList[0].sliceSize;
                    // The md5 fallback jumps to this label with index 0. Because the goto
                    // re-enters the for statement, its initializer reads sliceSizeIndex again and
                    // every slice is fetched with the new key and IV.
                    GetFileinfo:
                        for (int i = sliceSizeIndex; i < driveDownloadAddressResponse.objectInfoList[0].objectKeys.Count - lineType; i++)
                        {


                            // objectKeys and synckeys are read at the same index, so synckeys
                            // needs at least as many entries as the slices the loop visits.
                            DownloadFragmentInfo downloadFragmentInfo = new DownloadFragmentInfo()
                            {

                                loadType = "download",
                                objectBucketId = driveDownloadAddressResponse.objectInfoList[0].objectBucketId,
                                objectId = driveDownloadAddressResponse.objectInfoList[0].objectKeys[i],
                                objectSize = driveDownloadAddressResponse.objectInfoList[0].sliceSize.ToString(),
                                timeStamp = driveDownloadAddressResponse.objectInfoList[0].timeStamp,
                                syncKey = driveDownloadAddressResponse.objectInfoList[0].synckeys[i]
                            };

                            getSliceTraceid = string.Empty;
                            DriveGetSliceAddressResponseModel driveGetSliceAddressResponse = PCInterfaceFactory.Instance.HttpRequest<DriveGetSliceAddressResponseModel>(DriveRequestType.TianJi, out getSliceTraceid, null, "Get", null, null, SetGetSliceQueryUrl(downloadFragmentInfo, recordCursor));
                            if (driveGetSliceAddressResponse != null)//继续获取下载地址
                            {


                                long contentLength = 0;
                                long sliceLength = driveDownloadAddressResponse.objectInfoList[0].sliceSize;
                                // ServerPath holds the address of the slice currently being
                                // downloaded, not of the whole file.
                                Task.ServerPath = driveGetSliceAddressResponse.url;
                                Uri uri = new Uri(driveGetSliceAddressResponse.url);
                                string host = uri.Host;
                                bool requestTransfer = true;
                                string DirectUrl;
                                int  retCode;
                                // Same two-try rule as the gallery route: one request when no
                                // trace id came back, otherwise a second request only when the
                                // first did not return 200.
                                while (true)
                                {
                                    DirectUrl = driveGetSliceAddressResponse.url;
                                    if (!String.IsNullOrEmpty(getSliceTraceid) && requestTransfer)
                                    {
                                        DirectUrl.Replace(host, getSliceTraceid);
                                    }
                                    else
                                    {
                                        requestTransfer = false;
                                    }
                                    
                                    

                                    responseStream = helper.GetStream(DirectUrl, out retCode, out contentLength, 0, 100000, "",driveGetSliceAddressResponse.headers, getSliceTraceid);
                                    if (retCode == 200 || !requestTransfer)
                                    {
                                        break;
                                    }
                                    requestTransfer = false;
                                }

                                if (responseStream != null)
                                {
                                    // Progress is sliceLength / contentLength for every slice but
                                    // the last. For the last slice it is the remaining bytes over
                                    // contentLength: with TotalLength 10,000,000, slice size
                                    // 4,194,304 and i = 2, the remainder is 1,611,392, which gives
                                    // 1 when contentLength matches.
                                    double progress = 1;
                                    bool lastFrame = true;
                                    if (i < driveDownloadAddressResponse.objectInfoList[0].objectKeys.Count - lineType - 1)
                                    {
                                        lastFrame = false;
                                        progress = (double)sliceLength / (double)contentLength;
                                    }
                                    else
                                    {
                                        lastFrame = true;

                                        progress = (double)(Task.TotalLength - driveDownloadAddressResponse.objectInfoList[0].sliceSize * i) / (double)contentLength;

                                    }
                                    if (helper.DriveDownload(KeyUUidType.SafeboxKey, startPosition, Task.TotalLength, Task.LocalPath, fek, iv, contentLength, ".download", responseStream,
                                         progress, lastFrame, out tex))
                                    {
                                        startPosition += driveDownloadAddressResponse.objectInfoList[0].sliceSize;
                                        continue;
                                    }
                                    else
                                    {
                                        if (helper == null || helper.IsStop)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            AddTaskMessage("开始重试下载");
                                            stopwatch.Reset();
                                            stopwatch.Start();
                                            _isNew = false;
                                            // These two errors will not clear up on retry, so the
                                            // counter jumps to its maximum.
                                            if (tex == TaskException.GetDownloadUrlLimit || tex == TaskException.FileNameTooLong)
                                            {
                                                retryCount = ShareData.PcclientProperties.RetryCount;
                                            }

                                            if (tex == TaskException.DownloadFileLimit && !retried)
                                            {
                                                // First DownloadFileLimit only: the file's md5 field
                                                // is fetched, its first 32 characters become the key
                                                // and the rest the IV, and the download restarts
                                                // from the first slice. A missing md5 uses up the
                                                // retries instead. An md5 shorter than 32 characters
                                                // makes Substring throw, and the general catch maps
                                                // that to LocaleFileIsOccupied.
                                                string getMd5QueryUrl = String.Format("/drive/v1/files/{0}", Task.FileId) + "?fields=md5";
                                                Dictionary<string, string> md5Dic = PCInterfaceFactory.Instance.HttpRequest<Dictionary<string, string>>(DriveRequestType.GetFileMd5,out _, null, "Get", null, null, getMd5QueryUrl);
                                                if (md5Dic != null && md5Dic.ContainsKey("md5"))
                                                {
                                                    string md5 = md5Dic["md5"];
                                                    fek = md5.Substring(0, 32);
                                                    iv = md5.Substring(32);
                                                    startPosition = 0;
                                                    sliceSizeIndex = 0;
                                                    retried = true;
                                                    goto GetFileinfo;
                                                }
                                                else
                                                {
                                                    retryCount = ShareData.PcclientProperties.RetryCount;
                                                }

                                            }
                                            if (retryCount < ShareData.PcclientProperties.RetryCount)
                                            {
                                                // Disposes the helper and jumps back to request the
                                                // address again, so all slice data is fetched fresh.
                                                retryCount += 1; helper.Dispose();
                                                _isNew = false;
                                                goto retry;
                                            }
                                            else
                                            {
                                                Excepted(tex);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    helper.Dispose();

                                    // A 404 marks the slice URL as wrong. Other failures are
                                    // classified by the online check, and the stored address is
                                    // cleared.
                                    if (retCode == 404)
                                    {
                                        TaskException = TaskException.ErrorUrl;
                                        tex = TaskException.ErrorUrl;
                                    }
                                    else
                                    {
                                        if (!CheckNetHelper.Instance.OnlineStatus)
                                        {
                                            tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                                        }
                                        else  // 与服务器网络断开了
                                        {
                                            tex = TaskException.RequestError;
                                        }
                                        Task.ServerPath = null;
                                    }
                                    // A slice that cannot be fetched ends the run, so no later slice is
                                    // written at its offset.
                                    Excepted(tex);
                                    break;

                                }
                            }
                            else
                            {
                                // No address came back for this slice, so the run ends with
                                // NetBreak or RequestError.
                                LogHelper.WriteErrorLog("driveGetSliceAddressResponse is null!");

                                if (!CheckNetHelper.Instance.OnlineStatus)
                                {
                                    tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                                }
                                else  // 与服务器网络断开了
                                {
                                    tex = TaskException.RequestError;
                                }
                                Task.ServerPath = null;
                                // A slice without an address ends the run, so no later slice is
                                // written at its offset.
                                Excepted(tex);
                                break;
                            }

                        }
                        // Complete only when not stopped and tex is Success. A stop gives Waiting
                        // or Pause. Everything else reaches Error at the end of the method.
                        helper.Dispose();
                        _isNew = false;
                        if (helper != null)
                        {
                            if (!helper.IsStop)
                            {
                                if (tex == TaskException.Success)
                                {
                                    TaskException = TaskException.Success;
                                    return TaskStatus.Complete;
                                }
                            }
                            else
                            {
                                TaskException = TaskException.Success;
                                return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                            }
                        }


                    }
                    else if (driveDownloadAddressResponse.downloadURL != null)
                    {
                        // Unencrypted drive file: one stream from the resume offset, with no retry
                        // on this branch. A null stream classifies the error and falls through to
                        // Error.
                        Task.ServerPath = driveDownloadAddressResponse.downloadURL;//下载地址
                        string download = Task.ServerPath;
                        stopwatch.Reset();
                        stopwatch.Start();
                        string originalLocalpath = Task.LocalPath;
                        long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, Task.LocalPath, _isNew, ".download", out tex, out fromBeginning, out  originalLocalpath, tex == TaskException.SpaceNotEnough);
                        Task.LocalPath = originalLocalpath;
                        long contentLength = 0;
                        int retCode = 0;
                        responseStream = helper.GetStream(download, out retCode, out contentLength, startPosition, 100000);
                        if (responseStream != null)
                        {
                            helper.Download(Task.UniqueId, download, Task.TotalLength, Task.LocalPath, Task.IsLocalFileDownload,
                                ".download", responseStream, fromBeginning, startPosition, out tex);
                            if (helper == null)
                            {
                                return TaskStatus.Error;
                            }
                            if (helper.IsStop)
                            {
                                return helper.IsPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
                            }
                            else if (tex != TaskException.Success)
                            {
                                return TaskStatus.Error;
                            }
                            else
                            {
                                TaskException = TaskException.Success;
                                if (String.IsNullOrEmpty(Task.ServerPath))
                                {
                                    Task.ServerPath = String.IsNullOrEmpty(download) ? "" : download;
                                }
                                return TaskStatus.Complete;
                            }
                        }
                        else
                        {
                            helper.Dispose();
                            if (!CheckNetHelper.Instance.OnlineStatus)
                            {
                                tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                            }
                            else  // 与服务器网络断开了
                            {
                                tex = TaskException.RequestError;
                            }
                            Task.ServerPath = null;
                        }
                    }
                    else
                    {
                        // The response had neither a key list nor a URL. It is only logged, and
                        // the method returns Error without recording an exception.
                        LogHelper.WriteErrorLog("get downloadurl  failer" + Task.FileId);
                    }
                }
                else
                {
                    if (!CheckNetHelper.Instance.OnlineStatus)
                    {
                        tex = TaskException.NetBreak; //已经暂停了，只是改为状态
                    }
                    else  // 与服务器网络断开了
                    {
                        tex = TaskException.RequestError;
                    }
                    LogHelper.WriteErrorLog("driveDownloadAddressResponse is null,Fileid is " + Task.FileId);
                    Excepted(tex);
                    return TaskStatus.Error;
                }
            }
            catch (HttpListenerException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                Excepted(TaskException.RequestError);
            }
            catch (WebException ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    Excepted(TaskException.TimeOut);
                }
                else
                {
                    Excepted(NetErrorHelper.CheckNetError(TaskException.RequestError));
                }
            }
            catch (PathTooLongException ex)
            {
                Excepted(TaskException.FileNameTooLong);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            catch (Exception ex)
            {
                Excepted(TaskException.LocaleFileIsOccupied);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), ex.Message } });
            }
            finally
            {
                stopwatch.Stop();
                TaskMessage += "任务执行结束";
                if (responseStream != null)
                    responseStream.Close();
                if (responseStream != null)
                    responseStream.Dispose();
            }
            return TaskStatus.Error;
        }
        #endregion

        /// <summary>
        /// Posts a new encrypted key for one asset revision. CloudphotoKey sends a keychain of type
        /// 3 with version 12 and the IV as deviceKeyDigest, inside a SyncHelper lock whose token
        /// goes in a request header, and awaits the lock's release. SafeboxKey sends a file list
        /// entry of type 1 without locking. Any other key type does nothing.
        /// </summary>
        private static async Task UpdateAssetEfek(KeyUUidType keyUUidType, String fileId, String assetId, String versionId, String updataFek, string iv, string id, string algorithm)
        {
            switch (keyUUidType)
            {
                case KeyUUidType.CloudphotoKey:
                    var cloudPhotoFileEfekBody = new { data = new { algorithm = algorithm, version = 12, deviceKeyDigest = iv, keychains = new List<object>() { new { id = id, type = 3, algorithm = algorithm, ekey = updataFek } } } };
                    string cloudPhotoFileUrl = String.Format("/cloudPhoto/v1/media/{0}/assets/{1}/revisions/{2}", fileId, assetId, versionId);
                    SyncHelper.Lock();
                    PCInterfaceFactory.Instance.HttpRequest<Object>(CloudPhotoRequestType.updataFek, cloudPhotoFileEfekBody, "POST", null, new Dictionary<string, string>() { { "x-hw-lock", ShareData.LockToken } }, cloudPhotoFileUrl);
                    await SyncHelper.ReleaseLock();
                    break;
                case KeyUUidType.SafeboxKey:
                    var fileEfekBody = new { data = new { fileList = new List<object>() { new { id = id, type = 1, algorithm = algorithm, ekey = updataFek } } } };
                    string driveFileUrl = String.Format("/drive/v1/files/{0}/assets/{1}/revisions/{2}", fileId, assetId, versionId);
                    PCInterfaceFactory.Instance.HttpRequest<Object>(DriveRequestType.DriveDownloadFileInfo, fileEfekBody, "POST", null, null, driveFileUrl);
                    break;
            }

        }

        /// <summary>
        /// 拼接url
        /// </summary>
        /// <param name="downloadFragmentInfo">分片信息</param>
        /// <param name="recordCursor">游标</param>
        /// <returns></returns>
        private String SetGetSliceQueryUrl(DownloadFragmentInfo downloadFragmentInfo, string recordCursor)
        {
            // Builds the query for a slice's storage address. Only the object id in the path and
            // the syncKey value are URL-encoded; each pair is added as key=value&. The trailing
            // ampersand remains unless a cursor is added, for example
            // "/drive/v1/objects/a%2Bb/obsAddress?loadType=download&objectSize=4194304&…&timeStamp=…&recordCursor=c1".
            string queryUrl = "";
            queryUrl += string.Format("/drive/v1/objects/{0}/obsAddress?", System.Web.HttpUtility.UrlEncode(downloadFragmentInfo.objectId));

            Dictionary<string, string> dic = this.GetDownloadObsAddressRequestQuery(downloadFragmentInfo);
            foreach (KeyValuePair<string, string> kvp in dic)
            {
                {
                    queryUrl += kvp.Key;
                    queryUrl += "="; queryUrl += kvp.Value;
                    queryUrl += "&";
                }
            }
            if(!String.IsNullOrEmpty(recordCursor))
            {
                queryUrl += "recordCursor=";
                queryUrl += recordCursor;
            }
            return queryUrl;
        }

        private Dictionary<string, string> GetDownloadObsAddressRequestQuery(DownloadFragmentInfo downloadFragmentInfo)
        {
            // syncKey is encoded here, so SetGetSliceQueryUrl appends all values as they are.
            return new Dictionary<string, string>() {
                { "loadType", downloadFragmentInfo.loadType },
                { "objectSize", downloadFragmentInfo.objectSize },
                { "objectBucketId", downloadFragmentInfo.objectBucketId },
                { "syncKey", HttpUtility.UrlEncode( downloadFragmentInfo.syncKey) },
                { "timeStamp", downloadFragmentInfo.timeStamp },
            };
        }

        /// <summary>
        /// 拼接url
        /// </summary>
        /// <param name="fileId">fileid</param>
        /// <returns></returns>
        private String SetQueryUrl(string fileId)
        {
            // The file id goes into the path without encoding: "f1" gives
            // "/drive/v1/files/f1/downloadAddress".
            string queryUrl = "";
            queryUrl += string.Format("/drive/v1/files/{0}/downloadAddress", fileId);
            return queryUrl;
        }

        private void AddTaskMessage(string message)
        {
            // Each message ends with a newline. Only the web and local routes clear TaskMessage
            // when they start; the drive and gallery routes append to whatever is already there.
            TaskMessage = TaskMessage + message + Environment.NewLine;
        }

        private void AddErrorMessage(ErrorModel errormodel)
        {
            // Only non-null fields are added, one line each, in the order TraceId, Md5, ErrorMsg.
            if (errormodel.TraceId != null)
            {
                AddTaskMessage("TraceId:" + errormodel.TraceId);
            }
            if (errormodel.Md5 != null)
            {
                AddTaskMessage("Md5:" + errormodel.Md5);
            }
            if (errormodel.ErrorMsg != null)
            {
                AddTaskMessage("ErrorMsg:" + errormodel.ErrorMsg);
            }
        }
        private void Helper_Log(string message)
        {
            // Appends the elapsed time since the last stopwatch reset: 1500 ms prints as "1s" and
            // 800 ms as "800ms".
            AddTaskMessage(message + (stopwatch.ElapsedMilliseconds > 1000 ? "【耗时：" + stopwatch.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + stopwatch.ElapsedMilliseconds + "ms】"));
        }

        /// <summary>
        /// Resets the stopwatch so the address timing starts here. Album tasks use
        /// GetPathFromAlbumFile, and cloud-disk file and save-to-cloud-disk tasks use
        /// GetCloudDiskPath. Any other type returns false with an empty path, so StartTask retries
        /// and then fails with RequestError or NetBreak.
        /// </summary>
        public virtual string GetServerPath(out bool ret)
        {
            stopwatch.Reset();
            stopwatch.Start();
            AddTaskMessage("开始获取下载地址");
            if (Task.TaskType == TaskType.AlbumDownLoad)
            {
                return GetPathFromAlbumFile(out ret);
            }
            else if (Task.TaskType == TaskType.CloudFileDownload || Task.TaskType == TaskType.SaveFileToCloudDisk)
            {
                return GetCloudDiskPath(out ret);
            }
            ret = false;
            return string.Empty;
        }

        /// <summary>
        /// Requests the original-file URL (type "0") for this task alone. ret is true whenever a
        /// response arrives, even one without a URL, and the path is then empty. ret is false on a
        /// null response or an exception.
        /// </summary>
        private string GetAlbumPath(out bool ret)
        {
            string downloadPath = string.Empty;
            CloudPhotoQueryImgInfo cloudPhotoUrl = new CloudPhotoQueryImgInfo();
            cloudPhotoUrl.fileList = new List<AlbumFile>()
            {
                new AlbumFile()
                {
                     albumId = Task.AlbumId,
                     uniqueId = Task.UniqueId
                }
            };
            cloudPhotoUrl.type = "0"; //0原始文件路径，1缩略图路径

            DownLoadUrlInfo downLoadUrlInfo = null;
            errorModel = new ErrorModel();
            try
            {
                downLoadUrlInfo = (PCInterfaceFactory.Instance.CreateHttpRequest<DownLoadUrlInfo>(CloudPhotoInterfaceType.GetDownLoadUrl) as CloudPhotoPCRequest<DownLoadUrlInfo>).
                    HttpRequest(CloudPhotoInterfaceType.GetDownLoadUrl, cloudPhotoUrl, errorModel);
                AddTaskMessage("获取下载地址" + (stopwatch.ElapsedMilliseconds > 1000 ? "【耗时：" + stopwatch.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + stopwatch.ElapsedMilliseconds + "ms】"));
                if (downLoadUrlInfo != null)
                {
                    ret = true;
                    // The first entry's value is used only when the code is 0, the list is not
                    // empty and that value is not blank.
                    if (downLoadUrlInfo.code == 0 && downLoadUrlInfo.urlList.Count > 0 && !string.IsNullOrEmpty(downLoadUrlInfo.urlList.First().Value))
                    {
                        downloadPath = downLoadUrlInfo.urlList.First().Value;
                    }
                    else
                    {
                        AddTaskMessage("获取下载地址为空【" + "相册ID：" + Task.AlbumId + "，图片ID：" + Task.UniqueId + "】");
                        AddTaskMessage("" + JsonConvert.SerializeObject(downLoadUrlInfo));
                    }
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteTraceLog("获取下载地址失败：" + "相册ID：" + Task.AlbumId + "；图片ID：" + Task.UniqueId + ";异常：" + ex.Message);
                ret = false;
            }
            AddErrorMessage(errorModel);
            return downloadPath;
        }


        /// <summary>
        /// Finds the album file's address while holding PathGetLocker, which all download view
        /// models share, and takes one of three paths. If ServerPath is already set, for example by
        /// another task's batch request, it is returned. If ServerPath is null and the task is not
        /// in Error, one request asks for this file and for up to 99 paused or waiting tasks that
        /// also have no address, and each returned URL is stored on its task by FileId. Otherwise,
        /// when the address is an empty string or the task is in Error, the album files query
        /// fetches this single file's URL and size.
        /// </summary>
        private string GetPathFromAlbumFile(out bool ret)
        {
            string serverPath = string.Empty;
            errorModel = new ErrorModel();
            ret = false;
            try
            {
                lock (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.PathGetLocker)
                {

                    if (!String.IsNullOrEmpty(Task.ServerPath))
                    {
                        ret = true;
                        AddErrorMessage(errorModel);
                        return Task.ServerPath;
                    }
                    else if (Task.ServerPath == null && Task.TaskStatus != TaskStatus.Error)
                    {

                        IEnumerable<DownloadViewModel> tvmList = CloudTaskCacheSource<DownloadViewModel, DownloadTask>.
                            Instance.Where(
                            x =>
                            {
                                // Only paused or waiting tasks with no address and no local-file
                                // download are included in the batch.
                                return (
                                (x.Task.TaskStatus == TaskStatus.Pause || x.Task.TaskStatus == TaskStatus.Waiting) &&
                                (x.Task.ServerPath == null && !x.Task.IsLocalFileDownload));
                            });
                        // With this task added, the batch holds at most 100 entries. The query is
                        // lazy and runs again at each foreach over tvmList.
                        tvmList = tvmList.Take(99);



                        Model.ServiceModel.CloudPhoto.GetUrl cloudPhotoUrl = new Model.ServiceModel.CloudPhoto.GetUrl();
                        cloudPhotoUrl.srcInfoList = new List<Model.ServiceModel.CloudPhoto.UrlSourceInfo>();
                        UrlSourceInfo addTask = new UrlSourceInfo()
                        {
                            uniqueId = Task.UniqueId,
                            albumId = Task.AlbumId,
                            fileIdType = 0,
                            fileId = Task.FileId,
                            fileName = Task.FileName
                        };
                        cloudPhotoUrl.srcInfoList.Add(addTask);

                        foreach (DownloadViewModel tvm in tvmList)
                        {
                            UrlSourceInfo moreTask = new UrlSourceInfo()
                            {
                                albumId = tvm.Task.AlbumId,
                                fileIdType = 0,
                                fileId = tvm.Task.FileId,
                                fileName = tvm.Task.FileName,
                                uniqueId = tvm.Task.UniqueId
                            };
                            cloudPhotoUrl.srcInfoList.Add(moreTask);
                        }
                        Model.ServiceModel.CloudPhoto.GetUrlResponse getUrlInfo = null;
                        getUrlRequest = PCInterfaceFactory.Instance.CreateHttpRequest<Model.ServiceModel.CloudPhoto.GetUrlResponse>(CloudPhotoInterfaceType.GetUrl) as CloudPhotoPCRequest<Model.ServiceModel.CloudPhoto.GetUrlResponse>;
                        getUrlInfo = getUrlRequest.HttpRequest(CloudPhotoInterfaceType.GetUrl, cloudPhotoUrl, errorModel);
                        AddTaskMessage("获取文件信息" + (stopwatch.ElapsedMilliseconds > 1000 ? "【耗时：" + stopwatch.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + stopwatch.ElapsedMilliseconds + "ms】"));
                        if (getUrlInfo != null)
                        {
                            LogHelper.WriteTraceLog(ModuleType.CloudSuit_Client, UpLogType.RunError, this.GetType().Name, "GetPathFromAlbumFile",
                                Pairing.PairedWith("AlbumId:", Task.AlbumId),
                                Pairing.PairedWith("UniquedId:", Task.UniqueId),
                                Pairing.PairedWith("FileId:", Task.FileId),
                                Pairing.PairedWith("SeverCode:", getUrlInfo.code),
                                Pairing.PairedWith("Count:", getUrlInfo.urlList.Count()),
                                Pairing.PairedWith("InterfaceName:", "GetDownLoadUrl"));

                            BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), "GetPathFromAlbumFile" },
                                { "AlbumId", Task.AlbumId },
                                { "UniquedId",Task.UniqueId },
                                { "FileId", Task.FileId },
                                { "SeverCode", getUrlInfo.code },
                                { "Count", getUrlInfo.urlList.Count() },
                                { "InterfaceName", "GetDownLoadUrl" }});

                            if (getUrlInfo.code == 0)
                            {
                                if (getUrlInfo.urlList != null && getUrlInfo.urlList.Count > 0)
                                {
                                    string path;
                                    // The URL is looked up by FileId. If the id is missing, path
                                    // stays null and ret stays false.
                                    getUrlInfo.urlList.TryGetValue(Task.FileId, out path);
                                    if (path != null)
                                    {
                                        serverPath = path;
                                        ret = true;
                                    }
                                    foreach (DownloadViewModel tvm in tvmList)
                                    {
                                        string morePath;
                                        getUrlInfo.urlList.TryGetValue(tvm.Task.FileId, out morePath);
                                        // Each batched task gets its URL, or null when the
                                        // response lacks its FileId. A null keeps that task
                                        // eligible for a later batch.
                                        tvm.Task.ServerPath = morePath;
                                    }
                                }
                                else
                                {
                                    // Code 0 with an empty list counts as answered, so StartTask
                                    // sees success with an empty path and fails with ErrorUrl or
                                    // NetBreak.
                                    ret = true;
                                }
                            }
                            else
                            {
                                ret = false;
                                AddTaskMessage("" + JsonConvert.SerializeObject(getUrlInfo));
                            }
                        }
                        else
                        {
                            // Waits one second while still holding PathGetLocker, so other tasks
                            // waiting for an address also wait.
                            Thread.Sleep(1000);


                            LogHelper.WriteTraceLog(ModuleType.CloudSuit_Client, UpLogType.RunError, this.GetType().Name, "GetPathFromAlbumFile",
                                Pairing.PairedWith("AlbumId:", Task.AlbumId),
                                Pairing.PairedWith("UniquedId:", Task.UniqueId),
                                Pairing.PairedWith("FileId:", Task.FileId),
                                Pairing.PairedWith("downloadUrlList", null),
                                Pairing.PairedWith("InterfaceName:", "GetDownLoadUrl"));

                            BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), "GetPathFromAlbumFile" },
                                { "AlbumId", Task.AlbumId },
                                { "UniquedId", Task.UniqueId },
                                { "FileId", Task.FileId },
                                { "downloadUrlList", "null"  },
                                { "InterfaceName", "GetDownLoadUrl" }});
                            ret = false;
                        }

                    }
                    else
                    {
                        // A single-file album query that also asks for the URL; on success it sets
                        // Task.TotalLength from the returned size.
                        QueryAlbumFilesBody queryAlbumFilesBody = new QueryAlbumFilesBody();
                        queryAlbumFilesBody.ownerId = ShareData.UserInfo.UserId;
                        queryAlbumFilesBody.albumId = Task.AlbumId;
                        queryAlbumFilesBody.queryNum = 1;
                        queryAlbumFilesBody.uniqueId = Task.UniqueId;
                        queryAlbumFilesBody.needUrl = true;
                        AlbumFilesInfo albumFilesInfo = null;
                        albumFilesInfoRequest = PCInterfaceFactory.Instance.CreateHttpRequest<AlbumFilesInfo>(CloudPhotoInterfaceType.QueryAlbumFiles) as CloudPhotoPCRequest<AlbumFilesInfo>;
                        albumFilesInfo = albumFilesInfoRequest.HttpRequest(CloudPhotoInterfaceType.QueryAlbumFiles, queryAlbumFilesBody, errorModel);
                        AddTaskMessage("获取文件信息" + (stopwatch.ElapsedMilliseconds > 1000 ? "【耗时：" + stopwatch.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + stopwatch.ElapsedMilliseconds + "ms】"));
                        if (albumFilesInfo != null)
                        {
                            LogHelper.WriteTraceLog(ModuleType.CloudSuit_Client, UpLogType.RunError, this.GetType().Name, "GetPathFromAlbumFile",
                                Pairing.PairedWith("AlbumId:", Task.AlbumId),
                                Pairing.PairedWith("UniquedId:", Task.UniqueId),
                                Pairing.PairedWith("FileId:", Task.FileId),
                                Pairing.PairedWith("SeverCode:", albumFilesInfo.code),
                                Pairing.PairedWith("Count:", albumFilesInfo.fileList.Count()),
                                Pairing.PairedWith("InterfaceName:", "QueryAlbumFiles"));
                            if (albumFilesInfo.code == 0)
                            {
                                if (albumFilesInfo.fileList != null && albumFilesInfo.fileList.Count > 0)
                                {
                                    Model.ServiceModel.FileInfo fileInfo = albumFilesInfo.fileList.First();
                                    if (fileInfo != null)
                                    {
                                        serverPath = fileInfo.fileUrl;
                                        Task.TotalLength = fileInfo.size;
                                        ret = true;
                                    }
                                }
                                else
                                {
                                    // An empty file list counts as answered after a one-second
                                    // pause, so the caller sees success with no path.
                                    Thread.Sleep(1000);


                                    LogHelper.WriteTraceLog(ModuleType.CloudSuit_Client, UpLogType.RunError, this.GetType().Name, "GetPathFromAlbumFile",
                                Pairing.PairedWith("AlbumId:", Task.AlbumId),
                                Pairing.PairedWith("UniquedId:", Task.UniqueId),
                                Pairing.PairedWith("FileId:", Task.FileId),
                                Pairing.PairedWith("SeverCode:", albumFilesInfo.code),
                                Pairing.PairedWith("Count:", albumFilesInfo.fileList.Count()),
                                Pairing.PairedWith("InterfaceName:", "QueryAlbumFiles"));

                                    BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { this.GetType().Name.ToString(), "GetPathFromAlbumFile" },
                                { "AlbumId", Task.AlbumId },
                                { "UniquedId", Task.UniqueId },
                                { "FileId", Task.FileId },
                                { "SeverCode", albumFilesInfo.code },
                                { "Count:", albumFilesInfo.fileList.Count() },
                                { "InterfaceName", "QueryAlbumFiles" }});
                                    ret = true;
                                }
                            }
                            else
                            {
                                ret = false;
                                AddTaskMessage("" + JsonConvert.SerializeObject(albumFilesInfo));
                            }
                        }
                        else
                        {
                            Thread.Sleep(1000);
                            ret = false;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteTraceLog("获取下载地址失败：" + "相册ID：" + Task.AlbumId + "；图片ID：" + Task.UniqueId + ";异常：" + ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.RunError, new Dictionary<string, object>() { { "Exception", this.GetType().Name.ToString() }, { Task.UniqueId.ToString(), ex.Message } });
                ret = false;
            }
            AddErrorMessage(errorModel);
            return serverPath;
        }


        /// <summary>
        /// Asks the NSP GETATTR endpoint, with the user's AT, about the task's relative path. Each
        /// success entry whose size parses as a long sets TotalLength and the SSL URL, and the last
        /// such entry wins. A non-empty fail list counts as answered with no path, which leads to
        /// ErrorUrl or NetBreak. A null response, an empty reply or an exception gives ret false.
        /// </summary>
        private string GetCloudDiskPath(out bool ret)
        {
            string serverPath = string.Empty;
            ret = false;
            List<string> nsps = new List<string>();
            nsps.Add(Task.RelativePath);
            errorModel = new ErrorModel();
            try
            {
                nspRequest = PCInterfaceFactory.Instance.CreateHttpRequest<NSPResponse>(NSPRequestType.GETATTR) as NSPPCRequest<NSPResponse>;

                NSPResponse downloadInfo = nspRequest.HttpRequest(NSPRequestType.GETATTR, new GetDownlodAttr(ShareData.UserInfo.AT, nsps), errorModel);
                if (downloadInfo != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.CloudSuit_Client, UpLogType.GET_CLOUD_DISK_INFO, this.GetType().Name, "GetCloudDiskPath",
                                   Pairing.PairedWith("file:", nsps.Count()),
                                   Pairing.PairedWith("successList:", downloadInfo.successList?.Count()),
                                   Pairing.PairedWith("InterfaceName:", "NSPGETATTR"));
                    BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { this.GetType().Name.ToString(), "GetCloudDiskPath" },
                                { "file", nsps.Count() },
                                { "successList", downloadInfo.successList?.Count()},
                                { "InterfaceName", "NSPGETATTR"}});
                    if (downloadInfo.successList != null && downloadInfo.successList.Count > 0)
                    {
                        foreach (FolderOrFilesInfo item in downloadInfo.successList)
                        {
                            long size;
                            // An entry whose size does not parse, such as an empty string, is
                            // skipped and contributes no URL.
                            if (long.TryParse(item.size, out size))
                            {

                                ret = true;
                                Task.TotalLength = size;
                                serverPath = item.sslUrl;
                            }
                        }
                    }
                    else if (downloadInfo.failList != null && downloadInfo.failList.Count > 0)
                    {
                        ret = true;

                    }
                    else
                    { AddTaskMessage("get empty download url"); }


                }
                else
                {
                    LogHelper.WriteTraceLog(ModuleType.CloudSuit_Client, UpLogType.GET_CLOUD_DISK_INFO, this.GetType().Name, "GetCloudDiskPath",
                                Pairing.PairedWith("file:", nsps.Count()),
                                Pairing.PairedWith("downloadInfo", null),
                                Pairing.PairedWith("InterfaceName:", "NSPGETATTR"));
                    BiLogManager.Instance.OperateLog(UpLogType.UploadFile_Failure, new Dictionary<string, object>() { { "exception", "get null response" }, { this.GetType().Name.ToString(), "GetCloudDiskPath" },
                               { "file", nsps.Count() },
                                { "downloadInfo", "null" },
                                { "InterfaceName", "NSPGETATTR" }});
                    AddTaskMessage("get null response");
                }
            }
            catch (Exception ex)
            {
                AddTaskMessage("get download url error:" + ex);
                LogHelper.WriteTraceLog("get download url failed:");
                BiLogManager.Instance.OperateLog(UpLogType.GET_CLOUD_DISK_INFO, new Dictionary<string, object>() { { this.GetType().Name,
          nsps.Count() }, { "exception", "get download url error:" + ex.Message },
                                {"InterfaceName","NSPGETATTR" } });
            }
            AddErrorMessage(errorModel);
            return serverPath;
        }

        private void Helper_Exception(TaskException ex)
        {
            Excepted(ex);
        }

        public override void Pause(bool isAllPause, bool isPauseToWait = false)
        {
            // Stops the helper and pending requests before the base Pause, so a running route sees
            // IsStop and returns Waiting or Pause instead of an error.
            CancelRequest(isPauseToWait);
            base.Pause(isAllPause, isPauseToWait);
        }

        public override void Delete()
        {
            // The partial file is always removed. The cancel count is logged and base.Delete runs
            // only for tasks that are not Complete.
            CancelRequest();
            DeleteCacheFile();
            if (Task.TaskStatus != TaskStatus.Complete)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DownloadCancel, OperateType.DownloadCancelNum, new Dictionary<string, object>() { { "num", 1 } });
                base.Delete();
            }
        }

        public override void Stop()
        {
            // Cancels first so the transfer is stopped before its partial file is deleted.
            CancelRequest();
            DeleteCacheFile();
            base.Stop();
        }

        /// <summary>
        /// Passes the pause-to-wait flag on to the helper and cancels each pending request. The
        /// helper reference is kept so the running route can still read IsStop; only the request
        /// fields are cleared.
        /// </summary>
        private void CancelRequest(bool isPauseToWait = false)
        {
            if (helper != null)
            {
                helper.Stop(isPauseToWait);
            }
            if (getUrlRequest != null)
            {
                getUrlRequest.CancelRequest();
            }
            if (albumFilesInfoRequest != null)
            {
                albumFilesInfoRequest.CancelRequest();
            }
            if (nspRequest != null)
            {
                nspRequest.CancelRequest();
            }
            getUrlRequest = null;
            albumFilesInfoRequest = null;
            nspRequest = null;
        }

        private void DeleteCacheFile()
        {
            // Only the ".download" partial file is removed, never the finished file; a null
            // LocalPath skips this.
            try
            {
                if (Task.LocalPath != null && File.Exists(Task.LocalPath + ".download"))
                {
                    File.Delete(Task.LocalPath + ".download");
                }

            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
                BiLogManager.Instance.OperateLog(UpLogType.OperationFile_Fail, new Dictionary<string, object>() { { this.GetType().Name, e.Message } });
            }
        }

        protected override void DisposeHelper()
        {
            // Unhooks the three handlers and clears helper, which lets the next start pass the
            // helper != null check in each route.
            if (helper != null)
            {
                helper.Started -= Helper_Started;
                helper.Progressed -= Helper_Progressed;
                helper.Log -= Helper_Log;
            }
            helper = null;
        }

        private void Helper_Progressed(long length)
        {
            // The task's position is the byte count the helper reports.
            _task.Position = length;
        }

        private void Helper_Started(string localPath)
        {
            // The file name follows the path, for example "D:\Dl\a (1).jpg" gives "a (1).jpg". The
            // task is saved to SQLite within the download task transaction, and the speed is reset
            // to 0.
            _task.LocalPath = localPath;
            _task.FileName = Path.GetFileName(localPath);
            AddTaskMessage("文件名修改为：" + _task.FileName);
            SQLiteDBHelper.Instance.UpdateObject<DownloadTask>(_task, SaveManager.Instance.DownloadTaskTrans);
            _task.Speed = 0;
        }
    }
}
