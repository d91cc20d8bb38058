/*
 * Album list response from cloud album 2.0, holding the albums the server returned.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 相册列表（GET /cloudPhoto/v1/albums）
    /// </summary>
    public class AlbumListResponse
    {
        public List<CloudAlbum> albums { get; set; }
    }
}
