namespace SyreBex.Common.Enum
{

    /// <summary>
    /// 连拍类型
    /// </summary>
    public enum ContinuousShootingType
    {
        /// <summary>
        /// 非连拍封面和子片的其他图片
        /// </summary>
        Other = 0,

        /// <summary>
        /// 连拍封面(带子片连拍封面)
        /// </summary>
        Cover = 1,

        /// <summary>
        /// 连拍中的子片不带主图
        /// </summary>
        Item = 2,

        /// <summary>
        /// 连拍封面无子片
        /// </summary>
        CoverWithNoItem = 3,

        /// <summary>
        /// 连拍子片但是没有对应主图
        /// </summary>
        ItemWithNoCover = 4,
    }
}
