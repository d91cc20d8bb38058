/*
 * Content object sent in DriveExistCreateCompleteRequest, with slice keys, slice size and file
 * attributes.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// exist 上传的内容对象（不带对象桶）
    /// </summary>
    public class ExistCompleteObjectInfoList
    {
        public List<string> objectKeys;
        public long sliceSize;
        public List<CompleteAttributes> attributes;
    }
}
