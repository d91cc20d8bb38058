/*
 * Shows a cloud capacity window that shares the main window's capacity model. The constructor puts
 * that model into its loading state and binds the cloud control to it. On load, the space query is
 * awaited, the main view model's cloud data is rebuilt and the control is told that loading is
 * complete. The gradient-colour callback is removed again on close, so the shared view model stops
 * calling into this window.
 */
using SyreBex.Controls;
using SyreBex.Model;
using SyreBex.ViewModel;
using SyreBex.Utils.Helpers;
using System.Windows;
using System.Windows.Input;
using SyreBex.Service.Static;

namespace SyreBex
{
    /// <summary>
    /// CloudCapacity.xaml 的交互逻辑
    /// </summary>
    public partial class CloudCapacity : Window
    {
        private CloudSpaceViewModel viewModel { get; set; }
        public CloudCapacity()
        {
            InitializeComponent();
            viewModel = new CloudSpaceViewModel();
            viewModel.CloseWindowAction += _viewModel_CloseWindowAction;
            this.DataContext = viewModel;
            // Requires the application's main window to have a MainWindowViewModel as its data
            // context; otherwise the cast yields null and the next line throws.
            var _mainWindowViewModel = Application.Current.MainWindow.DataContext as MainWindowViewModel;
            _mainWindowViewModel.MainWindowIndexControlViewModel.ChangeGradientStopColorAction += cloud.ChangeGradientStopColor;
            this.Closed += (s, e) => _mainWindowViewModel.MainWindowIndexControlViewModel.ChangeGradientStopColorAction -= cloud.ChangeGradientStopColor;
            _mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel.Visibility = Visibility.Collapsed;
            _mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel.ShowLoading = Visibility.Visible;
            _mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel.FullStatus = Visibility.Collapsed;

            this.cloud.DataContext = _mainWindowViewModel.MainWindowIndexControlViewModel.CapacityUsageModel;
            this.titleBar.MouseDown += TitleBar_MouseDown;
            this.Loaded += CloudCapacity_Load;
        }

        private async void CloudCapacity_Load(object sender, RoutedEventArgs e)
        {
            // The query must finish before ReInitCloudData, so the rebuilt data reflects the fresh
            // space figures.
            await DataTimingCheck.QuerySpaceAsync(true, true);
            MainWindowViewModel _mainWindowViewModel = Application.Current.MainWindow.DataContext as MainWindowViewModel;
            _mainWindowViewModel.MainWindowIndexControlViewModel.ReInitCloudData();
            this.cloud.LoadingCapacityCompleted();

        }
        /// <summary>
        /// Pressing the left button on the title bar drags the window; other buttons do nothing.
        /// </summary>
        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void _viewModel_CloseWindowAction()
        {
            this.Close();
        }
    }
}
