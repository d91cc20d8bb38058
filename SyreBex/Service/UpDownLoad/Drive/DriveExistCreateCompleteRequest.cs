/*
 * Request body that finishes an exist upload, where the server already holds the content. It is
 * like the client body, but its content objects have no bucket, and it adds a recycled flag and
 * fileSize.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// createComplete 请求体（exist 上传），多 recycled 和 fileSize
    /// </summary>
    public class DriveExistCreateCompleteRequest
    {
        public bool favorite;
        public string description;
        public List<CompleteEncFekList> encFekList;
        public string fileName;
        public string md5;
        public string mimeType;
        public List<ExistCompleteObjectInfoList> objectInfoList;
        public List<string> parentFolder;
        public string sha256;
        public long size;
        public bool recycled;
        public long fileSize;
    }
}
