/*
 * Code-behind for a dialog bound to a fresh SpaceNotEnoughViewModel. Both the confirm and close
 * handlers just close the window without setting a DialogResult, so a caller cannot tell which
 * button was used.
 */
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// SpaceNotEnoughWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SpaceNotEnoughWindow : CommonWindow
    {
        private SpaceNotEnoughViewModel _spaceNotEnoughViewModel;

        public SpaceNotEnoughWindow()
        {
            InitializeComponent();

            _spaceNotEnoughViewModel = new SpaceNotEnoughViewModel();
            DataContext = _spaceNotEnoughViewModel;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
