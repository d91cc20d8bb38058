// The drive endpoints: upload start, storage address, slice upload and download, slice and file
// completion, folder creation, file info and download address, the listing of a folder, id
// generation and the migration version (the user-key exchange comes first, see KeyEndpoints.cs).
// Uploaded slices are kept as the client encrypted them and served back as they are; a file made
// in a folder that is one of the user's albums is also a photo of that album.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string DrivePath = "/drive/v1/";
        private const string StoragePath = "/obs/";

        public DriveStore Drive { get; } = new DriveStore();

        private bool HandleDrive(HttpListenerContext context, string path, byte[] body)
        {
            if (HandleKeys(context, path, body))
            {
                return true;
            }
            if (!path.StartsWith(DrivePath) && !path.StartsWith(StoragePath))
            {
                return false;
            }
            if (path.StartsWith(StoragePath))
            {
                Storage(context, path.Substring(StoragePath.Length), body);
                return true;
            }
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return true;
            }
            string[] parts = path.Substring(DrivePath.Length).Split('/');
            string route = context.Request.HttpMethod + " " + parts[0] + (parts.Length > 2 ? "/*/" + parts[2] : parts.Length > 1 ? "/" + (parts[1].Length == 32 ? "*" : parts[1]) : string.Empty);
            switch (route)
            {
                case "GET about":
                    // The drive's data is in version V2.0 once migrated; while migrating it is not yet.
                    Reply(context, 200, new { dataVersion = DataMigrating ? "V1.0" : "V2.0" });
                    break;
                case "GET files/generateIds":
                    Reply(context, 200, new { ids = new[] { Drive.ReserveId() } });
                    break;
                case "POST objects/uploadStart":
                    UploadStart(context, account, ReadJson(body));
                    break;
                case "GET objects/*/obsAddress":
                    ObsAddress(context, account, parts[1]);
                    break;
                case "POST objects/*/uploadComplete":
                    ObjectComplete(context, account, parts[1]);
                    break;
                case "POST files":
                    CreateFolder(context, account, ReadJson(body));
                    break;
                case "POST files/createComplete":
                    CreateComplete(context, account, ReadJson(body));
                    break;
                case "GET files/*/downloadAddress":
                    DownloadAddress(context, account, parts[1]);
                    break;
                case "GET files/*":
                    FileDetails(context, account, parts[1]);
                    break;
                case "GET files":
                    ListFolder(context, account);
                    break;
                default:
                    Reply(context, 404, new { error = "no such endpoint: " + path });
                    break;
            }
            return true;
        }

        /// <summary>
        /// A file the user already has (same SHA-256) needs no slices ("exist"); otherwise the slices to
        /// send ("client"). Refused (403) when the user's space cannot take the file.
        /// </summary>
        private void UploadStart(HttpListenerContext context, Account account, JObject request)
        {
            long size = (long)request["size"];
            if (account.UsedSpace + size > account.Quota)
            {
                DriveError(context, 403, "SPACE_NOT_ENOUGH");
                return;
            }
            StoredDriveFile existing = Drive.FindBySha256(account.UserId, (string)request["sha256"]);
            if (existing != null)
            {
                Reply(context, 200, new { uploadType = "exist", sliceSize = existing.SliceSize, items = (object)null, version = "1" });
                return;
            }
            List<StoredDriveObject> slices = Drive.StartUpload(account.UserId, size, (string)request["fileId"]);
            if (slices == null)
            {
                DriveError(context, 400, "PARAM_INVALID");
                return;
            }
            Reply(context, 200, new
            {
                uploadType = "client",
                sliceSize = Drive.SliceSize,
                items = slices.Select(s => new { objectId = s.Id, length = s.Length, synckey = s.SyncKey, time = s.Time }),
                version = "1"
            });
        }

        /// <summary>
        /// The storage address of a slice: for upload, records the announced content hash; for download,
        /// only for a confirmed slice. The sync key must match the slice's.
        /// </summary>
        private void ObsAddress(HttpListenerContext context, Account account, string objectId)
        {
            var query = context.Request.QueryString;
            StoredDriveObject slice = Drive.GetObject(account.UserId, objectId);
            string bucket = query["objectBucketId"];
            if (slice == null || query["syncKey"] != slice.SyncKey || (!string.IsNullOrEmpty(bucket) && bucket != DriveStore.BucketId)
                || (query["loadType"] == "download" && !slice.Confirmed))
            {
                DriveError(context, 400, "PARAM_INVALID");
                return;
            }
            if (query["loadType"] == "upload")
            {
                slice.ContentSha256 = query["contentSha256"];
            }
            Reply(context, 200, new
            {
                url = BaseAddress + StoragePath + slice.Id,
                headers = new Dictionary<string, string> { { "x-obs-token", slice.Token } },
                objectBucketId = DriveStore.BucketId
            });
        }

        /// <summary>
        /// The storage: PUT takes a slice whose SHA-256 is the announced one, GET gives it back.
        /// </summary>
        private void Storage(HttpListenerContext context, string objectId, byte[] body)
        {
            StoredDriveObject slice = Drive.FindObject(objectId);
            if (slice == null || context.Request.Headers["x-obs-token"] != slice.Token)
            {
                Reply(context, 403, new { error = "access denied" });
                return;
            }
            if (context.Request.HttpMethod == "GET")
            {
                if (slice.Data == null)
                {
                    Reply(context, 404, new { error = "no content" });
                    return;
                }
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = slice.Data.Length;
                context.Response.OutputStream.Write(slice.Data, 0, slice.Data.Length);
                context.Response.Close();
                return;
            }
            string sha256;
            using (var hash = SHA256.Create())
            {
                sha256 = BitConverter.ToString(hash.ComputeHash(body)).Replace("-", "").ToLowerInvariant();
            }
            if (sha256 != slice.ContentSha256)
            {
                Reply(context, 400, new { error = "content does not match the announced SHA-256" });
                return;
            }
            if (!Drive.StoreSlice(slice, body))
            {
                Reply(context, 503, new { error = "storage unavailable" });
                return;
            }
            Reply(context, 200, new { });
        }

        private void ObjectComplete(HttpListenerContext context, Account account, string objectId)
        {
            StoredDriveObject slice = Drive.GetObject(account.UserId, objectId);
            if (slice == null || slice.Data == null)
            {
                DriveError(context, 400, "OBJECT_NOT_UPLOADED");
                return;
            }
            slice.Confirmed = true;
            Reply(context, 200, new { objectId });
        }

        /// <summary>
        /// Makes the file from its slices ("client": every listed slice confirmed; "exist": the slices
        /// of the user's file with the same content). 403 SAME_FILENAME_NOT_ALLOWED when the folder has
        /// a file of that name.
        /// </summary>
        private void CreateComplete(HttpListenerContext context, Account account, JObject request)
        {
            long size = (long)request["size"];
            string sha256 = (string)request["sha256"];
            JToken objectInfo = request["objectInfoList"]?.FirstOrDefault();
            StoredDriveFile existing = Drive.FindBySha256(account.UserId, sha256);
            List<string> keys;
            long sliceSize;
            if (objectInfo != null && objectInfo["objectBucketId"] != null && objectInfo["objectBucketId"].Type != JTokenType.Null)
            {
                keys = objectInfo["objectKeys"].Select(k => (string)k).ToList();
                sliceSize = (long)objectInfo["sliceSize"];
                if (keys.Count == 0 || keys.Any(k => Drive.GetObject(account.UserId, k) == null || !Drive.GetObject(account.UserId, k).Confirmed))
                {
                    DriveError(context, 400, "OBJECT_NOT_UPLOADED");
                    return;
                }
            }
            else if (existing != null)
            {
                keys = existing.ObjectKeys;
                sliceSize = existing.SliceSize;
            }
            else
            {
                DriveError(context, 400, "PARAM_INVALID");
                return;
            }
            if (account.UsedSpace + size > account.Quota)
            {
                DriveError(context, 403, "SPACE_NOT_ENOUGH");
                return;
            }
            StoredDriveFile file = Drive.CreateFile(new StoredDriveFile
            {
                UserId = account.UserId,
                FileName = (string)request["fileName"],
                ParentFolder = (string)request["parentFolder"]?.FirstOrDefault(),
                Size = size,
                Sha256 = sha256,
                Md5 = (string)request["md5"],
                MimeType = (string)request["mimeType"],
                SliceSize = sliceSize,
                ObjectKeys = keys,
                EncFekList = request["encFekList"]
            });
            if (file == null)
            {
                DriveError(context, 403, "SAME_FILENAME_NOT_ALLOWED");
                return;
            }
            account.UsedSpace += size;
            PhotoLibrary library = GetPhotoLibrary(account.UserId);
            byte[] content = library.GetAlbums().Any(a => a.Id == file.ParentFolder && !a.Recycled) ? PlainContent(account, file) : null;
            if (content != null)
            {
                library.AddMedia(file.ParentFolder, file.FileName, content);
            }
            Reply(context, 200, new { id = file.Id, fileName = file.FileName, mimeType = file.MimeType, parentFolder = new[] { file.ParentFolder }, contentVersion = "1" });
        }

        /// <summary>
        /// The file's content as the user sent it: the file key, sent encrypted under one of the user's
        /// drive keys, opens each slice. Null when the file key is under none of the keys the server issued
        /// to the user.
        /// </summary>
        private byte[] PlainContent(Account account, StoredDriveFile file)
        {
            foreach (JToken fek in file.EncFekList ?? new JArray())
            {
                StoredUserKey key = KeysOf(account.UserId).Keys.FirstOrDefault(k => k.DataType == 1 && k.KeyUuid == (string)fek["keyUuid"]);
                if (key == null)
                {
                    continue;
                }
                byte[] encFek = FromHex((string)fek["encFek"]);
                byte[] fileKey = FromHex(Encoding.UTF8.GetString(Decrypt(encFek.Skip(16).ToArray(), key.Key, encFek.Take(16).ToArray())));
                byte[] iv = FromHex((string)fek["IV"]);
                return file.ObjectKeys.SelectMany(k => Decrypt(Drive.FindObject(k).Data, fileKey, iv)).ToArray();
            }
            return null;
        }

        private static byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (var aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private static byte[] FromHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// Makes a folder (the request names the folder mime type) in the given parent folder and answers its id; 403
        /// SAME_FILENAME_NOT_ALLOWED when the parent has something of that name.
        /// </summary>
        private void CreateFolder(HttpListenerContext context, Account account, JObject request)
        {
            StoredDriveFile folder = Drive.CreateFile(new StoredDriveFile
            {
                UserId = account.UserId,
                FileName = (string)request["fileName"],
                ParentFolder = (string)request["parentFolder"].First,
                MimeType = (string)request["mimeType"],
                ObjectKeys = new List<string>()
            });
            if (folder == null)
            {
                DriveError(context, 403, "SAME_FILENAME_NOT_ALLOWED");
                return;
            }
            Reply(context, 200, new { id = folder.Id, fileName = folder.FileName, mimeType = folder.MimeType, parentFolder = new[] { folder.ParentFolder } });
        }

        private void DownloadAddress(HttpListenerContext context, Account account, string fileId)
        {
            StoredDriveFile file = Drive.GetFile(account.UserId, fileId);
            if (file == null)
            {
                DriveError(context, 404, "FILE_NOT_EXIST");
                return;
            }
            List<StoredDriveObject> slices = file.ObjectKeys.Select(k => Drive.GetObject(account.UserId, k)).ToList();
            Reply(context, 200, new
            {
                encFekList = file.EncFekList,
                sha256 = file.Sha256,
                objectInfoList = new[]
                {
                    new
                    {
                        objectBucketId = DriveStore.BucketId,
                        objectKeys = file.ObjectKeys,
                        sliceSize = file.SliceSize,
                        synckeys = slices.Select(s => s.SyncKey),
                        timeStamp = slices[0].Time,
                        attributes = new[] { new { name = "", length = file.Size } }
                    }
                }
            });
        }

        /// <summary>
        /// The file's details, only the asked fields when "fields" names them.
        /// </summary>
        private void FileDetails(HttpListenerContext context, Account account, string fileId)
        {
            StoredDriveFile file = Drive.GetFile(account.UserId, fileId);
            if (file == null)
            {
                DriveError(context, 404, "FILE_NOT_EXIST");
                return;
            }
            JObject details = JObject.FromObject(new { id = file.Id, fileName = file.FileName, size = file.Size, md5 = file.Md5, sha256 = file.Sha256, mimeType = file.MimeType, parentFolder = new[] { file.ParentFolder } });
            string fields = context.Request.QueryString["fields"];
            if (!string.IsNullOrEmpty(fields) && fields != "*")
            {
                foreach (JProperty property in details.Properties().Where(p => !fields.Split(',').Contains(p.Name)).ToList())
                {
                    property.Remove();
                }
            }
            Reply(context, 200, details);
        }

        /// <summary>
        /// The files of the folder named in queryParam ("recycled=false and 'id' in parentFolder"), in
        /// one page (no nextCursor).
        /// </summary>
        private void ListFolder(HttpListenerContext context, Account account)
        {
            Match folder = Regex.Match(context.Request.QueryString["queryParam"] ?? string.Empty, "'([^']*)' in parentFolder");
            if (!folder.Success)
            {
                DriveError(context, 400, "PARAM_INVALID");
                return;
            }
            Reply(context, 200, new
            {
                files = Drive.GetFiles(account.UserId).Where(f => f.ParentFolder == folder.Groups[1].Value).Select(f => new { id = f.Id, fileName = f.FileName, mimeType = f.MimeType }),
                nextCursor = (string)null
            });
        }

        private static void DriveError(HttpListenerContext context, int status, string reason)
        {
            Reply(context, status, new { error = new { errorCode = status.ToString(), errorDetail = new[] { new { reason } } } });
        }
    }
}
