using SyreBex.Controls;
using SyreBex.Global;
using System.Windows;
using System.Windows.Input;

namespace SyreBex
{
    /// <summary>
    /// NotificationWindow.xaml 的交互逻辑。Two uses: a notice popup in the bottom-right corner (the
    /// constructor with the notice text; clicking the text opens the notice detail), and the tray
    /// window of the application (the constructor without arguments, NotificationWindow.Tray.cs),
    /// which is never shown itself.
    /// </summary>
    public partial class NotificationWindow : CommonWindow
    {
        /// <summary>
        /// 通知弹框
        /// </summary>
        public NotificationWindow(string noticeMessage)
        {
            InitializeComponent();
            message.Text = noticeMessage;
        }

        /// <summary>
        /// The popup sits in the bottom-right corner of the work area.
        /// </summary>
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.WorkArea.Right - ActualWidth;
            Top = SystemParameters.WorkArea.Bottom - ActualHeight;
        }

        /// <summary>
        /// 打开通知详情
        /// </summary>
        private void Message_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
            AppManager.Instance.App?.ShowNoticeDetail();
        }
    }
}
