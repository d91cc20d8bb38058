/*
 * Builds a trace id from the BaseUplogType attribute that AttributesHelper finds for the given
 * object. When none is found, it logs an error and falls back to UpLogType.NUP.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    public class InterfaceTraceID
    {
        public static string CreateTraceID(object type)
        {
            string taceid = string.Empty;
            BaseUplogType temptype = AttributesHelper<BaseUplogType>.GetCommonType(type);
            if (temptype != null)
            {
                taceid = TraceIdHelper.GetTraceId(temptype.UpLogType);
            }
            else
            {
                LogHelper.WriteErrorLog("no matched traceid");
                taceid = TraceIdHelper.GetTraceId(UpLogType.NUP);
            }
            return taceid;
        }
    }
}
