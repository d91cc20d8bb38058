// Part of the stand-in for the CefSharp browser engine (see CefSharp.csproj).
using System;

namespace CefSharp
{
    /// <summary>
    /// A page failed to load. ErrorCode is the engine's network error number (-3 is an aborted
    /// load).
    /// </summary>
    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(string failedUrl, int errorCode, string errorText)
        {
            FailedUrl = failedUrl;
            ErrorCode = errorCode;
            ErrorText = errorText;
        }

        public string FailedUrl { get; private set; }

        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }
    }
}
