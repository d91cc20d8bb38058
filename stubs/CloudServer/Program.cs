using System;
using System.Threading;

namespace CloudStub
{
    /// <summary>
    /// Runs the server until Ctrl+C: CloudServer.exe [port], port 8780 by default (the address the
    /// program's App.config names).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8780;
            var server = new CloudServer();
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
