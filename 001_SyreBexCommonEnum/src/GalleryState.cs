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
        Modify
    }
}
