namespace CloudStub
{
    /// <summary>
    /// One photo or video of a photo library. A deleted one stays as a tombstone so the change feed can
    /// report the deletion.
    /// </summary>
    public class StoredMedia
    {
        public string Id { get; set; }

        public string AlbumId { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The client's FileType number (Image 14, VideoFile 15, ...).
        /// </summary>
        public int FileType { get; set; }

        public string HashId { get; set; }

        public long Size { get; set; }

        /// <summary>
        /// The file's bytes, Size of them.
        /// </summary>
        public byte[] Content { get; set; }

        public string CreatedTime { get; set; }

        public string EditedTime { get; set; }

        public bool Favorite { get; set; }

        public bool Recycled { get; set; }

        public string RecycledTime { get; set; }

        public string Properties { get; set; }

        public bool Deleted { get; set; }

        /// <summary>
        /// The cloud copy is offline: the media's record has status 2.
        /// </summary>
        public bool Offline { get; set; }

        /// <summary>
        /// The library version of the media's latest change.
        /// </summary>
        public long Version { get; set; }

        internal object ToJson()
        {
            return new
            {
                id = Id,
                albumId = AlbumId,
                fileName = FileName,
                fileType = FileType,
                hashId = HashId,
                size = Size,
                createdTime = CreatedTime,
                editedTime = EditedTime,
                favorite = Favorite,
                recycled = Recycled,
                recycledTime = RecycledTime,
                properties = Properties,
                status = "normal"
            };
        }
    }
}
