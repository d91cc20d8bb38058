/*
 * Detects a second copy of the application with a named mutex that is created already owned. The
 * name joins the given unique name with the application type's full name.
 */
using System.Threading;
using System.Windows;

namespace SyreBex
{
    /// <summary>
    /// 保证程序只运行一个实例：第一个实例持有命名互斥量，退出时由 Cleanup 释放
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application
    {
        /// <summary>
        /// Kept in a static field so the mutex stays open for the whole run.
        /// </summary>
        private static Mutex singleInstanceMutex;

        /// <summary>
        /// 是第一个实例时返回 true
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, uniqueName + "_" + typeof(TApplication).FullName, out firstInstance);
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }
    }
}
