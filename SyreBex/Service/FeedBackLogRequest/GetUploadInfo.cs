/*
 * Holds the reply of the upload-info step. FeedBackUploadLogRequest picks the entry whose
 * uploadUrl equals its own address, then uses that entry's method (PUT when empty) and its
 * headers.
 */
using System.Collections.Generic;

namespace SyreBex.Service.FeedBackLogRequest
{
    /// <summary>
    /// 取上传地址的应答：文件的唯一标识（通知上传成功时携带）和上传地址列表
    /// </summary>
    public class GetUploadInfo
    {
        public string fileUniqueFlag { get; set; }

        public List<UploadInfo> uploadInfoList { get; set; }

        /// <summary>
        /// 一个上传地址，及上传时使用的方法和请求头
        /// </summary>
        public class UploadInfo
        {
            public string uploadUrl { get; set; }

            public string method { get; set; }

            public Dictionary<string, string> headers { get; set; }
        }
    }
}
