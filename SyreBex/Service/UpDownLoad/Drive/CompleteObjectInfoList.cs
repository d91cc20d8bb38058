/*
 * Used both in the client createComplete request body and in download-address answers, so one type
 * carries the fields of both.
 */
using System.Collections.Generic;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 文件内容对象：对象桶、按顺序的分片 id 和分片大小；下载地址应答还带 synckeys 和 timeStamp
    /// </summary>
    public class CompleteObjectInfoList
    {
        public string objectBucketId;
        public List<string> objectKeys;
        public long sliceSize;
        public List<CompleteAttributes> attributes;
        public List<string> synckeys;
        public string timeStamp;
    }
}
