using System.Collections.Generic;
using CefSharp;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// Collects the cookies of a browser's store as name and value.
    /// </summary>
    public class CookieVisitor : ICookieVisitor
    {
        public Dictionary<string, string> AllCookies { get; } = new Dictionary<string, string>();

        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            AllCookies[cookie.Name] = cookie.Value;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
