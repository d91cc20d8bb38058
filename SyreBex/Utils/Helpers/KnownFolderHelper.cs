/*
 * Decides whether the current Windows user may list a folder and create files and folders in it.
 * It reads the folder's ACL, explicit and inherited rules alike, and keeps only the rules whose
 * SID is the user or one of the user's groups. It then combines the rights of those rules.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 文件夹权限
    /// </summary>
    public static class KnownFolderHelper
    {
        private const FileSystemRights ReadWrite = FileSystemRights.ListDirectory | FileSystemRights.CreateFiles | FileSystemRights.CreateDirectories;

        /// <summary>
        /// 当前用户能否列出文件夹内容并在其中新建文件和文件夹：按 ACL，用户或其所在组有允许且没有拒绝。
        /// 读不到 ACL 时为 false
        /// </summary>
        public static bool HasOperationPermission(string path)
        {
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                var sids = user.Groups.Select(g => g.Value).Concat(new[] { user.User.Value }).ToList();
                var rules = Directory.GetAccessControl(path).GetAccessRules(true, true, typeof(SecurityIdentifier))
                    .Cast<FileSystemAccessRule>().Where(r => sids.Contains(r.IdentityReference.Value)).ToList();
                // Rights are OR-ed separately for deny and allow rules. A deny holding any one of
                // the three required bits gives false, even when an allow rule grants all three.
                FileSystemRights denied = rules.Where(r => r.AccessControlType == AccessControlType.Deny).Aggregate((FileSystemRights)0, (a, r) => a | r.FileSystemRights);
                FileSystemRights allowed = rules.Where(r => r.AccessControlType == AccessControlType.Allow).Aggregate((FileSystemRights)0, (a, r) => a | r.FileSystemRights);
                return (denied & ReadWrite) == 0 && (allowed & ReadWrite) == ReadWrite;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("HasOperationPermission " + path + ": " + ex.Message);
                return false;
            }
        }
    }
}
