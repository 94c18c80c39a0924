// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// Listens on 127.0.0.1 for System.Data.SqlClient connections (TDS 7.4, Encrypt=False) and runs
// their T-SQL on one in-memory SQLite database of its own, filled first from T-SQL scripts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class StandInServer : IDisposable
    {
        private readonly SqlEngine engine = new SqlEngine();
        private readonly TcpListener listener;
        private readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
        private volatile bool disposed;

        // Runs the scripts in order (T-SQL, batches split on GO lines), then listens on the port (0: any free port).
        public StandInServer(int port, IEnumerable<string> scriptPaths)
        {
            try
            {
                foreach (string path in scriptPaths ?? Array.Empty<string>())
                {
                    engine.RunScript(File.ReadAllText(path), path);
                }

                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
            }
            catch
            {
                engine.Dispose();
                throw;
            }

            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "SqlServerStandIn accept" }.Start();
        }

        public int Port { get; }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            listener.Stop();
            foreach (TcpClient client in clients.Keys)
            {
                client.Dispose();
            }

            engine.Dispose();
        }

        private void Accept()
        {
            while (!disposed)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                clients[client] = true;
                new Thread(() => Serve(client)) { IsBackground = true, Name = "SqlServerStandIn connection" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                client.NoDelay = true;
                new TdsSession(client.GetStream(), engine).Run();
            }
            catch (Exception)
            {
                // The client or Dispose closed the connection, or it broke the protocol: only this connection ends.
            }
            finally
            {
                clients.TryRemove(client, out _);
                client.Dispose();
            }
        }
    }
}
