using System;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 网页加载错误的参数. ErrorCode is the browser's network error number (-3 is an aborted load)
    /// or a code of the program's own (906-909) when it reports a failure the same way.
    /// </summary>
    public class NavigateErrorEventArgs : EventArgs
    {
        public NavigateErrorEventArgs(string failedUrl, string errorText)
        {
            FailedUrl = failedUrl;
            ErrorText = errorText;
        }

        public string FailedUrl { get; set; }

        public string ErrorText { get; set; }

        public int ErrorCode { get; set; }
    }
}
