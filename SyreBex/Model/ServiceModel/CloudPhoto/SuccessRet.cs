/*
 * One successfully processed file in a batch result, with its name and album id.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 文件操作成功项
    /// </summary>
    public class SuccessRet
    {
        public string uniqueId { get; set; }

        public string fileName { get; set; }

        public string albumId { get; set; }
    }
}
