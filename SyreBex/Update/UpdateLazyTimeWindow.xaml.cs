/*
 * Each button's Tag holds a day count. Clicking a button postpones the update reminder by that
 * many days and closes the window.
 */
using SyreBex.Service;
using System;
using System.Windows;

namespace SyreBex.Update {
    /// <summary>
    /// 推迟更新：选择多少天后再提醒
    /// </summary>
    public partial class UpdateLazyTimeWindow : Window {
        public UpdateLazyTimeWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// 按钮的 Tag 为推迟的天数。不选择直接关闭时不推迟
        /// </summary>
        private void LazyTime_Click(object sender, RoutedEventArgs e) {
            // A Tag that is missing or not an integer string makes int.Parse throw.
            int days = int.Parse((string)((FrameworkElement)sender).Tag);
            UpdateSoftwareManager.Instance.PostponeReminder(TimeSpan.FromDays(days));
            this.Close();
        }
    }
}
