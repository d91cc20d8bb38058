/*
 * Runs a dialog for adding a photo album. The window creates an AddPhotoAlbumViewModel, binds to
 * it, and handles two of its events: one sets DialogResult, the other shrinks the window to zero
 * size. Afterwards the caller reads SelectedGalleryAlbum, which passes the view model's selection
 * through.
 */
using SyreBex.Controls;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SyreBex.Gallery
{
    /// <summary>
    /// 添加相册窗口
    /// </summary>
    public partial class AddPhotoAlbumWindow : CommonWindow
    {
        private AddPhotoAlbumViewModel _viewModel;

        public AddPhotoAlbumWindow(string title, bool isUpload = false)
        {
            this._viewModel = new AddPhotoAlbumViewModel(isUpload);
            // Setting DataContext before InitializeComponent lets markup bindings resolve against
            // the view model as soon as elements are created.
            this.DataContext = this._viewModel;
            this.Title = title;
            this.InitializeComponent();
            _viewModel.DialogeResultAction += _viewModel_DialogeResultAction;
            _viewModel.AddPhotoAlbumToZero += _viewModel_AddPhotoAlbumToZero;
            // Focus is queued at Background priority so it runs after loading and layout, when the
            // text box can take keyboard focus.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                Keyboard.Focus(this.txtAlbumTitle);
            }));
        }
        public GalleryAlbum SelectedGalleryAlbum
        {
            get
            {
                if (this._viewModel != null)
                {
                    return this._viewModel.SelectedGalleryAlbum;
                }
                return null;
            }
        }

        private void _viewModel_CreateErrorAction(string errorMessage)
        {
            PopupDialogHelper.MessageError(this, errorMessage);
        }

        private void _viewModel_DialogeResultAction(bool dialogResult)
        {
            if (dialogResult)
                DialogResult = true;
            else
                DialogResult = false;
        }

        /// <summary>
        /// Collapses the window to zero width and height without closing it.
        /// </summary>
        private void _viewModel_AddPhotoAlbumToZero()
        {
            Width = 0;
            Height = 0;
        }
    }
}
