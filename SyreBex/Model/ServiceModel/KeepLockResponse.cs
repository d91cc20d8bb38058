namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 续锁的应答
    /// </summary>
    public class KeepLockResponse
    {
        /// <summary>
        /// 锁新的有效时长（秒）
        /// </summary>
        public int interval { get; set; }
    }
}
