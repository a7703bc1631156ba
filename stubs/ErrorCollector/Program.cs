// Command line of the error collector stand-in: ErrorCollector.exe [port] (default 5080) serves
// http://127.0.0.1:port/ until the process is ended.
using System;
using System.Threading;

namespace ErrorCollector
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var server = new ErrorCollectorServer(port);
            server.Start();
            Console.WriteLine("Error collector stand-in listening on " + server.Url + " (refuses every license)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
