namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 图片元数据
    /// </summary>
    public class PictureMetadata
    {
        /// <summary>
        /// 旋转角度
        /// </summary>
        public int rotation { get; set; }
    }
}
