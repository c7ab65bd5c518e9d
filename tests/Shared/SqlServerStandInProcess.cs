// Test helper: starts the SQL Server stand-in (stubs/SqlServerStandIn) on a free port and stops it by its process id.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests.Shared
{
    public sealed class SqlServerStandInProcess : IDisposable
    {
        readonly Process process;

        public int Port { get; }
        public string DataSource => "127.0.0.1," + Port;

        SqlServerStandInProcess(Process process, int port)
        {
            this.process = process;
            Port = port;
        }

        public string ConnectionString(string database) =>
            "Data Source=" + DataSource + ";User ID=sa;Password=" + Password + ";Initial Catalog=" + database;

        /// <summary>The one password the stand-in accepts.</summary>
        public const string Password = "standin";

        /// <summary>
        /// Walks up from the application base directory until a folder contains Enterprise.sln, and
        /// throws if the filesystem root is passed without finding it.
        /// </summary>
        public static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Enterprise.sln"))) dir = dir.Parent;
            if (dir == null) throw new InvalidOperationException("Enterprise.sln not found above " + AppDomain.CurrentDomain.BaseDirectory);
            return dir.FullName;
        }

        public static SqlServerStandInProcess Start(params string[] dataFolders)
        {
            var dll = Path.Combine(RepoRoot(), "stubs", "SqlServerStandIn", "bin", "Debug", "net10.0", "SqlServerStandIn.dll");
            // Port 0 lets the server pick its own port and report it on stdout. Each data folder
            // becomes a separate --data argument with an absolute, quoted path, and --parent
            // passes this process's id.
            var args = "\"" + dll + "\" --port 0 --password " + Password + " --parent " + Process.GetCurrentProcess().Id + string.Concat(dataFolders.Select(d => " --data \"" + Path.GetFullPath(d) + "\""));
            var psi = new ProcessStartInfo("dotnet", args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            var p = Process.Start(psi);
            // Forwards stderr lines with a prefix, which also keeps that pipe drained.
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("standin: " + e.Data); };
            p.BeginErrorReadLine();
            // Reads stdout one line at a time until the listening line appears. Each line gets its
            // own 60-second wait. A null line means stdout closed, and the exit code is reported
            // only if the process exits within 5 seconds.
            var task = p.StandardOutput.ReadLineAsync();
            while (true)
            {
                if (!task.Wait(TimeSpan.FromSeconds(60)))
                {
                    Kill(p);
                    throw new TimeoutException("SQL Server stand-in did not start");
                }
                var line = task.Result;
                if (line == null) throw new InvalidOperationException("SQL Server stand-in exited with code " + (p.WaitForExit(5000) ? p.ExitCode.ToString() : "?"));
                if (line.StartsWith("listening on 127.0.0.1:"))
                {
                    var port = int.Parse(line.Substring("listening on 127.0.0.1:".Length));
                    var reader = p.StandardOutput;
                    // Keeps reading and discarding stdout in the background so a full pipe cannot
                    // stall the child's writes.
                    System.Threading.Tasks.Task.Run(() => { while (reader.ReadLine() != null) { } });
                    return new SqlServerStandInProcess(p, port);
                }
                task = p.StandardOutput.ReadLineAsync();
            }
        }

        static void Kill(Process p)
        {
            // Swallows InvalidOperationException, for example when the process is already gone,
            // and waits at most 5 seconds after killing.
            try { if (!p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (InvalidOperationException) { }
        }

        public void Dispose()
        {
            Kill(process);
            process.Dispose();
        }
    }
}
