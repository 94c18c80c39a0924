// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// Usage: dotnet run --project stubs/SqlServerStandIn -- <port> <script.sql> [more.sql ...]
// Runs the scripts in order, then serves 127.0.0.1:<port> until the process is killed.
using System;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <port> <script.sql> [more.sql ...]");
                return 2;
            }

            StandInServer server;
            try
            {
                server = new StandInServer(port, args.Skip(1));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("SQL Server stand-in could not start: " + e.Message);
                return 1;
            }

            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
