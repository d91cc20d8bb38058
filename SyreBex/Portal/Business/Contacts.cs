/*
 * Exports contacts for the contacts page. The main window's dialog supplies a file path, a loading
 * popup is shown, and the download and write run on a thread-pool task so the UI stays responsive.
 * Export sends the portal cookies as a single Cookie header, fetches the vCard text and writes it.
 * The same ExportLoading call then switches the popup to the success or failure tip.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SyreBex.Portal.Business
{
    /// <summary>
    /// 联系人: the contacts page's export. The main window asks for the file, the server's export
    /// (PortalInferfaceType.ExportContacts, vCard text) is written to it, and the tips popup tells
    /// the result.
    /// </summary>
    public class Contacts
    {
        /// <summary>
        /// 导出联系人：页面的参数不用，导出服务器上的全部联系人
        /// </summary>
        public void ExportContacts(string param)
        {
            IContactsManager contactsManager = AppManager.Instance.ContactsManager;
            contactsManager.ShowExportFolderBrowserDialog(folderPath =>
            {
                contactsManager.ExportLoading(PopupType.PopupEnum.ExportVcf_Loading, folderPath);
                Task.Run(() =>
                {
                    bool exported = Export(folderPath);
                    contactsManager.ExportLoading(exported ? PopupType.PopupEnum.TipsWindow : PopupType.PopupEnum.TipsFailWindow, folderPath);
                });
            });
        }

        /// <summary>
        /// 请求带上门户页面的 cookie；服务器拒绝或文件写不了时返回 false
        /// </summary>
        private static bool Export(string filePath)
        {
            var headers = new Dictionary<string, string>();
            Dictionary<string, string> cookies = AppManager.Instance.Global.DicCookies;
            if (cookies != null && cookies.Count > 0)
            {
                // Joined as name=value pairs separated by "; ", so cookies a=1 and b=2 give "a=1;
                // b=2". No Cookie header is sent when there are none.
                headers.Add("Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
            }
            string vCards = PCInterfaceFactory.Instance.HttpRequest<string>(PortalInferfaceType.ExportContacts, null, null, null, headers);
            // A null answer counts as failure; an empty string is still written, as an empty file.
            if (vCards == null)
            {
                return false;
            }
            try
            {
                // Replaces any existing file at the path; a write error is logged and reported as
                // failure.
                File.WriteAllText(filePath, vCards);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                return false;
            }
        }
    }
}
