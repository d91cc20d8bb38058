/*
 * Small borderless toast at the bottom-right corner of the work area. Pop is the only entry point,
 * and it builds the text from a language resource on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SyreBex.Utils.Helpers;

namespace SyreBex
{
    /// <summary>
    /// 同步盘提示窗口：屏幕右下角显示一段文字，几秒后或点击时关闭
    /// </summary>
    public class SyncDriveToastWindow : Window
    {
        /// <summary>
        /// Seconds the toast stays.
        /// </summary>
        private const int ShowSeconds = 5;

        private SyncDriveToastWindow(string text)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Not activated, so showing it leaves keyboard focus where it was.
            ShowActivated = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 320, Margin = new Thickness(16) };
            Loaded += (s, e) =>
            {
                // Placed on Loaded, when ActualWidth and ActualHeight reflect the size fitted to
                // the text; WorkArea excludes the taskbar.
                Left = SystemParameters.WorkArea.Right - ActualWidth;
                Top = SystemParameters.WorkArea.Bottom - ActualHeight;
            };
            MouseLeftButtonUp += (s, e) => Close();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(ShowSeconds) };
            timer.Tick += (s, e) => Close();
            // Stopping the timer on close keeps it from calling Close on a window already closed
            // by a click.
            Closed += (s, e) => timer.Stop();
            timer.Start();
        }

        /// <summary>
        /// Shows, on the UI thread, the toast whose text is the language string textKey filled with
        /// args.
        /// </summary>
        public static void Pop(string textKey, object[] args)
        {
            // BeginInvoke lets any thread call Pop without waiting for the window to appear.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                string format = Application.Current.TryFindResource(textKey) as string;
                if (format == null)
                {
                    LogHelper.WriteErrorLog("[SyncDriveToastWindow] no text for " + textKey);
                    return;
                }
                // string.Format throws if the text has a placeholder beyond the end of args.
                new SyncDriveToastWindow(string.Format(format, args)).Show();
            }));
        }
    }
}
