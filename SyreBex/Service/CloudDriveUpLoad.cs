/*
 * Uploads a local file to a cloud drive in encrypted slices and can resume an interrupted upload
 * from progress saved as JSON. UpLoad hashes the file, then either reuses saved start data or asks
 * the server to start an upload (DrivePostUploadStart), and hands over to UploadAllSlice. For the
 * "client" upload type each remaining slice gets a storage address, is sent by InstallMentUpLoad,
 * is confirmed by ObjectUpLoadComplete, and progress is written to the UploadTask table.
 * UploadComplete then registers the file, sending its per-file key encrypted under two user keys.
 * The shared singleton keeps the in-flight HTTP object so that setting IsStop reaches a running
 * transfer.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using FileInfo = System.IO.FileInfo;

#endregion

namespace SyreBex.Service
{
    /// <summary>
    /// Single upload worker reached through Instance; state such as FilePath, _totalLength and the
    /// current HTTP object lives on the instance, so one instance serves one upload at a time.
    /// </summary>
    public class CloudDriveUpload : UpLoadHelper
    {
        /// <summary>
        /// Created on the first read of Instance and reused by every later read.
        /// </summary>
        private static CloudDriveUpload cloudDriveUpload;

        /// <summary>
        /// Uploader for the slice being sent right now; InstallMentUpLoad replaces it on every
        /// attempt, and it stays null until the first slice is sent.
        /// </summary>
        private DriveUploadHttp _upLoadHttp;

        /// <summary>
        /// Backing flag for IsStop; UpLoad and UploadAllSlice check it between steps and return
        /// false with TaskException.None when it is set.
        /// </summary>
        private bool _isStop;

        /// <summary>
        /// Setting the flag also forwards it to the current slice uploader, so a stop affects the
        /// HTTP transfer in progress and not only the next loop step.
        /// </summary>
        public override bool IsStop
        {
            get { return _isStop; }
            set
            {
                _isStop = value;
                if (_upLoadHttp != null)
                {
                    _upLoadHttp.IsStop = value;
                }
            }
        }

        public static CloudDriveUpload Instance
        {
            get
            {
                if (cloudDriveUpload == null)
                {
                    cloudDriveUpload = new CloudDriveUpload();
                }
                return cloudDriveUpload;
            }
        }

        /// <summary>
        /// Fills the inherited CloudDiskFileInfo from the local file and always returns true with
        /// no exception. The path is a plain concatenation, so targetPath needs its own trailing
        /// separator: "/docs/" plus "a.txt" gives "/docs/a.txt".
        /// </summary>
        private bool SetCloudDiskFileInfo(string sourcePath, string targetPath, out TaskException exception)
        {
            exception = TaskException.None;
            CloudDiskFileInfo.name = Path.GetFileName(sourcePath);
            CloudDiskFileInfo.path = targetPath + CloudDiskFileInfo.name;
            CloudDiskFileInfo.blobSize = new FileInfo(sourcePath).Length;
            CloudDiskFileInfo.type = FileHelper.GetFileSuffix(sourcePath);
            CloudDiskFileInfo.timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return true;
        }

        /// <summary>
        /// Upload file interface
        /// </summary>
        /// <param name="sourcePath">Full path to the local file</param>
        /// <param name="targetPath">Server file path</param>
        /// <param name="totalLength">total length</param>
        /// <param name="taskName">task name</param>
        /// <param name="originalFileLocalPath">Serialized breakpoint information</param>
        /// <param name="traceId">task Id</param>
        /// <param name="nspHost">nspHost</param>
        /// <param name="exception">abnormal information</param>
        /// <param name="isFastUpload">Whether to rapidly upload</param>
        /// <returns>bool</returns>
        public override bool UpLoad(string sourcePath, string targetPath, Int64 totalLength, string taskName, string originalFileLocalPath,
            string traceId, string nspHost, out TaskException exception, ref int isFastUpload, out string ServerPath, out string currentFileUploadInfo, out string fileId)
             
        {
            // Every out value is set first so that each early return below hands back defined
            // values; FilePath and _totalLength go into inherited fields before any check.
            currentFileUploadInfo = "";
            fileId = "";
            var generateFileId = "";
            ServerPath = null;
            FilePath = sourcePath;
            _totalLength = totalLength;
            var errorModel = new ErrorModel();
            var file = new FileInfo(sourcePath);

            EncoderHelper.UrlEncode(targetPath);
            EncoderHelper.UrlEncode(taskName);
            
            // On a missing file a BI error event is also logged, carrying this class's name, and
            // no network call is made.
            if (!file.Exists)
            {
                // Local file does not exist
                exception = TaskException.LocalFileNotExist;
                BiLogManager.Instance.OperateLog(
                    operateType: UpLogType.UploadError,
                    extendParameters: new Dictionary<string, object>
                    {
                        {"msg", GetType().Name},
                        {"Exception", "LocalFileNotExist"}
                    });
                return false;
            }

            // The SHA-256 of the whole local file is used to match saved progress to the same
            // content and is sent as both the sha256 and md5 fields of later requests.
            var uploadFileSha256 = FileHelper.GetSHA256Stream(sourcePath);

            // Checked after hashing, which reads the whole file, so a stop requested during that
            // time ends the call before any request is sent.
            if (IsStop)
            {
                exception = TaskException.None;
                return false;
            }

            // Starts as an empty response whose items are null; unless saved progress replaces it,
            // the items == null branch below requests a fresh upload start.
            DriveUpStartResponse upLoadPostUploadStartInfo = new DriveUpStartResponse();
            DriveBreakpointInfo driveBreakpointInfo;
            int alreadyUploadSliceNum = 0;
            string usedObjectBucketId = "";
            string recordCursor = "";

           
            // originalFileLocalPath holds the DriveBreakpointInfo JSON that UploadAllSlice returns
            // and stores. If a record cursor was saved, a new upload start is requested with it.
            // Otherwise the saved start data is reused directly, but only when the file's hash
            // still matches and at least one slice was finished.
            if (!string.IsNullOrEmpty(originalFileLocalPath))
            {
                driveBreakpointInfo = JsonConvert.DeserializeObject<DriveBreakpointInfo>(originalFileLocalPath);
                if (driveBreakpointInfo != null && driveBreakpointInfo.driveUpStartInfo != null && driveBreakpointInfo.driveUpStartInfo.recordCursor != null)
                {

                    // The saved file id is restored with the cursor so the repeated upload start
                    // names the same file id.
                    recordCursor = driveBreakpointInfo.driveUpStartInfo.recordCursor;
                    generateFileId = driveBreakpointInfo.fileId;
                }
                //非resume

                if (string.IsNullOrEmpty(recordCursor) && driveBreakpointInfo != null && driveBreakpointInfo.
                        fileSha256 != null && driveBreakpointInfo.fileSha256 == uploadFileSha256 && driveBreakpointInfo.driveUpStartInfo != null &&
                        driveBreakpointInfo.alreadyUploadSliceNum > 0)
                {
                    // Resuming without a cursor skips the upload start request; the slice loop
                    // continues from the saved count, using the saved slice list and bucket.
                    alreadyUploadSliceNum = driveBreakpointInfo.alreadyUploadSliceNum;
                    upLoadPostUploadStartInfo = driveBreakpointInfo.driveUpStartInfo;
                    usedObjectBucketId = driveBreakpointInfo.objectBucketId;
                }
            }

            // Resumed uploads that carry a cursor always send a new upload start request; saved
            // progress is kept only when the returned version equals the saved one.
            if (!string.IsNullOrEmpty(recordCursor))
            {
                upLoadPostUploadStartInfo = DrivePostUploadStart(sourcePath, targetPath, totalLength, taskName, recordCursor, uploadFileSha256, generateFileId, out exception);
                if (upLoadPostUploadStartInfo != null && upLoadPostUploadStartInfo.version != null && !string.IsNullOrEmpty(originalFileLocalPath))
                {
                    driveBreakpointInfo = JsonConvert.DeserializeObject<DriveBreakpointInfo>(originalFileLocalPath);
                    // Example: the saved version is "3", the server again returns "3" and 4 slices
                    // were done, so the loop resumes at slice index 4 with the saved slice list;
                    // any other version keeps the fresh response and starts at index 0.
                    if (driveBreakpointInfo != null && driveBreakpointInfo.driveUpStartInfo != null && driveBreakpointInfo.driveUpStartInfo.version != null && driveBreakpointInfo.driveUpStartInfo.version
                == upLoadPostUploadStartInfo.version && driveBreakpointInfo.driveUpStartInfo != null &&
                        driveBreakpointInfo.alreadyUploadSliceNum > 0)
                    {
                        alreadyUploadSliceNum = driveBreakpointInfo.alreadyUploadSliceNum;
                        upLoadPostUploadStartInfo = driveBreakpointInfo.driveUpStartInfo;
                        usedObjectBucketId = driveBreakpointInfo.objectBucketId;
                    }
                }
            }
            else if (upLoadPostUploadStartInfo.items == null)
            {
                // For V2 users the server hands out a file id first and the first returned id is
                // used; if none comes back, generateFileId stays empty and the start request goes
                // out without a fileId.
                if (ShareData.UserInfo.IsV2User)
                {
                    var generateFileIds = PCInterfaceFactory.Instance.HttpRequest<GenerateFileIds>(
                        requestType: DriveRequestType.GenerateFileIds,
                        method: "Get",
                        errorModel: null);
                    if (generateFileIds != null && generateFileIds.ids != null && generateFileIds.ids.Count > 0)
                    {
                        generateFileId = generateFileIds.ids[0];
                    }
                }

                upLoadPostUploadStartInfo = DrivePostUploadStart(sourcePath, targetPath, totalLength, taskName, recordCursor, uploadFileSha256, generateFileId, out exception);
            }

            // A null start response skips the slice upload and falls through to the stop check and
            // the failure result.
            if (upLoadPostUploadStartInfo != null)
            {
                // An empty string instead of null keeps the cursor checks in the query builders
                // uniform and gives the saved progress JSON a string value.
                if (upLoadPostUploadStartInfo.recordCursor == null)
                {
                    upLoadPostUploadStartInfo.recordCursor = "";
                }
                // Only a fully completed upload returns true; fileId then carries the id the
                // server gave the new file, which may be empty if its response had none.
                if (UploadAllSlice(sourcePath, upLoadPostUploadStartInfo, alreadyUploadSliceNum, usedObjectBucketId,
                       uploadFileSha256, targetPath, traceId, generateFileId, out exception, out currentFileUploadInfo, out var resultFileId))
                {
                    fileId = resultFileId;
                    return true;
                }
            }

            // A stop outranks failure: the caller gets TaskException.None rather than UploadFailed
            // when the user stopped the task.
            if (IsStop)
            {
                exception = TaskException.None;
                return false;
            }

            // Any other failure path, including a null start response, ends as UploadFailed
            // whatever exception the inner calls set.
            exception = TaskException.UploadFailed;
            return false;
        }

        /// <summary>
        /// Asks the server to begin an upload and returns its start data (upload type, slice size,
        /// slice list, version, cursor), or null on failure. The exception out value is always
        /// None. sliceSizes goes out empty.
        /// </summary>
        private DriveUpStartResponse DrivePostUploadStart(string sourcePath, string targetPath, Int64 totalLength, string taskName, string recordCursor, string uploadFileSha256, string generateFileId, out TaskException exception)
        {
            var file = new FileInfo(sourcePath);
            exception = TaskException.None;
            object uploadItem;
            // fileId is sent only when one was generated or restored; otherwise the body has the
            // same fields minus fileId.
            if (string.IsNullOrEmpty(generateFileId))
            {
                uploadItem = new
                {
                    size = file.Length,
                    parentFolder = targetPath,
                    sha256 = uploadFileSha256,
                    md5 = uploadFileSha256,
                    sliceSizes = new int[]
                    {
                    }
                };
            }
            else
            {

                uploadItem = new
                {
                    fileId = generateFileId,
                    size = file.Length,
                    parentFolder = targetPath,
                    sha256 = uploadFileSha256,
                    md5 = uploadFileSha256,
                    sliceSizes = new int[]
                    {
                    }
                };
            }

            // A relative path passed to PCInterfaceFactory; the migration check below gets it
            // prefixed with SyncServerUrl. The cursor is URL-encoded and appended as a second
            // parameter after fields=*.
            var query = "/drive/v1/objects/uploadStart?fields=*";
            if (!String.IsNullOrEmpty(recordCursor))
            {
                query += "&recordCursor=";
                query += HttpUtility.UrlEncode(recordCursor);
            }
            

            var upLoadPostUploadStartInfo =
                PCInterfaceFactory.Instance.HttpRequest<DriveUpStartResponse>(DriveRequestType.PostUploadStart,
                    body: JsonConvert.SerializeObject(uploadItem), method: "POST", errorModel: null, query:query);
            // On a null response the migration state is only checked when the shared flag asks for
            // it; its result is not used here and null is still returned.
            if(upLoadPostUploadStartInfo == null && ShareData.IsNeedCheckDataMigratingState)
            {
                DriveDataMigratingHandler handlerDriveDataMigrating = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + query);
                string migratingResult = "";
                handlerDriveDataMigrating.CheckDriveDataMigratingState(DriveRequestType.PostUploadStart, out migratingResult, JsonConvert.SerializeObject(uploadItem), "POST");
            }
            return upLoadPostUploadStartInfo;
        }

        /// <summary>
        /// Sends every slice from alreadyUploadSliceNum onward and then completes the file, or
        /// completes an already stored file at once. currentFileUploadInfo always holds the latest
        /// progress JSON so the caller can save it even after a failure.
        /// </summary>
        private bool UploadAllSlice(string sourcePath, DriveUpStartResponse upLoadPostUploadStartInfo,
            int alreadyUploadSliceNum, string usedObjectBucketId, string uploadFileSha256, string parentFolder, string traceId, string generateFileId, out TaskException exception, out string currentFileUploadInfo, out string fileId)
        {
            fileId = "";
            currentFileUploadInfo = "";
            try
            {
                
                // Everything needed to resume later: file id, content hash, finished slice count,
                // the start data and the bucket id.
                var breakpointInfo = new DriveBreakpointInfo()
                {
                    fileId = generateFileId,
                    fileSha256 = uploadFileSha256,
                    alreadyUploadSliceNum = alreadyUploadSliceNum,
                    driveUpStartInfo = upLoadPostUploadStartInfo,
                    objectBucketId = usedObjectBucketId
                };
                // Empty on a new upload; the first storage address response fills it and later
                // slices reuse it.
                var currentObjectBucketId = usedObjectBucketId;

                // Serialised before any slice is sent so a failure on the first slice still leaves
                // resumable data for the caller.
                currentFileUploadInfo = JsonConvert.SerializeObject(breakpointInfo);

                exception = TaskException.None;

                // The per-file key and IV come from an HMAC-SHA256 of the file content under
                // G_HMAC_MK1_KEY: bytes 0–15 become the key and bytes 16–31 the IV. Equal content
                // under the same user key yields the same key and IV on every run, so resumed
                // slices match the ones already sent.
                var encryptHmacSHA = FileHelper.GetHmacSHA256(sourcePath, Encoding.UTF8.GetBytes(ShareData.UserInfo.G_HMAC_MK1_KEY));
                var fileKey = new byte[16];
                var fileIv = new byte[16];
                Array.Copy(encryptHmacSHA, fileKey, 16);
                Array.Copy(encryptHmacSHA, 16, fileIv, 0, 16);
                var file = new FileInfo(sourcePath);
                var mimeType = FileHelper.GetFileMimeType(sourcePath);

                // "client" means the content must be sent slice by slice; "exist" means only the
                // completion call is made. Any other type reaches the final return false with
                // exception None.
                if (string.Compare(upLoadPostUploadStartInfo.uploadType, "client") == 0)
                {
                    if (upLoadPostUploadStartInfo.items != null)
                    {
                        var fragmentInfo = new FragmentInfo();
                        long position = 0;
                        using (FileStream fileStream = file.OpenRead())
                        {
                            // Starts at the saved count; if that count is not below the number of
                            // items, no slice is sent and the code goes straight to completion.
                            for (var i = alreadyUploadSliceNum; i < upLoadPostUploadStartInfo.items.Length; i++)
                            {
                                // Example with sliceSize 4,194,304 and a 10,000,000-byte file in 3
                                // items: slices 0 and 1 start at 0 and 4,194,304 and each take
                                // 4,194,304 bytes; slice 2 starts at 8,388,608 and takes
                                // 10,000,000 − 8,388,608 = 1,611,392.
                                position = i * upLoadPostUploadStartInfo.sliceSize;
                                fileStream.Position = position;
                                var length = 0;
                                if ((upLoadPostUploadStartInfo.items.Length - i) > 1)
                                {
                                    length = (int)upLoadPostUploadStartInfo.sliceSize;
                                }
                                else
                                {
                                    length = (int)(file.Length - i * upLoadPostUploadStartInfo.sliceSize);
                                }

                                var contentMd5 = "";
                                var contentSha256 = "";
                                long secretFileLength;

                                // Gives the slice's content SHA-256, MD5 and secretFileLength for
                                // the same key, IV, offset and length that InstallMentUpLoad later
                                // sends, so the hashes sent in the address request describe
                                // exactly what gets uploaded.
                                AESCBCUtils.EncryptSha256AndMd5(fileStream, fileKey,
                                    fileIv, position, length, out contentSha256, out contentMd5,
                                    out secretFileLength);


                                // One FragmentInfo is reused across iterations; every field is
                                // overwritten each time, so no value carries over from the
                                // previous slice.
                                fragmentInfo.loadType = "upload";
                                fragmentInfo.objectSize = upLoadPostUploadStartInfo.items[i].length.ToString();
                                fragmentInfo.syncKey = upLoadPostUploadStartInfo.items[i].synckey;
                                fragmentInfo.timeStamp = upLoadPostUploadStartInfo.items[i].time;

                                fragmentInfo.contentMd5 = contentMd5;
                                fragmentInfo.contentSha256 = contentSha256;
                                fragmentInfo.objectId = upLoadPostUploadStartInfo.items[i].objectId;

                                // Checked before any network call for this slice, so a stopped
                                // slice is not counted as done and a resume repeats it.
                                if (IsStop)
                                {
                                    exception = TaskException.None;
                                    return false;
                                }
                                
                                var getObsAddress = SetUrlGetUploadAddress(fragmentInfo, currentObjectBucketId, upLoadPostUploadStartInfo.recordCursor);

                                string serverType = string.Empty;
                                // serverType comes back alongside the address and is passed to
                                // InstallMentUpLoad as the host to try first.
                                var getObsAddressRespone =
                                    PCInterfaceFactory.Instance.HttpRequest<GetObsAddressRespone>(DriveRequestType.GetObsAddress,out serverType,
                                        method: "Get", errorModel: null, query:getObsAddress);
                                if (getObsAddressRespone != null)
                                {
                                    // Only the first bucket id is taken and recorded in the
                                    // progress JSON; later slices and the completion request all
                                    // name that same bucket.
                                    if (string.IsNullOrEmpty(currentObjectBucketId))
                                    {
                                        currentObjectBucketId = getObsAddressRespone.objectBucketId;
                                        breakpointInfo.objectBucketId = currentObjectBucketId;
                                    }

                                    // A failed transfer may trigger a migration check; its result
                                    // is not inspected here and the slice fails either way.
                                    if (!InstallMentUpLoad(getObsAddressRespone,serverType, fileStream, fileKey,
                                        fileIv, position, length, secretFileLength))
                                    {
                                        if (ShareData.IsNeedCheckDataMigratingState)
                                        {
                                            string migratingResult = "";
                                            DriveDataMigratingHandler handlerDriveDataMigrating = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + getObsAddress);
                                            handlerDriveDataMigrating.CheckDriveDataMigratingState(DriveRequestType.GetObsAddress, out migratingResult, "", "Get");
                                        }

                                        exception = TaskException.UploadFailed;
                                        return false;
                                    }

                                    // Confirms the slice with the server, passing the item's
                                    // length as given in the start data; a failure here also fails
                                    // the whole upload.
                                    if (!ObjectUpLoadComplete(fragmentInfo, getObsAddressRespone,
                                        currentObjectBucketId, upLoadPostUploadStartInfo.items[i].length, upLoadPostUploadStartInfo.recordCursor))
                                    {
                                        exception = TaskException.UploadFailed;
                                        return false;
                                    }

                                    // Progress moves only after both transfer and confirmation
                                    // succeed: finishing index 2 stores 3, and a resume restarts
                                    // at index 3. The JSON is written to OriginalFileLocalPath of
                                    // the UploadTask row whose TransferId is traceId, with quotes
                                    // doubled.
                                    breakpointInfo.alreadyUploadSliceNum = i + 1;
                                    currentFileUploadInfo = JsonConvert.SerializeObject(breakpointInfo);
                                    var update = $"UPDATE UploadTask SET OriginalFileLocalPath = '{EscapeSqlText(currentFileUploadInfo)}' WHERE TransferId = '{EscapeSqlText(traceId)}'";
                                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(update);
                                }
                                else
                                {
                                    // When no storage address came back and the migration check
                                    // reports PARAM_INVALID, the saved progress is blanked in
                                    // memory and in the table, so the next UpLoad call gets an
                                    // empty string and starts over.
                                    if (ShareData.IsNeedCheckDataMigratingState)
                                    {
                                        DriveDataMigratingHandler handlerDriveDataMigrating = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + getObsAddress);
                                       
                                        string migratingResult = "";
                                        handlerDriveDataMigrating.CheckDriveDataMigratingState(DriveRequestType.GetObsAddress, out migratingResult, "", "Get");
                                        if(!String.IsNullOrEmpty(migratingResult) && migratingResult.Contains("PARAM_INVALID"))
                                        {
                                            currentFileUploadInfo = "";
                                          
                                            var update = $"UPDATE UploadTask SET OriginalFileLocalPath = '{EscapeSqlText(currentFileUploadInfo)}' WHERE TransferId = '{EscapeSqlText(traceId)}'";
                                            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(update);
                                        }
                                    }
                                   
                                    exception = TaskException.UploadFailed;
                                    return false;
                                }
                            }


                            // All slices are confirmed at this point; completion registers the
                            // file with the key data, the slice list and the pinned bucket.
                            if (UploadComplete(fileKey, fileIv,
                                upLoadPostUploadStartInfo, file.Name, file.Length, uploadFileSha256, mimeType, parentFolder, currentObjectBucketId, upLoadPostUploadStartInfo.recordCursor, out var resultFileId))
                            {
                                fileId = resultFileId;
                                return true;
                            }
                            else
                            {
                                exception = TaskException.UploadFailed;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // A "client" start response with no slice list cannot be uploaded and
                        // counts as a failure.
                        exception = TaskException.UploadFailed;
                        return false;
                    }
                }
                else if (string.Compare(upLoadPostUploadStartInfo.uploadType, "exist") == 0)
                {
                    // The server already holds this content, so no bytes are sent and only the
                    // completion call is made.
                    if (UploadComplete(fileKey, fileIv,
                        upLoadPostUploadStartInfo, file.Name, file.Length, uploadFileSha256, mimeType, parentFolder, currentObjectBucketId, upLoadPostUploadStartInfo.recordCursor, out var resultFileId))
                    {
                        using (FileStream fileStream = file.OpenRead())
                        {
                            fileStream.Position = file.Length;
                            
                        }
                        fileId = resultFileId;
                        return true;
                    }
                    else
                    {
                        exception = TaskException.UploadFailed;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including file access, hashing or URL parsing,
                // becomes UploadFailed with its message logged; the progress JSON built so far
                // stays in currentFileUploadInfo.
                exception = TaskException.UploadFailed;
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reports one slice as stored, passing the headers from the storage address response and
        /// the slice's size. The response code and body fields are fixed values. Any non-null
        /// response counts as success; a null one may first trigger a migration check.
        /// </summary>
        private bool ObjectUpLoadComplete(FragmentInfo fragmentInfo, GetObsAddressRespone getObsAddressRespone, string currentObjectBucketId, Int64 fileSize, string recordCursor)
        {
            var uploadCompleteRequest = new UploadCompleteRequest
            {
                objectBucketId = currentObjectBucketId,
                objectSize = fileSize,
                timeStamp = fragmentInfo.timeStamp,
                uploadResponseBody = "string",
                uploadResponseCode = "200",
                uploadResponseHeaders = getObsAddressRespone.headers,
            };

            var objectCreateComplete = SetQueryUrl(fragmentInfo.objectId, recordCursor);
            var objectCreateCompleteResponse =
                PCInterfaceFactory.Instance.HttpRequest<DriveObjectCreateComplete>(DriveRequestType.ObjectCreateComplete,
                    body: JsonConvert.SerializeObject(uploadCompleteRequest), method: "POST", errorModel: null, query: objectCreateComplete);
            if(objectCreateCompleteResponse == null && ShareData.IsNeedCheckDataMigratingState)
            {
                DriveDataMigratingHandler handlerDataMigrating = new DriveDataMigratingHandler(InterfaceDescription.SyncServerUrl + objectCreateComplete);
                string migratingResult = "";
                handlerDataMigrating.CheckDriveDataMigratingState(DriveRequestType.ObjectCreateComplete, out migratingResult, JsonConvert.SerializeObject(uploadCompleteRequest),"POST");
            }

            if (objectCreateCompleteResponse == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the relative confirmation path for one object. Example: objectId "a b" with
        /// cursor "c/d" gives "/drive/v1/objects/a+b/uploadComplete?recordCursor=c%2fd", because
        /// HttpUtility.UrlEncode writes a space as "+" and lowercase hex escapes.
        /// </summary>
        private string SetQueryUrl( string objectId, string recordCursor)
        {
            var uploadCompleteQuery = "";
            uploadCompleteQuery += String.Format("/drive/v1/objects/{0}/uploadComplete",
                HttpUtility.UrlEncode(objectId));
            if (!String.IsNullOrEmpty(recordCursor))
            {
                uploadCompleteQuery += "?";
                uploadCompleteQuery += "recordCursor=";
                uploadCompleteQuery += HttpUtility.UrlEncode(recordCursor);
            }

            return uploadCompleteQuery;
        }

        /// <summary>
        /// Registers the uploaded or already stored content as a file in parentFolder and returns
        /// the new file id through fileId. It returns true only on HTTP 200; every other outcome,
        /// including any exception, returns false.
        /// </summary>
        private bool UploadComplete(byte[] fekHex, byte[] ivHex, DriveUpStartResponse upLoadPostUploadStartInfo,
            string name, Int64 fileSize, string uploadFileSha256, string mimeType, string parentFolder, string currentObjectBucketId, string recordCursor,out string fileId)
        {
            fileId = "";
            try
            {
                var objectKeys = new List<string>();
                var enc_uuId = "";
                var enc_uuId2 = "";

                var encFek = new byte[64];
                var encFek2 = new byte[64];

                // The file key is turned into uppercase hex text without dashes (16 bytes become
                // 32 characters). Those UTF-8 bytes are encrypted twice with the file IV: under
                // G_SyncUserKey and under G_SyncUserKey_Sefek.
                var byte_Fek_enc =
                    AESCBCUtils.EncryptNoHead(Encoding.UTF8.GetBytes(BitConverter.ToString(fekHex, 0).Replace("-", string.Empty)),
                        ShareData.UserInfo.G_SyncUserKey, ivHex);

                var byte_Fek_enc2 =
                    AESCBCUtils.AES_CBC_256_Encrypt(Encoding.UTF8.GetBytes(BitConverter.ToString(fekHex, 0).Replace("-", string.Empty)),
                        ShareData.UserInfo.G_SyncUserKey_Sefek, ivHex);

                // Each 64-byte buffer holds the 16-byte IV followed by the ciphertext at offset
                // 16, which leaves room for 48 bytes of ciphertext; longer output makes CopyTo
                // throw, and the catch returns false. Unused tail bytes stay zero and appear as
                // zeros in the hex.
                ivHex.CopyTo(encFek, 0);
                ivHex.CopyTo(encFek2, 0);
                byte_Fek_enc.CopyTo(encFek, ivHex.Length);
                byte_Fek_enc2.CopyTo(encFek2, ivHex.Length);

                var sec_Cryptor_Key_enc = BitConverter.ToString(encFek, 0).Replace("-", string.Empty);
                var sec_Cryptor_Key2_enc = BitConverter.ToString(encFek2, 0).Replace("-", string.Empty);
                var encodedFek = Convert.ToBase64String(ShareData.UserInfo.G_SyncUserKey);

                // Picks the uuid of the keyType 1 and keyType 3 user keys, the last match winning;
                // a missing type leaves its uuid empty in the request.
                foreach (var key in ShareData.UserInfo.UserKeysInfo.keys)
                {
                    if (key.keyType == 1)
                    {
                        enc_uuId = key.keyUuid;
                    }

                    if (key.keyType == 3)
                    {
                        enc_uuId2 = key.keyUuid;
                    }
                }

                // Object ids are listed in the order of the start data items, the same order the
                // slices were sent.
                if (upLoadPostUploadStartInfo.items != null && upLoadPostUploadStartInfo.items.Length != 0)
                {
                    foreach (var item in upLoadPostUploadStartInfo.items)
                    {
                        objectKeys.Add(item.objectId);
                    }
                }

                // One attribute entry covering the whole file, with an empty name and the file's
                // full size.
                var attributeses = new List<CompleteAttributes>
                {
                    new CompleteAttributes
                    {
                        name = "", length = fileSize
                    }
                };

                // Each entry pairs a key type with its ciphertext: keyType 1 carries encFek marked
                // AES_128, keyType 3 carries encFek2 marked AES_256, and both carry the IV in hex.
                var encFekEntries = new List<CompleteEncFekList>
                {
                    new CompleteEncFekList
                    {
                        IV = BitConverter.ToString(ivHex, 0).Replace("-", string.Empty),
                        encFek = BitConverter.ToString(encFek, 0).Replace("-", string.Empty),
                        fekEncType = "AES_128",
                        keyType = 1,
                        keyUuid = enc_uuId
                    },
                    new CompleteEncFekList
                    {
                        IV = BitConverter.ToString(ivHex, 0).Replace("-", string.Empty),
                        encFek = BitConverter.ToString(encFek2, 0).Replace("-", string.Empty),
                        fekEncType = "AES_256",
                        keyType = 3,
                        keyUuid = enc_uuId2
                    }
                };

                // For sent slices the body includes the object list with the bucket id pinned
                // during upload.
                if (string.Compare(upLoadPostUploadStartInfo.uploadType, "client") == 0)
                {
                    var objectInfoList = new List<CompleteObjectInfoList>();
                    var objectInfo = new CompleteObjectInfoList();
                    objectInfo.objectBucketId = currentObjectBucketId;
                    objectInfo.objectKeys = objectKeys;
                    objectInfo.sliceSize = upLoadPostUploadStartInfo.sliceSize;
                    objectInfo.attributes = attributeses;

                    objectInfoList.Add(objectInfo);

                    var parentFolders = new List<string>();
                    parentFolders.Add(parentFolder);

                    var requestBody = new DriveCreateCompleteRequest
                    {
                        favorite = false,
                        description = "",
                        encFekList = encFekEntries,
                        fileName = name,
                        md5 = uploadFileSha256,
                        mimeType = mimeType,
                        objectInfoList = objectInfoList,
                        parentFolder = parentFolders,
                        sha256 = uploadFileSha256,
                        size = fileSize
                    };

                    // Starting at 403 makes the loop run once. It repeats only through continue
                    // after SAME_FILENAME_NOT_ALLOWED, renaming the file each time; any other
                    // result sets reTry to false and leaves the loop.
                    var reTry = true;
                    var getDriveCreateCompleteStatus = 403;
                    while (getDriveCreateCompleteStatus == 403 && reTry)
                    {
                        // An absolute URL is built here because DriveCreateCompleteHttp takes the
                        // full address, unlike the relative paths handed to PCInterfaceFactory.
                        var query = InterfaceDescription.SyncServerUrl + "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion";
                        if (!String.IsNullOrEmpty(recordCursor))
                        {
                            query += "&recordCursor=";
                            query += HttpUtility.UrlEncode(recordCursor);
                        }

                        var creatCompleteHttp = new DriveCreateCompleteHttp(query);

                        string errorResponse = "";
                        var createCompleteResponse = creatCompleteHttp.GetCreateCompleteResponse(DriveRequestType.CreateComplete, JsonConvert.SerializeObject(requestBody), out getDriveCreateCompleteStatus, out errorResponse);
                        // The full request body and the status with the response text are written
                        // to the network log on every attempt.
                        LogHelper.WriteNetLog("[DriveCreateComplete]:RequestBody:" + JsonConvert.SerializeObject(requestBody) +
                                              "ResponseData:" + getDriveCreateCompleteStatus + createCompleteResponse);
                        if (getDriveCreateCompleteStatus == 200)
                        {
                            var driveCreateCompletResponse =
                                JsonConvert.DeserializeObject<DriveCreateCompletResponse>(createCompleteResponse);
                            // A 200 response counts as success even when no id can be read from
                            // it; fileId then stays empty.
                            if(driveCreateCompletResponse != null && driveCreateCompletResponse.id != null)
                            {
                                fileId = driveCreateCompletResponse.id;
                            }
                            return true;
                        }
                        else
                        {
                            if (getDriveCreateCompleteStatus == 403)
                            {
                                var driveCreateErrorReponse = JsonConvert.DeserializeObject<DriveCreateErrorReponse>(errorResponse);
                                if(driveCreateErrorReponse != null && driveCreateErrorReponse.error != null &&
                                    driveCreateErrorReponse.error.errorDetail != null && driveCreateErrorReponse.error.errorDetail.Count > 0 &&
                                    driveCreateErrorReponse.error.errorDetail[0].reason != null && driveCreateErrorReponse.error.errorDetail[0].reason.Contains("SAME_FILENAME_NOT_ALLOWED"))
                                {
                                    LogHelper.WriteErrorLog("SAME_FILENAME_NOT_ALLOWED");
                                    BiLogManager.Instance.OperateLog(
                                        operateType: UpLogType.UploadError,
                                        extendParameters: new Dictionary<string, object>()
                                        {
                                            { "File Create Complete Normal！", "SAME_FILENAME_NOT_ALLOWED" }
                                        });
                                    // The name is changed and the same request is sent again, so
                                    // the file is stored under the new name rather than failing.
                                    requestBody.fileName = FileHelper.RenameFileName(requestBody.fileName);
                                    continue;
                                }
                                else if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null &&
                                    driveCreateErrorReponse.error.errorDetail != null && driveCreateErrorReponse.error.errorDetail.Count > 0 &&
                                    driveCreateErrorReponse.error.errorDetail[0].reason != null && driveCreateErrorReponse.error.errorDetail[0].reason.Contains("DATA_MIGRATING"))
                                {
                                    LogHelper.WriteErrorLog("DATA_MIGRATING");
                                    BiLogManager.Instance.OperateLog(
                                        operateType: UpLogType.UploadError,
                                        extendParameters: new Dictionary<string, object>()
                                        {
                                            { "Upload Failed,The Reason is:", "DATA_MIGRATING" }
                                        });
                                    // A migration state opens the migration window if an app is
                                    // present and sets DoPreDataMigrating; the loop then ends and
                                    // false is returned.
                                    AppManager.Instance.App?.OpenDataMigratingWindow();
                                    ShareData.UserInfo.DoPreDataMigrating = true;
                                }
                                
                            }
                        }

                        reTry = false;
                    }
                }
                else if (string.Compare(upLoadPostUploadStartInfo.uploadType, "exist") == 0)
                {
                    // For stored content the body adds recycled and fileSize and carries no bucket
                    // id; the object list is added only when the start data listed objects.
                    var requestBody = new DriveExistCreateCompleteRequest()
                    {
                        favorite = false,
                        description = "",
                        encFekList = encFekEntries,
                        fileName = name,
                        md5 = uploadFileSha256,
                        parentFolder = new List<string>()
                        {
                            parentFolder
                        },
                        sha256 = uploadFileSha256,
                        size = fileSize,
                        recycled = false,
                        mimeType = mimeType,
                        fileSize = fileSize,
                    };
                    if (objectKeys.Count > 0)
                    {
                        requestBody.objectInfoList = new List<ExistCompleteObjectInfoList>();
                        ExistCompleteObjectInfoList objectInfo = new ExistCompleteObjectInfoList();
                        objectInfo.objectKeys = objectKeys;
                        objectInfo.sliceSize = upLoadPostUploadStartInfo.sliceSize;
                        objectInfo.attributes = attributeses;
                        requestBody.objectInfoList.Add(objectInfo);
                    }

                    var reTry = true;
                    var getDriveCreateCompleteStatus = 403;
                    // Same retry rule as the client branch: it repeats only after a filename
                    // clash, with a new name each time.
                    while (getDriveCreateCompleteStatus == 403 && reTry)
                    {
                        var query = InterfaceDescription.SyncServerUrl + "/drive/v1/files/createComplete?fields=id,fileName,category,mimeType,parentFolder,contentVersion";
                        if (!String.IsNullOrEmpty(recordCursor))
                        {
                            query += "&recordCursor=";
                            query += HttpUtility.UrlEncode(recordCursor);
                        }

                        var creatCompleteHttp = new DriveCreateCompleteHttp(query);
                        var errorResponse = "";
                        var createCompleteResponse = creatCompleteHttp.GetCreateCompleteResponse(DriveRequestType.CreateComplete, JsonConvert.SerializeObject(requestBody), out getDriveCreateCompleteStatus, out errorResponse);
                        LogHelper.WriteNetLog("[DriveCreateComplete]:RequestBody:" + JsonConvert.SerializeObject(requestBody) +
                                              "ResponseData:" + getDriveCreateCompleteStatus + createCompleteResponse);
                        if (getDriveCreateCompleteStatus == 200)
                        {
                            var driveCreateCompletResponse =
                                JsonConvert.DeserializeObject<DriveCreateCompletResponse>(createCompleteResponse);
                            if (driveCreateCompletResponse != null && driveCreateCompletResponse.id != null)
                            {
                                fileId = driveCreateCompletResponse.id;
                            }
                            return true;
                        }
                        else
                        {
                            if (getDriveCreateCompleteStatus == 403)
                            {
                                var driveCreateErrorReponse = JsonConvert.DeserializeObject<DriveCreateErrorReponse>(errorResponse);
                                if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null &&
                                    driveCreateErrorReponse.error.errorDetail != null && driveCreateErrorReponse.error.errorDetail.Count > 0 &&
                                    driveCreateErrorReponse.error.errorDetail[0].reason != null && driveCreateErrorReponse.error.errorDetail[0].reason.Contains("SAME_FILENAME_NOT_ALLOWED"))
                                {
                                    LogHelper.WriteErrorLog("SAME_FILENAME_NOT_ALLOWED");
                                    BiLogManager.Instance.OperateLog(
                                        operateType: UpLogType.UploadError,
                                        extendParameters: new Dictionary<string, object>()
                                        {
                                            { "File Create Complete Fast！", "SAME_FILENAME_NOT_ALLOWED" }
                                        });
                                    // Renamed with the same helper as the client branch before the
                                    // request is sent again.
                                    requestBody.fileName = FileHelper.RenameFileName(requestBody.fileName);
                                    continue;
                                }
                                else if (driveCreateErrorReponse != null && driveCreateErrorReponse.error != null &&
                                    driveCreateErrorReponse.error.errorDetail != null && driveCreateErrorReponse.error.errorDetail.Count > 0 &&
                                    driveCreateErrorReponse.error.errorDetail[0].reason != null && driveCreateErrorReponse.error.errorDetail[0].reason.Contains("DATA_MIGRATING"))
                                {
                                    LogHelper.WriteErrorLog("DATA_MIGRATING");
                                    BiLogManager.Instance.OperateLog(
                                        operateType: UpLogType.UploadError,
                                        extendParameters: new Dictionary<string, object>()
                                        {
                                            { "Upload Failed,The Reason is:", "DATA_MIGRATING" }
                                        });
                                    AppManager.Instance.App?.OpenDataMigratingWindow();
                                    ShareData.UserInfo.DoPreDataMigrating = true;
                                }
                            }
                        }
                        reTry = false;
                    }
                }

                // Reached on any non-200 result that did not loop again, or when the upload type
                // is neither "client" nor "exist".
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("UploadComplete:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends one encrypted slice and returns true only when the uploader answers "200". If
        /// cdnUrl is set and differs from the address's host, the first try goes to the URL with
        /// that host swapped in; a failure there gets one more try at the original URL. Otherwise
        /// exactly one try is made.
        /// </summary>
        public bool InstallMentUpLoad(GetObsAddressRespone getObsAddressResponse, string cdnUrl, Stream fileStream, byte[] skey,
            byte[] iv, long position, int length, long secretFileLength)
        {
            var reTry = true;
            var result = false;
            var oldHost = string.Empty;
            var oldUrl = getObsAddressResponse.url;
            // The Uri constructor throws on a malformed address; the exception reaches the catch
            // in UploadAllSlice.
            Uri uri = new Uri(oldUrl);
            while (true)
            {
                string newUrl = oldUrl;

                // Example: address host A and cdnUrl B: the first pass sends to the URL with every
                // "A" replaced by "B" and passes A as oldHost. If that fails, reTry is false and
                // the second pass uses the original URL, with oldHost still A.
                if (!String.IsNullOrEmpty(cdnUrl) && (reTry && (cdnUrl != uri.Host)))
                {
                    oldHost = uri.Host;
                    newUrl = oldUrl.Replace(oldHost, cdnUrl);
                }
                else
                {
                    reTry = false;
                    newUrl = getObsAddressResponse.url;
                }

                const int timeout = 100000;
                // A new uploader per attempt, stored in the field so that IsStop can reach it
                // while the blocking request runs.
                _upLoadHttp = new DriveUploadHttp(newUrl, getObsAddressResponse.headers, oldHost);
                _upLoadHttp.InitializeUploadData(fileStream, skey, iv, position, length, secretFileLength);
                result = _upLoadHttp.GetResponse("", null, timeout) == "200"; //同步请求
                if (!result && reTry)
                {
                    reTry = false;
                    continue;
                }
                // Leaves after success, after the only try, or after the fallback try, so at most
                // two requests are made.
                break;
            }

            return result;
        }

        /// <summary>
        /// 设置访问字符串 上传上一片文件后调用这个方法设置参数 以获取上传下一片文件的url地址
        /// </summary>
        /// <param name="fragmentInfo">分片对象</param>
        /// <param name="objectBucketId">对象桶Id</param>
        /// <param name="recordCursor">记录游标 ps:断点信息</param>
        private string SetUrlGetUploadAddress(FragmentInfo fragmentInfo, string objectBucketId, string recordCursor)
        {
            // Query values are appended as given, so only the object id, syncKey and cursor are
            // URL-encoded here. Each pair ends with "&", so without a bucket id the string ends in
            // "&":
            // "/drive/v1/objects/o1/obsAddress?loadType=upload&…&timeStamp=t&recordCursor=c&".
            var getObsAddress = "";
            getObsAddress += String.Format("/drive/v1/objects/{0}/obsAddress?",
                HttpUtility.UrlEncode(fragmentInfo.objectId));


            foreach (var quest in GetUploadObsAddressRequestQuery(fragmentInfo))
            {
                getObsAddress += quest.Key;
                getObsAddress += "=";
                getObsAddress += quest.Value;
                getObsAddress += "&";
            }

            if (!String.IsNullOrEmpty(recordCursor))
            {
                getObsAddress += "recordCursor=";
                getObsAddress += HttpUtility.UrlEncode(recordCursor);
                getObsAddress += "&";
            }

            // Once the first slice has pinned a bucket, every later address request names it.
            if (!String.IsNullOrEmpty(objectBucketId))
            {
                getObsAddress += "objectBucketId=";
                getObsAddress += objectBucketId;
            }

            return getObsAddress;
        }




        /// <summary>
        /// Describes one slice for the address request: its size from the start data, the content
        /// hashes of the encrypted slice, and the sync key and timestamp from the start data, with
        /// only the sync key URL-encoded.
        /// </summary>
        private Dictionary<string, string> GetUploadObsAddressRequestQuery(FragmentInfo fragmentInfo)
        {
            return new Dictionary<string, string>
            {
                {"loadType", fragmentInfo.loadType},
                {"objectSize", fragmentInfo.objectSize},
                {"contentMd5", fragmentInfo.contentMd5},
                {"contentSha256", fragmentInfo.contentSha256},
                {"syncKey", HttpUtility.UrlEncode(fragmentInfo.syncKey)},
                {"timeStamp", fragmentInfo.timeStamp}
            };
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQLite literal: "it's" becomes
        /// "it''s". Null passes through and becomes empty text inside the interpolated statement.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
