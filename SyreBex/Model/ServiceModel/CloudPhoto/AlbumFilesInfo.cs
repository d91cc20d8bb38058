/*
 * Response to an album file query: a result code plus the files it returned.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 相册文件查询应答
    /// </summary>
    public class AlbumFilesInfo
    {
        public int code;
        public List<FileInfo> fileList;
    }
}
