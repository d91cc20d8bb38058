namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 加锁或续锁（/cloudPhoto/v1/lock）的应答
    /// </summary>
    public class GetV2LockResponse
    {
        /// <summary>
        /// 锁令牌
        /// </summary>
        public string xhwlock { get; set; }

        /// <summary>
        /// 锁的有效时长（秒）
        /// </summary>
        public int lockInterval { get; set; }
    }
}
