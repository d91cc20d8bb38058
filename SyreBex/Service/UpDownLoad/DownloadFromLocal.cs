/*
 * Serves a download from a file already on this machine. GetStream opens the path given as url for
 * reading and seeks to the resume offset. It then reports 200 and the count of bytes left. When
 * the path does not exist, it reports 404 and returns no stream.
 */
using System.Collections.Generic;
using System.IO;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 从本机的原始文件复制（云端文件已下线、本地还有原图时）
    /// </summary>
    public class DownloadFromLocal : DownLoadHelper
    {
        /// <summary>
        /// 打开本地文件并移到 startPosition；文件打不开时返回 null
        /// </summary>
        public override Stream GetStream(string url, out int retCode, out long contentLength, long startPosition, int timeout, string traceId = "",
            Dictionary<string, string> headers = null, string addressTraceId = null)
        {
            retCode = 404;
            contentLength = 0;
            if (!File.Exists(url))
            {
                return null;
            }
            var stream = new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            stream.Position = startPosition;
            retCode = 200;
            // Example: a 1000-byte file resumed at offset 400 reports 600.
            contentLength = stream.Length - startPosition;
            return stream;
        }
    }
}
