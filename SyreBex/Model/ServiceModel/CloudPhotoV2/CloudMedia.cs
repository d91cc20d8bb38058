/*
 * Media file record from cloud album 2.0, carried in MediaChange entries; many of its fields
 * reappear in FileInfo under other names or types.
 */
using Newtonsoft.Json.Linq;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 云端媒体文件
    /// </summary>
    public class CloudMedia
    {
        public string id { get; set; }

        public string albumId { get; set; }

        public string fileName { get; set; }

        /// <summary>
        /// 文件类型，取值同 FileType
        /// </summary>
        public int fileType { get; set; }

        public string hashId { get; set; }

        /// <summary>
        /// Size is a long, the same type as FileInfo.size.
        /// </summary>
        public long size { get; set; }

        /// <summary>
        /// Times are kept as text here, unlike the millisecond number in FileInfo.createTime.
        /// </summary>
        public string createdTime { get; set; }

        public string editedTime { get; set; }

        public bool favorite { get; set; }

        /// <summary>
        /// 在回收站中
        /// </summary>
        public bool recycled { get; set; }

        /// <summary>
        /// 进入回收站的时间，不在回收站时为空
        /// </summary>
        public string recycledTime { get; set; }

        public string properties { get; set; }

        public string thumbnaiDownladLink { get; set; }

        public string smallThumbnaiDownloadLink { get; set; }

        public PictureMetadata pictureMetadata { get; set; }

        /// <summary>
        /// Video metadata stays an untyped JObject, so whatever fields the server sends are kept.
        /// </summary>
        public JObject videoMetadata { get; set; }

        /// <summary>
        /// Status text; FileInfo keeps the cloud album 2.0 status in statusV2.
        /// </summary>
        public string status { get; set; }
    }
}
