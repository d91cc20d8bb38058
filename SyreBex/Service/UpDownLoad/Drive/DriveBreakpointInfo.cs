/*
 * Holds what a resumed drive upload needs: the file id and hash, the uploadStart answer with its
 * slices, the bucket, and the confirmed slice count.
 */
namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 上传断点，序列化后存入 UploadTask.OriginalFileLocalPath
    /// </summary>
    public class DriveBreakpointInfo
    {
        public string fileId;
        public string fileSha256;

        /// <summary>
        /// 已确认的分片数
        /// </summary>
        public int alreadyUploadSliceNum;
        public DriveUpStartResponse driveUpStartInfo;
        public string objectBucketId;
    }
}
