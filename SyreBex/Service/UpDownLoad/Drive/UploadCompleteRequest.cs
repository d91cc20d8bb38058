/*
 * Reports one slice's storage upload back to the drive. It carries the bucket, size and time
 * stamp, plus the storage answer's body, status code and headers.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 单个分片 uploadComplete 请求体
    /// </summary>
    public class UploadCompleteRequest
    {
        public string objectBucketId;
        public long objectSize;
        public string timeStamp;
        public string uploadResponseBody;
        public string uploadResponseCode;
        public Dictionary<string, string> uploadResponseHeaders;
    }
}
