using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    /// <summary>
    /// Stand-in for the engine's browser control: it renders nothing and runs no script. It becomes
    /// initialized when its window handle is created and then loads its address; a load records
    /// the address and reports the load as started and ended (an address that is not absolute
    /// fails as the engine's invalid-url error).
    /// </summary>
    public class ChromiumWebBrowser : Control
    {
        private const int ErrInvalidUrl = -300;

        private readonly CookieManager cookieManager = new CookieManager();
        private readonly Dictionary<string, object> jsObjects = new Dictionary<string, object>();

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        /// <summary>
        /// The address last loaded (or to be loaded once initialized).
        /// </summary>
        public string Address { get; private set; }

        public bool IsBrowserInitialized { get; private set; }

        public event EventHandler IsBrowserInitializedChanged;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsBrowserInitialized)
            {
                IsBrowserInitialized = true;
                IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
                Load(Address);
            }
        }

        public void Load(string url)
        {
            Address = url;
            if (!IsBrowserInitialized || string.IsNullOrEmpty(url))
            {
                return;
            }
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(url));
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url, 200));
            }
            else
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(url, ErrInvalidUrl, "ERR_INVALID_URL"));
            }
        }

        public void Reload()
        {
            Load(Address);
        }

        /// <summary>
        /// Loads the html as a data address, as the engine does.
        /// </summary>
        public void LoadHtml(string html)
        {
            Load("data:text/html;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(html)));
        }

        /// <summary>
        /// The stand-in runs no script, so the script is dropped.
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
        }

        /// <summary>
        /// The cookie store of this browser's own request context.
        /// </summary>
        public ICookieManager GetCookieManager()
        {
            return cookieManager;
        }

        /// <summary>
        /// Makes the object's methods callable from the page's script under the name (no script
        /// runs in the stand-in, so they are only kept).
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind)
        {
            jsObjects[name] = objectToBind;
        }
    }
}
