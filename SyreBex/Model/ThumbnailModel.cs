/*
 * Field-only data shapes for cloud photo thumbnail and file requests and responses. A download
 * response nests attachments, each with an asset that holds a resource split into objects, plus
 * cipher data whose keychains carry encrypted keys; batch responses hold one entry per requested
 * item with its own HTTP code and body. Times are strings and sizes are longs throughout, and no
 * class here does any parsing or validation.
 */
using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// 批量获取缩略图请求参数实体
    /// </summary>
    public class CloudPhotoBatchThumbnailRequestModel
    {
        /// <summary>
        /// 风格标识。图片使用文件id（唯一ID）
        /// </summary>
        public string uniqueId;

        /// <summary>
        /// 注cloudphoto网关指定的请求前缀地址，客户端拼接请求参数即可完成拉取缩略图库请求
        /// /uri/suite/2.0/{userId}/download
        /// </summary>
        public string url;

        /// <summary>
        /// 扩展参数，可以为空
        /// </summary>
        public string extend;
    }



    /// <summary>
    /// 获取附件响应
    /// </summary>
    public class CloudPhotoDownloadResponseModel
    {
        /// <summary>
        /// 缩略图下载地址
        /// </summary>
        public string thumbnailDownloadLink;
        /// <summary>
        /// 小缩略图下载地址
        /// </summary>
        public string smallThumbnailDownloadLink;
        /// <summary>
        /// Each attachment pairs a usage string with the asset it refers to.
        /// </summary>
        public List<FileMetadataAttachments> attachments;
        /// <summary>
        /// 视频状态（4表示视频转码完成需要）
        /// </summary>
        public int status;
    }

    public class FileMetadataAttachments
    {
        public string usage;
        public FileMetadataAsset asset;
    }

    public class FileMetadataAsset
    {
        public string modifiedTime;
        public int keepPolicy;
        /// <summary>
        /// The asset's attributes and the resource's attributes are separate ThumbnailAttribute
        /// instances, each carrying small and large lengths.
        /// </summary>
        public FileMetadataResource resource;
        public string mimeType;
        public int version;
        public string lastModifyingUser;
        public string versionId;
        public string createdTime;
        public string id;
        public int scaState;
        /// <summary>
        /// Cipher sits on the asset beside the resource, not inside it, so handling an encrypted
        /// resource means reading both from the same asset.
        /// </summary>
        public CloudPhotoCipher cipher;
        public ThumbnailAttribute attributes;
    }

    public class FileMetadataResource
    {
        public string modifiedTime;
        public long sliceSize;
        /// <summary>
        /// Each object records its own start offset, length, number, sha256, md5 and download URL.
        /// </summary>
        public List<CloudPhotoObject> objects;
        public long length;
        public ResourceDownloadUrl downloadUrl;
        public int type;
        public string createdTime;
        public string id;
        public int state;
        public ThumbnailAttribute attributes;
    }

    public class ResourceDownloadUrl
    {
        public string method;
        public string url;
    }

    /// <summary>
    /// 批量获取缩略图响应
    /// </summary>
    public class CloudPhotoThumbnailBatchResponseModel
    {
        /// <summary>
        /// One BatchResponse per item, with the two thumbnail links at the top level and the body
        /// left untyped as object.
        /// </summary>
        public List<BatchResponse> batchRes;
    }

    public class CloudPhotoBatchFileInfoResponseModel
    {
        public List<BatchFileInfoResponse> batchRes;
    }

    public class BatchFileInfoResponse
    {
        public object httpHeader;
        /// <summary>
        /// Unlike BatchResponse, the body here is typed as CloudPhotoDownloadInfo, while the header
        /// stays an untyped object and the code a string.
        /// </summary>
        public CloudPhotoDownloadInfo httpBody;
        public string httpCode;
    }

 

    public class BatchResponse
    {
        public string thumbnailDownloadLink;
        public string smallThumbnailDownloadLink;
        public object httpHeader;
        public object httpBody;
        public string httpCode;
    }




    /// <summary>
    /// 文件对任务体
    /// </summary>
    public class CloudPhotoObject
    {
        public string bucket;
        public string modifiedTime;
        public int number;
        public string sha256;
        public long start;
        public long length;
        public string createdTime;
        public string id;
        public string md5;
        public CloudPhotoObjectDownloadUrl downloadUrl;
    }



    /// <summary>
    /// 文件对象的下载链接
    /// </summary>
    public class CloudPhotoObjectDownloadUrl
    {
        /// <summary>
        /// Headers keyed by name, kept next to the method and URL they go with.
        /// </summary>
        public Dictionary<string, string> headers;
        public string method;
        public string url;
    }

    /// <summary>
    /// 加密解密信息
    /// </summary>
    public class CloudPhotoCipher
    {
        public int dataType;
        public string iv;
        public string algorithm;
        /// <summary>
        /// Several keychains may be listed, each with its own id, type and algorithm besides the
        /// encrypted key.
        /// </summary>
        public List<KeyChain> keychains;
    }

    public class KeyChain
    {
        /// <summary>
        /// 	AES秘钥加密后的值
        /// </summary>
        public string ekey;
        public string id;
        public int type;
        public string algorithm;
    }


    /// <summary>
    /// 缩略图文件
    /// </summary>
    public class CloudPhotoThumbnail
    {
        /// <summary>
        /// Full thumbnail: key and iv with one download link, whereas the slice variant below
        /// carries a length and a list of objects instead.
        /// </summary>
        public string ekey;
        public string iv;
        public CloudPhotoObjectDownloadUrl downloadInfo;
        public ThumbnailAttribute attributes;
    }

    /// <summary>
    /// 云影（小）
    /// </summary>
    public class CloudPhotoSliceThumbnail
    {
        public string ekey;
        public string iv;
        public long length;
        public List<CloudPhotoObject> objects;
        public ThumbnailAttribute attributes;
    }


    /// <summary>
    /// 播放链接
    /// </summary>
    public class CloudPhotoMediaPlayer
    {
        public string signedDownloadLink;
    }


    public class CloudPhotoDownloadInfo
    {
        public string id;
        public string fileName;
        public string albumId;
        public long size;
    }

    public class ThumbnailAttribute
    {
        /// <summary>
        /// The length is an object holding two longs, small and large, rather than a single number.
        /// </summary>
        public ThumbnailLength length;
    }

    public class ThumbnailLength
    {
        public long small;
        public long large;
    }
}
