using System;
using System.IO;
using System.Threading;

namespace CloudStub
{
    /// <summary>
    /// Runs the server until Ctrl+C: CloudServer.exe [port [version installer]], port 8780 by default
    /// (the address the program's App.config names). With a version and an installer file, update
    /// checks are offered that version and download that file; without, the client is up to date.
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
