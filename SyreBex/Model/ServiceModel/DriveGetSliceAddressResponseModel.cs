/*
 * Address of one download slice plus the headers to send with it.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 分片下载地址和请求头
    /// </summary>
    public class DriveGetSliceAddressResponseModel
    {
        public string url;
        public Dictionary<string, string> headers;
    }
}
