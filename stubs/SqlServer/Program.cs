/*
 * Stand-in for SQL Server: the command line entry point.
 * Usage: SqlServerStandIn.exe <port> <datafile>, e.g. mono SqlServerStandIn.exe 14330 sample.json.
 * Listens on 127.0.0.1 until the process is ended (Ctrl+C).
 */
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: SqlServerStandIn.exe <port> <datafile>");
                return 2;
            }
            var stop = new ManualResetEvent(false);
            using (var server = new TdsServer(args[1]))
            {
                int bound = server.Start(port);
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1,{0} with data from {1}", bound, args[1]);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
