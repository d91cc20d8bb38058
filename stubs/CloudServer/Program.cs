using System;
using System.IO;
using System.Threading;

namespace CloudStub
{
    /// <summary>
    /// Runs the server until Ctrl+C: CloudServer.exe [port [version installer]], port 8780 by default
    /// (the address the program's App.config names). With a version and an installer file, update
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
            if (args.Length > 2)
            {
                server.Release = new ClientRelease { Version = args[1], FileName = Path.GetFileName(args[2]), Installer = File.ReadAllBytes(args[2]) };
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
