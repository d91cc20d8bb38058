using SyreBex.Global;
using System.IO;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 联系人: the contacts page hands over the exported contacts as vCard text.
    /// </summary>
    public class Contacts
    {
        /// <summary>
        /// 导出联系人：存为下载目录中的 Contacts.vcf；没有内容时不导出
        /// </summary>
        public void ExportContacts(string vCards)
        {
            if (string.IsNullOrEmpty(vCards))
            {
                return;
            }
            Directory.CreateDirectory(ShareData.UserPropertiesShow.DownLoadFolder);
            File.WriteAllText(Path.Combine(ShareData.UserPropertiesShow.DownLoadFolder, "Contacts.vcf"), vCards);
        }
    }
}
