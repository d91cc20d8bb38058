/*
 * Name and byte length of one file inside a drive content object.
 */
namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 文件属性：名称和长度
    /// </summary>
    public class CompleteAttributes
    {
        public string name;
        public long length;
    }
}
