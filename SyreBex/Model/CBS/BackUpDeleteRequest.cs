/*
 * Names a device by id and type, with command 27 and its info preset.
 */
namespace SyreBex.Model.CBS
{
    public class BackUpDeleteRequest
    {
        public string deviceId;
        public int deviceType;
        public int cmd = 27;
        public string info = "DeleteDeviceBackupRecordReq";
    }
}
