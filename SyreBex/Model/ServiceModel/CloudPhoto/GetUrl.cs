/*
 * Request body listing the files whose download addresses are fetched together.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 云相册 1.0 批量获取下载地址的请求
    /// </summary>
    public class GetUrl
    {
        public List<UrlSourceInfo> srcInfoList;
    }
}
