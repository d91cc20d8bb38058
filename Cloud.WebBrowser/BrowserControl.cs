using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using CefSharp.WinForms;
using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 浏览器控件基类: hosts the engine's browser and turns its loads into the navigation commands
    /// the view models take. The engine reports from its own threads, so commands, Url and
    /// FrameLoadEndAction are raised on this control's dispatcher; WebBrowserInitialized is raised
    /// as the engine reports it (its handlers marshal themselves).
    /// </summary>
    public class BrowserControl : UserControl, IDisposable
    {
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register(
            nameof(Url), typeof(string), typeof(BrowserControl), new PropertyMetadata(null, OnUrlChanged));

        public static readonly DependencyProperty NavigatingCommandProperty = DependencyProperty.Register(
            nameof(NavigatingCommand), typeof(ICommand), typeof(BrowserControl));

        public static readonly DependencyProperty NavigatedCommandProperty = DependencyProperty.Register(
            nameof(NavigatedCommand), typeof(ICommand), typeof(BrowserControl));

        public static readonly DependencyProperty NavigateErrorCommandProperty = DependencyProperty.Register(
            nameof(NavigateErrorCommand), typeof(ICommand), typeof(BrowserControl));

        protected readonly ChromiumWebBrowser Browser;

        /// <summary>
        /// Set while Url follows the browser, so that following it does not load the page again.
        /// </summary>
        private bool followingBrowser;

        public BrowserControl()
        {
            Browser = new ChromiumWebBrowser("about:blank");
            Browser.IsBrowserInitializedChanged += (s, e) => WebBrowserInitialized?.Invoke();
            Browser.FrameLoadStart += (s, e) => OnUi(() =>
            {
                followingBrowser = true;
                SetCurrentValue(UrlProperty, e.Url);
                followingBrowser = false;
                Execute(NavigatingCommand, new NavigateEventArgs(e.Url, null));
            });
            Browser.FrameLoadEnd += (s, e) => OnUi(() =>
            {
                FrameLoadEndAction?.Invoke();
                Execute(NavigatedCommand, new NavigateEventArgs(e.Url, null));
            });
            Browser.LoadError += (s, e) => OnUi(() =>
                Execute(NavigateErrorCommand, new NavigateErrorEventArgs(e.FailedUrl, e.ErrorText) { ErrorCode = e.ErrorCode }));
            Content = new WindowsFormsHost { Child = Browser };
        }

        /// <summary>
        /// 浏览器已初始化（可以加载网页）
        /// </summary>
        public event Action WebBrowserInitialized;

        /// <summary>
        /// 网页加载完成
        /// </summary>
        public event Action FrameLoadEndAction;

        /// <summary>
        /// The page shown; setting it loads that address.
        /// </summary>
        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public ICommand NavigatingCommand
        {
            get { return (ICommand)GetValue(NavigatingCommandProperty); }
            set { SetValue(NavigatingCommandProperty, value); }
        }

        public ICommand NavigatedCommand
        {
            get { return (ICommand)GetValue(NavigatedCommandProperty); }
            set { SetValue(NavigatedCommandProperty, value); }
        }

        public ICommand NavigateErrorCommand
        {
            get { return (ICommand)GetValue(NavigateErrorCommandProperty); }
            set { SetValue(NavigateErrorCommandProperty, value); }
        }

        /// <summary>
        /// 加载网页 (the address is loaded again even when it is the one shown).
        /// </summary>
        public void Refresh(string url)
        {
            Browser.Load(url);
        }

        /// <summary>
        /// 重新加载当前网页
        /// </summary>
        public void ReloadUrl()
        {
            Browser.Reload();
        }

        public void LoadHtml(string html)
        {
            Browser.LoadHtml(html);
        }

        /// <summary>
        /// Runs the script in the page (the main window uses it to show or hide its overlay there,
        /// as no window can be drawn above the browser).
        /// </summary>
        public void Mask(string script)
        {
            Browser.ExecuteScriptAsync(script);
        }

        public void Dispose()
        {
            Browser.Dispose();
        }

        protected void OnUi(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        protected static void Execute(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private static void OnUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (BrowserControl)d;
            if (!control.followingBrowser)
            {
                control.Browser.Load((string)e.NewValue);
            }
        }
    }
}
