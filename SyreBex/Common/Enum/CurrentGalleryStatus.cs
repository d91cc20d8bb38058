namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库当前状态
    /// </summary>
    public enum CurrentGalleryStatus
    {
        /// <summary>
        /// 图片列表
        /// </summary>
        GalleryList = 0,

        /// <summary>
        /// 图片详情
        /// </summary>
        Detail,

        /// <summary>
        /// 连拍详情详情
        /// </summary>
        ContinuousShootingDetail,
    }
}
