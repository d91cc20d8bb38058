namespace SyreBex.Common.Enum
{
    /// <summary>
    /// Values are implicit and match the numbers in the member comments, 0 to 3. Keep the order, or
    /// those numbers go stale.
    /// </summary>
    public enum GalleryItemType
    {
        /// <summary>
        ///  0 图片顶头样式带日期
        /// </summary>
        ImageTopWithDate,
        /// <summary>
        /// 1 图片顶头样式不带日期
        /// </summary>
        ImageTopWithoutDate,
        /// <summary>
        /// 2 图片样式
        /// </summary>
        Image,
        /// <summary>
        /// 3 背景空白补足样式
        /// </summary>
        Blank,
        /// <summary>
        /// 4 资源详情（GalleryFile 的默认值）
        /// </summary>
        GardenDetail
    }
}
