using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Data.SQLite;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    /// 新建相册，View=AddPhotoAlbumWindow。新相册记入本地相册操作（AlbumLocalOperation，Operation "0"），
    /// 随后的端云同步把它建到云端
    /// </summary>
    public class AddPhotoAlbumViewModel : BindableBase
    {
        private readonly bool _isUpload;
        private string _albumName;

        /// <param name="isUpload">为上传文件而新建：建好后窗口先隐去，由调用方接着上传</param>
        public AddPhotoAlbumViewModel(bool isUpload)
        {
            _isUpload = isUpload;
            ConfirmCommand = new RelayCommand(Confirm);
            CancelCommand = new RelayCommand(() => DialogeResultAction?.Invoke(false));
        }

        public string AlbumName
        {
            get { return _albumName; }
            set { SetProperty(ref _albumName, value); }
        }

        /// <summary>
        /// 新建的相册，取消时为 null
        /// </summary>
        public GalleryAlbum SelectedGalleryAlbum { get; private set; }

        public RelayCommand ConfirmCommand { get; }

        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// 对话框结果：true 已新建，false 取消
        /// </summary>
        public event Action<bool> DialogeResultAction;

        /// <summary>
        /// 为上传而新建时，在关闭前把窗口缩为零大小
        /// </summary>
        public event Action AddPhotoAlbumToZero;

        /// <summary>
        /// 名称去掉首尾空白后为空时不新建
        /// </summary>
        private void Confirm()
        {
            // Null counts as empty. The trimmed name is what gets stored. Returning raises no
            // result, so the dialog stays open.
            string albumName = (AlbumName ?? string.Empty).Trim();
            if (albumName.Length == 0)
            {
                return;
            }
            // "N" gives 32 hex digits with no hyphens.
            var album = new GalleryAlbum { AlbumId = Guid.NewGuid().ToString("N"), AlbumName = albumName };
            // Wait blocks until the row is written, so the row exists before SyncHelper.Sync
            // starts below.
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                "INSERT INTO AlbumLocalOperation (AlbumId, AlbumName, CreateTime, Lpath, AlbumType, Operation) VALUES (@AlbumId, @AlbumName, @CreateTime, '', '0', '0')",
                new[]
                {
                    new SQLiteParameter("@AlbumId", album.AlbumId),
                    new SQLiteParameter("@AlbumName", album.AlbumName),
                    new SQLiteParameter("@CreateTime", TimeHelper.ConvertDateTimeToLong(DateTime.Now))
                }).Wait();
            // This is set before DialogeResultAction, so handlers that close the dialog can read
            // the new album.
            SelectedGalleryAlbum = album;
            SyncHelper.Sync(SyncType.Gallery);
            if (_isUpload)
            {
                // This is raised before the result, so the window is already zero size when it
                // closes.
                AddPhotoAlbumToZero?.Invoke();
            }
            DialogeResultAction?.Invoke(true);
        }
    }
}
