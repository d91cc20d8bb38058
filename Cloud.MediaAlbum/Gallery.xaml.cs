using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.ViewModel;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreBex.Gallery
{
    /// <summary>
    /// 相册模块的主界面，由 MainPlugin 创建
    /// </summary>
    public partial class Gallery : UserControl
    {
        internal GalleryViewModel _viewModel;

        public Gallery(SyncMode syncMode)
        {
            _viewModel = new GalleryViewModel(syncMode);
            DataContext = _viewModel;
            // DataContext is set before InitializeComponent, so the markup's bindings find the
            // view model as soon as they are created.
            InitializeComponent();
            // 图库文件在后台线程增删，绑定时按集合的锁同步
            ObservableCollectionWithLock<GalleryFile> files = ((IGallery)_viewModel.GalleryUserControlViewModel).GetOriginalSource();
            BindingOperations.EnableCollectionSynchronization(files, files.LockObject);
            // BeginInvoke queues the focus change on the UI thread, so the action can be raised
            // from any thread and returns before focus moves.
            _viewModel.ListBoxFocusAction += () => Dispatcher.BeginInvoke(new Action(() => lbFiles.Focus()));
            Messenger.Instance().Register<double>("TimeLineSkip", TimeLineSkip);
        }

        /// <summary>
        /// 新建相册
        /// </summary>
        private void AddAlbum_Click(object sender, RoutedEventArgs e)
        {
            new AddPhotoAlbumWindow(FindResource("Gallery_AddAlbum") as string) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        /// <summary>
        /// 在照片的日期中选一个月份，图库跳到该月
        /// </summary>
        private void DatePicker_Click(object sender, RoutedEventArgs e)
        {
            var picker = new AlbumDatePickerControl(_viewModel.GalleryUserControlViewModel.GetDatePickerItems())
            {
                Owner = Window.GetWindow(this),
                Title = FindResource("Gallery_DatePicker") as string
            };
            picker.ShowDialog();
            // 选中月份时窗口只是隐藏
            if (picker.selectedDate != 0)
            {
                // Close releases the hidden window. A selectedDate of 0 means the window was
                // closed without picking a month.
                picker.Close();
                _viewModel.GalleryUserControlViewModel.SkipToDate(picker.selectedDate);
            }
        }

        /// <summary>
        /// 时间轴跳转：offset 从顶端（最新的文件）算起，到 TimeLineMaxValue 为最早的文件
        /// </summary>
        private void TimeLineSkip(double offset)
        {
            int count = lbFiles.Items.Count;
            if (count > 0)
            {
                // For example, offset 50 of a maximum of 100 over 201 items scrolls to index
                // round(0.5 × 200) = 100. The offset must stay within 0..TimeLineMaxValue to keep
                // the index inside the list.
                lbFiles.ScrollIntoView(lbFiles.Items[(int)Math.Round(offset / _viewModel.GalleryUserControlViewModel.TimeLineMaxValue * (count - 1))]);
            }
        }

        /// <summary>
        /// 模块卸载时停止图库的同步状态刷新并注销事件
        /// </summary>
        public void DisposeGalleryUserControl()
        {
            _viewModel.Dispose();
        }
    }
}
