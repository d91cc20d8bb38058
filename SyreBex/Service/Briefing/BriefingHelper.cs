/*
 * Forces a full download sync to rebuild the local album data and checks that it finished, and
 * relays file change lists to subscribers. BeginBriefing clears the HasDownAll mark, blocks on a
 * download sync, and succeeds only when the version row shows the download completed, then stamps
 * the briefing time. Notify raises UpdataLocalFiles for added and changed files with type 0 and 1,
 * and DeleteFile for removed ones. The Get methods expose the file threshold, interval and
 * per-process random offset to callers.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace SyreBex.Service.Briefing
{
    /// <summary>
    /// 相册精简：按全量的云端文件核对本地文件（补上缺的、更新变的、删去云端已没有的），定时或在版本变化较大时执行；
    /// 并把同步写入本地库的文件变更通知给图库
    /// </summary>
    public class BriefingHelper
    {
        private static readonly BriefingHelper instance = new BriefingHelper();

        /// <summary>
        /// 本地文件不到这个数时，与其精简不如清空重新全量下载
        /// </summary>
        private const int MinNum = 1000;

        /// <summary>
        /// 定时精简的间隔（天）
        /// </summary>
        private const int Intervals = 7;

        /// <summary>
        /// 定时精简再错开的分钟数（0-59），各客户端不同，避免同时请求
        /// </summary>
        private readonly int randomTime = new Random().Next(60);

        public static BriefingHelper Instance
        {
            get { return instance; }
        }

        public bool IsExecuting { get; private set; }

        /// <summary>
        /// 写入本地库的文件：类型 0 为新增的文件（含进入回收站的），1 为已有文件的变更
        /// </summary>
        public event Action<List<FileInfo>, int> UpdataLocalFiles;

        /// <summary>
        /// 从本地库删去的文件
        /// </summary>
        public event Action<List<FileInfo>> DeleteFile;

        public int GetMinNum()
        {
            return MinNum;
        }

        public int GetIntervals()
        {
            return Intervals;
        }

        public int GetRandomTime()
        {
            return randomTime;
        }

        /// <summary>
        /// 执行一次精简：把本地记为未全部下载，同步一轮（全量下载并核对）。成功时记下精简时间
        /// </summary>
        public BriefingResult BeginBriefing(BriefingType briefingType)
        {
            // IsExecuting is reset in the finally block, so it is cleared even when the sync or a
            // query throws; those exceptions reach the caller, wrapped in an AggregateException
            // when they come through Wait.
            IsExecuting = true;
            try
            {
                LogHelper.WriteSyncLog("Briefing Begin " + briefingType);
                // Clearing the flag first means a sync that stops early leaves HasDownAll at 0,
                // which the check below reports as Failed.
                SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE AlbumLocalVersion SET HasDownAll = 0");
                SyncHelper.Sync(SyncType.Download).Wait();
                List<AlbumLocalVersion> versions = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
                // Only the first row is checked; an empty table also counts as failure, and no
                // briefing time is written in either case.
                if (versions.Count == 0 || versions[0].HasDownAll != 1)
                {
                    return BriefingResult.Failed;
                }
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync("UPDATE AlbumLocalVersion SET BriefingTime = @BriefingTime",
                    new[] { new SQLiteParameter("@BriefingTime", TimeHelper.ConvertDateTimeToLong(DateTime.Now)) }).Wait();
                return BriefingResult.Success;
            }
            finally
            {
                IsExecuting = false;
            }
        }

        internal void Notify(List<FileInfo> adds, List<FileInfo> changes, List<FileInfo> deletes)
        {
            // Empty lists raise no event, so handlers never receive an empty batch.
            if (adds.Count > 0)
            {
                UpdataLocalFiles?.Invoke(adds, 0);
            }
            if (changes.Count > 0)
            {
                UpdataLocalFiles?.Invoke(changes, 1);
            }
            if (deletes.Count > 0)
            {
                DeleteFile?.Invoke(deletes);
            }
        }
    }
}
