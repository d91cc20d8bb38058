/*
 * Wraps CloudPhotoV2Helper to serve the sync engine's ISyncServiceOperation calls. It reads cloud
 * albums, the change feed and versions, takes, renews and releases the sync lock, and pushes album
 * and media creates, updates and deletes. Each upload method turns its inputs into one Batch call
 * of sub-requests that share one header dictionary built by GetHeader. It then pairs the i-th
 * result with the i-th input to split successes from failures and reduces them to code 0 (all
 * succeeded), 1 (none) or 31 (some). The token that GetLock returns is the value the uploads put
 * in their lock header, and the value KeepLock and ReleaseLock take.
 */
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.ServiceModel.CloudPhotoV2;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Sync;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using FileInfo = SyreBex.Model.ServiceModel.FileInfo;

namespace SyreBex.Gallery.ViewModel.Sync
{
    /// <summary>
    /// Holds no per-call state apart from the limits and retry count set when it is constructed, so
    /// one instance can serve a whole sync run.
    /// </summary>
    class SyncServiceOperationV2 : Interface.ISyncServiceOperation
    {
        /// <summary>
        /// Returns true while fewer than LimitingSleepTime seconds have passed since LimitedTime.
        /// For example, 30 seconds after LimitedTime with a sleep time of 60, 30 &lt; 60 gives
        /// true. At 60 seconds or later it gives false. A LimitedTime in the future makes the
        /// difference negative, so it also gives true.
        /// </summary>
        public bool IsLimiting()
        {
            if ((DateTime.Now - Global.ShareData.LimitedTime).TotalSeconds < Global.ShareData.LimitingSleepTime)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the value of Global.ShareData.BatchLimit copied when this instance was created.
        /// A later change to BatchLimit is not seen here.
        /// </summary>
        public int GetAlbumLimit()
        {
            return _albumLimit;
        }

        /// <summary>
        /// Returns null when the helper returns null, so callers can tell a failed read from an
        /// empty album list.
        /// </summary>
        public List<AlbumInfo> GetCloudAlbums()
        {
            List<AlbumInfo> albums = new List<AlbumInfo>();

            var cloudAlbums = CloudPhotoV2Helper.Instance.GetAlbums("0", false);
            if (cloudAlbums == null)
                return null;
            foreach (var album in cloudAlbums)
            {
                albums.Add(new AlbumInfo()
                {
                    albumId = album.id,
                    albumName = album.albumName,
                    albumType = album.type.ToString(),
                    createTime = SyreBex.Utils.Helpers.TimeHelper.ConvertDateTimeToLong(DateTime.Parse(album.createdTime)),
                    expand = album.properties,
                    lpath = album.localPath
                });
            }

            // Appends the local gallery album with the fixed id default-album-3, if there is one.
            // Only its id, name, type and create time are copied, so expand and lpath stay unset
            // for that entry.
            var recycleAlbum = Global.AppManager.Instance.GalleryAlbums.GetAlbums().Values.ToList().Find(x => x.AlbumId == "default-album-3");
            if (recycleAlbum != null)
                albums.Add(new AlbumInfo()
                {
                    albumId = recycleAlbum.AlbumId,
                    albumName = recycleAlbum.AlbumName,
                    albumType = recycleAlbum.AlbumType,
                    createTime = recycleAlbum.CreateTime
                });

            LogHelper.WriteSyncLog("Get Cloud Albums Success");
            return albums;
        }

        /// <summary>
        /// When album ids are passed, returns true at once and leaves cursor and changeFiles
        /// untouched. Otherwise it reads one page of the change feed and returns false only when
        /// that read yields null. On a false return changeFiles has already been replaced by an
        /// empty list.
        /// </summary>
        public bool GetCloudIncrementFiles(long lastVersion, string[] albums, ref string cursor, ref List<FileInfo> changeFiles)
        {
            if (albums != null)
                return true;
            changeFiles = new List<FileInfo>();

            // On the first call the cursor is null, so the feed starts from lastVersion as text.
            // The helper writes the next cursor back through ref, and later calls pass that cursor
            // instead.
            var changes = CloudPhotoV2Helper.Instance.GetChangeFiles(cursor == null ? lastVersion.ToString() : cursor, ref cursor);
            if (changes == null)
                return false;
            foreach (var item in changes)
            {
                // otype is "2" for a deleted item. It is "0" for a live item whose media id
                // matches no UniqueId in the local original source, and "1" for one that does
                // match. For example, a live item with id m1 that has no local match gets "0".
                var otype = "1";
                if (item.deleted)
                {
                    otype = "2";
                }
                else if (!Global.AppManager.Instance.Gallery.GetOriginalSource().ToList().Exists(x => item.media.id.Equals(x.UniqueId)))
                {
                    otype = "0";
                }
                else
                {
                    otype = "1";
                }

                if (item.deleted)
                {
                    // A deletion carries only mediaId and otype. item.media is not read on this
                    // path.
                    changeFiles.Add(new FileInfo()
                    {
                        uniqueId = item.mediaId,
                        otype = otype
                    });
                }
                else
                {
                    changeFiles.Add(new FileInfo()
                    {
                        albumId = item.media.albumId,
                        createTime = SyreBex.Utils.Helpers.TimeHelper.ConvertDateTimeToLong(DateTime.Parse(item.media.createdTime)),
                        favorite = item.media.favorite,
                        fileId = item.media.id,
                        fileName = item.media.fileName,
                        hash = item.media.hashId,
                        lcdFileId = item.media.thumbnaiDownladLink,
                        recycleAlbumId = item.media.recycled ? "default-album-3" : null,
                        recycletime = item.media.recycledTime == null ? 0 : SyreBex.Utils.Helpers.TimeHelper.ConvertDateTimeToLong(DateTime.Parse(item.media.recycledTime)),
                        thumbFileId = item.media.smallThumbnaiDownloadLink,
                        uniqueId = item.media.id,
                        videoThumbId = item.media.videoMetadata == null ? null : item.media.videoMetadata.ToString(),
                        size = item.media.size,
                        expand = item.media.properties,
                        otype = otype,
                        deviceId = item.device,
                        sdsmtime = item.media.editedTime,
                        pictureMetadata = item.media.pictureMetadata,
                        videoMetadata = item.media.videoMetadata,
                        fileType = item.media.fileType.ToString(),
                        statusV2 = item.media.status
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null when the helper gives no versions. Otherwise latestVersion is converted
        /// from text with long.Parse, which throws on text that is not a number.
        /// </summary>
        public QueryVersionResponse GetCloudVersion()
        {
            var cloudVersion = CloudPhotoV2Helper.Instance.GetAllVersion(false);
            if (cloudVersion == null)
                return null;

            LogHelper.WriteSyncLog("Get CloudVersion Success");
            return new QueryVersionResponse()
            {
                albumVersion = cloudVersion.albumVersion,
                albumListVersion = cloudVersion.albumListVersion,
                latestVersion = long.Parse(cloudVersion.latestVersion),
                clearVersion = cloudVersion.clearVersion
            };
        }

        public int GetFileLimit()
        {
            return _fileLimit;
        }

        /// <summary>
        /// Runs at most _getLockRetry rounds. Each round asks for both the lock and the versions
        /// and stops after the first round in which both arrive. With three failed rounds and no
        /// exit, the call takes about 30 seconds, because a failed round waits even when it is the
        /// last.
        /// </summary>
        public GetLockResponse GetLock(ref bool exit)
        {
            int i = 0;
            GetV2LockResponse lockResponse = null;
            CloudVersion version = null;

            // The exit flag is read through ref, so a value the caller sets while this loop runs
            // stops both the wait and any further rounds.
            do
            {
                lockResponse = CloudPhotoV2Helper.Instance.GetV2Lock();
                version = CloudPhotoV2Helper.Instance.GetAllVersion(false);
                // After a failed round, wait up to 10 seconds. The exit flag is polled every
                // millisecond, so a cancel stops the wait at once. A lock taken without the
                // versions is released first.
                if (lockResponse == null || version == null)
                {
                    if (lockResponse != null)
                    {
                        ReleaseLock(lockResponse.xhwlock);
                        lockResponse = null;
                    }
                    var begin = DateTime.Now;
                    while ((DateTime.Now - begin).TotalSeconds < 10)
                    {
                        if (exit)
                            break;
                        System.Threading.Thread.Sleep(1);
                    }
                }
                i++;

                if (lockResponse != null && version != null)
                    break;
            }
            while (!exit && i < _getLockRetry);

            // A lock taken without the versions was released above, so a missing lock or missing
            // versions yield null.
            if (lockResponse == null)
                return null;

            LogHelper.WriteSyncLog("Get Lock Success");
            // The result combines the lock token and interval with the versions read in the same
            // round, so all of them come from one moment.
            return new GetLockResponse()
            {
                syncLockToken = lockResponse.xhwlock,
                interval = lockResponse.lockInterval,
                albumVersion = version.albumVersion,
                albumListVersion = version.albumListVersion,
                latestVersion = long.Parse(version.latestVersion)
            };
        }

        /// <summary>
        /// Renews the lock by calling GetV2Lock with the token held now, and returns only the new
        /// interval. Returns null when the renewal yields nothing.
        /// </summary>
        public KeepLockResponse KeepLock(string token)
        {
            var response = CloudPhotoV2Helper.Instance.GetV2Lock(token);
            if (response == null)
                return null;

            return new KeepLockResponse()
            {
                interval = response.lockInterval
            };
        }

        /// <summary>
        /// Whatever DeleteV2Lock does, this returns an empty response, so a caller cannot tell from
        /// it whether the release worked.
        /// </summary>
        public ReleaseLockResponse ReleaseLock(string token)
        {
            CloudPhotoV2Helper.Instance.DeleteV2Lock(token);
            return new ReleaseLockResponse();
        }

        /// <summary>
        /// Sends one POST sub-request per album in a single batch. Returns null when the batch or
        /// its result list is null or empty.
        /// </summary>
        public UploadAlbumsResponse UploadCreateAlbum(List<AlbumInfo> createdAlbums, string token)
        {
            List<RequestBody> requestBodys = new List<RequestBody>();

            // All sub-requests share this one header dictionary, so the whole batch carries one
            // trace id.
            var header = GetHeader(token, CloudPhotoV2InterfaceType.AlbumCreate);
            foreach (var album in createdAlbums)
            {
                requestBodys.Add(new RequestBody()
                {
                    httpBody = JsonConvert.DeserializeObject<Dictionary<string, object>>(new AlbumCreateRequest(album).ToString()),
                    httpHeader = header,
                    httpMethod = "post",
                    url = "/cloudPhoto/v1/albums"
                });
            }
            var batchResponse = CloudPhotoV2Helper.Instance.Batch(new BatchReuqest() { batchReq = requestBodys }, "UploadCreateAlbum");
            if (batchResponse == null || batchResponse.batchRes == null || batchResponse.batchRes.Count == 0)
                return null;

            var sucessList = new List<string>();
            var failList = new List<SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet>();
            // Pairs each result with the input at the same index. This needs the batch to return
            // results in request order, and it throws if more results than inputs come back.
            for (int i = 0; i < batchResponse.batchRes.Count; i++)
            {
                var album = createdAlbums[i];
                var jsonText = JsonConvert.SerializeObject(batchResponse.batchRes[i].httpBody);
                // Only the first character of httpCode is checked, so any 2xx code counts as
                // success. An empty httpCode would make Substring throw.
                if (batchResponse.batchRes[i].httpCode.Substring(0, 1).Equals("2"))
                {
                    sucessList.Add(album.albumId);
                }
                else
                {
                    // The result body is turned back into JSON text above so it can be read as a
                    // CloudPhotoErrorDescription. Only the first errorDetail supplies the code and
                    // message. When no detail exists, the failure is recorded with just the album
                    // id.
                    var errorDescription = JsonConvert.DeserializeObject<CloudPhotoErrorDescription>(jsonText);
                    var failRet = new SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet();
                    failRet.albumId = album.albumId;
                    if (errorDescription != null && errorDescription.error != null && errorDescription.error.errorDetail != null && errorDescription.error.errorDetail.Count > 0)
                    {
                        failRet.errCode = ConvertAlbumErrorCode(errorDescription.error.errorDetail[0].errorCode);
                        failRet.errMsg = errorDescription.error.errorDetail[0].description;
                    }
                    failList.Add(failRet);
                }
            }
            return SetUploadAlbumsResponse(sucessList, failList, batchResponse);
        }

        /// <summary>
        /// Sends one DELETE sub-request per album id. Results are split with the same rules as
        /// UploadCreateAlbum.
        /// </summary>
        public UploadAlbumsResponse UploadDeleteAlbum(string[] deletedAlbums, string token)
        {
            List<RequestBody> requestBodys = new List<RequestBody>();

            var header = GetHeader(token, CloudPhotoV2InterfaceType.AlbumDelete);
            // Added to the shared header, so every delete in this batch carries the same
            // delete-mode value.
            header.Add("x-hw-delete-mode", new List<string>() { "recycle" });
            foreach (var album in deletedAlbums)
            {
                requestBodys.Add(new RequestBody()
                {
                    httpHeader = header,
                    httpMethod = "delete",
                    url = "/cloudPhoto/v1/albums/" + album
                });
            }
            var batchResponse = CloudPhotoV2Helper.Instance.Batch(new BatchReuqest() { batchReq = requestBodys }, "UploadDeleteAlbum");
            if (batchResponse == null || batchResponse.batchRes == null || batchResponse.batchRes.Count == 0)
                return null;

            var sucessList = new List<string>();
            var failList = new List<SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet>();
            for (int i = 0; i < batchResponse.batchRes.Count; i++)
            {
                var album = deletedAlbums[i];
                var jsonText = JsonConvert.SerializeObject(batchResponse.batchRes[i].httpBody);
                if (batchResponse.batchRes[i].httpCode.Substring(0, 1).Equals("2"))
                {
                    sucessList.Add(album);
                }
                else
                {
                    var errorDescription = JsonConvert.DeserializeObject<CloudPhotoErrorDescription>(jsonText);
                    var failRet = new SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet();
                    failRet.albumId = album;
                    if (errorDescription != null && errorDescription.error != null && errorDescription.error.errorDetail != null && errorDescription.error.errorDetail.Count > 0)
                    {
                        failRet.errCode = ConvertAlbumErrorCode(errorDescription.error.errorDetail[0].errorCode);
                        failRet.errMsg = errorDescription.error.errorDetail[0].description;
                    }
                    failList.Add(failRet);
                }
            }
            return SetUploadAlbumsResponse(sucessList, failList, batchResponse);
        }

        /// <summary>
        /// Sends one DELETE sub-request per file and keys each result by that file's uniqueId.
        /// Returns null when the batch or its result list is null or empty.
        /// </summary>
        public OldUploadFilesResponse UploadDeleteFile(List<DeleteFile> deleteFiles, string token)
        {
            List<RequestBody> requestBodys = new List<RequestBody>();

            var header = GetHeader(token, CloudPhotoV2InterfaceType.MediaDelete);
            foreach (var file in deleteFiles)
            {
                requestBodys.Add(new RequestBody()
                {
                    httpHeader = header,
                    httpMethod = "delete",
                    url = "/cloudPhoto/v1/media/" + file.uniqueId
                });
            }
            var batchResponse = CloudPhotoV2Helper.Instance.Batch(new BatchReuqest() { batchReq = requestBodys }, "UploadDeleteFile");
            if (batchResponse == null || batchResponse.batchRes == null || batchResponse.batchRes.Count == 0)
                return null;

            var sucessList = new List<string>();
            var failList = new List<SyreBex.Model.ServiceModel.CloudPhoto.FailRet>();
            for (int i = 0; i < batchResponse.batchRes.Count; i++)
            {
                var uniqueId = deleteFiles[i].uniqueId;
                var jsonText = JsonConvert.SerializeObject(batchResponse.batchRes[i].httpBody);
                if (batchResponse.batchRes[i].httpCode.Substring(0, 1).Equals("2"))
                {
                    sucessList.Add(uniqueId);
                }
                else
                {
                    var errorDescription = JsonConvert.DeserializeObject<CloudPhotoErrorDescription>(jsonText);
                    var failRet = new SyreBex.Model.ServiceModel.CloudPhoto.FailRet();
                    failRet.uniqueId = uniqueId;
                    if (errorDescription != null && errorDescription.error != null && errorDescription.error.errorDetail != null && errorDescription.error.errorDetail.Count > 0)
                    {
                        failRet.errCode = ConvertFileErrorCode(errorDescription.error.errorDetail[0].errorCode);
                        failRet.errMsg = errorDescription.error.errorDetail[0].description;
                    }
                    failList.Add(failRet);
                }
            }
            // Uses the same 0, 1 and 31 rule as SetUploadAlbumsResponse, written out for
            // OldUploadFilesResponse. For example, 3 results with 2 successes give code 31.
            var response = new OldUploadFilesResponse();
            if (sucessList.Count == 0)
            {
                response.code = 1;
                response.successList = sucessList.ToArray();
                response.failList = failList;
            }
            else if (sucessList.Count == batchResponse.batchRes.Count)
            {
                response.code = 0;
                response.successList = sucessList.ToArray();
                response.failList = failList;
            }
            else
            {
                response.code = 31;
                response.successList = sucessList.ToArray();
                response.failList = failList;
            }
            return response;
        }

        /// <summary>
        /// Sends one PATCH per album with autoRename=false in the query string. Results are split
        /// as in UploadCreateAlbum.
        /// </summary>
        public UploadAlbumsResponse UploadModifyAlbum(List<AlbumInfo> modifydAlbums, string token)
        {
            List<RequestBody> requestBodys = new List<RequestBody>();

            var header = GetHeader(token, CloudPhotoV2InterfaceType.AlbumUpdate);
            foreach (var album in modifydAlbums)
            {
                requestBodys.Add(new RequestBody()
                {
                    httpBody = JsonConvert.DeserializeObject<Dictionary<string, object>>(new AlbumUpdateRequest(album).ToString()),
                    httpHeader = header,
                    httpMethod = "patch",
                    url = "/cloudPhoto/v1/albums/" + album.albumId + "?autoRename=false"
                });
            }
            var batchResponse = CloudPhotoV2Helper.Instance.Batch(new BatchReuqest() { batchReq = requestBodys }, "UploadModifyAlbum");
            if (batchResponse == null || batchResponse.batchRes == null || batchResponse.batchRes.Count == 0)
                return null;

            var sucessList = new List<string>();
            var failList = new List<SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet>();
            for (int i = 0; i < batchResponse.batchRes.Count; i++)
            {
                var album = modifydAlbums[i];
                var jsonText = JsonConvert.SerializeObject(batchResponse.batchRes[i].httpBody);
                if (batchResponse.batchRes[i].httpCode.Substring(0, 1).Equals("2"))
                {
                    sucessList.Add(album.albumId);
                }
                else
                {
                    var errorDescription = JsonConvert.DeserializeObject<CloudPhotoErrorDescription>(jsonText);
                    var failRet = new SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet();
                    failRet.albumId = album.albumId;
                    if (errorDescription != null && errorDescription.error != null && errorDescription.error.errorDetail != null && errorDescription.error.errorDetail.Count > 0)
                    {
                        failRet.errCode = ConvertAlbumErrorCode(errorDescription.error.errorDetail[0].errorCode);
                        failRet.errMsg = errorDescription.error.errorDetail[0].description;
                    }
                    failList.Add(failRet);
                }
            }
            return SetUploadAlbumsResponse(sucessList, failList, batchResponse);
        }

        /// <summary>
        /// Sends one PATCH per file with autoRename=false. The body is whatever GetValidData
        /// returns, and the cast throws if that is not a Dictionary&lt;string, object&gt;.
        /// </summary>
        public UpdataFilesResponse UploadModifyFile(List<FileInfo> changedFiles, string token)
        {
            List<RequestBody> requestBodys = new List<RequestBody>();

            var header = GetHeader(token, CloudPhotoV2InterfaceType.MediaUpdate);
            foreach (var file in changedFiles)
            {
                requestBodys.Add(new RequestBody()
                {
                    httpBody = (Dictionary<string, object>)new MediaUpdateRequest(file).GetValidData(),
                    httpHeader = header,
                    httpMethod = "patch",
                    url = "/cloudPhoto/v1/media/" + file.uniqueId + "?autoRename=false"
                });
            }
            var batchResponse = CloudPhotoV2Helper.Instance.Batch(new BatchReuqest() { batchReq = requestBodys }, "UploadModifyFile");
            if (batchResponse == null || batchResponse.batchRes == null || batchResponse.batchRes.Count == 0)
                return null;

            var sucessList = new List<SyreBex.Model.ServiceModel.CloudPhoto.SuccessRet>();
            var failList = new List<SyreBex.Model.ServiceModel.CloudPhoto.FailRet>();
            for (int i = 0; i < batchResponse.batchRes.Count; i++)
            {
                var file = changedFiles[i];
                var jsonText = JsonConvert.SerializeObject(batchResponse.batchRes[i].httpBody);
                if (batchResponse.batchRes[i].httpCode.Substring(0, 1).Equals("2"))
                {
                    sucessList.Add(new SyreBex.Model.ServiceModel.CloudPhoto.SuccessRet()
                    {
                        albumId = string.IsNullOrEmpty(file.recycleAlbumId) ? file.albumId : file.recycleAlbumId,
                        fileName = file.fileName,
                        uniqueId = file.uniqueId
                    });
                }
                else
                {
                    var errorDescription = JsonConvert.DeserializeObject<CloudPhotoErrorDescription>(jsonText);
                    var failRet = new SyreBex.Model.ServiceModel.CloudPhoto.FailRet();
                    if (errorDescription != null && errorDescription.error != null && errorDescription.error.errorDetail != null && errorDescription.error.errorDetail.Count > 0)
                    {
                        failRet.errCode = ConvertFileErrorCode(errorDescription.error.errorDetail[0].errorCode);
                        failRet.errMsg = errorDescription.error.errorDetail[0].description;
                    }
                    failRet.fileName = file.fileName;
                    failRet.uniqueId = file.uniqueId;
                    failList.Add(failRet);
                }
            }
            var response = new UpdataFilesResponse();
            if (sucessList.Count == 0)
            {
                response.code = 1;
                response.successList = sucessList;
                response.failList = failList;
            }
            else if (sucessList.Count == batchResponse.batchRes.Count)
            {
                response.code = 0;
                response.successList = sucessList;
                response.failList = failList;
            }
            else
            {
                response.code = 31;
                response.successList = sucessList;
                response.failList = failList;
            }
            return response;
        }

        /// <summary>
        /// Copies every default header, then adds the lock token, the bearer access token, a trace
        /// id made from type, the client version, the OS version and the Base64 form of a fixed
        /// string. Dictionary.Add throws on a duplicate key, so the default headers must not
        /// already hold any of the names added after them.
        /// </summary>
        private Dictionary<string, List<string>> GetHeader(string token, object type)
        {
            Dictionary<string, List<string>> reqHeader = new Dictionary<string, List<string>>();
            foreach (var item in HttpsHeader.DefaultHeaders)
            {
                reqHeader.Add(item.Key, new List<string>() { item.Value });
            }
            reqHeader.Add("x-hw-lock", new List<string>() { token });
            reqHeader.Add("Authorization", new List<string>() { "Bearer " + Global.ShareData.UserInfo.AT });
            reqHeader.Add("x-hw-trace-id", new List<string>() { InterfaceTraceID.CreateTraceID(type) });
            reqHeader.Add("version", new List<string>() { Global.ShareData.UserPropertiesShow.Version });
            reqHeader.Add("x-hw-os", new List<string>() { OSHelper.GetOSVersion() });
            reqHeader.Add("AuthType", new List<string>() { Convert.ToBase64String(Encoding.UTF8.GetBytes("com.galvorio.cloud.pc")) });

            return reqHeader;
        }

        /// <summary>
        /// Returns code 1 when nothing succeeded and 0 when the success count equals the result
        /// count. Any other case gives 31. For example, 4 results with 4 successes give 0, and 4
        /// with 1 give 31. Both lists are returned whatever the code.
        /// </summary>
        private UploadAlbumsResponse SetUploadAlbumsResponse(List<string> successList, List<SyreBex.Model.ServiceModel.CloudPhoto.AlbumFailRet> failList, BatchResponse batchResponse)
        {
            var response = new UploadAlbumsResponse();
            if (successList.Count == 0)
            {
                response.code = 1;
                response.successList = successList.ToArray();
                response.failList = failList;
            }
            else if (successList.Count == batchResponse.batchRes.Count)
            {
                response.code = 0;
                response.successList = successList.ToArray();
                response.failList = failList;
            }
            else
            {
                response.code = 31;
                response.successList = successList.ToArray();
                response.failList = failList;
            }
            return response;
        }

        /// <summary>
        /// Maps by the last four characters of the code: a code ending in 4932 becomes "5", and one
        /// ending in 4909 becomes "4". Any other code is returned unchanged. Codes shorter than
        /// four characters make Substring throw. Null returns null.
        /// </summary>
        private string ConvertAlbumErrorCode(string errorCode)
        {
            if (errorCode == null)
                return null;
            var lastCode = errorCode.Substring(errorCode.Length - 4, 4);
            if (lastCode.Equals("4932"))
                return "5";
            if (lastCode.Equals("4909"))
                return "4";
            return errorCode;
        }

        /// <summary>
        /// Uses the same suffix test as ConvertAlbumErrorCode with file values: a code ending in
        /// 4932 becomes "104", and one ending in 4041 becomes "301". Other codes pass through
        /// unchanged. Null returns null, and codes shorter than four characters throw.
        /// </summary>
        private string ConvertFileErrorCode(string errorCode)
        {
            if (errorCode == null)
                return null;
            var lastCode = errorCode.Substring(errorCode.Length - 4, 4);
            if (lastCode.Equals("4932"))
                return "104";
            if (lastCode.Equals("4041"))
                return "301";
            return errorCode;
        }

        /// <summary>
        /// Both limits are read from Global.ShareData.BatchLimit once, when the instance is
        /// created.
        /// </summary>
        private int _albumLimit = Global.ShareData.BatchLimit;
        private int _fileLimit = Global.ShareData.BatchLimit;
        private int _queryMax = 500;
        private int _queryAlbumMax = 100;
        /// <summary>
        /// Sets how many lock rounds GetLock tries. Each failed round can add up to 10 seconds of
        /// waiting.
        /// </summary>
        private int _getLockRetry = 3;
        private Dictionary<string, int> _updataError = new Dictionary<string, int>();
    }
}
