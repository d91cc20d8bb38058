/*
 * Copies the changeable fields of a local AlbumInfo into the album update body, which ToString
 * turns into JSON.
 */
using Newtonsoft.Json;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 修改相册（PATCH /cloudPhoto/v1/albums/{id}）的请求体
    /// </summary>
    public class AlbumUpdateRequest
    {
        /// <summary>
        /// Unlike creation, no id, type or time is sent; a null albumName, lpath or expand is left
        /// out of the JSON.
        /// </summary>
        public AlbumUpdateRequest(AlbumInfo album)
        {
            albumName = album.albumName;
            localPath = album.lpath;
            properties = album.expand;
        }

        public string albumName { get; set; }

        public string localPath { get; set; }

        public string properties { get; set; }

        /// <summary>
        /// JSON 文本，空字段不写（不修改）
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
