/*
 * Pairs a path with whether operations under it are enabled.
 */
namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 通知门户页面某个路径下的操作是否可用（例如下载确认框关闭后恢复按钮）
    /// </summary>
    public class FileLockObject
    {
        public bool OperationEnable;
        public string EnablePath;
    }
}
