namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 云端相册
    /// </summary>
    public class CloudAlbum
    {
        public string id { get; set; }

        public string albumName { get; set; }

        /// <summary>
        /// 相册类型，0 为普通相册
        /// </summary>
        public int type { get; set; }

        public string createdTime { get; set; }

        /// <summary>
        /// 相册扩展属性（JSON 文本）
        /// </summary>
        public string properties { get; set; }

        public string localPath { get; set; }
    }
}
