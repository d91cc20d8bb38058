// The cloud photo (album) endpoints of the server: /cloudPhoto/v1/about, versions, album list, the change
// feed, the sync lock and the batch of album and media writes, each answering from the signed-in user's
// PhotoLibrary.
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string CloudPhotoPath = "/cloudPhoto/v1/";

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
                        JToken headers = item["httpHeader"];
                        Tuple<int, object> result = library.Write((string)item["httpMethod"], (string)item["url"],
                            (string)headers?["x-hw-lock"]?.First, (string)headers?["x-hw-delete-mode"]?.First, item["httpBody"] as JObject ?? new JObject());
                        results.Add(new { httpCode = result.Item1.ToString(), httpBody = result.Item2 });
                    }
                    Reply(context, 200, new { batchRes = results });
                    break;
                default:
                    Reply(context, 404, new { error = "no such endpoint: " + request.HttpMethod + " " + path });
                    break;
            }
            return true;
        }
    }
}
