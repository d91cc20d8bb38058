namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图片更新状态
    /// </summary>
    public enum GalleryState
    {
        /// <summary>
        /// 默认
        /// </summary>
        None,

        /// <summary>
        /// 添加 
        /// </summary>
        Add,

        /// <summary>
        /// 修改
        /// </summary>
        Modify,

        /// <summary>
        /// 图片列表中的文件状态. These follow Modify implicitly: Normal 3, New 4, Uploading 5,
        /// Synchronously 6, Recycle 7.
        /// </summary>
        Normal,
        New,
        Uploading,
        Synchronously,
        Recycle,

        /// <summary>
        /// 未同步的初始状态，与 None 同为 0：the gallery SQL deletes such rows with
        /// "GalleryState = 0".
        /// </summary>
        Default = None
    }
}
