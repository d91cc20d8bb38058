/*
 * Shows the tray-location prompt bound to a new GalvorioDriveTrayDescriptionViewmodel. The button
 * handler does nothing but close the window.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// ToastPrompt.xaml 的交互逻辑：同步盘开启后提示它在托盘中的位置（按界面语言的动图）
    /// </summary>
    public partial class ToastPrompt : CommonWindow
    {
        public ToastPrompt()
        {
            InitializeComponent();
            DataContext = new GalvorioDriveTrayDescriptionViewmodel();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
