/*
 * Response to a file information query: a code and the matching files in cloud album 1.0 form.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 文件信息查询应答
    /// </summary>
    public class GetFileInfoResponse
    {
        public int code;
        public List<CloudPhotoV1FileInfo> fileSimpleList;
    }
}
