/*
 * Runs cloud album sync rounds one at a time on pool threads and offers the same lock to other
 * writers. Sync chains each round onto the task in last and merges requests while one is still
 * queued. RunSync takes lockSemaphore and obtains the cloud lock, keeping it alive with a timer.
 * It then uploads album operations and modified files, downloads cloud changes and releases the
 * lock. Lock and ReleaseLock take the same semaphore, and StopSync sets exit and waits for the
 * tail of the chain.
 */
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Service.Briefing;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.Sync
{
    /// <summary>
    /// 相册端云同步。同步一轮一轮依次执行：每轮在云端同步锁下先上传本地的相册变更（AlbumLocalOperation）
    /// 和文件修改（GalleryState 为 Modify 的文件），再把云端的相册和文件变更写入本地库（Album、GalleryFile、
    /// AlbumLocalVersion）。本地还没有全部下载过时（HasDownAll 不为 1）从版本 0 全量下载并核对本地文件。
    /// 云端操作由相册插件按云相册版本给出（SyncServiceOperation）。
    /// </summary>
    public static class SyncHelper
    {
        private static readonly object queueLock = new object();

        /// <summary>
        /// 同步与其它持锁的写操作（Lock / ReleaseLock）互斥
        /// </summary>
        private static readonly SemaphoreSlim lockSemaphore = new SemaphoreSlim(1, 1);

        private static readonly GalleryFileTrans galleryFileTrans = new GalleryFileTrans();

        /// <summary>
        /// Tail of the round chain, guarded by queueLock. It starts completed, so the first round
        /// begins at once.
        /// </summary>
        private static Task last = Task.FromResult(0);
        /// <summary>
        /// A round queued but not yet started, or null. The round clears it as it starts, so a Sync
        /// call made while a round runs queues a fresh one.
        /// </summary>
        private static Task pending;
        /// <summary>
        /// Set by StopSync. RunSync tests it before starting and passes it by reference to GetLock.
        /// </summary>
        private static bool exit;

        /// <summary>
        /// 当前云相册版本的云端操作，相册插件加载时设置；为 null 时不同步
        /// </summary>
        public static ISyncServiceOperation SyncServiceOperation { get; set; }

        public static SyncStatus SyncStatus { get; private set; } = SyncStatus.Synced;

        /// <summary>
        /// 同步状态变化：排队(Add)、同步中(Synching)、同步成功(Synced)。同步失败时状态回到 Synced 但不通知
        /// </summary>
        public static event Action<SyncStatus> StatusUpdate;

        /// <summary>
        /// 排一轮同步，在前一轮结束后执行。已有一轮在排队时不再另排，返回那一轮
        /// </summary>
        public static Task Sync(SyncType syncType)
        {
            lock (queueLock)
            {
                // Example: round A runs and Sync(x) queues B. A following Sync(y) finds B pending
                // and returns it, so B runs once with x and y is dropped.
                if (pending == null)
                {
                    SetStatus(SyncStatus.Add);
                    // ContinueWith runs after the previous round whatever its outcome. Clearing
                    // pending under queueLock before RunSync lets requests made during this round
                    // chain after it.
                    pending = last = last.ContinueWith(t =>
                    {
                        lock (queueLock)
                        {
                            pending = null;
                        }
                        RunSync(syncType);
                    }, TaskScheduler.Default);
                }
                return pending;
            }
        }

        /// <summary>
        /// 为其它写操作加云端同步锁，锁令牌放在 ShareData.LockToken；期间不同步。之后须调用 ReleaseLock
        /// </summary>
        public static void Lock()
        {
            // Blocks while a round or another Lock holder has the semaphore. The semaphore stays
            // taken even when no cloud lock is obtained, so ReleaseLock is needed in every case.
            lockSemaphore.Wait();
            ISyncServiceOperation operation = SyncServiceOperation;
            GetLockResponse lockResponse = operation == null ? null : operation.GetLock(ref exit);
            ShareData.LockToken = lockResponse == null ? null : lockResponse.syncLockToken;
        }

        /// <summary>
        /// 释放 Lock 加的锁
        /// </summary>
        public static async Task ReleaseLock()
        {
            string token = ShareData.LockToken;
            // Cleared before the cloud call, so readers of ShareData.LockToken meanwhile see no
            // lock.
            ShareData.LockToken = null;
            ISyncServiceOperation operation = SyncServiceOperation;
            if (token != null && operation != null)
            {
                await Task.Run(() => operation.ReleaseLock(token));
            }
            // Released even without a token, matching Lock. With a capacity of one, a call without
            // a prior Lock throws SemaphoreFullException.
            lockSemaphore.Release();
        }

        /// <summary>
        /// 退出时停止同步：不再开始新的一轮，等正在进行的一轮结束
        /// </summary>
        public static async Task StopSync()
        {
            // Set before reading last, so a round that starts later skips its work.
            exit = true;
            Task running;
            lock (queueLock)
            {
                running = last;
            }
            // Awaits only the tail read above; a round queued afterwards returns at once because
            // exit is set.
            await running;
        }

        /// <summary>
        /// 云端文件信息转为本地图库文件：在回收站的为 Recycle，其它为 Normal
        /// </summary>
        public static GalleryFile ToGalleryFile(FileInfo file)
        {
            int fileType;
            // A fileType that is not a number leaves 0 and maps to FileType value 0.
            int.TryParse(file.fileType, out fileType);
            // Metadata is stored as compact JSON text, null when absent. Local paths are not set
            // here; DownloadFiles copies them from the existing row.
            return new GalleryFile()
            {
                UniqueId = file.uniqueId,
                FileId = file.fileId,
                AlbumId = file.albumId,
                FileName = file.fileName,
                FileType = (FileType)fileType,
                Hash = file.hash,
                Size = file.size,
                CreateTime = file.createTime,
                ThumbFileId = file.thumbFileId,
                LcdFileId = file.lcdFileId,
                VideoThumbId = file.videoThumbId,
                RecycleAlbumId = file.recycleAlbumId,
                RecycleTime = file.recycletime,
                Expand = file.expand,
                IsFavorite = file.favorite,
                PictureMetadata = file.pictureMetadata == null ? null : JsonConvert.SerializeObject(file.pictureMetadata),
                VideoMetadata = file.videoMetadata == null ? null : file.videoMetadata.ToString(Formatting.None),
                GalleryState = string.IsNullOrEmpty(file.recycleAlbumId) ? GalleryState.Normal : GalleryState.Recycle
            };
        }

        private static void SetStatus(SyncStatus status)
        {
            SyncStatus = status;
            // Handlers run on the calling thread: the Sync caller for Add, the pool thread for the
            // others.
            StatusUpdate?.Invoke(status);
        }

        private static void RunSync(SyncType syncType)
        {
            ISyncServiceOperation operation = SyncServiceOperation;
            // A skipped round, including one skipped because IsLimiting is true, returns to Synced
            // without an event after Add was announced.
            if (operation == null || exit || operation.IsLimiting())
            {
                SyncStatus = SyncStatus.Synced;
                return;
            }
            SetStatus(SyncStatus.Synching);
            bool success = false;
            lockSemaphore.Wait();
            try
            {
                GetLockResponse lockResponse = operation.GetLock(ref exit);
                if (lockResponse == null)
                {
                    LogHelper.WriteSyncLog("Sync " + syncType + " Get Lock Failed");
                    // The finally block still releases the semaphore and resets the status
                    // silently.
                    return;
                }
                string token = lockResponse.syncLockToken;
                // 锁在 interval 秒后过期，每过一半时间续一次
                int keepPeriod = lockResponse.interval > 0 ? lockResponse.interval * 500 : Timeout.Infinite;
                // Timer callbacks run on pool threads alongside the round. The timer is disposed
                // after ReleaseLock, when the using block ends.
                using (new Timer(state => operation.KeepLock(token), null, keepPeriod, keepPeriod))
                {
                    try
                    {
                        // The single & runs UploadFiles even when UploadAlbums failed. Download is
                        // called before uploaded is read, so it runs whatever the upload result.
                        // The round succeeds only when all three succeed.
                        bool uploaded = UploadAlbums(operation, token) & UploadFiles(operation, token);
                        success = Download(operation, lockResponse) && uploaded;
                    }
                    finally
                    {
                        // Also reached when uploading or downloading throws; the exception then
                        // goes to the outer catch and is logged.
                        operation.ReleaseLock(token);
                    }
                }
                LogHelper.WriteSyncLog("Sync " + syncType + (success ? " Success" : " Failed"));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            finally
            {
                lockSemaphore.Release();
                if (success)
                {
                    SetStatus(SyncStatus.Synced);
                }
                else
                {
                    SyncStatus = SyncStatus.Synced;
                }
            }
        }

        /// <summary>
        /// 上传本地的相册变更，Operation "0" 新建、"1" 修改、"2" 删除。云端给出结果（成功或拒绝）的变更从
        /// AlbumLocalOperation 中删去，请求失败的留到下一轮
        /// </summary>
        private static bool UploadAlbums(ISyncServiceOperation operation, string token)
        {
            // The constants 0 and '' fill the last two columns, so each row has the shape
            // AlbumTrans reads.
            List<Album> rows = SQLiteDBHelper.Instance.ExecuteReaderList(
                "SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType, Operation, 0, '' FROM AlbumLocalOperation", SaveManager.Instance.AlbumTrans);
            bool success = true;
            bool uploaded = false;
            // At least 1, since a limit of 0 would never advance i. Example: a limit of 50 with
            // 120 creates gives batches of 50, 50 and 20.
            int limit = Math.Max(1, operation.GetAlbumLimit());
            // Creates go first, then modifications, then deletions. Rows with any other Operation
            // value are neither sent nor removed.
            foreach (string operationType in new[] { "0", "1", "2" })
            {
                List<Album> albums = rows.Where(x => x.Operation == operationType).ToList();
                for (int i = 0; i < albums.Count; i += limit)
                {
                    List<Album> part = albums.Skip(i).Take(limit).ToList();
                    List<AlbumInfo> infos = part.Select(x => new AlbumInfo()
                    {
                        albumId = x.AlbumId,
                        albumName = x.AlbumName,
                        albumType = x.AlbumType,
                        createTime = x.CreateTime,
                        lpath = x.Lpath
                    }).ToList();
                    UploadAlbumsResponse response = operationType == "0" ? operation.UploadCreateAlbum(infos, token)
                        : operationType == "1" ? operation.UploadModifyAlbum(infos, token)
                        : operation.UploadDeleteAlbum(infos.Select(x => x.albumId).ToArray(), token);
                    // The batch stays in AlbumLocalOperation, and the next batch is still tried.
                    if (response == null)
                    {
                        success = false;
                        continue;
                    }
                    foreach (AlbumFailRet fail in response.failList ?? new List<AlbumFailRet>())
                    {
                        LogHelper.WriteSyncLog("Album " + operationType + " Refused " + fail.albumId + " " + fail.errCode + " " + fail.errMsg);
                    }
                    // Every album of the batch is removed, refused ones included. Each delete
                    // matches both id and Operation, so a different pending change for the same
                    // album stays. Wait finishes the deletions before the next batch.
                    foreach (Album album in part)
                    {
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalOperation WHERE AlbumId = @AlbumId AND Operation = @Operation",
                            new[] { new SQLiteParameter("@AlbumId", album.AlbumId), new SQLiteParameter("@Operation", operationType) }).Wait();
                    }
                    // Only a non-empty success list counts, so a batch that was only refused
                    // raises no event; the event fires at most once per call.
                    uploaded |= response.successList != null && response.successList.Length > 0;
                }
            }
            if (uploaded)
            {
                LockOperation.OnUpdataSuccess();
            }
            return success;
        }

        /// <summary>
        /// 上传本地修改过的文件（GalleryState 为 Modify）。云端给出结果的文件回到 Normal，请求失败的留到下一轮
        /// </summary>
        private static bool UploadFiles(ISyncServiceOperation operation, string token)
        {
            List<GalleryFile> files = SQLiteDBHelper.Instance.ExecuteReaderList(
                GalleryFileTrans.SelectALL + " WHERE GalleryState = @GalleryState", galleryFileTrans,
                new[] { new SQLiteParameter("@GalleryState", (int)GalleryState.Modify) });
            bool success = true;
            bool uploaded = false;
            int limit = Math.Max(1, operation.GetFileLimit());
            for (int i = 0; i < files.Count; i += limit)
            {
                List<GalleryFile> part = files.Skip(i).Take(limit).ToList();
                // Only these fields are sent; the cloud file id and metadata are not.
                UpdataFilesResponse response = operation.UploadModifyFile(part.Select(x => new FileInfo()
                {
                    uniqueId = x.UniqueId,
                    albumId = x.AlbumId,
                    fileName = x.FileName,
                    favorite = x.IsFavorite,
                    recycleAlbumId = x.RecycleAlbumId,
                    expand = x.Expand
                }).ToList(), token);
                if (response == null)
                {
                    success = false;
                    continue;
                }
                foreach (FailRet fail in response.failList ?? new List<FailRet>())
                {
                    LogHelper.WriteSyncLog("File Modify Refused " + fail.uniqueId + " " + fail.errCode + " " + fail.errMsg);
                }
                foreach (GalleryFile file in part)
                {
                    // A file still in a recycle album goes back to Recycle, not Normal. Every file
                    // in the batch is reset, refused ones included.
                    file.GalleryState = string.IsNullOrEmpty(file.RecycleAlbumId) ? GalleryState.Normal : GalleryState.Recycle;
                }
                // Writes the batch back through InsertSQL and waits before the next batch.
                SQLiteDBHelper.Instance.FastExecuteListAsync(GalleryFileTrans.InsertSQL, part, galleryFileTrans).Wait();
                uploaded |= response.successList != null && response.successList.Count > 0;
            }
            if (uploaded)
            {
                LockOperation.OnUpdataSuccess();
            }
            return success;
        }

        /// <summary>
        /// 按加锁时的云端版本下载：相册版本变了重取相册列表；文件从本地版本起增量下载，本地还没有全部下载过时
        /// 从版本 0 全量下载，并删去云端已没有的本地文件。成功后本地版本记为加锁时的云端版本
        /// </summary>
        private static bool Download(ISyncServiceOperation operation, GetLockResponse cloud)
        {
            List<AlbumLocalVersion> versions = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            // With an empty table a fresh row is used: TempVersion -1 and the current
            // ShareData.CloudPhotoVersion.
            AlbumLocalVersion local = versions.FirstOrDefault() ?? new AlbumLocalVersion() { TempVersion = -1, CloudPhotoVersion = ShareData.CloudPhotoVersion };
            // No row, or any HasDownAll value other than 1, forces a full download.
            bool allDown = versions.Count == 0 || local.HasDownAll != 1;

            if (allDown || local.AlbumVersion != cloud.albumVersion || local.AlbumListVersion != cloud.albumListVersion)
            {
                List<AlbumInfo> albums = operation.GetCloudAlbums();
                if (albums == null)
                {
                    // Returning before the version row is written keeps the old versions, so the
                    // next round tries again.
                    return false;
                }
                // The album table is replaced whole, not merged.
                SQLiteDBHelper.Instance.ExecuteNonQuery(AlbumTrans.DeleteAll);
                SQLiteDBHelper.Instance.FastExecuteListAsync(AlbumTrans.InsertSQL, albums.Select(x => new Album()
                {
                    AlbumId = x.albumId,
                    AlbumName = x.albumName,
                    CreateTime = x.createTime,
                    Lpath = x.lpath,
                    AlbumType = x.albumType,
                    Expand = x.expand
                }), SaveManager.Instance.AlbumTrans).Wait();
            }

            if (allDown || local.LatestVersion != cloud.latestVersion)
            {
                // Example: local LatestVersion 40 and cloud 45 reads the changes after 40; a full
                // download reads from 0.
                if (!DownloadFiles(operation, allDown ? 0 : local.LatestVersion, allDown))
                {
                    return false;
                }
            }

            // The stored versions are those in the lock response, taken before downloading.
            local.AlbumVersion = cloud.albumVersion;
            local.AlbumListVersion = cloud.albumListVersion;
            local.LatestVersion = cloud.latestVersion;
            local.HasDownAll = 1;
            local.UpdateTime = TimeHelper.GetTimeStamp(DateTime.Now);
            // The table holds one row: it is emptied, then the updated row is inserted.
            SQLiteDBHelper.Instance.ExecuteNonQuery("DELETE FROM AlbumLocalVersion");
            SQLiteDBHelper.Instance.FastExecuteItemAsync(AlbumLocalVersionTrans.InsertSQL, local, SaveManager.Instance.AlbumLocalVersionTrans).Wait();
            ShareData.IsFirstDown = false;
            return true;
        }

        /// <summary>
        /// 逐页取 fromVersion 之后的文件变更写入 GalleryFile，再通知图库。全量（allDown）时另删去本地有云端 id
        /// 而云端已没有的文件
        /// </summary>
        private static bool DownloadFiles(ISyncServiceOperation operation, long fromVersion, bool allDown)
        {
            // Keyed by UniqueId; ToDictionary throws ArgumentException if two local rows share
            // one.
            Dictionary<string, GalleryFile> locals = SQLiteDBHelper.Instance.ExecuteReaderList(GalleryFileTrans.SelectALL, galleryFileTrans)
                .ToDictionary(x => x.UniqueId);
            var adds = new List<FileInfo>();
            var changes = new List<FileInfo>();
            var deletes = new List<FileInfo>();
            // Ids seen as present in the cloud during this pass; used only for pruning after a
            // full download.
            var cloudIds = new HashSet<string>();
            // Null asks for the first page; the loop ends when the operation hands back a null
            // cursor.
            string cursor = null;
            do
            {
                List<FileInfo> files = null;
                if (!operation.GetCloudIncrementFiles(fromVersion, null, ref cursor, ref files))
                {
                    // Pages already written stay in GalleryFile, BriefingHelper is not notified,
                    // and the versions are not advanced, so the next round reads again from the
                    // same version.
                    return false;
                }
                var rows = new List<GalleryFile>();
                foreach (FileInfo file in files)
                {
                    if (file.otype == "2")
                    {
                        // A later page may delete an id that an earlier page added, so the id
                        // leaves cloudIds too.
                        cloudIds.Remove(file.uniqueId);
                        // Only files that existed locally are deleted and reported; a delete for
                        // an unknown id is skipped.
                        if (locals.Remove(file.uniqueId))
                        {
                            deletes.Add(file);
                            SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM GalleryFile WHERE UniqueId = @UniqueId",
                                new[] { new SQLiteParameter("@UniqueId", file.uniqueId) }).Wait();
                        }
                        continue;
                    }
                    GalleryFile row = ToGalleryFile(file);
                    GalleryFile old;
                    if (locals.TryGetValue(file.uniqueId, out old))
                    {
                        // 只在本地的内容保留
                        row.LocalPath = old.LocalPath;
                        row.VideoDownloadLocalPath = old.VideoDownloadLocalPath;
                    }
                    // The dictionary now holds the new row, so a later page changing the same file
                    // carries the local paths again.
                    locals[file.uniqueId] = row;
                    cloudIds.Add(file.uniqueId);
                    // otype "0" counts as an add; any other value except "2" counts as a change.
                    rows.Add(row);
                    (file.otype == "0" ? adds : changes).Add(file);
                }
                SQLiteDBHelper.Instance.FastExecuteListAsync(GalleryFileTrans.InsertSQL, rows, galleryFileTrans).Wait();
            }
            while (cursor != null);

            if (allDown)
            {
                // Example: a local row with a FileId that no page listed is deleted, while a row
                // with an empty FileId is kept.
                foreach (GalleryFile gone in locals.Values.Where(x => !string.IsNullOrEmpty(x.FileId) && !cloudIds.Contains(x.UniqueId)).ToList())
                {
                    deletes.Add(new FileInfo() { uniqueId = gone.UniqueId, otype = "2" });
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM GalleryFile WHERE UniqueId = @UniqueId",
                        new[] { new SQLiteParameter("@UniqueId", gone.UniqueId) }).Wait();
                }
            }
            // One notification after all pages, with the adds, changes and deletes gathered over
            // the whole pass.
            BriefingHelper.Instance.Notify(adds, changes, deletes);
            return true;
        }
    }
}
