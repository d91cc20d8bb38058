/*
 * Turns a local AlbumInfo into the JSON body for creating a cloud album: the constructor copies
 * and converts the fields, and ToString serializes them without null properties.
 */
using Newtonsoft.Json;
using System;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 新建相册（POST /cloudPhoto/v1/albums）的请求体，相册 id 由本地生成
    /// </summary>
    public class AlbumCreateRequest
    {
        public AlbumCreateRequest(AlbumInfo album)
        {
            id = album.albumId;
            albumName = album.albumName;
            int albumType;
            // A missing or non-numeric albumType makes TryParse fail and leave 0, so type falls
            // back to 0.
            int.TryParse(album.albumType, out albumType);
            type = albumType;
            // createTime is in Unix milliseconds and is written as UTC ISO 8601 text with
            // milliseconds and a trailing Z.
            createdTime = DateTimeOffset.FromUnixTimeMilliseconds(album.createTime).UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            localPath = album.lpath;
            properties = album.expand;
        }

        public string id { get; set; }

        public string albumName { get; set; }

        public int type { get; set; }

        public string createdTime { get; set; }

        public string localPath { get; set; }

        public string properties { get; set; }

        /// <summary>
        /// JSON 文本，空字段不写
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
