/*
 * Copies a directory tree and packs a directory into a zip archive with SharpZipLib's FastZip. The
 * two static methods share no state and can be called in either order.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SyreBex.Common.Helpers
{
    /// <summary>
    /// 目录复制与压缩（问题反馈打包日志用）
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 把 sourceDir 下的全部文件和子目录复制到 destDir，目标目录不存在时创建，同名文件覆盖
        /// </summary>
        public static void CopyDir(string sourceDir, string destDir)
        {
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                // Overwrite is true, so a file of the same name already in destDir is replaced
                // instead of throwing.
                File.Copy(file, Path.Combine(destDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                // Recurses with the subdirectory's own name under destDir, which keeps the shape
                // of the tree.
                CopyDir(dir, Path.Combine(destDir, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// 把 sourceDir 下的全部内容（含子目录，条目名为相对路径）压缩为 zipPath
        /// </summary>
        public static void CreateZip(string sourceDir, string zipPath)
        {
            // CreateEmptyDirectories keeps empty folders as entries in the archive.
            FastZip fastZip = new FastZip { CreateEmptyDirectories = true };
            // The third argument true recurses into subdirectories; a null file filter takes every
            // file.
            fastZip.CreateZip(zipPath, sourceDir, true, null);
        }
    }
}
