// Part of the stand-in for the CefSharp browser engine (see CefSharp.csproj).
using System;

namespace CefSharp
{
    /// <summary>
    /// Receives the cookies of a store one by one; disposed when the visit ends.
    /// </summary>
    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }
}
