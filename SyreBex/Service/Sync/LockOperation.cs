/*
 * Groups two pieces of cloud album 1.0 sync: a version query through PCInterfaceFactory, and the
 * UpdataSuccess event. SyncHelper raises that event through OnUpdataSuccess after uploaded album
 * or file changes are accepted.
 */
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Utils.Helpers;
using System;

namespace SyreBex.Service.Sync
{
    /// <summary>
    /// 同步锁下的操作：云相册1.0的版本查询，以及持锁上传本地变更成功的通知
    /// </summary>
    public static class LockOperation
    {
        /// <summary>
        /// 持锁上传的本地变更（相册或文件）被云端接受
        /// </summary>
        public static event Action UpdataSuccess;

        /// <summary>
        /// 云相册1.0的云端版本，失败时为 null（成功与否另看 code）。isAllDown 表示为全量下载而查询（记入同步日志）
        /// </summary>
        public static QueryVersionResponse GetVersion(bool isAllDown = false)
        {
            QueryVersionResponse response = PCInterfaceFactory.Instance.HttpRequest<QueryVersionResponse>(CloudPhotoInterfaceType.QueryVersion, new { });
            if (isAllDown && response != null)
            {
                LogHelper.WriteSyncLog("All Down Cloud Version " + response.latestVersion + " code " + response.code);
            }
            return response;
        }

        /// <summary>
        /// Internal, so only this assembly raises the event; handlers run synchronously on the
        /// caller's thread.
        /// </summary>
        internal static void OnUpdataSuccess()
        {
            UpdataSuccess?.Invoke();
        }
    }
}
