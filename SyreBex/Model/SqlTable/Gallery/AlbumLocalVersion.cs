namespace SyreBex.Model.SqlTable.Gallery
{
    public class AlbumLocalVersion
    {
        /// <summary>
        /// AlbumVersion字段
        /// </summary>
        public string AlbumVersion
        {
            get;
            set;
        }

        /// <summary>
        /// AlbumListVersion字段
        /// </summary>
        public string AlbumListVersion
        {
            get;
            set;
        }

        /// <summary>
        /// LatestVersion字段
        /// </summary>
        public long LatestVersion
        {
            get;
            set;
        }

        /// <summary>
        /// ClearVersion字段
        /// </summary>
        public string ClearVersion
        {
            get;
            set;
        }

        /// <summary>
        /// UpdateTime字段
        /// </summary>
        public long UpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// HasDownAll字段，1 表示已全部下载
        /// </summary>
        public int HasDownAll
        {
            get;
            set;
        }

        /// <summary>
        /// TempVersion字段
        /// </summary>
        public long TempVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Cursor字段
        /// </summary>
        public string Cursor
        {
            get;
            set;
        }

        /// <summary>
        /// RecyCursor字段
        /// </summary>
        public string RecyCursor
        {
            get;
            set;
        }

        /// <summary>
        /// BriefingTime字段
        /// </summary>
        public long BriefingTime
        {
            get;
            set;
        }

        /// <summary>
        /// SyncToken字段
        /// </summary>
        public string SyncToken
        {
            get;
            set;
        }

        /// <summary>
        /// CloudPhotoVersion字段
        /// </summary>
        public string CloudPhotoVersion
        {
            get;
            set;
        }

        /// <summary>
        /// FileCursor字段
        /// </summary>
        public string FileCursor
        {
            get;
            set;
        }
    }
}
