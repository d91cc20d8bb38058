/*
 * Where and how to send one slice: the target address, the headers to add, and the bucket it goes
 * into.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// obsAddress 应答：分片上传地址、请求头和对象桶
    /// </summary>
    public class GetObsAddressRespone
    {
        public string url;
        public Dictionary<string, string> headers;
        public string objectBucketId;
    }
}
