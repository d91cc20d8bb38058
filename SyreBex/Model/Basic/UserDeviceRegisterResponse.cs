/*
 * Adds no members to BaseResponse; its empty constructor does nothing.
 */
namespace SyreBex.Model.Basic
{
    /// <summary>
    /// 用户设备注册请求应答body
    /// </summary>
    public class UserDeviceRegisterResponse : BaseResponse
    {
        public UserDeviceRegisterResponse()
        {
        }
    }
}
