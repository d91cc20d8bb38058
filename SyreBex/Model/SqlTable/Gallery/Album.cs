namespace SyreBex.Model.SqlTable.Gallery
{
    /// <summary>
    /// One row of the Album table, with property names matching its columns. AlbumTrans reads the
    /// properties by column position and writes them by parameter index. These plain properties
    /// raise no change notification.
    /// </summary>
    public class Album
    {
        /// <summary>
        /// AlbumId字段
        /// </summary>
        public string AlbumId
        {
            get;
            set;
        }

        /// <summary>
        /// AlbumName字段
        /// </summary>
        public string AlbumName
        {
            get;
            set;
        }

        /// <summary>
        /// CreateTime字段
        /// </summary>
        public long CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Lpath字段
        /// </summary>
        public string Lpath
        {
            get;
            set;
        }

        /// <summary>
        /// AlbumType字段
        /// </summary>
        public string AlbumType
        {
            get;
            set;
        }

        /// <summary>
        /// Operation字段
        /// </summary>
        public string Operation
        {
            get;
            set;
        }

        /// <summary>
        /// IsDelete字段
        /// </summary>
        public int IsDelete
        {
            get;
            set;
        }

        /// <summary>
        /// Expand字段
        /// </summary>
        public string Expand
        {
            get;
            set;
        }
    }
}
