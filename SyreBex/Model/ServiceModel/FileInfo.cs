/*
 * File record used during device-cloud sync; cloud album 2.0 data (pictureMetadata, videoMetadata,
 * statusV2) sits beside the ids, times and change markers.
 */
using Newtonsoft.Json.Linq;
using SyreBex.Model.ServiceModel.CloudPhotoV2;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 端云同步中的文件信息
    /// </summary>
    public class FileInfo
    {
        public string uniqueId { get; set; }

        public string fileId { get; set; }

        /// <summary>
        /// Copied into MediaUpdateRequest.albumId, where a changed value moves the file; a null
        /// value is not sent.
        /// </summary>
        public string albumId { get; set; }

        public string fileName { get; set; }

        /// <summary>
        /// fileType is text here but an int in CloudMedia.fileType.
        /// </summary>
        public string fileType { get; set; }

        public string hash { get; set; }

        public long size { get; set; }

        /// <summary>
        /// 下载地址（查询时要求返回地址才有）
        /// </summary>
        public string fileUrl { get; set; }

        /// <summary>
        /// 创建时间（毫秒时间戳）
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// Copied into MediaUpdateRequest, which always sends favorite, even when it is false.
        /// </summary>
        public bool favorite { get; set; }

        public string thumbFileId { get; set; }

        public string lcdFileId { get; set; }

        public string videoThumbId { get; set; }

        /// <summary>
        /// 在回收站时为回收站相册 id，否则为空
        /// </summary>
        public string recycleAlbumId { get; set; }

        /// <summary>
        /// 进入回收站的时间（毫秒时间戳），不在回收站时为 0
        /// </summary>
        public long recycletime { get; set; }

        /// <summary>
        /// expand becomes MediaUpdateRequest.properties; a null value leaves it out of the update.
        /// </summary>
        public string expand { get; set; }

        /// <summary>
        /// 变更类型："0" 新增，"1" 修改，"2" 删除
        /// </summary>
        public string otype { get; set; }

        /// <summary>
        /// 做出变更的设备
        /// </summary>
        public string deviceId { get; set; }

        /// <summary>
        /// 最近编辑时间
        /// </summary>
        public string sdsmtime { get; set; }

        public PictureMetadata pictureMetadata { get; set; }

        /// <summary>
        /// Kept as a raw JObject, like CloudMedia.videoMetadata.
        /// </summary>
        public JObject videoMetadata { get; set; }

        /// <summary>
        /// 云相册2.0的文件状态
        /// </summary>
        public string statusV2 { get; set; }
    }
}
