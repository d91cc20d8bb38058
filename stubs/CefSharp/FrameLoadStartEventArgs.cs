// Part of the stand-in for the CefSharp browser engine (see CefSharp.csproj).
using System;

namespace CefSharp
{
    /// <summary>
    /// A page has started loading in the main frame.
    /// </summary>
    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
