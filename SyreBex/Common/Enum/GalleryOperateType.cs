namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库操作类型
    /// </summary>
    public enum GalleryOperateType
    {
        /// <summary>
        /// 默认
        /// </summary>
        None,
        /// <summary>
        /// 图库上传
        /// </summary>
        GalleryUpload,
        /// <summary>
        /// 图库下载
        /// </summary>
        GalleryDownload,
        /// <summary>
        /// 图库删除
        /// </summary>
        GalleryDelete,
        /// <summary>
        /// 图库移动
        /// </summary>
        GalleryMove,
        /// <summary>
        /// 图库收藏（取消收藏）
        /// </summary>
        GalleryFavorite,
        /// <summary>
        /// 图库回收站图片删除
        /// </summary>
        GalleryRecycleDelete,
        /// <summary>
        /// 图库回收站恢复
        /// </summary>
        GalleryRecycleRestore,
        /// <summary>
        /// 图库下载
        /// </summary>
        GalleryDownloadAll,

        /// <summary>
        /// 图库回收站清空
        /// </summary>
        GalleryClearAllRecycle,
    }
}
