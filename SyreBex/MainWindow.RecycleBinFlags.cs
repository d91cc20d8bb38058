namespace SyreBex
{
    public partial class MainWindow
    {
        /// <summary>
        /// 门户页由登录流程加载（LoadedCollectionEnd 据此决定等待次数）
        /// </summary>
        private bool IsThroughLoginPortal;

        /// <summary>
        /// 本次门户加载由同步引擎的 IPC 消息触发
        /// </summary>
        private bool IsIPCMessage;
    }
}
