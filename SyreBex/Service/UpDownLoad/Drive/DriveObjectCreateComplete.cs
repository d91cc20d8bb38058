namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 分片 uploadComplete 应答，有应答即确认
    /// </summary>
    public class DriveObjectCreateComplete
    {
    }
}
