using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 未完成任务提示
    /// </summary>
    public partial class NotificationToastUserControl : UserControl
    {
        public NotificationToastUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 提示内容
        /// </summary>
        public string ToastDetailsText
        {
            // Stored in the details text element itself. This is a plain property, so it raises no
            // change notification.
            get { return details.Text; }
            set { details.Text = value; }
        }
    }
}
