/*
 * uploadStart answer. A breakpoint keeps it whole, so a resumed upload can reuse its slices,
 * cursor and version.
 */
namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// uploadStart 应答：上传方式（client 逐片上传、exist 服务端已有内容）、分片和断点游标
    /// </summary>
    public class DriveUpStartResponse
    {
        public string uploadType;
        public long sliceSize;
        public DriveUpStartItem[] items;
        public string recordCursor;
        public string version;
    }
}
