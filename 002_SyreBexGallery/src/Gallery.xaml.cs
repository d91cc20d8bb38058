using SyreBex.Common.Enum;
using SyreBex.Gallery.ViewModel;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using System;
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
            InitializeComponent();
            // 图库文件在后台线程增删，绑定时按集合的锁同步
            ObservableCollectionWithLock<GalleryFile> files = ((IGallery)_viewModel.GalleryUserControlViewModel).GetOriginalSource();
            BindingOperations.EnableCollectionSynchronization(files, files.LockObject);
            _viewModel.ListBoxFocusAction += () => Dispatcher.BeginInvoke(new Action(() => lbFiles.Focus()));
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
