/*
 * Wraps the cloud album 2.0 requests in one shared instance. Each call goes through
 * PCInterfaceFactory, and most return null when the factory gives no answer. The lock calls carry
 * the lock token in the x-hw-lock header. GetChangeFiles hands back a cursor so a caller can page
 * until it gets null. The release and channel-stop calls ignore their answers.
 */
using SyreBex.Model.ServiceModel.CloudPhotoV2;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;

namespace SyreBex.Service.Sync
{
    /// <summary>
    /// 云相册2.0接口：版本、相册列表、文件增量变更、同步锁、批量写操作
    /// </summary>
    public class CloudPhotoV2Helper
    {
        private static readonly CloudPhotoV2Helper instance = new CloudPhotoV2Helper();

        public static CloudPhotoV2Helper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 用户数据所在的云相册版本："v2.0"，或查询不到 2.0 时的 "v1.0"
        /// </summary>
        public string GetCutStatus()
        {
            AboutResponse about = PCInterfaceFactory.Instance.HttpRequest<AboutResponse>(CloudPhotoRequestType.About, null, "GET");
            // Only an exact "v2.0" counts. A failed request also gives "v1.0", so a network error
            // can't be told apart from a 1.0 account.
            return about != null && "v2.0".Equals(about.dataVersion) ? "v2.0" : "v1.0";
        }

        /// <summary>
        /// 云端当前的各项版本，失败时为 null。isAllDown 表示为全量下载而查询（记入同步日志）
        /// </summary>
        public CloudVersion GetAllVersion(bool isAllDown = false)
        {
            CloudVersion version = PCInterfaceFactory.Instance.HttpRequest<CloudVersion>(CloudPhotoRequestType.GetStartCursor, null, "GET");
            // Logged only when the request succeeded.
            if (isAllDown && version != null)
            {
                LogHelper.WriteSyncLog("All Down Cloud Version " + version.latestVersion);
            }
            return version;
        }

        /// <summary>
        /// 某类型的云端相册，recycled 为 true 时含已移入回收站的相册；失败时为 null
        /// </summary>
        public List<CloudAlbum> GetAlbums(string albumType, bool recycled)
        {
            // The album type is URL-encoded, and recycled becomes the literal true or false: for
            // type x and recycled false, the query is ?type=x&recycled=false.
            string query = InterfaceDescription.AlbumInterface + "?type=" + EncoderHelper.UrlEncode(albumType) + "&recycled=" + (recycled ? "true" : "false");
            AlbumListResponse response = PCInterfaceFactory.Instance.HttpRequest<AlbumListResponse>(CloudPhotoRequestType.GetAlbums, null, "GET", null, null, query);
            if (response == null)
            {
                return null;
            }
            // A successful answer without a list becomes an empty list, so null means only
            // failure.
            return response.albums ?? new List<CloudAlbum>();
        }

        /// <summary>
        /// 游标（或起始版本）之后的一页文件变更，失败时为 null。nextCursor 置为下一页的游标，没有下一页时为 null
        /// </summary>
        public List<MediaChange> GetChangeFiles(string cursor, ref string nextCursor)
        {
            string query = InterfaceDescription.ChangeListInterface + "?cursor=" + EncoderHelper.UrlEncode(cursor);
            ChangeListResponse response = PCInterfaceFactory.Instance.HttpRequest<ChangeListResponse>(CloudPhotoRequestType.GetChanges, null, "GET", null, null, query);
            if (response == null)
            {
                return null;
            }
            // On failure nextCursor keeps the caller's value; on success it is overwritten,
            // possibly with null.
            nextCursor = response.nextCursor;
            return response.changes ?? new List<MediaChange>();
        }

        /// <summary>
        /// 加锁；给出 lockToken 时为续锁。锁被其它设备持有或请求失败时为 null
        /// </summary>
        public GetV2LockResponse GetV2Lock(string lockToken = null)
        {
            // Without a token no extra header is sent, which asks for a new lock.
            Dictionary<string, string> headers = lockToken == null ? null : new Dictionary<string, string> { { "x-hw-lock", lockToken } };
            return PCInterfaceFactory.Instance.HttpRequest<GetV2LockResponse>(CloudPhotoRequestType.Lock, new { }, "POST", null, headers);
        }

        /// <summary>
        /// 释放锁
        /// </summary>
        public void DeleteV2Lock(string lockToken)
        {
            // The answer is ignored, so a failed release goes unnoticed here.
            PCInterfaceFactory.Instance.HttpRequest<object>(CloudPhotoRequestType.Lock, null, "DELETE", null, new Dictionary<string, string> { { "x-hw-lock", lockToken } });
        }

        /// <summary>
        /// 批量请求，应答按请求顺序；失败时为 null。name 为调用方，记入同步日志
        /// </summary>
        public BatchResponse Batch(BatchReuqest request, string name)
        {
            BatchResponse response = PCInterfaceFactory.Instance.HttpRequest<BatchResponse>(CloudPhotoRequestType.BatchRequest, request, "POST");
            // Logs the caller name, the number of requests and the outcome; request.batchReq must
            // be non-null.
            LogHelper.WriteSyncLog(name + " Batch " + request.batchReq.Count + (response == null ? " Failed" : " Done"));
            return response;
        }

        /// <summary>
        /// 关闭云相册的变更通知通道（退出时调用）
        /// </summary>
        public void ChanncelStop()
        {
            // Sends an empty JSON object and ignores the answer.
            PCInterfaceFactory.Instance.HttpRequest<object>(CloudPhotoRequestType.ChannelStop, new { }, "POST");
        }
    }
}
