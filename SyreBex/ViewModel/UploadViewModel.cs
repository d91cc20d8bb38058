/*
 * Runs one upload task inside the generic task view model. StartTask checks free space, then hands
 * the file to a CloudDriveUpload, stores the resume data, file id and server path it returns, and
 * maps the outcome to a TaskStatus. The helper field is shared with Pause, Delete and Stop, which
 * set its IsStop flag so the running upload stops. isPauseToWait, set by Pause, decides whether a
 * stopped upload returns Waiting or Pause.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.Static;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 一个上传任务：先向服务端查询空间，放得下时经 CloudDriveUpload 分片上传到 RelativePath
    /// 给出的云盘目录。断点信息存在 OriginalFileLocalPath，下次执行从已确认的分片之后继续
    /// </summary>
    public class UploadViewModel : CloudTaskViewModel<UploadTask>
    {
        private CloudDriveUpload helper;
        private bool isPauseToWait;

        public UploadViewModel(UploadTask task) : base(task)
        {
        }

        /// <summary>
        /// 上传成功后通知门户页面的文件信息
        /// </summary>
        public CloudDiskFileInfo CloudDiskFileInfo { get; private set; }

        protected override TaskStatus StartTask()
        {
            TaskMessage = string.Empty;
            // 剩余空间减去其它正在上传的任务还要占用的空间，放不下本文件时不上传
            DataTimingCheck.QuerySpaceAsync(true, false).Wait();
            // For example, 1 GB left with 300 MB still needed by other uploads gives 700 MB, so an
            // 800 MB file fails with SpaceNotEnough.
            if (TaskManager<UploadTask>.Instance.GetLeaveSpace(this) < Task.TotalLength)
            {
                Excepted(TaskException.SpaceNotEnough);
                return TaskStatus.Error;
            }

            var upload = new CloudDriveUpload();
            // The helper is stored before UpLoad starts, so a Pause, Delete or Stop during the
            // upload can reach it.
            helper = upload;
            // 查询空间期间已暂停或删除的任务不再上传
            upload.IsStop = Task.TaskStatus != TaskStatus.Running;
            TaskException exception;
            // IsFastUpload goes in by ref, and whatever value UpLoad leaves is written back to the
            // task.
            int isFastUpload = Task.IsFastUpload;
            string serverPath;
            string uploadInfo;
            string fileId;
            bool success = upload.UpLoad(Task.LocalPath, Task.RelativePath, Task.TotalLength, Task.FileName, Task.OriginalFileLocalPath,
                Task.TransferId, null, out exception, ref isFastUpload, out serverPath, out uploadInfo, out fileId);
            Task.IsFastUpload = isFastUpload;
            // 开始上传前就停止时没有新的断点，保留原来的
            if (!string.IsNullOrEmpty(uploadInfo) || !upload.IsStop)
            {
                // When the upload was not stopped, even an empty uploadInfo replaces the stored
                // resume data.
                Task.OriginalFileLocalPath = uploadInfo;
            }
            if (success)
            {
                Task.FileId = fileId;
                Task.ServerPath = serverPath;
                CloudDiskFileInfo = upload.CloudDiskFileInfo;
                TaskException = TaskException.Success;
                return TaskStatus.Completed;
            }
            // A stop takes precedence over any reported exception, so a stopped upload never ends
            // as Error.
            if (upload.IsStop)
            {
                // isPauseToWait holds the flag from the last Pause call. Delete and Stop leave it
                // unchanged.
                return isPauseToWait ? TaskStatus.Waiting : TaskStatus.Pause;
            }
            Excepted(exception);
            return TaskStatus.Error;
        }

        public override void Pause(bool isAllPause, bool isPauseToWait = false)
        {
            // The flag is stored before the helper is stopped, so StartTask reads the new value
            // when UpLoad returns.
            this.isPauseToWait = isPauseToWait;
            StopUpload();
            base.Pause(isAllPause, isPauseToWait);
        }

        public override void Delete()
        {
            StopUpload();
            base.Delete();
        }

        public override void Stop()
        {
            StopUpload();
            base.Stop();
        }

        protected override void DisposeHelper()
        {
            helper = null;
        }

        private void StopUpload()
        {
            // Copied to a local so that DisposeHelper clearing the field between the null check
            // and the write cannot cause a null dereference.
            var upload = helper;
            if (upload != null)
            {
                upload.IsStop = true;
            }
        }
    }
}
