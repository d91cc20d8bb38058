namespace SyreBex.Interface
{
    /// <summary>
    /// 可由视图模型关闭的窗口
    /// </summary>
    public interface IClosed
    {
        void ClosedWindow();
    }
}
