namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// PushStatusCommand 通知同步盘的状态命令号。MainWindow sends ExitCode to tell the sync side
    /// to exit.
    /// </summary>
    public static class StatusCode
    {
        /// <summary>
        /// 注销
        /// </summary>
        public const int LogoutCode = 0;

        /// <summary>
        /// 退出
        /// </summary>
        public const int ExitCode = 1;
    }
}
