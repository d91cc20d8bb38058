/*
 * Converts a local FileInfo into the fields of a cloud album 2.0 media update, and GetValidData
 * packs them into a dictionary, skipping text fields that are null.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhotoV2
{
    /// <summary>
    /// 修改媒体文件（PATCH /cloudPhoto/v1/media/{id}）的请求体：移动相册、改名、收藏、移入或移出回收站
    /// </summary>
    public class MediaUpdateRequest
    {
        public MediaUpdateRequest(FileInfo file)
        {
            albumId = file.albumId;
            fileName = file.fileName;
            favorite = file.favorite;
            // Recycle state comes only from recycleAlbumId: any non-empty id means recycled, and
            // recycletime plays no part.
            recycled = !string.IsNullOrEmpty(file.recycleAlbumId);
            properties = file.expand;
        }

        public string albumId { get; set; }

        public string fileName { get; set; }

        public bool favorite { get; set; }

        public bool recycled { get; set; }

        public string properties { get; set; }

        /// <summary>
        /// 有值的字段（字段名到值的 Dictionary&lt;string, object&gt;），空字段不修改
        /// </summary>
        public object GetValidData()
        {
            // favorite and recycled are always included, even when false, because a bool has no
            // null to mark a field as unchanged.
            var data = new Dictionary<string, object>
            {
                { "favorite", favorite },
                { "recycled", recycled }
            };
            // A null albumId, fileName or properties is left out of the dictionary; an empty
            // string is still included.
            if (albumId != null)
            {
                data.Add("albumId", albumId);
            }
            if (fileName != null)
            {
                data.Add("fileName", fileName);
            }
            if (properties != null)
            {
                data.Add("properties", properties);
            }
            return data;
        }
    }
}
