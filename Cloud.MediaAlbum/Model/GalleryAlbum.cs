namespace SyreBex.Gallery.Model
{
    /// <summary>
    /// 界面上的一个相册
    /// </summary>
    public class GalleryAlbum
    {
        /// <summary>
        /// Albums made by AddPhotoAlbumViewModel get a Guid in its 32-digit "N" form.
        /// </summary>
        public string AlbumId { get; set; }

        public string AlbumName { get; set; }
    }
}
