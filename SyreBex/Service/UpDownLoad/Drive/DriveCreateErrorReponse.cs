/*
 * Error answer body; the reasons sit in error.errorDetail.
 */
namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 接口出错时的应答体
    /// </summary>
    public class DriveCreateErrorReponse
    {
        public DriveError error;
    }
}
