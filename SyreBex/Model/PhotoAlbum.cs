/*
 * Holds one photo album as bindable state: an id string, a cover image Uri and a title, each
 * written through BindableBase.SetProperty and each starting null.
 */
using SyreBex.Common.Mvvm;
using System;

namespace SyreBex.Model
{
    /// <summary>
    /// 照片相册
    /// </summary>
    public class PhotoAlbum : BindableBase
    {
        /// <summary>
        /// 相册ID
        /// </summary>
        private string _albumId;

        public string AlbumId
        {
            get { return _albumId; }
            set { SetProperty(ref _albumId, value); }
        }

        /// <summary>
        /// 相册封面图片URI
        /// </summary>
        private Uri _albumImageUri;

        /// <summary>
        /// The cover is held as a Uri rather than a loaded image, so nothing in this class fetches
        /// or decodes the picture.
        /// </summary>
        public Uri AlbumImageUri
        {
            get { return _albumImageUri; }
            set { SetProperty(ref _albumImageUri, value); }
        }

        /// <summary>
        /// 相册标题
        /// </summary>
        private string _albumTitle;

        public string AlbumTitle
        {
            get { return _albumTitle; }
            set { SetProperty(ref _albumTitle, value); }
        }
    }
}
