/*
 * Code-behind for a success notice with no view model. Its single button closes the window without
 * setting a DialogResult, so callers get no choice back from it.
 */
using SyreBex.Controls;
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// SilentUserActiveSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SilentUserActiveSuccessWindow : CommonWindow
    {
        public SilentUserActiveSuccessWindow()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
