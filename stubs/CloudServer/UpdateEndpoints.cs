// The client update endpoints of the server: the update check (CheckEx.action) answers with the client
// version the server is configured with, and the package path serves that version's installer.
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public partial class CloudServer
    {
        private const string UpdateCheckPath = "/hid_and_common/v2/CheckEx.action";
        private const string UpdatePackagePath = "/hid_and_common/v2/package/";

        private readonly object releaseSync = new object();
        private ClientRelease release;

        /// <summary>
        /// The client version offered to update checks; null offers none.
        /// </summary>
        public ClientRelease Release
        {
            get { lock (releaseSync) { return release; } }
            set { lock (releaseSync) { release = value; } }
        }

        /// <summary>
        /// Answers an update request; false for any other path.
        /// </summary>
        private bool HandleUpdate(HttpListenerContext context, string path, byte[] body)
        {
            if (path == UpdateCheckPath)
            {
                CheckClientUpdate(context, body);
                return true;
            }
            if (path.StartsWith(UpdatePackagePath))
            {
                DownloadInstaller(context, Uri.UnescapeDataString(path.Substring(UpdatePackagePath.Length)));
                return true;
            }
            return false;
        }

        /// <summary>
        /// The latest version of the asked component "1" (the client); the client compares it with its own.
        /// </summary>
        private void CheckClientUpdate(HttpListenerContext context, byte[] body)
        {
            JArray components = ReadJson(body)["components"] as JArray;
            if (components == null || components.Count == 0)
            {
                Reply(context, 200, new { status = "1", error = "no components asked" });
                return;
            }
            ClientRelease offered = Release;
            bool asksClient = components.Any(c => (string)c["componentID"] == "1");
            if (offered == null || !asksClient)
            {
                Reply(context, 200, new { status = "0", components = new object[0] });
                return;
            }
            Reply(context, 200, new
            {
                status = "0",
                components = new[]
                {
                    new
                    {
                        componentID = "1",
                        version = offered.Version,
                        description = string.Empty,
                        forceUpgrade = false,
                        url = BaseAddress + UpdatePackagePath + Uri.EscapeDataString(offered.FileName)
                    }
                }
            });
        }

        private void DownloadInstaller(HttpListenerContext context, string fileName)
        {
            ClientRelease offered = Release;
            if (offered == null || offered.FileName != fileName)
            {
                Reply(context, 404, new { error = "no installer " + fileName });
                return;
            }
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = offered.Installer.Length;
            context.Response.OutputStream.Write(offered.Installer, 0, offered.Installer.Length);
            context.Response.Close();
        }
    }
}
