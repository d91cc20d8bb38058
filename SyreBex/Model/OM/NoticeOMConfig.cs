namespace SyreBex.Model.OM
{
    /// <summary>
    /// 通知的运营配置，随客户端属性由服务端下发；JSON 字段名与属性名一致
    /// </summary>
    public class NoticeOMConfig
    {
        /// <summary>
        /// PC 客户端的配置
        /// </summary>
        public PCConfig PCConfig { get; set; }
    }
}
