namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 通过 IPC PushMessageCommand 推送给同步盘的消息命令号。The numbers are the command codes
    /// the sync engine reads (MainWindow also sends them as the literals 11, 12 and 20).
    /// </summary>
    public enum PushServiceType
    {
        UserName = 11,
        UserHeadUrl = 12,
        ModuleAccountBrand = 20
    }
}
