/*
 * Presets command 5 and its info name, while the device id, device type and type list start unset.
 */
using System.Collections.Generic;

namespace SyreBex.Model.CBS
{
    public class DeleteSmsAndCallLogRequest
    {
        public int cmd = 5;

        public string info = "DeleteBackupReq";

        public string devId;

        public int deviceType;

        public List<string> typeList;
    }

}
