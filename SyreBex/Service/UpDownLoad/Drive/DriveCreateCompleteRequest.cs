/*
 * Request body that finishes a client upload. It registers the file's name, hashes, MIME type,
 * size, parent folder, encrypted keys and content objects.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// createComplete 请求体（client 上传）
    /// </summary>
    public class DriveCreateCompleteRequest
    {
        public bool favorite;
        public string description;
        public List<CompleteEncFekList> encFekList;
        public string fileName;
        public string md5;
        public string mimeType;
        public List<CompleteObjectInfoList> objectInfoList;
        public List<string> parentFolder;
        public string sha256;
        public long size;
    }
}
