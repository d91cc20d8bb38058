/*
 * Outcome of saving a small image: success, NoEnoughSpace, or FileNoExist.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 保存小图的状态
    /// </summary>
    public enum CreateThumbResult
    {
        Success,
        NoEnoughSpace,
        FileNoExist
    }
}
