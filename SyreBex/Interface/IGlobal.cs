using System.Collections.Generic;

namespace SyreBex.Interface
{
    /// <summary>
    /// 门户页的业务类共用的主窗口状态
    /// </summary>
    public interface IGlobal
    {
        /// <summary>
        /// 门户页面的 cookie，业务类代页面请求服务器时带上
        /// </summary>
        Dictionary<string, string> DicCookies { get; }
    }
}
