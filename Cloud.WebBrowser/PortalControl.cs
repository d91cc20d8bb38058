using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using SyreBex.Common.EventParameter;
using DataFormats = System.Windows.Forms.DataFormats;
using DragDropEffects = System.Windows.Forms.DragDropEffects;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 门户网页控件: the portal pages of the main window and the purchase window. The page's calls
    /// into the program (the "pcclient" script object) run PortalCallPCCommand; files dropped on
    /// the page raise WebDragOver; after each load the page's cookies are collected in
    /// _cookieVisitor.
    /// </summary>
    public class PortalControl : BrowserControl
    {
        public static readonly DependencyProperty PortalCallPCCommandProperty = DependencyProperty.Register(
            nameof(PortalCallPCCommand), typeof(ICommand), typeof(PortalControl));

        /// <summary>
        /// 当前页面的cookie, replaced by a fresh one at each load so a dictionary already handed out
        /// does not change.
        /// </summary>
        public CookieVisitor _cookieVisitor = new CookieVisitor();

        public PortalControl()
        {
            Browser.RegisterJsObject("pcclient", new ScriptBridge
            {
                PortalCalled = (proxy, methodName, args) => OnUi(() =>
                    Execute(PortalCallPCCommand, new PortalCallPCEventArgs(proxy, methodName, args)))
            });
            Browser.FrameLoadEnd += (s, e) =>
            {
                var visitor = new CookieVisitor();
                Browser.GetCookieManager().VisitAllCookies(visitor);
                _cookieVisitor = visitor;
            };
            Browser.AllowDrop = true;
            Browser.DragEnter += (s, e) =>
                e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            Browser.DragDrop += (s, e) =>
            {
                if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
                {
                    WebDragOver?.Invoke(this, new WebDrapOverEventArgs(files));
                }
            };
        }

        /// <summary>
        /// 文件拖入网页
        /// </summary>
        public event EventHandler<WebDrapOverEventArgs> WebDragOver;

        public ICommand PortalCallPCCommand
        {
            get { return (ICommand)GetValue(PortalCallPCCommandProperty); }
            set { SetValue(PortalCallPCCommandProperty, value); }
        }

        /// <summary>
        /// Puts the page's cookies into the engine's global store for url, where requests made
        /// outside this page (such as a download) find them.
        /// </summary>
        public Task SetGlobalCookieAsync(string url)
        {
            ICookieManager global = Cef.GetGlobalCookieManager();
            return Task.WhenAll(_cookieVisitor.AllCookies.Select(c =>
                global.SetCookieAsync(url, new Cookie { Name = c.Key, Value = c.Value })));
        }
    }
}
