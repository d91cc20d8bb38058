using CefSharp;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 浏览器内核: the engine behind every browser control of the program.
    /// </summary>
    public static class WebBrowserPlugin
    {
        /// <summary>
        /// 关闭浏览器内核 (once, when the program exits).
        /// </summary>
        public static void Shutdown()
        {
            Cef.Shutdown();
        }
    }
}
