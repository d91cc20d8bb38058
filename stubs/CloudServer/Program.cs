using System;
using System.Linq;
using System.Threading;

namespace CloudStub
{
    /// <summary>
    /// Runs the server until Ctrl+C: CloudServer.exe [port] [userId=status], port 8780 by default (the
    /// address the program's App.config names); userId=status gives that user its status, "I" for a
    /// silent user.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8780;
            var server = new CloudServer();
            foreach (string arg in args.Skip(1).Where(a => a.Contains("=")))
            {
                string[] pair = arg.Split(new[] { '=' }, 2);
                server.SetUserStatus(pair[0], pair[1]);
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
