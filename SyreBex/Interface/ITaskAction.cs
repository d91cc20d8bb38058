using SyreBex.Model;

namespace SyreBex.Interface
{
    /// <summary>
    /// 由 TaskManager 排队执行的传输任务
    /// </summary>
    public interface ITaskAction<T> where T : CloudTask
    {
        /// <summary>
        /// 任务数据
        /// </summary>
        T GetTask();

        /// <summary>
        /// 在工作线程上执行任务，直到完成、出错或暂停
        /// </summary>
        void Run();
    }
}
