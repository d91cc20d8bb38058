/*
 * Carries only command 36 and its info name, both preset.
 */
namespace SyreBex.Model.CBS
{
    public class QueryAllDevicesBackupRecordReqRequest
    {
        public int cmd = 36;

        public string info = "QueryAllDevicesBackupRecordReq";
    }
}
