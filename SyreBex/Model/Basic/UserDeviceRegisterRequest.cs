namespace SyreBex.Model.Basic
{
    /// <summary>
    /// 用户设备注册请求body
    /// </summary>
    public class UserDeviceRegisterRequest
    {
        /// <summary>
        /// 设备类型 手机，平板，电脑
        /// </summary>
        public int historyDeviceType { get; set; }

        /// <summary>
        /// 设备类型 选择的设备
        /// </summary>
        public string historyDeviceId { get; set; }

        /// <summary>
        /// PUSH精简版本, 必填
        /// </summary>
        public string pushToken { get; set; } = "pushToken";

        /// <summary>
        /// 2：注册设备换绑版本 0,1:原绑定逻辑
        /// </summary>
        public int signVersion { get; set; }
    }
}
