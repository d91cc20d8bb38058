/*
 * After a drive request fails, resends it once unchanged to read the error body. A DATA_MIGRATING
 * reason marks the user for migration and opens the migration window. Only the failed request's
 * address is kept from construction.
 */
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 云盘请求失败后按原样重发一次，看出错原因：DATA_MIGRATING 表示数据正在迁移，
    /// 标记用户待迁移并打开迁移窗口
    /// </summary>
    public class DriveDataMigratingHandler
    {
        private readonly string _url;

        /// <param name="url">失败请求的完整地址</param>
        public DriveDataMigratingHandler(string url)
        {
            _url = url;
        }

        /// <param name="migratingResult">重发得到的出错应答，成功时为空</param>
        public void CheckDriveDataMigratingState(DriveRequestType requestType, out string migratingResult, string body, string method)
        {
            int statusCode;
            // Uses the same request type, method and body as the failed call, and hands the answer
            // body back through migratingResult.
            DriveCreateCompleteHttp.Send(requestType, _url, method, body, out statusCode, out migratingResult);
            if (migratingResult.Contains("DATA_MIGRATING"))
            {
                LogHelper.WriteErrorLog("DATA_MIGRATING:" + requestType);
                ShareData.UserInfo.DoPreDataMigrating = true;
                // With no application instance the window is skipped, but the migration flag above
                // stays set.
                AppManager.Instance.App?.OpenDataMigratingWindow();
            }
        }
    }
}
