namespace SyreBex.Model.CBS
{
    /// <summary>
    /// A device as it appears in a backup record. The deviceType codes are 1 phone, 2 pad and 3 PC,
    /// and the same codes are used in DevInfo, DeviceSpace and OpRecord.
    /// </summary>
    public class BackUpDevice
    {
        /// <summary>
        /// 设备Id；手机IMEI，设备：MAC
        /// </summary>
        public string deviceId { get; set; }

        /// <summary>
        /// 设备类型；1：手机；2：pad; 3:pc
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// 终端型号
        /// </summary>
        public string terminalType { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string aliasName { get; set; }

        /// <summary>
        /// 设备名称，可修改
        /// </summary>
        public string devDisplayName { get; set; }
    }
}
