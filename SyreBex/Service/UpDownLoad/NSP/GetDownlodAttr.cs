/*
 * Parameters for the NSP query that returns file attributes with download addresses. The
 * constructor stores the access token and keeps a reference to the caller's list of file paths.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.NSP
{
    /// <summary>
    /// NSP 查询文件属性（含下载地址）的参数
    /// </summary>
    public class GetDownlodAttr
    {
        public GetDownlodAttr(string accessToken, List<string> files)
        {
            access_token = accessToken;
            this.files = files;
        }

        public string access_token;

        /// <summary>
        /// 云盘中的文件路径
        /// </summary>
        public List<string> files;
    }
}
