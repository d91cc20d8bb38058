using System.Collections.Generic;

namespace SyreBex.Model.Basic
{
    /// <summary>
    /// 获取设备信息响应实体类
    /// </summary>
    public class GetDeviceInfoResponse : BaseResponse
    {
        /// <summary>
        /// 设备信息
        /// </summary>
        public List<DevInfo> deviceList { get; set; }
    }
}
