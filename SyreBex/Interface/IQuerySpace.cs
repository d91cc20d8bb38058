namespace SyreBex.Interface
{
    /// <summary>
    /// 定时刷新云空间的服务
    /// </summary>
    public interface IQuerySpace
    {
    }
}
