using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// The in-memory cookie store of the stand-in engine.
    /// </summary>
    public class CookieManager : ICookieManager
    {
        private readonly List<Cookie> cookies = new List<Cookie>();

        public Task<bool> SetCookieAsync(string url, Cookie cookie)
        {
            // Like the engine, a cookie with no domain takes the host of the url it is set for.
            if (string.IsNullOrEmpty(cookie.Domain) && Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                cookie.Domain = uri.Host;
            }
            lock (cookies)
            {
                // Path is ignored here, so same-name cookies on one domain replace each other,
                // unlike CefSharp, where name, domain and path together identify a cookie.
                cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain);
                cookies.Add(cookie);
            }
            return Task.FromResult(true);
        }

        public bool VisitAllCookies(ICookieVisitor visitor)
        {
            Cookie[] all;
            lock (cookies)
            {
                all = cookies.ToArray();
            }
            for (int i = 0; i < all.Length; i++)
            {
                bool delete = false;
                bool goOn = visitor.Visit(all[i], i, all.Length, ref delete);
                if (delete)
                {
                    lock (cookies)
                    {
                        cookies.Remove(all[i]);
                    }
                }
                if (!goOn)
                {
                    break;
                }
            }
            visitor.Dispose();
            return true;
        }
    }
}
