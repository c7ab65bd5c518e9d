// Stand-in for Microsoft SQL Server: entry point.
// Usage: --port N (0 = any free port) --data <folder> [--data <folder>...] [--parent <pid>: exit when that process is gone]
// [--password <pw>: the only password a login is accepted with; without it any password is]
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    internal static string? Password;

    static void Main(string[] args)
    {
        int port = 1433;
        var data = new List<string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") data.Add(Path.GetFullPath(args[i + 1]));
            else if (args[i] == "--parent") WatchParent(int.Parse(args[i + 1]));
            else if (args[i] == "--password") Password = args[i + 1];
        var server = new Server(data);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Console.Out.Flush();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(server, client).Run()) { IsBackground = true }.Start();
        }
    }

    static void WatchParent(int pid) => new Thread(() =>
    {
        while (true)
        {
            Thread.Sleep(2000);
            try { if (System.Diagnostics.Process.GetProcessById(pid).HasExited) Environment.Exit(0); }
            catch (ArgumentException) { Environment.Exit(0); }
        }
    }) { IsBackground = true }.Start();
}
