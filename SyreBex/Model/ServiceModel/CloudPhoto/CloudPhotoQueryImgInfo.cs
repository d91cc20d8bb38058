using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 查询图片地址的请求
    /// </summary>
    public class CloudPhotoQueryImgInfo
    {
        public List<AlbumFile> fileList;

        /// <summary>
        /// "0" 原始文件地址，"1" 缩略图地址
        /// </summary>
        public string type;
    }
}
