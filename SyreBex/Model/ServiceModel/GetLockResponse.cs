namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 获取同步锁的应答，带加锁时的云端版本
    /// </summary>
    public class GetLockResponse
    {
        /// <summary>
        /// 锁令牌，写操作时放在 x-hw-lock 头中
        /// </summary>
        public string syncLockToken { get; set; }

        /// <summary>
        /// 锁的有效时长（秒），过期前需续锁
        /// </summary>
        public int interval { get; set; }

        public string albumVersion { get; set; }

        public string albumListVersion { get; set; }

        public long latestVersion { get; set; }
    }
}
