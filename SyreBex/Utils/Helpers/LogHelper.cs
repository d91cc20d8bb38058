/*
 * Every public method funnels into Write with a level tag; the structured overloads pass through
 * Format first. Write builds one line of timestamp, level, managed thread id and message, then
 * appends it to the day's file under a process-wide lock and swallows any failure. The folder lies
 * under FileHelper.UserLocalPath, so both helpers use the same program data directory.
 */
using SyreBex.Common.Enum;
using System;
using System.IO;
using System.Threading;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 日志：每天一个文件，写在程序数据目录的 log 文件夹下（如 log\20240131.log），每条一行，带时间、级别和线程号
    /// </summary>
    public class LogHelper
    {
        private static readonly object fileLock = new object();

        private static readonly string logFolder = FileHelper.UserLocalPath + "log";

        /// <summary>
        /// 跟踪日志
        /// </summary>
        public static void WriteTraceLog(string message)
        {
            Write("TRACE", message);
        }

        /// <summary>
        /// 跟踪日志：模块、日志类型、类名、方法名及附加信息
        /// </summary>
        public static void WriteTraceLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] infos)
        {
            Write("TRACE", Format(module, logType, className, methodName, infos));
        }

        /// <summary>
        /// 流程开始日志
        /// </summary>
        public static void WriteBeginTraceLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] infos)
        {
            Write("BEGIN", Format(module, logType, className, methodName, infos));
        }

        /// <summary>
        /// 流程结束日志
        /// </summary>
        public static void WriteEndTraceLog(ModuleType module, UpLogType logType, string className, string methodName, params object[] infos)
        {
            Write("END", Format(module, logType, className, methodName, infos));
        }

        /// <summary>
        /// 调试日志
        /// </summary>
        public static void WriteDebugLog(string message)
        {
            Write("DEBUG", message);
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        public static void WriteErrorLog(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// 异常日志：类型、消息和调用栈
        /// </summary>
        public static void WriteErrorLog(Exception ex)
        {
            // Exception.ToString puts the type, message, inner exceptions and stack trace into one
            // entry.
            Write("ERROR", ex.ToString());
        }

        /// <summary>
        /// 网络日志
        /// </summary>
        public static void WriteNetLog(string message)
        {
            Write("NET", message);
        }

        /// <summary>
        /// 相册同步日志
        /// </summary>
        public static void WriteSyncLog(string message)
        {
            Write("SYNC", message);
        }

        /// <summary>
        /// For example "[Gallery][GalleryModuleLog] MainWindow.CheckSystemDiskSpace C:150M".
        /// </summary>
        private static string Format(ModuleType module, UpLogType logType, string className, string methodName, object[] infos)
        {
            // infos are joined with single spaces. With no infos, the line ends in a trailing
            // space after the method name.
            return "[" + module + "][" + logType + "] " + className + "." + methodName + " " + string.Join(" ", infos);
        }

        /// <summary>
        /// A failed write is dropped: logging never throws into the caller.
        /// </summary>
        private static void Write(string level, string message)
        {
            // One clock read serves both the timestamp and the file name, so an entry written
            // around midnight lands in the file that matches its own timestamp.
            DateTime now = DateTime.Now;
            // The message is written as given, so a message containing line breaks spans several
            // lines in the file.
            string line = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "][" + Thread.CurrentThread.ManagedThreadId + "] " + message + Environment.NewLine;
            try
            {
                lock (fileLock)
                {
                    // Creating the folder on every write costs little when it already exists, and
                    // it lets logging resume if the folder is deleted while the program runs.
                    Directory.CreateDirectory(logFolder);
                    // AppendAllText creates the day's file on first use.
                    File.AppendAllText(Path.Combine(logFolder, now.ToString("yyyyMMdd") + ".log"), line);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
