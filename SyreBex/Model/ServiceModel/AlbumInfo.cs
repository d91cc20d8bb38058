namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 端云同步中的相册信息
    /// </summary>
    public class AlbumInfo
    {
        public string albumId { get; set; }

        public string albumName { get; set; }

        public string albumType { get; set; }

        /// <summary>
        /// 创建时间（毫秒时间戳）
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// 相册扩展属性（JSON 文本）
        /// </summary>
        public string expand { get; set; }

        /// <summary>
        /// 相册对应的本地路径
        /// </summary>
        public string lpath { get; set; }
    }
}
