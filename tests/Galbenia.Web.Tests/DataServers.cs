/*
 * Starts a private MariaDB and memcached once for the whole "data" test collection, through
 * xUnit's collection fixture, and stops them in Dispose. The constructor installs a fresh data
 * directory under the temp folder and starts the server on a free loopback port. It retries until
 * it can create the database, reads DbHelper's settings, loads Schema, then starts memcached and
 * waits for its port. Last, it puts a client for memcached into the framework's static field.
 * Tests read Dir, ConnectionString and MemcachedPort, and DataTests also keeps its file cache
 * under Dir.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MySql.Data.MySqlClient;
using Xunit;

namespace Galbenia.Web.Tests
{
    /// <summary>
    /// Debian's MariaDB and memcached on 127.0.0.1 (free ports), started once for the data tests
    /// and stopped by process id; the database "gw" holds the goods the grids show.
    /// </summary>
    public sealed class DataServers : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps runs apart, and Dispose deletes the whole folder.
        /// </summary>
        internal readonly string Dir = Path.Combine(Path.GetTempPath(), "gwdata-" + Guid.NewGuid().ToString("N"));
        internal readonly string ConnectionString;
        internal readonly int MemcachedPort;
        private readonly Process mariadb, memcached;

        /// <summary>
        /// The constructor splits this text on a semicolon followed by a line break. Multi-line
        /// statements therefore break only after commas, and each procedure body is a single
        /// statement.
        /// </summary>
        private const string Schema = @"
CREATE TABLE goods (id INT PRIMARY KEY, name VARCHAR(40), kind VARCHAR(20), price DECIMAL(10,2), qty INT, day DATE, pid INT);
INSERT INTO goods VALUES (1,'红茶','茶',10.50,2,'2026-01-05',0),(2,'绿茶','茶',20.00,4,'2026-01-03',1),(3,'咖啡','饮料',30.25,6,'2026-01-09',0),
  (4,'可乐','饮料',5.00,8,'2026-01-01',3),(5,'白茶','茶',40.00,1,'2026-01-07',1),(6,'果汁','饮料',12.00,3,'2026-01-02',4);
CREATE TABLE shop_item (id INT PRIMARY KEY, item_name VARCHAR(40), price DECIMAL(10,2), made DATETIME, active TINYINT(1));
CREATE PROCEDURE goods_page(IN p_first INT, IN p_count INT) SELECT id, name, price FROM goods ORDER BY id LIMIT p_first, p_count;
CREATE PROCEDURE goods_sum() SELECT COUNT(*) AS cnt, SUM(price) AS price FROM goods;";

        public DataServers()
        {
            Directory.CreateDirectory(Dir);
            // The install must exit with code 0 (Run asserts it). The connection string below logs
            // in as root with an empty password.
            Run("mariadb-install-db", "--no-defaults --datadir=" + Dir + "/db --auth-root-authentication-method=normal --skip-test-db");
            int port = FreePort();
            mariadb = Start("mariadbd", "--no-defaults --datadir=" + Dir + "/db --socket=" + Dir + "/s --port=" + port
                + " --bind-address=127.0.0.1 --user=root --skip-name-resolve");
            string server = "Server=127.0.0.1;Port=" + port + ";User Id=root;Password=;SslMode=None;CharSet=utf8mb4;";
            // Retries up to 100 times, 200 ms apart (about 20 s), as long as the server process is
            // still running. After that, or once the process has exited, the MySqlException
            // escapes and the fixture fails.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var c = new MySqlConnection(server))
                    {
                        c.Open();
                        new MySqlCommand("CREATE DATABASE gw CHARACTER SET utf8mb4", c).ExecuteNonQuery();
                    }
                    break;
                }
                catch (MySqlException) when (i < 100 && !mariadb.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
            ConnectionString = server + "Database=gw;";
            // DbHelper reads its settings once, here outside a request (a test request has no site to read them from).
            new Galbenia.Web.Script.DbHelper(ConnectionString).Dispose();
            using (var c = new MySqlConnection(ConnectionString))
            {
                c.Open();
                // Pieces that are only whitespace are skipped.
                foreach (string sql in Schema.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (sql.Trim().Length > 0) new MySqlCommand(sql, c).ExecuteNonQuery();
                }
            }

            // memcached gets its own free port, picked after MariaDB is running.
            MemcachedPort = FreePort();
            memcached = Start("memcached", "-l 127.0.0.1 -p " + MemcachedPort + " -U 0 -u root");
            // Up to 50 tries, 100 ms apart; a TCP connection that opens shows memcached is
            // listening.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", MemcachedPort).Close();
                    break;
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
            // The framework's client, as the site's setting "Memcached.Server" would give it.
            typeof(Galbenia.Web.Script.Page).Assembly.GetType("Galbenia.Web.Script.Internal.MemcachedClient").GetField("shared", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, new Enyim.Caching.MemcachedClient("127.0.0.1:" + MemcachedPort));
        }

        /// <summary>
        /// Port 0 lets the system pick an unused port. The listener is stopped so the server can
        /// bind that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Output and error are redirected and drained by empty handlers, so the child never stalls
        /// on a full pipe.
        /// </summary>
        private Process Start(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            Process p = Process.Start(info);
            p.OutputDataReceived += delegate { };
            p.ErrorDataReceived += delegate { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>
        /// Waits for the tool to finish and fails the fixture on a non-zero exit code.
        /// </summary>
        private void Run(string file, string args)
        {
            Process p = Start(file, args);
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, file + " failed");
        }

        /// <summary>
        /// Kills each server that is still running and waits up to 10 s for it. An IOException
        /// while deleting the folder is ignored.
        /// </summary>
        public void Dispose()
        {
            foreach (Process p in new[] { memcached, mariadb })
            {
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit(10000);
                }
            }
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Test classes marked [Collection("data")] share one DataServers, which xUnit passes to their
    /// constructors.
    /// </summary>
    [CollectionDefinition("data")]
    public class DataCollection : ICollectionFixture<DataServers>
    {
    }
}
