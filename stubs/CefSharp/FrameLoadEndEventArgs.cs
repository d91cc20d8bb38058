// Part of the stand-in for the CefSharp browser engine (see CefSharp.csproj).
using System;

namespace CefSharp
{
    /// <summary>
    /// A page has finished loading in the main frame.
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url, int httpStatusCode)
        {
            Url = url;
            HttpStatusCode = httpStatusCode;
        }

        public string Url { get; private set; }

        public int HttpStatusCode { get; private set; }
    }
}
