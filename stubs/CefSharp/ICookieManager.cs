using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// A cookie store of the stand-in engine.
    /// </summary>
    public interface ICookieManager
    {
        /// <summary>
        /// Stores the cookie for the host of url (replacing one of the same name there).
        /// </summary>
        Task<bool> SetCookieAsync(string url, Cookie cookie);

        /// <summary>
        /// Hands every stored cookie to the visitor, which may ask for it to be deleted.
        /// </summary>
        bool VisitAllCookies(ICookieVisitor visitor);
    }
}
