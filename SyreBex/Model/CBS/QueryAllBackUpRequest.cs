/*
 * Carries only command 22 and its info name, both preset.
 */
namespace SyreBex.Model.CBS
{
    public class QueryAllBackUpRequest
    {
        public int cmd = 22;

        public string info = "QueryAllBackupRecordReq";
    }
}
