namespace CloudStub
{
    /// <summary>
    /// One album of a photo library.
    /// </summary>
    public class StoredAlbum
    {
        public string Id { get; set; }

        public string AlbumName { get; set; }

        /// <summary>
        /// 0 for an ordinary album.
        /// </summary>
        public int Type { get; set; }

        public string CreatedTime { get; set; }

        public string LocalPath { get; set; }

        public string Properties { get; set; }

        /// <summary>
        /// Deleted in recycle mode: kept, but left out of the album list unless recycled ones are asked for.
        /// </summary>
        public bool Recycled { get; set; }

        internal object ToJson()
        {
            return new { id = Id, albumName = AlbumName, type = Type, createdTime = CreatedTime, localPath = LocalPath, properties = Properties };
        }
    }
}
