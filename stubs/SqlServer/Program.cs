// Stand-in for SQL Server: listens on 127.0.0.1:1433 and serves each client on its own thread.
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServer
{
    static class Program
    {
        static void Main()
        {
            var listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => { using (client) new Session(client.GetStream()).Run(); }) { IsBackground = true }.Start();
            }
        }
    }
}
