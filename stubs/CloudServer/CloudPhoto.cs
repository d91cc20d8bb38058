// The cloud photo (album) endpoints of the server: /cloudPhoto/v1/about, versions, album list, the change
// feed, the sync lock, a media's record with the address of its content, the batch of album and media
// writes and media reads, the content itself and the portal's download tasks (/pcclient/queryDownloadTask),
// each answering from the signed-in user's PhotoLibrary.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string CloudPhotoPath = "/cloudPhoto/v1/";
        private const string MediaContentPath = "/photoStorage/";

        private readonly Dictionary<string, PhotoLibrary> photoLibraries = new Dictionary<string, PhotoLibrary>();

        /// <summary>
        /// A user's photo library, empty until something is added to it.
        /// </summary>
        public PhotoLibrary GetPhotoLibrary(string userId)
        {
            lock (photoLibraries)
            {
                PhotoLibrary library;
                if (!photoLibraries.TryGetValue(userId, out library))
                {
                    library = new PhotoLibrary();
                    photoLibraries.Add(userId, library);
                }
                return library;
            }
        }

        /// <summary>
        /// Answers a /cloudPhoto/v1/ request; false for any other path.
        /// </summary>
        private bool HandleCloudPhoto(HttpListenerContext context, string path, byte[] body)
        {
            if (path.StartsWith(MediaContentPath))
            {
                MediaContent(context, path.Substring(MediaContentPath.Length).Split('/'));
                return true;
            }
            if (!path.StartsWith(CloudPhotoPath))
            {
                return false;
            }
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return true;
            }
            PhotoLibrary library = GetPhotoLibrary(account.UserId);
            HttpListenerRequest request = context.Request;
            string lockToken = request.Headers["x-hw-lock"];
            long cursor;
            switch (request.HttpMethod + " " + path.Substring(CloudPhotoPath.Length))
            {
                case "GET about":
                    Reply(context, 200, new { dataVersion = PhotoLibrary.DataVersion });
                    break;
                case "GET changes/getStartCursor":
                    if (library.VersionsUnavailable)
                    {
                        Reply(context, 503, new { error = "versions unavailable" });
                        break;
                    }
                    Reply(context, 200, library.GetVersions());
                    break;
                case "GET albums":
                    Reply(context, 200, library.ListAlbums(int.Parse(request.QueryString["type"] ?? "0"), request.QueryString["recycled"] == "true"));
                    break;
                case "GET changes":
                    if (!long.TryParse(request.QueryString["cursor"], out cursor))
                    {
                        Reply(context, 400, new { error = "cursor missing" });
                        break;
                    }
                    Reply(context, 200, library.GetChanges(cursor));
                    break;
                case "POST lock":
                    string token = library.Lock(lockToken);
                    if (token == null)
                    {
                        Reply(context, 409, new { error = "locked by another device" });
                        break;
                    }
                    Reply(context, 200, new { xhwlock = token, lockInterval = PhotoLibrary.LockSeconds });
                    break;
                case "DELETE lock":
                    library.Unlock(lockToken);
                    Reply(context, 200, new { });
                    break;
                case "POST batch":
                    var results = new List<object>();
                    foreach (JToken item in ReadJson(body)["batchReq"])
                    {
                        if ((string)item["operation"] == "get")
                        {
                            object details = MediaDetails(account.UserId, library, (string)item["resourceFileId"]);
                            results.Add(details == null ? new { httpCode = "404", httpBody = (object)new { error = "no such media" } } : new { httpCode = "200", httpBody = details });
                            continue;
                        }
                        JToken headers = item["httpHeader"];
                        Tuple<int, object> result = library.Write((string)item["httpMethod"], (string)item["url"],
                            (string)headers?["x-hw-lock"]?.First, (string)headers?["x-hw-delete-mode"]?.First, item["httpBody"] as JObject ?? new JObject());
                        results.Add(new { httpCode = result.Item1.ToString(), httpBody = result.Item2 });
                    }
                    Reply(context, 200, new { batchRes = results });
                    break;
                default:
                    object media = request.HttpMethod == "GET" && path.StartsWith(CloudPhotoPath + "media/") ? MediaDetails(account.UserId, library, path) : null;
                    if (media == null)
                    {
                        Reply(context, 404, new { error = "no such endpoint or media: " + request.HttpMethod + " " + path });
                        break;
                    }
                    Reply(context, 200, media);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The record of the media that the address (/cloudPhoto/v1/media/{id}, with or without a query) names,
        /// its unencrypted content as the one attachment and its status (2 when offline); null if the library has no such media.
        /// </summary>
        private object MediaDetails(string userId, PhotoLibrary library, string address)
        {
            string mediaId = address.Split('?')[0].Split('/').Last();
            StoredMedia item = library.GetMedia().FirstOrDefault(x => x.Id == mediaId);
            if (item == null)
            {
                return null;
            }
            var resource = new { length = item.Size, downloadUrl = new { method = "GET", url = BaseAddress + MediaContentPath + userId + "/" + item.Id } };
            return new { id = item.Id, fileName = item.FileName, albumId = item.AlbumId, size = item.Size, status = item.Offline ? 2 : 0, attachments = new[] { new { usage = "content", asset = new { id = item.Id, resource } } } };
        }

        /// <summary>
        /// The content of a media (/photoStorage/{userId}/{mediaId}), from the byte a "Range: bytes=n-" asks for.
        /// </summary>
        private void MediaContent(HttpListenerContext context, string[] parts)
        {
            StoredMedia item = parts.Length == 2 ? GetPhotoLibrary(parts[0]).GetMedia().FirstOrDefault(x => x.Id == parts[1]) : null;
            if (item == null)
            {
                Reply(context, 404, new { error = "no such media" });
                return;
            }
            long start = 0;
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                long.TryParse(range.Substring("bytes=".Length).TrimEnd('-'), out start);
            }
            context.Response.StatusCode = start > 0 ? 206 : 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = item.Content.Length - start;
            context.Response.OutputStream.Write(item.Content, (int)start, (int)(item.Content.Length - start));
            context.Response.Close();
        }

        /// <summary>
        /// The media ids of a download task of the portal page (taskType "CloudPhoto"), from the user's photo
        /// library; code "1" when there is no such task.
        /// </summary>
        private void QueryDownloadTask(HttpListenerContext context, byte[] body)
        {
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            JObject request = ReadJson(body);
            List<string> mediaIds = (string)request["taskType"] == "CloudPhoto" ? GetPhotoLibrary(account.UserId).GetDownloadTask((string)request["taskId"]) : null;
            if (mediaIds == null)
            {
                Reply(context, 200, new { code = "1", info = "no such task" });
                return;
            }
            Reply(context, 200, new { code = "0", info = "success", downloadFileIDList = mediaIds });
        }
    }
}
