/*
 * Result of a batch file update; unlike the delete result, successes come back as SuccessRet
 * objects with a name and album.
 */
using SyreBex.Model.ServiceModel.CloudPhoto;
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 文件批量修改的结果：code 0 全部成功，1 全部失败，31 部分成功
    /// </summary>
    public class UpdataFilesResponse
    {
        public int code { get; set; }

        public List<SuccessRet> successList { get; set; }

        public List<FailRet> failList { get; set; }
    }
}
