/*
 * Holds the three Visibility values of the main window's portal area, and each setter goes through
 * the base class's SetProperty. The browser starts visible while the wait and network panels start
 * collapsed.
 */
using System.Windows;
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 主窗口门户区的显示状态：等待、网络提示、浏览器
    /// </summary>
    public class MainWindowModel : BindableBase
    {
        /// <summary>
        /// Nothing here keeps the three values mutually exclusive, so callers must collapse one
        /// panel themselves when they show another.
        /// </summary>
        private Visibility _waitVisibility = Visibility.Collapsed;
        private Visibility _showInterMessage = Visibility.Collapsed;
        private Visibility _browserVisibility = Visibility.Visible;

        public Visibility WaitVisibility
        {
            get { return _waitVisibility; }
            set { SetProperty(ref _waitVisibility, value); }
        }

        public Visibility ShowInterMessage
        {
            get { return _showInterMessage; }
            set { SetProperty(ref _showInterMessage, value); }
        }

        public Visibility BrowserVisibility
        {
            get { return _browserVisibility; }
            set { SetProperty(ref _browserVisibility, value); }
        }
    }
}
