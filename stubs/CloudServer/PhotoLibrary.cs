using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    /// <summary>
    /// One user's cloud photo library: albums, media, their versions and the sync lock every write needs.
    /// Each media change takes the next library version (latestVersion), which is also the cursor of the
    /// change feed; album changes move the album versions. All members are safe to call from the request
    /// threads and from tests.
    /// </summary>
    public class PhotoLibrary
    {
        private const string NameExists = "31004932";
        private const string NotFound = "31004909";
        private const string LockNotHeld = "31004010";

        private readonly object sync = new object();
        private readonly List<StoredAlbum> albums = new List<StoredAlbum>();
        private readonly List<StoredMedia> media = new List<StoredMedia>();
        private readonly Dictionary<string, List<string>> downloadTasks = new Dictionary<string, List<string>>();
        private long latestVersion;
        private long albumVersion;
        private long albumListVersion;
        private string lockToken;
        private DateTime lockExpires;

        /// <summary>
        /// The cloud photo version the user's data is in (/cloudPhoto/v1/about).
        /// </summary>
        public const string DataVersion = "v2.0";

        /// <summary>
        /// How long a sync lock lasts without renewal.
        /// </summary>
        public const int LockSeconds = 60;

        /// <summary>
        /// While set, the versions query (changes/getStartCursor) fails as a server error.
        /// </summary>
        public bool VersionsUnavailable { get; set; }

        /// <summary>
        /// Changes per page of the change feed.
        /// </summary>
        private const int ChangePageSize = 100;

        public StoredAlbum AddAlbum(string albumName)
        {
            lock (sync)
            {
                var album = new StoredAlbum { Id = NewId(), AlbumName = albumName, CreatedTime = Now() };
                albums.Add(album);
                albumVersion++;
                albumListVersion++;
                return album;
            }
        }

        /// <summary>
        /// Adds an image to an album, as an upload from another device would; without content, its bytes are
        /// fileName.Length KB of zeros.
        /// </summary>
        public StoredMedia AddMedia(string albumId, string fileName, byte[] content = null)
        {
            lock (sync)
            {
                byte[] data = content ?? new byte[fileName.Length * 1024];
                var item = new StoredMedia
                {
                    Id = NewId(), AlbumId = albumId, FileName = fileName, FileType = 14, HashId = NewId(), Size = data.Length, Content = data,
                    CreatedTime = Now(), EditedTime = Now(), Version = ++latestVersion
                };
                media.Add(item);
                return item;
            }
        }

        /// <summary>
        /// Deletes a media for good, as another device would; false if there is none.
        /// </summary>
        public bool DeleteMedia(string mediaId)
        {
            lock (sync)
            {
                StoredMedia item = FindMedia(mediaId);
                if (item == null)
                {
                    return false;
                }
                item.Deleted = true;
                item.Version = ++latestVersion;
                return true;
            }
        }

        /// <summary>
        /// All albums, recycled ones included.
        /// </summary>
        public List<StoredAlbum> GetAlbums()
        {
            lock (sync)
            {
                return albums.ToList();
            }
        }

        /// <summary>
        /// The media that are not deleted.
        /// </summary>
        public List<StoredMedia> GetMedia()
        {
            lock (sync)
            {
                return media.Where(x => !x.Deleted).ToList();
            }
        }

        /// <summary>
        /// A download task, as the portal page makes one for the media the user picked to download on the PC:
        /// its task id.
        /// </summary>
        public string AddDownloadTask(params string[] mediaIds)
        {
            lock (sync)
            {
                string taskId = NewId();
                downloadTasks.Add(taskId, mediaIds.ToList());
                return taskId;
            }
        }

        /// <summary>
        /// The media ids of a download task; null if there is no such task.
        /// </summary>
        internal List<string> GetDownloadTask(string taskId)
        {
            lock (sync)
            {
                List<string> mediaIds;
                return taskId != null && downloadTasks.TryGetValue(taskId, out mediaIds) ? mediaIds.ToList() : null;
            }
        }

        /// <summary>
        /// Takes (or renews, given the holder's token) the sync lock; null while another device holds it.
        /// </summary>
        public string Lock(string token)
        {
            lock (sync)
            {
                bool held = lockToken != null && lockExpires > DateTime.Now;
                if (held && token != lockToken)
                {
                    return null;
                }
                if (!held)
                {
                    lockToken = token ?? NewId();
                }
                lockExpires = DateTime.Now.AddSeconds(LockSeconds);
                return lockToken;
            }
        }

        public void Unlock(string token)
        {
            lock (sync)
            {
                if (token == lockToken)
                {
                    lockToken = null;
                }
            }
        }

        internal object GetVersions()
        {
            lock (sync)
            {
                return new { albumVersion = albumVersion.ToString(), albumListVersion = albumListVersion.ToString(), latestVersion = latestVersion.ToString(), clearVersion = "0" };
            }
        }

        internal object ListAlbums(int type, bool withRecycled)
        {
            lock (sync)
            {
                return new { albums = albums.Where(x => x.Type == type && (withRecycled || !x.Recycled)).Select(x => x.ToJson()).ToList() };
            }
        }

        /// <summary>
        /// The changes after the cursor (a library version), oldest first, one page; nextCursor names the
        /// next page and is null on the last.
        /// </summary>
        internal object GetChanges(long cursor)
        {
            lock (sync)
            {
                List<StoredMedia> changed = media.Where(x => x.Version > cursor).OrderBy(x => x.Version).ToList();
                List<StoredMedia> page = changed.Take(ChangePageSize).ToList();
                return new
                {
                    changes = page.Select(x => x.Deleted ? (object)new { mediaId = x.Id, deleted = true } : new { mediaId = x.Id, deleted = false, media = x.ToJson() }).ToList(),
                    nextCursor = changed.Count > page.Count ? page.Last().Version.ToString() : null
                };
            }
        }

        /// <summary>
        /// One write of a batch (album create, update, delete; media update, delete) under the lock whose
        /// token it carries: the HTTP status and body of its answer.
        /// </summary>
        internal Tuple<int, object> Write(string method, string url, string token, string deleteMode, JObject body)
        {
            lock (sync)
            {
                if (token == null || token != lockToken || lockExpires <= DateTime.Now)
                {
                    return Error(409, LockNotHeld, "the sync lock is not held");
                }
                string[] parts = url.Split('?')[0].Trim('/').Split('/');
                string route = method.ToUpperInvariant() + " " + (parts.Length > 2 ? parts[2] : "") + (parts.Length > 3 ? "/id" : "");
                string id = parts.Length > 3 ? parts[3] : null;
                switch (route)
                {
                    case "POST albums":
                        return CreateAlbum(body);
                    case "PATCH albums/id":
                        return UpdateAlbum(id, body);
                    case "DELETE albums/id":
                        return DeleteAlbum(id, deleteMode);
                    case "PATCH media/id":
                        return UpdateMedia(id, body);
                    case "DELETE media/id":
                        if (!DeleteMedia(id))
                        {
                            return Error(404, NotFound, "no media " + id);
                        }
                        return Tuple.Create(200, (object)new { });
                    default:
                        return Error(404, NotFound, "no such operation: " + method + " " + url);
                }
            }
        }

        private Tuple<int, object> CreateAlbum(JObject body)
        {
            string id = (string)body["id"] ?? NewId();
            string albumName = (string)body["albumName"];
            if (albums.Any(x => x.Id == id || (!x.Recycled && x.AlbumName == albumName)))
            {
                return Error(409, NameExists, "album exists: " + albumName);
            }
            var album = new StoredAlbum
            {
                Id = id, AlbumName = albumName, Type = (int?)body["type"] ?? 0, CreatedTime = (string)body["createdTime"] ?? Now(),
                LocalPath = (string)body["localPath"], Properties = (string)body["properties"]
            };
            albums.Add(album);
            albumVersion++;
            albumListVersion++;
            return Tuple.Create(200, album.ToJson());
        }

        private Tuple<int, object> UpdateAlbum(string id, JObject body)
        {
            StoredAlbum album = albums.FirstOrDefault(x => x.Id == id && !x.Recycled);
            if (album == null)
            {
                return Error(404, NotFound, "no album " + id);
            }
            string albumName = (string)body["albumName"];
            if (albumName != null && albums.Any(x => x != album && !x.Recycled && x.AlbumName == albumName))
            {
                return Error(409, NameExists, "album exists: " + albumName);
            }
            album.AlbumName = albumName ?? album.AlbumName;
            album.LocalPath = (string)body["localPath"] ?? album.LocalPath;
            album.Properties = (string)body["properties"] ?? album.Properties;
            albumVersion++;
            return Tuple.Create(200, album.ToJson());
        }

        /// <summary>
        /// In recycle mode the album and its media go to the recycle bin; otherwise both are deleted.
        /// </summary>
        private Tuple<int, object> DeleteAlbum(string id, string deleteMode)
        {
            StoredAlbum album = albums.FirstOrDefault(x => x.Id == id && !x.Recycled);
            if (album == null)
            {
                return Error(404, NotFound, "no album " + id);
            }
            bool recycle = deleteMode == "recycle";
            if (recycle)
            {
                album.Recycled = true;
            }
            else
            {
                albums.Remove(album);
            }
            foreach (StoredMedia item in media.Where(x => x.AlbumId == id && !x.Deleted))
            {
                if (recycle)
                {
                    item.Recycled = true;
                    item.RecycledTime = item.RecycledTime ?? Now();
                }
                else
                {
                    item.Deleted = true;
                }
                item.Version = ++latestVersion;
            }
            albumVersion++;
            albumListVersion++;
            return Tuple.Create(200, (object)new { });
        }

        private Tuple<int, object> UpdateMedia(string id, JObject body)
        {
            StoredMedia item = FindMedia(id);
            string albumId = (string)body["albumId"];
            if (item == null || (albumId != null && !albums.Any(x => x.Id == albumId)))
            {
                return Error(404, NotFound, "no media " + id + " or album " + albumId);
            }
            item.AlbumId = albumId ?? item.AlbumId;
            item.FileName = (string)body["fileName"] ?? item.FileName;
            item.Favorite = (bool?)body["favorite"] ?? item.Favorite;
            item.Properties = (string)body["properties"] ?? item.Properties;
            bool recycled = (bool?)body["recycled"] ?? item.Recycled;
            item.RecycledTime = recycled ? item.RecycledTime ?? Now() : null;
            item.Recycled = recycled;
            item.EditedTime = Now();
            item.Version = ++latestVersion;
            return Tuple.Create(200, item.ToJson());
        }

        private StoredMedia FindMedia(string id)
        {
            return media.FirstOrDefault(x => x.Id == id && !x.Deleted);
        }

        private static Tuple<int, object> Error(int status, string errorCode, string description)
        {
            return Tuple.Create(status, (object)new { error = new { errorDetail = new[] { new { errorCode, description } } } });
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        }
    }
}
