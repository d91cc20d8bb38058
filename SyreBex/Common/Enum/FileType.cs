namespace SyreBex.Common.Enum
{

    /// <summary>
    /// 图片类型
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// 连拍底部总入口（图片列表中没有，仅客户端使用）
        /// </summary>
        Continuous = -1,
        /// <summary>
        /// 默认值
        /// </summary>
        Defalut,

        /// <summary>
        /// 普通图片
        /// </summary>
        NormalImage,

        /// <summary>
        /// 散景图
        /// </summary>
        SoundImage,

        /// <summary>
        /// 追焦图
        /// </summary>
        FocusImage,
        /// <summary>
        /// 视频
        /// </summary>
        Video,
        /// <summary>
        /// 截屏
        /// </summary>
        Screenshot,
        /// <summary>
        ///双摄相册
        /// </summary>
        ApertureFile,

        /// <summary>
        /// 3d相册
        /// </summary>
        ThreeDGallery,

        /// <summary>
        ///文档相册
        /// </summary>
        DocumentGallery,

        /// <summary>
        /// 动态照片
        /// </summary>
        LivePhoto,

        /// <summary>
        /// Continuous is -1, so Defalut starts again at 0 and LivePhoto ends at 9. This explicit 11
        /// leaves 10 without a member and makes Gif 12. A value read as 10 matches no named member
        /// here.
        /// </summary>
        ThreeDModelPhoto = 11,

        Gif,

        /// <summary>
        /// OriginalFile 13 follows Gif 12, then Image 14 and VideoFile 15. GalleryFile keeps Image as
        /// the saved type of a Gif.
        /// </summary>
        OriginalFile,
        Image,
        VideoFile
    }
}
