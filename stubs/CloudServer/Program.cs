using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace CloudStub
{
    /// <summary>
    /// Runs the server until Ctrl+C: CloudServer.exe [port [version installer]] [userId=status ...], port 8780
    /// by default (the address the program's App.config names); userId=status gives that user its
    /// status, "I" for a silent user. With a version and an installer file, update
    /// checks are offered that version and download that file; without, the client is up to date.
    /// The log collector's certificate, new at each start, is written (PEM) to CloudServer.crt in the
    /// current folder, to be trusted as a root (see the README).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8780;
            var server = new CloudServer();
            string[] release = args.Skip(1).Where(a => !a.Contains("=")).ToArray();
            if (release.Length > 1)
            {
                server.Release = new ClientRelease { Version = release[0], FileName = Path.GetFileName(release[1]), Installer = File.ReadAllBytes(release[1]) };
            }
            foreach (string arg in args.Skip(1).Where(a => a.Contains("=")))
            {
                string[] pair = arg.Split(new[] { '=' }, 2);
                server.SetUserStatus(pair[0], pair[1]);
            }
            server.Start(port);
            Console.WriteLine("CloudServer listening on " + server.BaseAddress);
            File.WriteAllText("CloudServer.crt", "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(server.LogCollectorCertificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            Console.WriteLine("Log collector on https://" + server.LogCollectorDomain + ", certificate " + Path.GetFullPath("CloudServer.crt"));
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
        }
    }
}
