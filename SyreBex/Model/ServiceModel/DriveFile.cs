namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 云盘文件或文件夹（mimeType 为 application/vnd.galvorio-apps.folder 时是文件夹）
    /// </summary>
    public class DriveFile
    {
        public string id;
        public string fileName;
        public string mimeType;
    }
}
