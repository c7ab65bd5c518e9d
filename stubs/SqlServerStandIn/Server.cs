// Stand-in for Microsoft SQL Server: the databases. Each database is a fresh SQLite file in a temp folder,
// loaded at start from <data>/<Database>/schema.sql, procedures/*.sql and types/*.sql.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class DbInfo
{
    public string Name, File;
    public bool Offline;
    public DateTime Created;
}

class Server
{
    public readonly string Temp;
    int created;
    readonly Dictionary<string, DbInfo> dbs = new(StringComparer.OrdinalIgnoreCase);

    public Server(List<string> data)
    {
        SQLitePCL.Batteries_V2.Init();
        foreach (var old in Directory.GetDirectories(Path.GetTempPath(), "sqlstandin-*"))
            if (int.TryParse(Path.GetFileName(old).Substring(11), out var pid) && !Alive(pid))
                try { Directory.Delete(old, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        // Every database file lives under this per-process temp folder, which is deleted at exit,
        // so no data outlasts the process, unlike SQL Server's database files.
        Temp = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Environment.ProcessId);
        Directory.CreateDirectory(Temp);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Temp, true); } catch (Exception) { } };
        CreateDatabase("master");
        foreach (var folder in data)
            foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => Path.GetFileName(d).Equals("master", StringComparison.OrdinalIgnoreCase) ? 0 : 1))
                Load(dir);
    }

    static bool Alive(int pid)
    {
        try { System.Diagnostics.Process.GetProcessById(pid); return true; } catch (ArgumentException) { return false; }
    }

    void Load(string dir)
    {
        var name = Path.GetFileName(dir);
        if (Find(name) == null) CreateDatabase(name);
        using var s = new Session(this, name);
        var files = new List<string>();
        if (File.Exists(Path.Combine(dir, "schema.sql"))) files.Add(Path.Combine(dir, "schema.sql"));
        foreach (var sub in new[] { "types", "procedures" })
            if (Directory.Exists(Path.Combine(dir, sub))) files.AddRange(Directory.GetFiles(Path.Combine(dir, sub), "*.sql").OrderBy(f => f, StringComparer.Ordinal));
        foreach (var f in files)
        {
            var w = new TdsWriter();
            try { s.RunScript(File.ReadAllText(f), w); }
            catch (SqlError e) { throw new InvalidOperationException(f + ": " + e.Message, e); }
        }
    }

    public DbInfo Find(string name) { lock (dbs) return dbs.TryGetValue(name, out var d) ? d : null; }
    public List<DbInfo> All { get { lock (dbs) return dbs.Values.ToList(); } }

    public DbInfo CreateDatabase(string name)
    {
        lock (dbs)
        {
            // Created is a fixed base time plus one minute per database made in this process, not
            // the moment of creation that SQL Server records.
            var info = new DbInfo { Name = name, File = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".db"), Created = new DateTime(2020, 1, 1).AddMinutes(++created) };
            using (var c = Open(info.File))
            using (var cmd = c.CreateCommand())
            {
                // This sysobjects lists only user tables, all with type 'U', whereas SQL Server's
                // also lists procedures, views, constraints and other objects.
                cmd.CommandText = @"PRAGMA journal_mode=WAL;
CREATE TABLE __procs(name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);
CREATE TABLE __types(name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);
CREATE VIEW sysobjects AS
 SELECT _objid(name) AS id, name COLLATE NOCASE AS name, 'U' AS xtype
 FROM sqlite_master WHERE type = 'table' AND name NOT LIKE '\_\_%' ESCAPE '\' AND name NOT LIKE 'sqlite%';";
                cmd.ExecuteNonQuery();
            }
            dbs[name] = info;
            return info;
        }
    }

    public static SqliteConnection Open(string file)
    {
        var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false, DefaultTimeout = 30 }.ToString());
        c.Open();
        Values.Register(c);
        using var cmd = c.CreateCommand();
        cmd.CommandText = "PRAGMA busy_timeout=30000; PRAGMA case_sensitive_like=OFF;";
        cmd.ExecuteNonQuery();
        return c;
    }
}
