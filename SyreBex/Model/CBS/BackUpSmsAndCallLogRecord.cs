namespace SyreBex.Model.CBS
{
    /// <summary>
    /// 每条备份中到短信或者通话的记录
    /// </summary>
    public class BackUpSmsAndCallLogRecord
    {
        /// <summary>
        /// 设备信息
        /// </summary>
        public BackUpDevice device { get; set; }

        /// <summary>
        /// 备份记录数
        /// </summary>
        public int count { get; set; }
    }
}
