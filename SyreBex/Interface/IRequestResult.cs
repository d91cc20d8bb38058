/*
 * Declares one callback that hands the implementer a result as an untyped object.
 */
namespace SyreBex.Interface
{
    /// <summary>
    /// 接收请求结果的窗口
    /// </summary>
    public interface IRequestResult
    {
        void Result(object obj);
    }
}
