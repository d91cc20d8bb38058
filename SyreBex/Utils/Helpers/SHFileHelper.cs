/*
 * Deletes, copies, moves and renames files through the shell's SHFileOperation. Each method
 * resolves its paths to full paths, fills an SHFILEOPSTRUCT with the operation code and flags, and
 * passes any non-zero result through GetErrorString to the log.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// Wrappers over the shell's SHFileOperation that return its code, where 0 means success. If a
    /// managed exception is caught, the returned value is -1.
    /// </summary>
    public class SHFileHelper
    {
        /// <summary>
        /// SHFileOperation reads pFrom and pTo as lists ended by an extra null. Appending one "\0"
        /// makes the marshaled string end in two nulls.
        /// </summary>
        private const string FILE_SPLITER = "\0";

        public static int DeleteFile(string path)
        {
            int result = 0;
            try
            {
                // The flags suppress confirmation and progress UI. ALLOWUNDO sends deleted items
                // to the Recycle Bin where possible, rather than removing them outright.
                result = SHFileOperation(new SHFILEOPSTRUCT()
                {
                    wFunc = wFunc.FO_DELETE,
                    pFrom = GetFullName(path) + FILE_SPLITER,
                    pTo = null,
                    fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO |
                             FILEOP_FLAGS.FOF_SILENT
                });
                if (result != 0)
                {
                    LogHelper.WriteDebugLog(GetErrorString(result));
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
                result = -1;
            }

            return result;
        }

        public static int DeleteDirectory(string path)
        {
            int result = 0;
            try
            {
                // Same as DeleteFile, except the path is resolved through DirectoryInfo.
                result = SHFileOperation(new SHFILEOPSTRUCT()
                {
                    wFunc = wFunc.FO_DELETE,
                    pFrom = GetDirectoryName(path) + FILE_SPLITER,
                    pTo = null,
                    fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO |
                             FILEOP_FLAGS.FOF_SILENT
                });
                if (result != 0)
                {
                    LogHelper.WriteDebugLog(GetErrorString(result));
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
                result = -1;
            }

            return result;
        }

        #region Interface API

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static int Copy(string sourcePath, string destPath)
        {
            int result = 0;
            try
            {
                // Copies with the same silent, undoable flags that the delete methods use.
                SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT()
                {
                    wFunc = wFunc.FO_COPY,
                    pFrom = GetFullName(sourcePath) + FILE_SPLITER,
                    pTo = GetFullName(destPath) + FILE_SPLITER,
                    fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO |
                             FILEOP_FLAGS.FOF_SILENT
                };

                result = SHFileOperation(FileOp);
                if (result != 0)
                {
                    LogHelper.WriteDebugLog(GetErrorString(result));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public static int Move(string sourcePath, string destPath)
        {
            int result = 0;
            try
            {
                SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT()
                {
                    wFunc = wFunc.FO_MOVE,
                    pFrom = GetFullName(sourcePath) + FILE_SPLITER,
                    pTo = GetFullName(destPath) + FILE_SPLITER,
                    fFlags = FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_ALLOWUNDO |
                             FILEOP_FLAGS.FOF_SILENT
                };

                result = SHFileOperation(FileOp);
                if (result != 0)
                {
                    LogHelper.WriteErrorLog(GetErrorString(result));
                }
            }
            catch (Exception)
            {
                // Move rethrows managed exceptions instead of returning -1. It also logs shell
                // failures at error level, where Copy and the delete methods log at debug level.
                throw;
            }

            return result;
        }

        /// <summary>
        /// 文件改名
        /// 原始文件和目标文件必须具有相同的路径名。不能使用相对路径
        /// </summary>
        /// <param name="sourcePath">原始文件名</param>
        /// <param name="destPath">目标文件名</param>
        /// <returns></returns>
        public static int Rename(string sourcePath, string destPath)
        {
            int result = 0;
            try
            {
                // Rename adds two nulls to each path, one more than the other operations.
                // RENAMEONCOLLISION makes the shell choose a new name when the target already
                // exists, and NOCONFIRMMKDIR skips the prompt for creating folders.
                SHFILEOPSTRUCT FileOp = new SHFILEOPSTRUCT()
                {
                    wFunc = wFunc.FO_RENAME,
                    pFrom = GetFullName(sourcePath) + FILE_SPLITER + FILE_SPLITER,
                    pTo = GetFullName(destPath) + FILE_SPLITER + FILE_SPLITER,
                    fFlags = FILEOP_FLAGS.FOF_NOCONFIRMMKDIR | FILEOP_FLAGS.FOF_NOCONFIRMATION | FILEOP_FLAGS.FOF_RENAMEONCOLLISION |
                             FILEOP_FLAGS.FOF_SILENT
                };

                result = SHFileOperation(FileOp);
                if (result != 0)
                {
                    LogHelper.WriteErrorLog(GetErrorString(result));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                result = -1;
            }

            return result;
        }

        #endregion

        #region Utility functions

        /// <summary>
        /// Turns an SHFileOperation result into a log message. 0 gives "", and any code not listed
        /// gives text that includes the decimal value.
        /// </summary>
        private static string GetErrorString(int n)
        {
            if (n == 0x0)
                return string.Empty;
            switch (n)
            {
                case 0x2:
                    return "系统找不到指定的文件。";
                case 0x7:
                    return "存储控制块被销毁。您是否选择的“取消”操作？";
                case 0x71:
                    return "文件已存在！";
                case 0x73:
                    return "重命名文件操作,原始文件和目标文件必须具有相同的路径名。不能使用相对路径。";
                case 0x75:
                    return "I/O控制错误";
                case 0x7B:
                    return "指定了重复的文件名";
                case 0x74:
                    return "The source is a root directory, which cannot be moved or renamed.";
                case 0x76:
                    return "Security settings denied access to the source.";
                case 0x7c:
                    return "The path in the source or destination or both was invalid.";
                case 0x10000:
                    return "An unspecified error occurred on the destination.";
                case 0x402:
                    return "在试图移动或拷贝一个不存在的文件.";
                case 0x04c7:
                    return "操作被取消！";
                default:
                    return "未识别的错误代码：" + n;
            }
        }

        /// <summary>
        /// Relative names resolve against the process's current directory. Invalid paths throw, and
        /// each caller's catch handles that.
        /// </summary>
        private static string GetFullName(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.FullName;
        }

        /// <summary>
        /// Resolves a directory path in the same way, for DeleteDirectory.
        /// </summary>
        private static string GetDirectoryName(string dirName)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dirName);
            return dirInfo.FullName;
        }

        #endregion

        #region DllInvoke

        /// <summary>
        /// Returns 0 on success; every caller passes a non-zero value to GetErrorString.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int SHFileOperation(SHFILEOPSTRUCT lpFileOp);

        #endregion

        #region Struct

        /// <summary>
        /// Declared as a class so that P/Invoke passes it as a pointer to the native structure. The
        /// field order and types must match the native layout, and the Unicode CharSet marshals the
        /// strings as UTF-16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public wFunc wFunc;
            public string pFrom;
            public string pTo;
            public FILEOP_FLAGS fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        #endregion

        #region FILEOP_FLAGS for SHFILEOPSTRUCT

        /// <summary>
        /// These values mirror the shell's FOF_ flags and are OR-ed together into fFlags.
        /// </summary>
        private enum FILEOP_FLAGS : int
        {
            FOF_MULTIDESTFILES = 0x0001,
            FOF_CONFIRMMOUSE = 0x0002,
            FOF_SILENT = 0x0004, // don't create progress/report
            FOF_RENAMEONCOLLISION = 0x0008,
            FOF_NOCONFIRMATION = 0x0010, // Don't prompt the user.
            FOF_WANTMAPPINGHANDLE = 0x0020, // Fill in SHFILEOPSTRUCT.hNameMappings
            // Must be freed using SHFreeNameMappings
            FOF_ALLOWUNDO = 0x0040,
            FOF_FILESONLY = 0x0080, // on *.*, do only files
            FOF_SIMPLEPROGRESS = 0x0100, // means don't show names of files
            FOF_NOCONFIRMMKDIR = 0x0200, // don't confirm making any needed dirs
            FOF_NOERRORUI = 0x0400,
            FOF_NOCOPYSECURITYATTRIBS = 0x0800, //don't copy NT file Security Attributes
            FOF_NORECURSION = 0x1000, //don't recurse into directories.
            FOF_NO_CONNECTED_ELEMENTS = 0x2000, //don't operate on connected elements.
            FOF_WANTNUKEWARNING = 0x4000, //during delete operation, warn if nuking instead of recycling (partially overrides FOF_NOCONFIRMATION)
            FOF_NORECURSEREPARSE = 0x8000 //treat reparse points as objects themselves
        }

        #endregion

        #region wFunc for SHFILEOPSTRUCT

        /// <summary>
        /// Operation codes placed in wFunc; the values must match the shell's FO_ constants.
        /// </summary>
        private enum wFunc : int
        {
            /// <summary>
            /// 移动文件或文件夹（可同时进行重命名操作等）
            /// </summary>
            FO_MOVE = 0x0001,

            /// <summary>
            /// 拷贝文件或文件夹（可同时进行拷贝过程中的重命名操作等）
            /// </summary>
            FO_COPY = 0x0002,

            /// <summary>
            /// 删除文件或文件夹 
            /// </summary>
            FO_DELETE = 0x0003,

            /// <summary>
            /// 对文件或文件夹重命名
            /// </summary>
            FO_RENAME = 0x0004
        }
        #endregion
    }
}
