// The contacts export of the server: the contacts the user keeps in the cloud (Account.Contacts) as
// vCard 3.0 text, answered as a JSON string.
using System.Linq;
using System.Net;

namespace CloudStub
{
    public partial class CloudServer
    {
        /// <summary>
        /// Every contact of the signed-in user, one vCard each.
        /// </summary>
        private void ExportContacts(HttpListenerContext context)
        {
            Account account = BearerAccount(context);
            if (account == null)
            {
                Reply(context, 401, new { error = "invalid access token" });
                return;
            }
            Reply(context, 200, string.Concat(account.Contacts.Select(c =>
                "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:" + c.Key + "\r\nTEL:" + c.Value + "\r\nEND:VCARD\r\n")));
        }
    }
}
