/*
 * Album batch result with the same code scheme; successes are bare strings, and failures are
 * AlbumFailRet entries.
 */
using SyreBex.Model.ServiceModel.CloudPhoto;
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 相册批量上传（新建、修改、删除）的结果：code 0 全部成功，1 全部失败，31 部分成功
    /// </summary>
    public class UploadAlbumsResponse
    {
        public int code { get; set; }

        public string[] successList { get; set; }

        public List<AlbumFailRet> failList { get; set; }
    }
}
