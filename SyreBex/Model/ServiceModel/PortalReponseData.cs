using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 门户下载任务查询应答：code 为 "0" 且 info 为 "success" 时有效
    /// </summary>
    public class PortalReponseData
    {
        public string code;
        public string info;

        /// <summary>
        /// 云盘或云相册 2.0 的文件 id
        /// </summary>
        public List<string> downloadFileIDList;
        public List<PortalV1FielInfo> albumInfoList;
    }
}
