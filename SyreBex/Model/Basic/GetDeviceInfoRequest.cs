namespace SyreBex.Model.Basic
{
    /// <summary>
    /// clientType 2 identifies this client. deviceStatus 0 returns every device and 1 returns
    /// online status.
    /// </summary>
    public class GetDeviceInfoRequest
    {
        /// <summary>
        /// 客户端类型 2：云空间客户端
        /// </summary>
        public int clientType { get; set; }

        /// <summary>
        ///  设备在线状态 0:查询所有设备  1:查询设备在线状态
        /// </summary>
        public int deviceStatus { get; set; }
    }
}
