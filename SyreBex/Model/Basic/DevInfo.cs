namespace SyreBex.Model.Basic
{
    /// <summary>
    /// deviceAliasName must be 1 to 20 characters long. pushToken is required when deviceType is 1,
    /// a phone.
    /// </summary>
    public class DevInfo
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string deviceId { get; set; }

        /// <summary>
        /// 设备类型 1：手机 2：pad 3:PC
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// 设备自定义名称 最大长度20 最小长度1
        /// </summary>
        public string deviceAliasName { get; set; }

        /// <summary>
        /// 终端型号
        /// </summary>
        public string terminalType { get; set; }

        /// <summary>
        /// 服务端储存的设备名称，用于前端展示
        /// </summary>
        public string devDisplayName { get; set; }

        /// <summary>
        /// EMUI 版本
        /// </summary>
        public string emuiVersion { get; set; }

        /// <summary>
        /// 客户端应用版本号
        /// </summary>
        public string appVersion { get; set; }

        /// <summary>
        /// 退登时间戳
        /// </summary>
        public string logoutTime { get; set; }

        /// <summary>
        /// PUSH精简版本 设备类型为手机必填
        /// </summary>
        public string pushToken { get; set; }
    }
}
