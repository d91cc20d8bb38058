/*
 * Answer to folder creation; it holds the new folder's id.
 */
namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 创建文件夹应答
    /// </summary>
    public class DriveCreateDirResponse
    {
        public string id;
    }
}
