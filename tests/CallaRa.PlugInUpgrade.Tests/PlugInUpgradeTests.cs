using System;
using System.CodeDom.Compiler;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.CSharp;
using Tests.Shared;
using Xunit;

namespace CallaRa.PlugInUpgrade.Tests
{
    /// <summary>
    /// Runs the built upgrade program under Mono against a version service, the IIS stand-in's config
    /// and the SQL Server stand-in, with two sites set up as the wizard leaves them.
    /// </summary>
    public class PlugInUpgradeTests : IDisposable
    {
        /// <summary>
        /// Two batches split by GO: the first adds one Goods row, the second creates NewTable; a
        /// site where the second batch fails must end with neither, as the rollback test checks.
        /// </summary>
        const string Script = "INSERT INTO Goods (Id) VALUES (2)\r\nGO\r\nCREATE TABLE NewTable (Id int)";
        /// <summary>
        /// A unique folder per test instance, so each test, which xUnit runs on a fresh instance,
        /// gets its own tree; Dispose deletes it.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "pluginupgrade-" + Guid.NewGuid().ToString("N"));
        readonly string install, data, iisConfig;
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Read by the server thread on each request, so a test can change it after the constructor
        /// and before Run.
        /// </summary>
        string versionJson;
        byte[] zip;

        public PlugInUpgradeTests()
        {
            install = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            data = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
            iisConfig = Path.Combine(root, "applicationHost.config");
            foreach (var name in new[] { "CallaRa.PlugInUpgrade.exe", "CallaRa.PlugInUpgrade.exe.config", "Newtonsoft.Json.dll", "Microsoft.Web.Administration.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(install, name));
            File.WriteAllText(iisConfig, "<configuration><system.applicationHost><applicationPools><add name=\"SiteA\" /><add name=\"SiteB\" /></applicationPools>"
                + "<sites><site name=\"SiteA\" id=\"1\" /><site name=\"SiteB\" id=\"2\" /></sites></system.applicationHost></configuration>");

            var port = FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            // SiteA is listed twice, yet AssertUpdated expects one extra Goods row and one version
            // row, so the program must update each site only once.
            File.WriteAllText(Path.Combine(install, "main.ini"), $"[ALL]\r\nUPDATE_URL=http://127.0.0.1:{port}/version.json\r\nVERSION=1.0\r\n"
                + "DALTETEC_APPS=[" + App("SiteA") + "," + App("SiteB") + "," + App("SiteA") + "]\r\n");
            // Version 2.0 is newer than the ini's VERSION=1.0. Tests edit this text by plain
            // string replacement, so each quoted value they replace must occur only once in it.
            versionJson = $"{{\"Version\":\"2.0\",\"SelfVersion\":\"1.0.0.0\",\"ZipUrl\":\"http://127.0.0.1:{port}/update.zip\"}}";
            zip = Package(Script);
            Site("SiteA", "");
            Site("SiteB", "");
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(root, true);
        }

        string App(string name) => $"{{\"AppPoolName\":\"{name}\",\"WebAppName\":\"{name}\",\"DirectoryPath\":\"{Path.Combine(root, name)}\",\"VirDirName\":\"{name}\"}}";

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is read and then released for
        /// HttpListener to take.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Answers every request until Dispose closes the listener: /update.zip gets the package
        /// and any other path gets the version JSON. Closing makes GetContext throw, which ends the
        /// loop quietly on the background thread.
        /// </summary>
        void Serve()
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    var body = context.Request.Url.AbsolutePath == "/update.zip" ? zip : Encoding.UTF8.GetBytes(versionJson);
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every entry holds the text "new" except update.sql, which holds the script; the tests
        /// look for "new" in the site files after the update and in the unpacked self folder.
        /// </summary>
        static byte[] Package(string script)
        {
            var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (var entry in new[] { "site/index.html", "site/bin/new.dll", "update.sql", "self/CallaRa.PlugInUpgrade.exe" })
                    using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
                        writer.Write(entry == "update.sql" ? script : "new");
            }
            // ToArray comes after the archive is disposed, because the zip's central directory is
            // written only then; a closed MemoryStream still allows ToArray.
            return stream.ToArray();
        }

        /// <summary>A site folder with its old page and the wizard's DBConfig.bat, and its database for the stand-in.</summary>
        void Site(string name, string extraSchema)
        {
            var bin = Directory.CreateDirectory(Path.Combine(root, name, "bin")).FullName;
            File.WriteAllText(Path.Combine(root, name, "index.html"), "old");
            var db = Directory.CreateDirectory(Path.Combine(data, name)).FullName;
            File.WriteAllText(Path.Combine(db, "schema.sql"), "CREATE TABLE Goods (Id int)\r\nGO\r\nINSERT INTO Goods (Id) VALUES (1)\r\nGO\r\nCREATE TABLE DaltetecVersion (Version nvarchar(50))\r\n" + extraSchema);
        }

        void Run(SqlServerStandInProcess sql, string args)
        {
            foreach (var name in new[] { "SiteA", "SiteB" })
            {
                var bytes = Encoding.UTF8.GetBytes(sql.ConnectionString(name));
                for (int i = 0; i < bytes.Length; i++) bytes[i] ^= 0x80;
                File.WriteAllBytes(Path.Combine(root, name, "bin", "DBConfig.bat"), bytes);
            }
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(install, "CallaRa.PlugInUpgrade.exe") + "\" " + args) { WorkingDirectory = install, UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, backslashes and case
            // differences included.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["IIS_APPLICATIONHOST_CONFIG"] = iisConfig;
            using (var p = Process.Start(psi))
            {
                // Waits up to 60 seconds; a hung program is killed before the assertion fails so
                // it does not outlive the test.
                bool exited = p.WaitForExit(60000);
                if (!exited) p.Kill();
                Assert.True(exited);
            }
        }

        static object Scalar(SqlServerStandInProcess sql, string database, string query)
        {
            using (var connection = new SqlConnection(sql.ConnectionString(database)))
            {
                connection.Open();
                return new SqlCommand(query, connection).ExecuteScalar();
            }
        }

        string Log(string type)
        {
            var dir = Path.Combine(install, "SelfLog", type);
            // All files under SelfLog/<type> joined; a missing folder means nothing was logged and
            // gives an empty string.
            return Directory.Exists(dir) ? string.Concat(Array.ConvertAll(Directory.GetFiles(dir), File.ReadAllText)) : string.Empty;
        }

        void AssertUpdated(SqlServerStandInProcess sql, string name)
        {
            Assert.Equal("new", File.ReadAllText(Path.Combine(root, name, "index.html")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(root, name, "bin", "new.dll")));
            Assert.Equal(2, Convert.ToInt32(Scalar(sql, name, "SELECT COUNT(*) FROM Goods")));
            // The count is 0, but the query would throw if the script's second batch had not
            // created NewTable.
            Assert.Equal(0, Convert.ToInt32(Scalar(sql, name, "SELECT COUNT(*) FROM NewTable")));
            // A single row holding the served Version, 2.0.
            Assert.Equal("2.0", Scalar(sql, name, "SELECT Version FROM DaltetecVersion"));
            Assert.Equal(1, Convert.ToInt32(Scalar(sql, name, "SELECT COUNT(*) FROM DaltetecVersion")));
        }

        [Fact]
        public void CheckNowUpdatesEverySiteOnceAndRecordsTheVersion()
        {
            using (var sql = SqlServerStandInProcess.Start(data))
            {
                Run(sql, "checkNow");
                AssertUpdated(sql, "SiteA");
                AssertUpdated(sql, "SiteB");
            }
            // main.ini's VERSION moves up to the served 2.0.
            Assert.Contains("VERSION=2.0", File.ReadAllText(Path.Combine(install, "main.ini")));
            var config = File.ReadAllText(iisConfig);
            // Every pool and site must end with state="Started", written after its existing
            // attributes.
            foreach (var element in new[] { "add name=\"SiteA\"", "add name=\"SiteB\"", "site name=\"SiteA\" id=\"1\"", "site name=\"SiteB\" id=\"2\"" })
                Assert.Contains("<" + element + " state=\"Started\" />", config);
            Assert.Equal(string.Empty, Log("Error"));
        }

        [Fact]
        public void VersionNotNewerChangesNothing()
        {
            // Version drops to 1.0, equal to main.ini's, while SelfVersion rises to 9.0: even a
            // newer self version must start nothing when Version is not newer.
            versionJson = versionJson.Replace("\"2.0\"", "\"1.0\"").Replace("\"1.0.0.0\"", "\"9.0\"");
            var ini = File.ReadAllText(Path.Combine(install, "main.ini"));
            using (var sql = SqlServerStandInProcess.Start(data))
            {
                Run(sql, "checkNow");
                Assert.Equal(1, Convert.ToInt32(Scalar(sql, "SiteA", "SELECT COUNT(*) FROM Goods")));
            }
            Assert.Equal("old", File.ReadAllText(Path.Combine(root, "SiteA", "index.html")));
            Assert.Equal(ini, File.ReadAllText(Path.Combine(install, "main.ini")));
            // No pool or site got a state attribute, so IIS was not touched.
            Assert.DoesNotContain("state=", File.ReadAllText(iisConfig));
            // No download folder means nothing was fetched.
            Assert.False(Directory.Exists(Path.Combine(install, "download")));
        }

        [Fact]
        public void FailingScriptRollsBackThatSiteAndUpdatesTheOther()
        {
            // SiteB already has the table the script creates, so its second batch fails.
            Site("SiteB", "GO\r\nCREATE TABLE NewTable (Id int)\r\n");
            using (var sql = SqlServerStandInProcess.Start(data))
            {
                Run(sql, "checkNow");
                AssertUpdated(sql, "SiteA");
                // SiteB keeps its single Goods row, so the first batch, which did succeed, was
                // rolled back too, and no version row was written.
                Assert.Equal(1, Convert.ToInt32(Scalar(sql, "SiteB", "SELECT COUNT(*) FROM Goods")));
                Assert.Equal(0, Convert.ToInt32(Scalar(sql, "SiteB", "SELECT COUNT(*) FROM DaltetecVersion")));
            }
            Assert.Equal("old", File.ReadAllText(Path.Combine(root, "SiteB", "index.html")));
            // The failed site is still started again, and the error log names it.
            Assert.Contains("<site name=\"SiteB\" id=\"2\" state=\"Started\" />", File.ReadAllText(iisConfig));
            Assert.Contains("站点【SiteB】升级失败", Log("Error"));
        }

        [Fact]
        public void NewerSelfVersionStartsSelfUpgradeAndPassesVisibleOn()
        {
            // Version stays 2.0 while SelfVersion rises to 9.0.
            versionJson = versionJson.Replace("\"1.0.0.0\"", "\"9.0\"");
            // A recorder compiled under the self-upgrade program's name writes the arguments it
            // got, joined by '|', to args.txt in its working folder.
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(install, "CallaRa.SelfUpgrade.exe") },
                "class P { static void Main(string[] a) { System.IO.File.WriteAllText(\"args.txt\", string.Join(\"|\", a)); } }");
            Assert.False(result.Errors.HasErrors);
            using (var sql = SqlServerStandInProcess.Start(data))
                Run(sql, "checkNow Visible");
            var argsFile = Path.Combine(install, "args.txt");
            // The recorder runs as its own process and may still be writing after the upgrade
            // program exits: wait up to 10 seconds for the file, then 200 ms more for the write to
            // finish.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++) Thread.Sleep(100);
            Thread.Sleep(200);
            // Expected arguments: the unpacked self folder, the install folder, then Visible
            // passed through from the command line.
            Assert.Equal(Path.Combine(install, "download", "package", "self") + "|" + install + "|Visible", File.ReadAllText(argsFile));
            // The package was unzipped under download/package, its self folder included.
            Assert.Equal("new", File.ReadAllText(Path.Combine(install, "download", "package", "self", "CallaRa.PlugInUpgrade.exe")));
        }
    }
}
