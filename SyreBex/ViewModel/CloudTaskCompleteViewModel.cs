/*
 * Base for entries in the completed lists. Entries start as successful, running one only reports
 * Completed, and OpenCommand opens Explorer at the task's local path.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using System.Diagnostics;
using System.IO;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 已完成列表中的一项；OpenCommand 在资源管理器中打开并选中本地文件
    /// </summary>
    public abstract class CloudTaskCompleteViewModel<T> : CloudTaskViewModel<T> where T : CloudTask
    {
        protected CloudTaskCompleteViewModel(T task) : base(task)
        {
            IsSuccessed = true;
            OpenCommand = new RelayCommand(Open);
        }

        public RelayCommand OpenCommand { get; private set; }

        /// <summary>
        /// 已完成的任务没有要传输的内容
        /// </summary>
        protected override TaskStatus StartTask()
        {
            return TaskStatus.Completed;
        }

        private void Open()
        {
            if (File.Exists(Task.LocalPath))
            {
                // A file is selected inside its folder, a directory is opened directly, and a path
                // that no longer exists does nothing. The quotes keep a path with spaces as one
                // argument.
                Process.Start("explorer.exe", "/select,\"" + Task.LocalPath + "\"");
            }
            else if (Directory.Exists(Task.LocalPath))
            {
                Process.Start("explorer.exe", "\"" + Task.LocalPath + "\"");
            }
        }
    }
}
