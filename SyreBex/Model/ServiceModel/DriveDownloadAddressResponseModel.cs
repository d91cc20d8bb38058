/*
 * Download address response for a drive file, combining key and object lists typed in the drive
 * download service with a sha256 and a recordCursor.
 */
using SyreBex.Service.UpDownLoad.Drive;
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// downloadAddress 应答：加密文件给出密钥和分片对象，未加密文件给出 downloadURL
    /// </summary>
    public class DriveDownloadAddressResponseModel
    {
        public List<CompleteEncFekList> encFekList;
        public List<CompleteObjectInfoList> objectInfoList;
        public string sha256;
        public string recordCursor;
        public string downloadURL;
    }
}
