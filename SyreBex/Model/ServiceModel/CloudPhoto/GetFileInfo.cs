using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 按相册和 uniqueId 查询文件信息的请求
    /// </summary>
    public class GetFileInfo
    {
        public List<AlbumFile> fileList;
    }
}
