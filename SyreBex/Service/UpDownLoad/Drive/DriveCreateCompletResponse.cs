namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// createComplete 应答
    /// </summary>
    public class DriveCreateCompletResponse
    {
        public string id;
    }
}
