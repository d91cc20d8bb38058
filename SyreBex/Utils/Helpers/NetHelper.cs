/*
 * Wraps HttpUtility.ParseQueryString so callers can read each query parameter of a URL by its
 * name.
 */
using System.Collections.Specialized;
using System.Web;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 网址辅助
    /// </summary>
    public class NetHelper
    {
        /// <summary>
        /// 解析网址的查询部分（可带开头的 "?"），按参数名取值
        /// </summary>
        public static NameValueCollection GetQueryString(string query)
        {
            // Names and values come back URL-decoded, and a name that is absent reads as null.
            return HttpUtility.ParseQueryString(query);
        }
    }
}
