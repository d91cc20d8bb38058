/*
 * One failed file in a batch file operation, with the error code and message reported for it.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// 文件操作失败项
    /// </summary>
    public class FailRet
    {
        public string uniqueId { get; set; }

        public string fileName { get; set; }

        public string errCode { get; set; }

        public string errMsg { get; set; }
    }
}
