using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 下载地址应答：code 为 0 时 urlList 为 uniqueId 到下载地址
    /// </summary>
    public class DownLoadUrlInfo
    {
        public int code;
        public Dictionary<string, string> urlList;
    }
}
