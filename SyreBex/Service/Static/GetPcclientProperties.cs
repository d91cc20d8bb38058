/*
 * Requests the client properties synchronously and replaces ShareData.PcclientProperties only when
 * an answer arrives; a failed request leaves the previous object.
 */
using SyreBex.Global;
using SyreBex.Model;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 从服务端取客户端属性，取不到时保留原值
    /// </summary>
    public class GetPcclientProperties
    {
        public static void GetProperties()
        {
            var properties = PCInterfaceFactory.Instance.HttpRequest<PcclientPropertiesModel>(PortalInferfaceType.GetProperties);
            if (properties != null)
            {
                ShareData.PcclientProperties = properties;
            }
        }
    }
}
