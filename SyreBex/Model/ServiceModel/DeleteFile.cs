/*
 * Names a cloud file to delete by its uniqueId alone.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 待从云端删除的文件
    /// </summary>
    public class DeleteFile
    {
        public string uniqueId { get; set; }
    }
}
