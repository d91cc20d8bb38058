/*
 * Keeps the gallery view model's in-memory file list, local database rows and status bar in step
 * with background services. Handlers for the briefing helper, the upload service, the sync helper
 * and the online check move files between the add, modify, delete and recover paths, or rename or
 * remove uploaded files. RefreshSuccessStatus runs a one-second polling loop that picks one status
 * text and four visibility flags by a fixed priority and may start a download sync or a briefing.
 * The handlers share originalSource, UpdataTime, LastBriefingTime and allDownRequestFailed.
 * Unloaded detaches the handlers and cancels _cancelTime, which ends that loop.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

// 相册预览模块master视图模型层,View=GalleryUserControl。


namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        # region 委托公用

        #region 文件发生变化

        /// <summary>
        /// 文件发生变化
        /// 删除文件引起的修改通过端云同步实现，不在此通过接口实现
        /// </summary>
        /// <param name="files"></param>
        /// <param name="type"></param>
        private void Instance_UpdataLocalFiles(List<FileInfo> files, int type)
        {
            // Type 0 sorts files by state: no recycleAlbumId means added, a recycleAlbumId on a
            // file already in originalSource means deleted, and a recycleAlbumId on an unknown
            // file is added with the offline flag set. Type 1 handles changes. Any other value
            // does nothing.
            switch (type)
            {
                case 0:
                    List<FileInfo> addFiles = new List<FileInfo>();
                    List<FileInfo> offlines = new List<FileInfo>();
                    List<FileInfo> deletes = new List<FileInfo>();
                    foreach (var item in files)
                    {
                        // Example: a file with an empty recycleAlbumId goes to addFiles. One with
                        // a recycle id whose uniqueId is already listed goes to deletes. One with
                        // a recycle id that is not listed goes to offlines.
                        if (string.IsNullOrEmpty(item.recycleAlbumId))
                        {
                            addFiles.Add(item);
                        }
                        else if (this.originalSource.Any(x => Equals(x.UniqueId, item.uniqueId)))
                        {
                            deletes.Add(item);
                        }
                        else
                        {
                            offlines.Add(item);
                        }
                    }
                    // Both add calls run before the delete call, and the second add passes true to
                    // mark the files as offline.
                    SyncAddItem(addFiles, false);
                    SyncAddItem(offlines, true);
                    SyncDeleteItem(deletes);

                    break;
                case 1:
                    // The three queries below are lazy Where calls, so each one reads
                    // originalSource only when the Sync method after it enumerates the result. The
                    // modify set therefore sees the list as it stands before the delete and
                    // recover calls run.
                    SetSdsmTime(files);
                    var delfiles = files.Where(x => !string.IsNullOrEmpty(x.recycleAlbumId));
                    // A file can fall into more than one set. A listed Normal file with no
                    // recycleAlbumId lands in both modofiles and recofiles.
                    var modofiles =
                        files.Where(
                            x =>
                                this.originalSource.Any(
                                    y => Equals(x.uniqueId, y.UniqueId) && y.GalleryState == GalleryState.Normal));
                    var recofiles = files.Where(x => string.IsNullOrEmpty(x.recycleAlbumId));

                    SyncModifyItem(modofiles);
                    SyncDeleteItem(delfiles);
                    SyncRecoverItem(recofiles);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// 时间轴跳转
        /// </summary>
        /// <param name="positon"></param>
        private void TimeLineSkip(double positon)
        {
            // The timeline runs inverted, so the message carries the distance from the maximum.
            // With TimeLineMaxValue 100 and position 30, the value sent is 70.
            Messenger.Instance().Notify("TimeLineSkip", TimeLineMaxValue - positon);
        }

        #region 上传文件相关

        /// <summary>
        /// 上传时判断文件是否存在
        /// 目的就是为了运行期间有上传动作，把数据库里的数据忽略掉
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        private bool SyncUploadFiles_HasThisFile(string uniqueId)
        {
            // Returns true when at least one item in originalSource has exactly this UniqueId.
            return this.originalSource.Where(x => x.UniqueId.Equals(uniqueId)).Count() > 0;
        }


        /// <summary>
        /// 上传重名即秒传
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private bool SyncUploadFiles_CheckExistFile(GalleryFile file)
        {
            // Returns true in two cases. In the first, the file itself carries a recycleAlbumId
            // and is in Recycle state. In the second, another item in the same album, with the
            // same name and hash and a different UniqueId, sits in the recycle bin. Both cases
            // rename the passed file in place through ChangeName before returning, so the caller
            // sees the new name.
            if (!string.IsNullOrEmpty(file.RecycleAlbumId) && file.GalleryState == GalleryState.Recycle) //进入回收站的内容也可以用于重名秒传
            {
                file.FileName = SyncUploadFiles.Instance.ChangeName(file.FileName);
                return true;
            }
            else if (this.originalSource.ToList().Where(x => x.AlbumId == file.AlbumId && x.FileName == file.FileName && x.Hash == file.Hash && !string.IsNullOrEmpty(x.RecycleAlbumId) && x.GalleryState == GalleryState.Recycle && x.UniqueId != file.UniqueId).Count() > 0)
            {
                file.FileName = SyncUploadFiles.Instance.ChangeName(file.FileName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否需要删除文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="needDelete"></param>
        private void SyncUploadFiles_UploadSuccess(GalleryFile file, bool needDelete)
        {
            // With needDelete set, the method removes the file's row, its item in originalSource
            // and its album cover entry, and logs the delete unless the file is already flagged
            // IsDeleted. Without it, the method updates the album's expand data, calls
            // RefreshContinuousUniqueId and logs the upload.
            if (needDelete)
            {
                //从本地库中删除条目
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync($@"DELETE FROM GalleryFile WHERE UniqueId = '{(file.UniqueId ?? "").Replace("'", "''")}'");
                //从AlbumSource中删除条目
                RemoveItemFromOriginalSource(file);
                //消费者删除对应条目
                CallToRefreshAlbumCover(file, NotifyCollectionChangedAction.Remove);

                if (!file.IsDeleted)
                {
                    LogHelper.WriteSyncLog("Delete Files :" + file.UniqueId);
                    BiLogManager.Instance.OperateLog(UpLogType.SynDelFileSucess, "Delete Files :" + file.UniqueId);
                }
            }
            else
            {
                //更新相册扩展信息
                UpdataAlbumExpand(file);
                //上传完成刷新族群关系
                RefreshContinuousUniqueId(file);
                BiLogManager.Instance.OperateLog(UpLogType.SynUploadSuccess,
                    new Dictionary<string, object> {{"UniqueId", file.UniqueId}});
            }
            // Both branches move UpdataTime to now. The status loop turns that long back into a
            // DateTime and shows it as the last sync time.
            UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
        }

        #endregion

        #region GalleryViewModel 调用此方法

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        ObservableCollectionWithLock<GalleryFile> IGallery.GetOriginalSource()
        {
            // Returns the field itself, so callers read and change the same collection this view
            // model uses.
            return this.originalSource;
        }

        #endregion

        #endregion

        #region 方法

        /// <summary>
        /// 展示up，down动作的显示
        /// </summary>
        private void DisplayImageAndVideoCount()
        {

            // A background loop copies titleImageCount and titleVideoCount to the UI-bound
            // properties after each signal on queueWaitHandle, and only while canRefreshSelected
            // is set. It then pauses 200 ms, which caps UI updates at about five per second.
            Task.Factory.StartNew(() =>
            {
                // The loop checks only ShareData.TaskCancelToken, and only after WaitOne returns,
                // so it keeps running after Unloaded and stops only once the token is cancelled
                // and another wait completes.
                while (!ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    if (queueWaitHandle.WaitOne() && this.canRefreshSelected)
                    {
                        TitleImageCountUI = titleImageCount;
                        TitleVideoCountUI = titleVideoCount;
                    }
                    Thread.Sleep(200);
                }
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
        }

        #region 检测上线 直接触发全量同步

        /// <summary>
        /// 检测上线 直接触发全量同步
        /// </summary>
        private void DataTimingCheck_OnLine()
        {
            // This only acts while the initial full download is still pending. Clearing
            // allDownRequestFailed makes the status loop switch from the retry prompt back to the
            // loading state.
            if (ShareData.IsFirstDown)
                Task.Run(() =>
                {
                    LogHelper.WriteSyncLog("All Down Begin By Online");

                    this.allDownRequestFailed = false;
                    ContinueAllDown();
                });
        }

        #endregion

        #region 相册整理动作导致的时间变化

        /// <summary>
        /// 读取数据库中的同步时间，防止跨过天同步
        /// </summary>
        private void SetUpdateTime()
        {
            // Polls the AlbumLocalVersion table once a second until a row exists or the global
            // token is cancelled, and uses only the first row.
            while (!ShareData.TaskCancelToken.IsCancellationRequested)
            {
                List<AlbumLocalVersion> list = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>(
              @"SELECT * FROM AlbumLocalVersion",
              SaveManager.Instance.AlbumLocalVersionTrans);
                if (list != null && list.Count > 0)
                {
                    // Both times only move forward. If UpdataTime is 100 and the row holds 150,
                    // UpdataTime becomes 150. If the row holds 80, UpdataTime stays 100.
                    if (UpdataTime < list[0].UpdateTime)
                        UpdataTime = list[0].UpdateTime;

                    if (LastBriefingTime < list[0].BriefingTime)
                    {
                        LastBriefingTime = list[0].BriefingTime;
                    }
                    break;
                }
                Thread.Sleep(1000);
            }


        }

        private bool NeedBriefing()
        {
            // The next briefing is due at LastBriefingTime plus GetIntervals days plus
            // GetRandomTime minutes. With 7 and 30, it becomes due seven days and thirty minutes
            // after the last briefing.
            var delBriefStamp = TimeHelper.ConvertStringToDateTime(LastBriefingTime + "")
                .AddDays(BriefingHelper.Instance.GetIntervals()).AddMinutes(BriefingHelper.Instance.GetRandomTime());
            return DateTime.Now > delBriefStamp;
        }
        #endregion


        /// <summary>
        /// 刷新展示
        /// </summary>
        private void RefreshSuccessStatus()
        {

            // Blocks until a stored version row is read, so the checks below start from the saved
            // sync and briefing times.
            SetUpdateTime();

            this._startTime = DateTime.Now;

            // Each pass sleeps one second. The loop ends when Unloaded cancels _cancelTime or when
            // ShareData.TaskCancelToken is cancelled.
            while (!this._cancelTime.Token.IsCancellationRequested && !ShareData.TaskCancelToken.IsCancellationRequested)
            {
                Thread.Sleep(1000);

                #region 缓存空间检测

                try
                {
                    if (!string.IsNullOrEmpty(ShareData.CacheThumbNailFolder))
                    {
                        // Only a path with a colon, such as one with a drive letter, gets the
                        // free-space check. A path without a colon skips it, and IsCacheEnough
                        // keeps its last value.
                        string[] diskParts = ShareData.CacheThumbNailFolder.Split(':');
                        if (diskParts.Length > 1)
                        {
                            long availableFreeSpace = FileHelper.GetDiskFreeSpace(ShareData.CacheThumbNailFolder);
                            if (availableFreeSpace >= 200)
                                IsCacheEnough = true;
                            else
                            {
                                // The warning callback fires only when the flag changes from true
                                // to false, so a low-space condition raises one warning and not
                                // one per second. Any exception here is swallowed so the loop
                                // keeps running.
                                if (IsCacheEnough)
                                    if (this.ShowCacheWarnning != null)
                                        this.ShowCacheWarnning();
                                IsCacheEnough = false;
                            }
                        }
                    }
                }
                catch
                {

                }

                #endregion

                #region 全量同步重试

                // Once SyncRetryTime seconds pass, a download sync starts. An active
                // ErrorLimitingTime holds it back for LimitTime days. When that window has
                // expired, the limit is cleared in memory and in the settings file.
                if (DateTime.Now - this._startTime > TimeSpan.FromSeconds(ShareData.PcclientProperties.SyncRetryTime))
                {
                    if (ShareData.ErrorLimitingTime != DateTime.MinValue)
                    {
                        var timeSpan = TimeSpan.FromDays(ShareData.PcclientProperties.LimitTime);

                        if (DateTime.Now - ShareData.ErrorLimitingTime > timeSpan)
                        {
                            ShareData.ErrorLimitingTime = DateTime.MinValue;
                            new IniFileHelper(FileHelper.SettingPath).IniWriteValue("Setting", "ErrorLimitingTime", "");
                        }
                        else
                        {
                            // Example: with LimitTime 1 and an error at 10:00, _startTime moves to
                            // 10:00 the next day. Now minus _startTime stays below SyncRetryTime
                            // until that time plus SyncRetryTime seconds have passed. The continue
                            // also skips the rest of this pass, so the status text is not updated.
                            this._startTime = ShareData.ErrorLimitingTime.Add(timeSpan);
                            continue;
                        }
                    }

                    SyncHelper.Sync(SyncType.Download);

                    this._startTime = DateTime.Now;
                }

                #endregion

                #region 执行精简

                //精简条件，1.间隔了7天（第一次是无记录的，会自动初始化并第一次精简）
                //2.验证是否为登录状态
                //3.本地数据全部加载完
                if (NeedBriefing() && !BriefingHelper.Instance.IsExecuting && LastBriefingTime > 0 && IsLocalDataLoaded())
                {
                    //间隔时间格式化
                    LastBriefingTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                    // LastBriefingTime was set to now before the thread starts, so NeedBriefing
                    // turns false on the next tick and the loop cannot launch a second briefing.
                    // The condition also needs a stored LastBriefingTime above zero, no briefing
                    // already running and loaded local data. On success, both times are set to the
                    // finish time.
                    new Thread(() =>
                    {
                        if (BriefingHelper.Instance.BeginBriefing(BriefingType.Timing) == BriefingResult.Success)
                        {
                            LastBriefingTime = UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                        }
                    }) {IsBackground = true}.Start();
                }
                #endregion

                #region 相册整理展示部分

                #region 离线提示

                // The branches below set the status by priority: offline, full-download failure,
                // full download in progress, briefing, uploading, syncing, not enough space,
                // status "I", then last sync time. The first branch that matches sets the four
                // visibility flags and skips the rest through continue.
                if (DataTimingCheck.IsOffLine)
                {
                    this.SilentUserDetail = Visibility.Collapsed;
                    this.RetryVisibility = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Collapsed;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;

                    // Items with an empty FileId count as not yet uploaded. A count of 1 uses the
                    // singular resource, more uses the plural one, and 0 shows the plain offline
                    // text.
                    var offlineCount = this.originalSource.Where(x => string.IsNullOrEmpty(x.FileId)).Count();
                    if (offlineCount == 1)
                        this.GalleryStatus = string.Format(Application.Current.FindResource("UploadOffline").ToString(),
                            offlineCount);
                    else if (offlineCount > 1)
                        this.GalleryStatus = string.Format(Application.Current.FindResource("UploadOfflines").ToString(),
                            offlineCount);
                    else
                        this.GalleryStatus = Application.Current.FindResource("SyncOffline").ToString();
                    continue;
                }

                #endregion

                #region 初始化全量情况

                // While the initial download is pending, a failed request shows the retry button
                // instead of the loading indicator.
                if (ShareData.IsFirstDown && this.allDownRequestFailed)
                {
                    this.SilentUserDetail = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Collapsed;
                    this.RetryVisibility = Visibility.Visible;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;
                    this.GalleryStatus = Application.Current.FindResource("AllDownFailed").ToString();
                    continue;
                }
                else if (ShareData.IsFirstDown || this.UpdataTime == 0)
                {
                    this.SilentUserDetail = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Visible;
                    this.RetryVisibility = Visibility.Collapsed;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;
                    this.GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                    continue;
                }
                #endregion

                #region 精简插队

                if (BriefingHelper.Instance.IsExecuting)
                {
                    this.SilentUserDetail = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Visible;
                    this.RetryVisibility = Visibility.Collapsed;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;
                    this.GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                    continue;
                }
                #endregion

                #region 正在上传

                // This branch also moves UpdataTime to now on every tick, so once the upload ends
                // the time shown counts from the last tick spent uploading.
                if (SyncUploadFiles.Instance.UploadStatus)
                {
                    this.SilentUserDetail = Visibility.Collapsed;
                    this.RetryVisibility = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Visible;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;

                    if (SyncUploadFiles.Instance.UploadCount > 0)
                    {
                        // Inside the count > 0 check, <= 1 means exactly 1, which selects the
                        // singular resource.
                        if (SyncUploadFiles.Instance.UploadCount <= 1)
                            GalleryStatus = string.Format(Application.Current.FindResource("UploadFile").ToString(),
                                SyncUploadFiles.Instance.UploadCount);
                        else
                            GalleryStatus = string.Format(Application.Current.FindResource("UploadFiles").ToString(),
                                SyncUploadFiles.Instance.UploadCount);
                    }
                    else
                    {
                        GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                    }
                    UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                    continue;
                }

                #endregion

                #region 端云同步中，增删改查

                // Only the Add and Synching states show the loading text here. The sync helper
                // handler stamps UpdataTime on Synced.
                if (SyncHelper.SyncStatus == SyncStatus.Add || SyncHelper.SyncStatus == SyncStatus.Synching)
                {
                    this.SilentUserDetail = Visibility.Collapsed;
                    this.RetryVisibility = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Visible;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;
                    this.GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                    continue;
                }


                //不够空间就要提示需要存储空间
                if (!SyncUploadFiles.Instance.HasEnoughSpace)
                {
                    // The space warning appears only when items with an empty FileId exist. With
                    // none, this pass falls through even though space is short.
                    var notEnoughFiles =
                        this.originalSource.Where(x => String.IsNullOrEmpty(x.FileId)).Count();
                    if (notEnoughFiles > 0)
                    {
                        this.SilentUserDetail = Visibility.Collapsed;
                        this.RetryVisibility = Visibility.Collapsed;
                        this.UploadLoadingVisible = Visibility.Collapsed;
                        this.UpdateSpaceVisibility = Visibility.Visible;
                        if (notEnoughFiles <= 1)
                            this.GalleryStatus = string.Format(
                                Application.Current.FindResource("UploadNoEnoughSpace").ToString(),
                                notEnoughFiles);
                        else
                            this.GalleryStatus = string.Format(
                                Application.Current.FindResource("UploadNoEnoughSpaces").ToString(),
                                notEnoughFiles);
                        continue;
                    }
                }


                // The user status is compared by its string form, without case, against "I". A
                // match shows the silent-user detail.
                if (ShareData.UserStatus.ToString().ToUpper().Equals("I"))
                {
                    this.SilentUserDetail = Visibility.Visible;
                    this.RetryVisibility = Visibility.Collapsed;
                    this.UploadLoadingVisible = Visibility.Collapsed;
                    this.UpdateSpaceVisibility = Visibility.Collapsed;
                    GalleryStatus = Application.Current.FindResource("SilentUser_Gallery").ToString();

                    continue;
                }


                #endregion

                #endregion

                // This point is reached only when no branch above matched, so all four flags are
                // hidden and the text reports the last sync time.
                this.UpdateSpaceVisibility = Visibility.Collapsed;
                this.UploadLoadingVisible = Visibility.Collapsed;
                this.RetryVisibility = Visibility.Collapsed;
                this.SilentUserDetail = Visibility.Collapsed;

                /***最后的*/
                DateTime syncTime = TimeHelper.ConvertStringToDateTime(UpdataTime + "");
                // Comparing long date strings tests whether the sync happened on the current
                // calendar day.
                if (DateTime.Now.ToLongDateString().Equals(syncTime.ToLongDateString()))     //当天同步
                {
                    TimeSpan ts = DateTime.Now - syncTime;
                    if (ts.TotalHours < 1)       //1小时内
                    {
                        // Example: a sync at 10:00 shows SyncSuccess until 10:00:59. At 10:05:30,
                        // 5.5 minutes truncates to 5 and uses the plural resource. Between one and
                        // two minutes, the value truncates to 1 and uses the singular one.
                        if (ts.TotalMinutes < 1)
                        {
                            this.GalleryStatus = Application.Current.FindResource("SyncSuccess").ToString();
                            continue;
                        }

                        //相对现在多少分钟
                        double minutes = ts.TotalMinutes;
                        if (Math.Truncate(minutes) <= 1)
                            this.GalleryStatus =
                                string.Format(Application.Current.FindResource("SyncInMinutes").ToString(),
                                    Math.Truncate(minutes));
                        else
                            this.GalleryStatus =
                                string.Format(Application.Current.FindResource("SyncInMinutess").ToString(),
                                    Math.Truncate(minutes));
                    }
                    else
                    {
                        // A sync on the same day but an hour or more ago is shown by its hour and
                        // minute.
                        this.GalleryStatus = string.Format(Application.Current.FindResource("SyncInHour").ToString(),
                            syncTime.ToString("HH"), syncTime.ToString("mm"));
                    }

                }
                else    //之前的时间
                {
                    string syncday = "";
                    // The date goes out as yyyyMMdd and back in, then is formatted with Chinese
                    // year, month and day markers for zh-CN, or as "MMMM d,yyyy" in en-us for any
                    // other language.
                    syncday = syncTime.ToString("yyyyMMdd");
                    if (ShareData.UserPropertiesShow.Language == "zh-CN")
                        syncday = DateTime.ParseExact(syncday, "yyyyMMdd", null)
                            .ToString("yyyy年MM月dd日", new CultureInfo("zh-cn"));
                    else
                        syncday = DateTime.ParseExact(syncday, "yyyyMMdd", null).ToString("MMMM d,yyyy",
                            new CultureInfo("en-us"));
                    this.GalleryStatus = string.Format(Application.Current.FindResource("SyncInDay").ToString(), syncday);
                }
            }
        }

        /// <summary>
        /// 卸载时注销事件并停止状态刷新
        /// </summary>
        private void Unloaded()
        {
            // These lines detach the same handler methods the view model uses for the sync,
            // upload, online, briefing and lock events. The cancel call ends RefreshSuccessStatus
            // on its next loop check.
            SyncHelper.StatusUpdate -= SyncHelper_StatusUpdate;
            SyncUploadFiles.Instance.UploadSuccess -= SyncUploadFiles_UploadSuccess;
            DataTimingCheck.OnLine -= DataTimingCheck_OnLine;
            SyncUploadFiles.Instance.CheckExistFile -= SyncUploadFiles_CheckExistFile;
            SyncUploadFiles.Instance.HasThisFile -= SyncUploadFiles_HasThisFile;
            BriefingHelper.Instance.UpdataLocalFiles -= Instance_UpdataLocalFiles;
            BriefingHelper.Instance.DeleteFile -= Instance_DeleteFile;
            LockOperation.UpdataSuccess -= LockOperation_UpdataSuccess;

            this._cancelTime.Cancel();
        }

        /// <summary>
        /// 点击刷新
        /// 实现刷新动作
        /// </summary>
        private void Retry()
        {
            // Does nothing unless the last full download failed. Clearing the flag while
            // IsFirstDown is still set moves the status from the retry prompt to the loading text.
            if (this.allDownRequestFailed)
            {
                new Thread(() =>
                {
                    LogHelper.WriteSyncLog("All Down Begin By Rety");

                    this.allDownRequestFailed = false;
                    ContinueAllDown();
                }) {IsBackground = true}.Start();
            }
        }

        private void SyncHelper_StatusUpdate(SyncStatus status)
        {


            // Only the Synced status counts as a finished sync and sets the shown sync time to
            // now.
            if (status == SyncStatus.Synced)
                UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
        }


        /// <summary>
        /// 更新相册扩展
        /// </summary>
        /// <param name="onlyGalleryFile"></param>
        private void UpdataAlbumExpand(GalleryFile onlyGalleryFile)
        {
            // Nothing changes unless the album is known and its Expand JSON holds emptyShow equal
            // to "1". In that case the value becomes "0", an empty Operation becomes "1", and the
            // whole album row is written back with INSERT OR REPLACE.
            Dictionary<string, Album> galleryAlbums = AppManager.Instance.GalleryAlbums.GetAlbums();

            if (galleryAlbums.ContainsKey(onlyGalleryFile.AlbumId))
            {
                Album album = galleryAlbums[onlyGalleryFile.AlbumId];
                if (!string.IsNullOrEmpty(album.Expand))
                {
                    Dictionary<string, string> expalbumAttribute =
                        JsonConvert.DeserializeObject<Dictionary<string, string>>(album.Expand);
                    if (expalbumAttribute != null && expalbumAttribute.ContainsKey("emptyShow") &&
                        expalbumAttribute["emptyShow"].Equals("1"))
                    {
                        expalbumAttribute["emptyShow"] = "0";
                        album.Expand = JsonConvert.SerializeObject(expalbumAttribute);
                        if (string.IsNullOrEmpty(album.Operation))
                            album.Operation = "1";
                        // The album object supplies the named @ parameters, so its property names
                        // must match AlbumId through Expand.
                        SQLiteDBHelper.Instance.FastExecuteItemAsync(
                            @"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", album, SaveManager.Instance.AlbumTrans);
                    }
                }
            }
        }

        #endregion
    }
}
