namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 释放同步锁的应答
    /// </summary>
    public class ReleaseLockResponse
    {
    }
}
