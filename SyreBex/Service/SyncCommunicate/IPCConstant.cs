namespace SyreBex.Service.SyncCommunicate
{
    /// <summary>
    /// IPC 通讯常量
    /// </summary>
    public static class IPCConstant
    {
        /// <summary>
        /// PushMessageCommand 推送给同步盘的消息命令号，与 PushServiceType 的值相同
        /// </summary>
        public static class EventType
        {
            public const int set_UserName = 11;
            public const int set_UserHeadUrl = 12;
            public const int set_Account_brand = 20;
        }
    }
}
