using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel
{
    public class GalleryDownloadViewModel : DownloadViewModel
    {
        private bool _isNew;
        private GalleryFile downloadGalleryFile;
        public GalleryDownloadViewModel(DownloadTask task) : this(task, false, null)
        {
        }

        public GalleryDownloadViewModel(DownloadTask task, bool isNew, GalleryFile galleryFile) : base(task)
        {
            downloadGalleryFile = galleryFile;
            _isNew = isNew;
        }

        /// <summary>
        /// Tries up to three album ids: the server album id if set, then the local album id,
        /// retrying only while the base lookup succeeds but returns an empty path. A task made
        /// without its gallery file tries only its own album id.
        /// </summary>
        public override string GetServerPath(out bool ret)
        {
            // An empty ServerAlbumId leaves the task's current AlbumId in place.
            if (downloadGalleryFile?.ServerAlbumId != null && !string.IsNullOrEmpty(downloadGalleryFile.ServerAlbumId))
            {
                Task.AlbumId = downloadGalleryFile.ServerAlbumId;
            }

            var result = base.GetServerPath(out ret);
            if (ret && string.IsNullOrEmpty(result) && downloadGalleryFile != null)
            {
                Task.AlbumId = downloadGalleryFile.AlbumId;
                result = base.GetServerPath(out ret);
                if (ret && string.IsNullOrEmpty(result))
                {
                    if (downloadGalleryFile.ServerAlbumId != null && string.IsNullOrEmpty(downloadGalleryFile.ServerAlbumId))
                    {
                        Task.AlbumId = downloadGalleryFile.AlbumId;
                    }

                    result = base.GetServerPath(out ret);
                }
            }

            return result;
        }
    }
}
