/*
 * Error object of a failed drive call, with one entry per reason.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 出错信息
    /// </summary>
    public class DriveError
    {
        public List<DriveErrorDetail> errorDetail;
    }
}
