/*
 * Batch result from NSP, splitting files and folders into succeeded and failed lists of
 * FolderOrFilesInfo.
 */
using SyreBex.Service.UpDownLoad.NSP;
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel
{
    /// <summary>
    /// NSP 批量操作的应答：成功和失败的文件
    /// </summary>
    public class NSPResponse
    {
        public List<FolderOrFilesInfo> successList;
        public List<FolderOrFilesInfo> failList;
    }
}
