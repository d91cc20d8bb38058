/*
 * Code-behind for the silent-user activation dialog, backed by a SilentUserActiveViewModel. It
 * implements IClosed through ClosedWindow and IRequestResult through Result, which reacts to a
 * boolean outcome. On success it returns true to the caller and shows a success notice. On failure
 * it stays open and shows an owned failure dialog over a mask.
 */
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// SilentUserActiveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SilentUserActiveWindow : CommonWindow, IClosed, IRequestResult
    {
        private SilentUserActiveViewModel ViewModel;
        public SilentUserActiveWindow()
        {
            InitializeComponent();
            ViewModel = new SilentUserActiveViewModel();
            this.DataContext = ViewModel;
            Loaded += SilentUserActiveWindow_Loaded;
        }

        private void SilentUserActiveWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands the application's UI dispatcher to DispatcherHelper only after the window has
            // loaded.
            Utils.Helpers.DispatcherHelper.InitDispatcher(System.Windows.Application.Current.Dispatcher);

        }

        public void ClosedWindow()
        {
            // Deletes RT through RTChangeAT before returning false to whoever showed this dialog.
            RTChangeAT.DeleteRT();
            DialogResult = false;
            Close();
        }
        public void Result(object obj)
        {
            // The button is reset first, whether or not activation succeeded.
            ViewModel.ResetButton();

            // The payload must be a boxed bool; any other object makes this cast throw.
            if ((bool)obj)
            {
                DialogResult = true;
                // Hidden rather than closed so the success notice can run modally before the final
                // Close.
                this.Visibility = Visibility.Collapsed;
                var wnd = new SilentUserActiveSuccessWindow();
                wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wnd.ShowDialog();
                Close();
            }
            else
            {
                // The mask stays up only while the failure dialog is open and is cleared once it
                // returns.
                ViewModel.SetMaskVisiblity(true);
                var activeFailedWindow = new ActiveFailedWindow();
                activeFailedWindow.Owner = this;
                activeFailedWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                activeFailedWindow.ShowDialog();
                ViewModel.SetMaskVisiblity(false);
            }

        }
    }
}
