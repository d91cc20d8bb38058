/*
 * Static file helpers. The paths under the user's local application data are fixed once when the
 * type initialises, and both settings files sit in UserLocalPath. The remaining methods hash,
 * rename, hide, measure and delete files. Hashing opens files with FileShare.ReadWrite, so a file
 * still open elsewhere can be read. GetFileMd5, DeleteFile and DeleteFolderAndFiles log failures
 * through LogHelper instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 文件及程序目录帮助类
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 本地应用数据目录（%LOCALAPPDATA%），不带结尾分隔符
        /// </summary>
        public static readonly string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// 程序数据目录，以分隔符结尾，如 "C:\Users\a\AppData\Local\GalvorioCloud\"
        /// </summary>
        public static readonly string UserLocalPath = Path.Combine(AppDataPath, "GalvorioCloud") + Path.DirectorySeparatorChar;

        /// <summary>
        /// 用户目录，如 "C:\Users\a"
        /// </summary>
        public static readonly string UserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>
        /// 程序配置文件（Setting 节）
        /// </summary>
        public static readonly string SettingPath = UserLocalPath + "Setting.ini";

        /// <summary>
        /// 与同步程序共用的配置文件（SyncSetting 节）
        /// </summary>
        public static readonly string SettingSyncPath = UserLocalPath + "SyncSetting.ini";

        /// <summary>
        /// Windows refuses longer paths unless they carry the "\\?\" prefix.
        /// </summary>
        private const int MaxFilePath = 260;
        private const int MaxDirectoryPath = 248;
        private const string LongPathPrefix = @"\\?\";

        /// <summary>
        /// 获取路径所在磁盘的可用空间，单位 MB
        /// </summary>
        public static long GetDiskFreeSpace(string path)
        {
            // AvailableFreeSpace is in bytes and the integer division truncates, so 1,572,900,000
            // bytes gives 1500 MB.
            return new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace / 1024 / 1024;
        }

        /// <summary>
        /// 字符串经 UTF-8 编码再解码后返回，无法编码的字符变为替换字符
        /// </summary>
        public static string GetUtf8(string text)
        {
            // Unpaired surrogates cannot be encoded, so the round trip turns them into U+FFFD.
            // Ordinary text comes back unchanged.
            return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// 获取文件后缀（不带点），如 "a.JPG" 得 "JPG"，无后缀得 ""
        /// </summary>
        public static string GetFileSuffix(string path)
        {
            // GetExtension keeps only the part from the last dot, so "a.tar.gz" gives "gz".
            return Path.GetExtension(path).TrimStart('.');
        }

        /// <summary>
        /// 计算文件 SHA-256，小写十六进制
        /// </summary>
        public static string GetSHA256Stream(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return EncryptHelper.SHA256Encrypt(fs);
            }
        }

        /// <summary>
        /// 以 key 计算文件内容的 HMAC-SHA256（32 字节）
        /// </summary>
        public static byte[] GetHmacSHA256(string path, byte[] key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(key))
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The whole stream is hashed from its current position, which is the start for a
                // freshly opened file.
                return hmac.ComputeHash(fs);
            }
        }

        /// <summary>
        /// 按扩展名获取 MIME 类型，未知扩展名得 "application/octet-stream"
        /// </summary>
        public static string GetFileMimeType(string path)
        {
            // Only the file name is passed, so the mapping comes from its extension alone.
            return MimeMapping.GetMimeMapping(Path.GetFileName(path));
        }

        /// <summary>
        /// 重名时生成新文件名："a.jpg" 得 "a(1).jpg"，"a(1).jpg" 得 "a(2).jpg"
        /// </summary>
        public static string RenameFileName(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            // Everything before the extension is the base name. A name like ".gitignore" counts
            // entirely as extension, so it becomes "(1).gitignore".
            string name = fileName.Substring(0, fileName.Length - extension.Length);
            // The greedy (.*) makes the last "(n)" the one counted, so "a(1)(2)" gives "a(1)(3)".
            // "a(x)" does not match and gets "(1)" appended.
            Match match = Regex.Match(name, @"^(.*)\((\d+)\)$");
            if (match.Success)
            {
                return match.Groups[1].Value + "(" + (long.Parse(match.Groups[2].Value) + 1) + ")" + extension;
            }
            return name + "(1)" + extension;
        }

        /// <summary>
        /// 取消文件隐藏属性；文件不存在时不做任何事
        /// </summary>
        public static void ShowFile(string path)
        {
            if (File.Exists(path))
            {
                // Only the Hidden bit is cleared; read-only, system and other attributes are kept.
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.Hidden);
            }
        }

        /// <summary>
        /// 设置文件隐藏属性；文件不存在时不做任何事
        /// </summary>
        public static void HideFile(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
            }
        }

        /// <summary>
        /// 计算文件 MD5，格式如 "AB-CD-..."；失败时返回空串
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="fileSize">文件大小</param>
        public static string GetFileMd5(string path, out long fileSize)
        {
            // Set before the try so the out value is 0 whenever hashing fails.
            fileSize = 0;
            try
            {
                using (MD5 md5 = MD5.Create())
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fileSize = fs.Length;
                    // BitConverter.ToString gives upper-case hex pairs joined by hyphens: 47
                    // characters for the 16-byte digest.
                    return BitConverter.ToString(md5.ComputeHash(fs));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[FileHelper.GetFileMd5]" + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 路径超过系统长度限制时加上 "\\?\" 前缀，否则原样返回
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="isDirectory">是否为文件夹</param>
        public static string PathTooLong(string path, bool isDirectory = false)
        {
            // Paths that already carry the prefix are returned as they are, so it is never
            // doubled. A 259-character file path passes unchanged while a 260-character one gets
            // the prefix; for directories the switch is at 248.
            if (path.StartsWith(LongPathPrefix) || path.Length < (isDirectory ? MaxDirectoryPath : MaxFilePath))
            {
                return path;
            }
            return LongPathPrefix + path;
        }

        /// <summary>
        /// 获取文件大小（字节）
        /// </summary>
        public static long GetFileLenght(string path)
        {
            // FileInfo.Length throws when the file does not exist rather than returning 0.
            return new FileInfo(path).Length;
        }

        /// <summary>
        /// 删除文件；不存在时不做任何事
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    // Resetting to Normal clears read-only, which would otherwise make File.Delete
                    // fail.
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[FileHelper.DeleteFile]" + ex.Message);
            }
        }

        /// <summary>
        /// 删除文件夹及其中全部内容；文件夹不存在或删除成功返回 true
        /// </summary>
        public static bool DeleteFolderAndFiles(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    // Directory.Delete refuses read-only files, so every file in every sub-folder
                    // is set to Normal first.
                    foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                    Directory.Delete(path, true);
                }
                // A missing folder also counts as success. Only an exception gives false, after it
                // is logged.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[FileHelper.DeleteFolderAndFiles]" + ex.Message);
                return false;
            }
        }
    }
}
