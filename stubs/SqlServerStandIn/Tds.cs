// Stand-in for Microsoft SQL Server: the TDS 7.4 session (placeholder, filled in next).
using System.Net.Sockets;
namespace SqlServerStandIn;
class Server { public Server(List<string> data) { } }
class TdsSession { public TdsSession(Server s, TcpClient c) { } public void Run() { } }
