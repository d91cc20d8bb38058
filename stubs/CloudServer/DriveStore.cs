using System;
using System.Collections.Generic;
using System.Linq;

namespace CloudStub
{
    /// <summary>
    /// The drive's files and slices, in memory. All members are safe to call from the request threads
    /// and from tests.
    /// </summary>
    public class DriveStore
    {
        public const string BucketId = "bucket-1";

        private readonly object sync = new object();
        private readonly Dictionary<string, StoredDriveObject> objects = new Dictionary<string, StoredDriveObject>();
        private readonly Dictionary<string, StoredDriveFile> files = new Dictionary<string, StoredDriveFile>();
        private readonly HashSet<string> reservedIds = new HashSet<string>();
        private int storedSlices;

        /// <summary>
        /// Slice size uploadStart hands out.
        /// </summary>
        public long SliceSize { get; set; } = 4 * 1024 * 1024;

        /// <summary>
        /// How many slice uploads the storage takes; after that it refuses them (503) as if out of service.
        /// </summary>
        public int AcceptSlices { get; set; } = int.MaxValue;

        public string ReserveId()
        {
            lock (sync)
            {
                string id = Guid.NewGuid().ToString("N");
                reservedIds.Add(id);
                return id;
            }
        }

        /// <summary>
        /// The user's file with this content, or null.
        /// </summary>
        public StoredDriveFile FindBySha256(string userId, string sha256)
        {
            lock (sync)
            {
                return files.Values.FirstOrDefault(f => f.UserId == userId && f.Sha256 == sha256);
            }
        }

        /// <summary>
        /// Announces the slices of a file of the given size; fileId must be a reserved id or null.
        /// </summary>
        public List<StoredDriveObject> StartUpload(string userId, long size, string fileId)
        {
            lock (sync)
            {
                if (fileId != null && !reservedIds.Contains(fileId))
                {
                    return null;
                }
                var slices = new List<StoredDriveObject>();
                for (long offset = 0; offset < size || slices.Count == 0; offset += SliceSize)
                {
                    var slice = new StoredDriveObject
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        UserId = userId,
                        Length = Math.Min(SliceSize, size - offset),
                        SyncKey = Guid.NewGuid().ToString("N"),
                        Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                        Token = Guid.NewGuid().ToString("N"),
                        FileId = fileId
                    };
                    objects.Add(slice.Id, slice);
                    slices.Add(slice);
                }
                return slices;
            }
        }

        /// <summary>
        /// The user's slice, or null.
        /// </summary>
        public StoredDriveObject GetObject(string userId, string objectId)
        {
            lock (sync)
            {
                StoredDriveObject slice;
                return objects.TryGetValue(objectId, out slice) && slice.UserId == userId ? slice : null;
            }
        }

        /// <summary>
        /// A slice by id (the storage address names no user), or null.
        /// </summary>
        public StoredDriveObject FindObject(string objectId)
        {
            lock (sync)
            {
                StoredDriveObject slice;
                return objects.TryGetValue(objectId, out slice) ? slice : null;
            }
        }

        /// <summary>
        /// Takes a slice's content unless the storage refuses it (false).
        /// </summary>
        public bool StoreSlice(StoredDriveObject slice, byte[] data)
        {
            lock (sync)
            {
                if (storedSlices >= AcceptSlices)
                {
                    return false;
                }
                storedSlices++;
                slice.Data = data;
                return true;
            }
        }

        /// <summary>
        /// Creates a file from confirmed slices; null when the folder already has a file of that name.
        /// </summary>
        public StoredDriveFile CreateFile(StoredDriveFile file)
        {
            lock (sync)
            {
                if (files.Values.Any(f => f.UserId == file.UserId && f.ParentFolder == file.ParentFolder && f.FileName == file.FileName))
                {
                    return null;
                }
                string reserved = file.ObjectKeys.Select(k => objects[k].FileId).FirstOrDefault(id => id != null);
                file.Id = reserved != null && !files.ContainsKey(reserved) ? reserved : Guid.NewGuid().ToString("N");
                files.Add(file.Id, file);
                return file;
            }
        }

        /// <summary>
        /// The user's file, or null.
        /// </summary>
        public StoredDriveFile GetFile(string userId, string fileId)
        {
            lock (sync)
            {
                StoredDriveFile file;
                return files.TryGetValue(fileId, out file) && file.UserId == userId ? file : null;
            }
        }

        /// <summary>
        /// The user's files, oldest first.
        /// </summary>
        public List<StoredDriveFile> GetFiles(string userId)
        {
            lock (sync)
            {
                return files.Values.Where(f => f.UserId == userId).ToList();
            }
        }

        /// <summary>
        /// Slices stored so far (accepted uploads), across users.
        /// </summary>
        public int StoredSlices
        {
            get
            {
                lock (sync)
                {
                    return storedSlices;
                }
            }
        }
    }
}
