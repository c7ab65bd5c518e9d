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
            if (dbs.ContainsKey(name)) throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
            var info = new DbInfo { Name = name, File = Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".db"), Created = new DateTime(2020, 1, 1).AddMinutes(++created) };
            using (var c = Open(info.File))
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = @"PRAGMA journal_mode=WAL;
CREATE TABLE __procs(name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);
CREATE TABLE __types(name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT);
CREATE VIEW sysobjects AS
 SELECT _objid(name) AS id, _objid(name) AS object_id, name COLLATE NOCASE AS name, CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS xtype,
  CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS type, 0 AS parent_obj, 1 AS uid, 1 AS schema_id, '2020-01-01 00:00:00.000' AS crdate, '2020-01-01 00:00:00.000' AS create_date
 FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE '\_\_%' ESCAPE '\' AND name NOT LIKE 'sqlite%' AND name NOT IN ('sysobjects','syscolumns')
 UNION ALL SELECT _objid(name), _objid(name), name, 'P', 'P', 0, 1, 1, '2020-01-01 00:00:00.000', '2020-01-01 00:00:00.000' FROM __procs
 UNION ALL SELECT _objid('PK_' || m.name), _objid('PK_' || m.name), 'PK_' || m.name, 'PK', 'PK', _objid(m.name), 1, 1, '2020-01-01 00:00:00.000', '2020-01-01 00:00:00.000'
  FROM sqlite_master m, pragma_index_list(m.name) i WHERE m.type = 'table' AND i.origin = 'pk' AND m.name NOT LIKE '\_\_%' ESCAPE '\';
CREATE VIEW syscolumns AS
 SELECT _objid(m.name) AS id, _objid(m.name) AS object_id, p.name COLLATE NOCASE AS name, p.cid + 1 AS colid, p.cid + 1 AS column_id, p.type AS type_name, m.name AS table_name
 FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type IN ('table','view') AND m.name NOT LIKE '\_\_%' ESCAPE '\';";
                cmd.ExecuteNonQuery();
            }
            dbs[name] = info;
            return info;
        }
    }

    public void DropDatabase(string name)
    {
        lock (dbs)
        {
            if (!dbs.Remove(name)) throw new SqlError(3701, "Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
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
