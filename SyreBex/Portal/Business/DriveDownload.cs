using Newtonsoft.Json;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using System.Collections.Generic;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 云盘下载: the drive page names the files and folders to download as the JSON of a DriveFile
    /// list; the transfer list downloads them, folders with their content.
    /// </summary>
    public class DriveDownload : BaseDownload
    {
        public override void DownloadFile(string urlOrJson)
        {
            List<DriveFile> files = JsonConvert.DeserializeObject<List<DriveFile>>(urlOrJson);
            AppManager.Instance.TransferManager.DriveDownloadFilesAsync(files);
        }
    }
}
