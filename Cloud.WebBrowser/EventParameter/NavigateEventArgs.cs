using System;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 网页开始加载/加载完成的参数: the address, and the page's html where the browser gave it.
    /// </summary>
    public class NavigateEventArgs : EventArgs
    {
        public NavigateEventArgs(string url, string html)
        {
            Url = url;
            Html = html;
        }

        public string Url { get; private set; }

        public string Html { get; private set; }
    }
}
