/*
 * Shows a date picker over a list of DatePickerItem entries through AlbumDatePickerViewModel. The
 * view model's select event stores the chosen value in selectedDate and hides the window, while
 * its close event closes it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SyreBex.Gallery.ViewModel;
using SyreBex.Gallery.Model;
using SyreBex.Model;
using SyreBex.Controls;
namespace SyreBex.Gallery
{
    /// <summary>
    /// AlbumDatePickerControl.xaml 的交互逻辑
    /// </summary>
    public partial class AlbumDatePickerControl : CommonWindow
    {
        public int selectedDate;
        private AlbumDatePickerViewModel _viewModel;
        public AlbumDatePickerControl(List<DatePickerItem> list)
        {
            InitializeComponent();
            _viewModel = new AlbumDatePickerViewModel(list);
            _viewModel.CloseAction += CloseWindow;
            _viewModel.SelectAction += Select;
            DataContext = _viewModel;
        }
        private void Select(int date)
        {
            selectedDate = date;
            // Hiding instead of closing keeps the window object alive, so the caller can still
            // read selectedDate.
            Hide();
        }
        private void CloseWindow()
        {
            Close();
        }
    }
}
