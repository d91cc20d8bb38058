/*
 * Cloud disk list page holding the returned files and the cursor for continuing.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// 云盘文件列表的一页，nextCursor 为空时没有下一页
    /// </summary>
    public class DriveCloudDiskModel
    {
        public List<DriveFile> files;
        public string nextCursor;
    }
}
