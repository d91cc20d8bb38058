using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel.Sync;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// 图库的状态与数据：originalSource 是本地库 GalleryFile 的内存副本，随端云同步的通知增删改
    /// </summary>
    public partial class GalleryUserControlViewModel
    {
        /// <summary>
        /// Changed from background threads. Readers here take a ToList snapshot before querying it.
        /// </summary>
        private readonly ObservableCollectionWithLock<GalleryFile> originalSource = new ObservableCollectionWithLock<GalleryFile>();
        private readonly GalleryFileTrans galleryFileTrans = new GalleryFileTrans();
        private readonly CancellationTokenSource _cancelTime = new CancellationTokenSource();

        /// <summary>
        /// 图片和视频数变化时置位，DisplayImageAndVideoCount 据此刷新界面上的数目
        /// </summary>
        private readonly AutoResetEvent queueWaitHandle = new AutoResetEvent(false);

        private DateTime _startTime;

        /// <summary>
        /// UpdataLocalFiles 正在加载或下载
        /// </summary>
        private bool _isRuning;

        private bool allDownRequestFailed;

        /// <summary>
        /// 是否把数目刷新到界面
        /// </summary>
        private bool canRefreshSelected = true;

        private bool localDataLoaded;
        private int titleImageCount;
        private int titleVideoCount;
        private int titleImageCountUI;
        private int titleVideoCountUI;
        private long updataTime;
        private long lastBriefingTime;
        private bool isCacheEnough = true;
        private string galleryStatus;
        private Visibility silentUserDetail = Visibility.Collapsed;
        private Visibility retryVisibility = Visibility.Collapsed;
        private Visibility uploadLoadingVisible = Visibility.Collapsed;
        private Visibility updateSpaceVisibility = Visibility.Collapsed;

        /// <summary>
        /// 云相册2.0时把本插件的云端操作交给端云同步；本地已全部下载过（或为 SyncData）时先显示本地文件，
        /// 否则由 MainPlugin.Loaded 调 UpdataLocalFiles 加载并全量下载
        /// </summary>
        public GalleryUserControlViewModel(SyncMode syncMode)
        {
            RetryCommand = new RelayCommand(Retry);
            TimeLineSkipCommand = new RelayCommand<double>(TimeLineSkip);
            // Every add, remove or reset recounts the whole collection. A load of 1000 files adds
            // them one by one, so it recounts 1001 times including the Clear.
            originalSource.CollectionChanged += (sender, e) => CountImageAndVideo();
            AppManager.Instance.Gallery = this;
            // Only the exact string "v2.0" switches the operation. Calling Equals on the literal
            // gives false for a null version.
            if ("v2.0".Equals(ShareData.CloudPhotoVersion))
            {
                SyncHelper.SyncServiceOperation = new SyncServiceOperationV2();
            }

            // These static and singleton sources keep this instance reachable until the handlers
            // are removed.
            SyncHelper.StatusUpdate += SyncHelper_StatusUpdate;
            SyncUploadFiles.Instance.UploadSuccess += SyncUploadFiles_UploadSuccess;
            DataTimingCheck.OnLine += DataTimingCheck_OnLine;
            SyncUploadFiles.Instance.CheckExistFile += SyncUploadFiles_CheckExistFile;
            SyncUploadFiles.Instance.HasThisFile += SyncUploadFiles_HasThisFile;
            BriefingHelper.Instance.UpdataLocalFiles += Instance_UpdataLocalFiles;
            BriefingHelper.Instance.DeleteFile += Instance_DeleteFile;
            LockOperation.UpdataSuccess += LockOperation_UpdataSuccess;

            List<AlbumLocalVersion> versions = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            // Only the first version row is checked. No row, or HasDownAll other than 1, means a
            // full download is still needed.
            ShareData.IsFirstDown = versions.Count == 0 || versions[0].HasDownAll != 1;
            if (!ShareData.IsFirstDown || syncMode == SyncMode.SyncData)
            {
                // Task.Run keeps the database read off the calling thread.
                Task.Run(() => UpdataLocalFiles());
            }
            DisplayImageAndVideoCount();
            Task.Run(() => RefreshSuccessStatus());
        }

        /// <summary>
        /// 界面绑定的图库文件
        /// </summary>
        public ObservableCollectionWithLock<GalleryFile> OriginalSource
        {
            get { return originalSource; }
        }

        public RelayCommand RetryCommand { get; }

        /// <summary>
        /// 拖动时间轴，参数为滑块位置
        /// </summary>
        public RelayCommand<double> TimeLineSkipCommand { get; }

        /// <summary>
        /// 缓存盘空间由足够变为不足
        /// </summary>
        public event Action ShowCacheWarnning;

        /// <summary>
        /// 时间轴的最大值，滑块位置从底部算起
        /// </summary>
        public double TimeLineMaxValue { get; set; } = 100;

        public int TitleImageCountUI
        {
            get { return titleImageCountUI; }
            set { SetProperty(ref titleImageCountUI, value); }
        }

        public int TitleVideoCountUI
        {
            get { return titleVideoCountUI; }
            set { SetProperty(ref titleVideoCountUI, value); }
        }

        /// <summary>
        /// 最近同步成功的时间（毫秒时间戳），0 为还没有同步过
        /// </summary>
        public long UpdataTime
        {
            get { return updataTime; }
            set { SetProperty(ref updataTime, value); }
        }

        /// <summary>
        /// 最近精简的时间
        /// </summary>
        public long LastBriefingTime
        {
            get { return lastBriefingTime; }
            set { SetProperty(ref lastBriefingTime, value); }
        }

        public bool IsCacheEnough
        {
            get { return isCacheEnough; }
            set { SetProperty(ref isCacheEnough, value); }
        }

        /// <summary>
        /// 状态栏文字
        /// </summary>
        public string GalleryStatus
        {
            get { return galleryStatus; }
            set { SetProperty(ref galleryStatus, value); }
        }

        public Visibility SilentUserDetail
        {
            get { return silentUserDetail; }
            set { SetProperty(ref silentUserDetail, value); }
        }

        public Visibility RetryVisibility
        {
            get { return retryVisibility; }
            set { SetProperty(ref retryVisibility, value); }
        }

        public Visibility UploadLoadingVisible
        {
            get { return uploadLoadingVisible; }
            set { SetProperty(ref uploadLoadingVisible, value); }
        }

        public Visibility UpdateSpaceVisibility
        {
            get { return updateSpaceVisibility; }
            set { SetProperty(ref updateSpaceVisibility, value); }
        }

        /// <summary>
        /// 把本地库的文件载入图库；本地还没有全部下载过时接着同步一轮（全量下载），成功后重新载入
        /// </summary>
        public async Task UpdataLocalFiles()
        {
            // A call made while a load is running returns at once, without waiting for that load.
            if (_isRuning)
            {
                return;
            }
            _isRuning = true;
            try
            {
                LoadLocalFiles();
                if (ShareData.IsFirstDown)
                {
                    await SyncHelper.Sync(SyncType.Download);
                    // If IsFirstDown is still set after the sync, the full download is treated as
                    // failed.
                    if (ShareData.IsFirstDown)
                    {
                        allDownRequestFailed = true;
                    }
                    else
                    {
                        AllDownCompleted();
                    }
                }
            }
            finally
            {
                // Cleared in finally, so a throwing load or sync does not block later calls.
                _isRuning = false;
            }
        }

        /// <summary>
        /// 模块卸载
        /// </summary>
        public void Dispose()
        {
            Unloaded();
            // The global reference is cleared only if no other gallery has replaced it.
            if (AppManager.Instance.Gallery == this)
            {
                AppManager.Instance.Gallery = null;
            }
        }

        /// <summary>
        /// 日期选择的格子：图库中有照片的每一年（新的在前）一个年份标题，接着该年 1 到 12 月，有照片的月份可选，其余空白
        /// </summary>
        public List<DatePickerItem> GetDatePickerItems()
        {
            // Month names follow the UI language: Chinese for zh-CN, English for every other
            // language.
            var culture = new CultureInfo(ShareData.UserPropertiesShow.Language == "zh-CN" ? "zh-CN" : "en-US");
            // DateText is yyyyMMdd, so /100 gives yyyyMM. For example, 20230517 becomes 202305.
            // The snapshot avoids enumerating while other threads change the collection.
            List<int> months = originalSource.ToList().Select(x => x.DateText / 100).Distinct().ToList();
            var items = new List<DatePickerItem>();
            // Years run newest first. Each year adds 13 items: its title, then months 1 to 12 in
            // order.
            foreach (int year in months.Select(x => x / 100).Distinct().OrderByDescending(x => x))
            {
                items.Add(new DatePickerItem { ItemType = DatePickerItemType.YearTile, Text = year.ToString() });
                for (int month = 1; month <= 12; month++)
                {
                    // For example, year 2023 and month 5 give Date = 202305 × 100 + 1 = 20230501.
                    items.Add(months.Contains(year * 100 + month)
                        ? new DatePickerItem { ItemType = DatePickerItemType.MonthInfo, Text = new DateTime(year, month, 1).ToString("MMM", culture), Date = (year * 100 + month) * 100 + 1 }
                        : new DatePickerItem { ItemType = DatePickerItemType.Blank });
                }
            }
            return items;
        }

        /// <summary>
        /// 图库跳到所选月份（日期 yyyyMMdd）：时间轴滑块移到该月最新的文件处。图库按时间由新到旧排列，最新的在滑块顶端
        /// </summary>
        public void SkipToDate(int date)
        {
            List<GalleryFile> files = originalSource.ToList();
            // Only year and month are compared. The first match in newest-first order is the
            // newest file of that month.
            int index = files.FindIndex(x => x.DateText / 100 == date / 100);
            if (index < 0)
            {
                return;
            }
            // With 101 files and index 25, the slider goes to 100 − 25 × 100 / 100 = 75. With a
            // single file it goes to the maximum, the top.
            TimeLineSkipCommand.Execute(files.Count > 1 ? TimeLineMaxValue - index * TimeLineMaxValue / (files.Count - 1) : TimeLineMaxValue);
        }

        void IGallery.UpdateVideoPath(string uniqueId, string localPath)
        {
            // Every entry with this id is updated.
            foreach (GalleryFile file in originalSource.Where(x => x.UniqueId == uniqueId))
            {
                file.VideoDownloadLocalPath = localPath;
            }
        }

        private void LoadLocalFiles()
        {
            // Ordered newest first. The date jumps and the time line rely on this order.
            List<GalleryFile> files = SQLiteDBHelper.Instance.ExecuteReaderList(GalleryFileTrans.SelectALL + " ORDER BY CreateTime DESC", galleryFileTrans);
            // Clear and then single adds: bound views see a reset followed by one add per file.
            originalSource.Clear();
            foreach (GalleryFile file in files)
            {
                originalSource.Add(file);
            }
            // Never reset to false in this class.
            localDataLoaded = true;
        }

        private bool IsLocalDataLoaded()
        {
            return localDataLoaded;
        }

        /// <summary>
        /// 全量下载完成
        /// </summary>
        private void AllDownCompleted()
        {
            // The flag is cleared before the reload, so later VersionChanged and constructor
            // checks see the full download as done.
            ShareData.IsFirstDown = false;
            allDownRequestFailed = false;
            UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            LogHelper.WriteSyncLog("All Down Completed");
            LoadLocalFiles();
        }

        /// <summary>
        /// 云端版本是否与本地已同步到的版本不同；本地还没有全部下载过也算不同
        /// </summary>
        private bool VersionChanged(long latestVersion)
        {
            List<AlbumLocalVersion> versions = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            // These are the same tests as the constructor's IsFirstDown, plus a LatestVersion that
            // differs from the cloud's.
            return versions.Count == 0 || versions[0].HasDownAll != 1 || versions[0].LatestVersion != latestVersion;
        }

        private void CountImageAndVideo()
        {
            List<GalleryFile> files = originalSource.ToList();
            // Everything that is not Video or VideoFile counts as an image, recycled files
            // included.
            titleVideoCount = files.Count(x => x.FileType == FileType.Video || x.FileType == FileType.VideoFile);
            titleImageCount = files.Count - titleVideoCount;
            // An AutoResetEvent releases one waiter. Several sets made before it runs collapse
            // into a single refresh.
            queueWaitHandle.Set();
        }

        private void RemoveItemFromOriginalSource(GalleryFile file)
        {
            // ToList comes first, because removing from the collection while enumerating it would
            // throw.
            foreach (GalleryFile item in originalSource.Where(x => x.UniqueId == file.UniqueId).ToList())
            {
                originalSource.Remove(item);
            }
        }

        /// <summary>
        /// 通知相册列表刷新该文件所在相册的封面
        /// </summary>
        private void CallToRefreshAlbumCover(GalleryFile file, NotifyCollectionChangedAction action)
        {
            Messenger.Instance().Notify("RefreshAlbumCover", Tuple.Create(file, action));
        }

        /// <summary>
        /// 连拍：同一连拍名下的文件共用一个成员列表
        /// </summary>
        private void RefreshContinuousUniqueId(GalleryFile file)
        {
            // Files without a ContinuousName are not grouped.
            if (string.IsNullOrEmpty(file.ContinuousName))
            {
                return;
            }
            // All members share this one List instance, so they all see the same group.
            List<GalleryFile> group = originalSource.Where(x => x.ContinuousName == file.ContinuousName).ToList();
            foreach (GalleryFile item in group)
            {
                item.ContinuousItemList = group;
            }
        }

        private void SetSdsmTime(List<FileInfo> files)
        {
            foreach (FileInfo file in files)
            {
                DateTime sdsmtime;
                // TryParse uses the current culture. Entries whose time does not parse keep their
                // old Sdsmtime.
                if (DateTime.TryParse(file.sdsmtime, out sdsmtime))
                {
                    foreach (GalleryFile item in originalSource.Where(x => x.UniqueId == file.uniqueId))
                    {
                        item.Sdsmtime = sdsmtime;
                    }
                }
            }
        }

        /// <summary>
        /// 图库中还没有的文件加入图库，isRecycle 时作为回收站中的文件
        /// </summary>
        private void SyncAddItem(List<FileInfo> files, bool isRecycle)
        {
            foreach (FileInfo file in files)
            {
                // Ids already present are skipped, so a repeated notification adds nothing.
                if (originalSource.Any(x => x.UniqueId == file.uniqueId))
                {
                    continue;
                }
                GalleryFile item = SyncHelper.ToGalleryFile(file);
                // The state is set before Add, so bound views never see the file in the wrong
                // state.
                item.GalleryState = isRecycle ? GalleryState.Recycle : GalleryState.Normal;
                originalSource.Add(item);
                CallToRefreshAlbumCover(item, NotifyCollectionChangedAction.Add);
            }
        }

        /// <summary>
        /// 图库中的文件移入回收站
        /// </summary>
        private void SyncDeleteItem(IEnumerable<FileInfo> files)
        {
            foreach (FileInfo file in files.ToList())
            {
                // The file stays in originalSource and only its state changes, so the image and
                // video counts do not change.
                foreach (GalleryFile item in originalSource.Where(x => x.UniqueId == file.uniqueId))
                {
                    item.RecycleAlbumId = file.recycleAlbumId;
                    item.RecycleTime = file.recycletime;
                    item.GalleryState = GalleryState.Recycle;
                    // Remove is reported for the album cover because the file left its album,
                    // though it remains in the collection.
                    CallToRefreshAlbumCover(item, NotifyCollectionChangedAction.Remove);
                }
            }
        }

        /// <summary>
        /// 图库中文件的相册、名称、收藏和扩展信息随云端更新
        /// </summary>
        private void SyncModifyItem(IEnumerable<FileInfo> files)
        {
            foreach (FileInfo file in files.ToList())
            {
                foreach (GalleryFile item in originalSource.Where(x => x.UniqueId == file.uniqueId))
                {
                    item.AlbumId = file.albumId;
                    item.FileName = file.fileName;
                    item.IsFavorite = file.favorite;
                    item.Expand = file.expand;
                    CallToRefreshAlbumCover(item, NotifyCollectionChangedAction.Replace);
                }
            }
        }

        /// <summary>
        /// 移出回收站的文件回到原相册；图库中没有的加入图库
        /// </summary>
        private void SyncRecoverItem(IEnumerable<FileInfo> files)
        {
            var adds = new List<FileInfo>();
            foreach (FileInfo file in files.ToList())
            {
                List<GalleryFile> items = originalSource.Where(x => x.UniqueId == file.uniqueId).ToList();
                if (items.Count == 0)
                {
                    adds.Add(file);
                }
                // Only recycled entries are restored. An entry already Normal keeps its album.
                foreach (GalleryFile item in items.Where(x => x.GalleryState == GalleryState.Recycle))
                {
                    item.RecycleAlbumId = null;
                    item.RecycleTime = 0;
                    item.AlbumId = file.albumId;
                    item.GalleryState = GalleryState.Normal;
                    CallToRefreshAlbumCover(item, NotifyCollectionChangedAction.Add);
                }
            }
            // Missing files are added as Normal after the loop, and SyncAddItem's duplicate check
            // still applies.
            SyncAddItem(adds, false);
        }

        /// <summary>
        /// 端云同步从本地库删去的文件移出图库
        /// </summary>
        private void Instance_DeleteFile(List<FileInfo> files)
        {
            foreach (FileInfo file in files)
            {
                // ToList comes first, so removing does not disturb the enumeration.
                foreach (GalleryFile item in originalSource.Where(x => x.UniqueId == file.uniqueId).ToList())
                {
                    originalSource.Remove(item);
                    CallToRefreshAlbumCover(item, NotifyCollectionChangedAction.Remove);
                }
            }
        }

        /// <summary>
        /// 本地变更已上传到云端
        /// </summary>
        private void LockOperation_UpdataSuccess()
        {
            // Uses the local clock, like AllDownCompleted.
            UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
        }
    }
}
