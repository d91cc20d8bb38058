using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel;
using System;

namespace SyreBex.Service
{
    /// <summary>
    /// 上传一个本地文件。IsStop 置为 true 时停止上传，UpLoad 返回 false 且 exception 为 None
    /// </summary>
    public abstract class UpLoadHelper
    {
        /// <summary>
        /// 正在上传的本地文件
        /// </summary>
        protected string FilePath;

        protected Int64 _totalLength;

        /// <summary>
        /// 上传成功后通知门户页面的文件信息
        /// </summary>
        public CloudDiskFileInfo CloudDiskFileInfo { get; } = new CloudDiskFileInfo();

        public virtual bool IsStop { get; set; }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="sourcePath">本地文件</param>
        /// <param name="targetPath">服务端目录</param>
        /// <param name="totalLength">文件大小</param>
        /// <param name="taskName">任务名</param>
        /// <param name="originalFileLocalPath">上次保存的断点信息</param>
        /// <param name="traceId">任务 TransferId</param>
        /// <param name="nspHost">nspHost</param>
        /// <param name="exception">失败原因</param>
        /// <param name="isFastUpload">是否秒传</param>
        /// <param name="ServerPath">服务端路径</param>
        /// <param name="currentFileUploadInfo">当前断点信息</param>
        /// <param name="fileId">服务端文件 id</param>
        public abstract bool UpLoad(string sourcePath, string targetPath, Int64 totalLength, string taskName, string originalFileLocalPath,
            string traceId, string nspHost, out TaskException exception, ref int isFastUpload, out string ServerPath, out string currentFileUploadInfo, out string fileId);
    }
}
