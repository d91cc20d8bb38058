using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 批量获取下载地址的应答：code 为 0 时 urlList 为文件 id 到下载地址
    /// </summary>
    public class GetUrlResponse
    {
        public int code;
        public Dictionary<string, string> urlList;
    }
}
