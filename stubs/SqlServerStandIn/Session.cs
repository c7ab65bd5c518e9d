// Stand-in for Microsoft SQL Server: one login's session. Runs T-SQL batches, sp_executesql and stored
// procedures statement by statement on SQLite (variables, IF, procedures with OUTPUT parameters and
// RETURN, table-valued parameters, transactions), writing results as TDS tokens.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

class Var
{
    public SqlType Type;
    public object Value;
    public string Table; // a table-valued parameter's temp table
}

class Frame
{
    public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
}

enum Flow { Next, Return }

partial class Session : IDisposable
{
    readonly Server server;
    public string Database;
    SqliteConnection conn;
    readonly HashSet<string> attached = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, List<Column>> colCache = new(StringComparer.OrdinalIgnoreCase);
    Frame frame = new();
    TdsWriter w;
    bool inProc;
    int tranCount, returnStatus;
    long tranId, rowCount;
    static int tableVars;
    static readonly Dictionary<string, TSqlScript> parsed = new();

    public Session(Server server, string db)
    {
        this.server = server;
        var info = server.Find(db) ?? throw new SqlError(4060, "Cannot open database \"" + db + "\" requested by the login. The login failed.", 11);
        if (info.Offline) throw new SqlError(942, "Database '" + info.Name + "' cannot be opened because it is offline.", 14);
        Database = info.Name;
        conn = Server.Open(info.File);
    }

    public void Dispose() => conn.Dispose();

    // ---------------------------------------------------------------- entry points

    public static TSqlScript Parse(string sql)
    {
        lock (parsed)
            if (parsed.TryGetValue(sql, out var s)) return s;
        var tree = new TSql160Parser(true).Parse(new StringReader(sql), out var errors);
        // Every parse error becomes error 102 with the parser's first message, whereas SQL Server
        // uses other numbers for some syntax errors, such as 105 for an unclosed quotation mark.
        if (errors.Count > 0) throw new SqlError(102, "Incorrect syntax near line " + errors[0].Line + ": " + errors[0].Message, 15);
        lock (parsed)
        {
            if (parsed.Count > 500) parsed.Clear();
            parsed[sql] = (TSqlScript)tree;
        }
        return (TSqlScript)tree;
    }

    public void RunBatch(string sql, TdsWriter writer)
    {
        RunScript(sql, writer);
        writer.Done(0xFD, 0, null);
    }

    public void RunScript(string sql, TdsWriter writer)
    {
        w = writer; inProc = false;
        foreach (var b in Parse(sql).Batches)
        {
            frame = new Frame();
            ExecList(b.Statements);
        }
    }

    public void RunRpc(string name, List<RpcParam> ps, TdsWriter writer)
    {
        w = writer;
        var outs = new object[ps.Count];
        int status;
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var f = new Frame();
            var decl = ps.Count > 1 ? ps[1].Value as string : null;
            if (!string.IsNullOrWhiteSpace(decl))
                foreach (var d in ((DeclareVariableStatement)Parse("DECLARE " + Regex.Replace(decl, @"\bOUT(PUT)?\b", "", RegexOptions.IgnoreCase)).Batches[0].Statements[0]).Declarations)
                    f.Vars[d.VariableName.Value] = new Var { Type = TypeOf(d.DataType) };
            var saved = frame;
            frame = f; inProc = true; returnStatus = 0;
            try
            {
                for (int i = 2; i < ps.Count; i++)
                {
                    if (!f.Vars.TryGetValue(ps[i].Name, out var v)) throw new SqlError(8145, ps[i].Name + " is not a parameter for procedure sp_executesql.");
                    v.Value = Values.Coerce(ps[i].Value, v.Type);
                }
                foreach (var b in Parse((string)ps[0].Value).Batches)
                    if (ExecList(b.Statements) == Flow.Return) break;
                for (int i = 2; i < ps.Count; i++) if (ps[i].Output) outs[i] = f.Vars[ps[i].Name].Value;
            }
            finally { frame = saved; inProc = false; }
            status = 0;
        }
        else
        {
            (status, var o) = CallProc(name, ps);
            o.CopyTo(outs, 0);
        }
        w.U8(0x79); w.I32(status);
        for (int i = 0; i < ps.Count; i++)
            if (ps[i].Output) w.ReturnValue(i, ps[i].Name, ps[i].Type, outs[i]);
        w.Done(0xFE, 0, null);
    }

    /// <summary>A pooled connection is reused: roll back.</summary>
    public void Reset()
    {
        // Only an open transaction is undone here; SQL Server's reset of a pooled connection also
        // drops temporary tables, restores SET options and returns the connection to its starting
        // database.
        if (tranCount > 0) { try { Raw("ROLLBACK"); } catch (SqliteException) { } tranCount = 0; }
    }

    // ---------------------------------------------------------------- SQLite access

    SqliteCommand Cmd(string sql)
    {
        var c = conn.CreateCommand();
        c.CommandText = sql;
        for (int i = 0; i < prms.Count; i++) c.Parameters.AddWithValue("@_" + i, prms[i] ?? DBNull.Value);
        prms = new List<object>();
        return c;
    }

    int NonQuery(string sql)
    {
        try { using var c = Cmd(sql); return c.ExecuteNonQuery(); }
        catch (SqliteException e) { throw Map(e); }
    }

    object Scalar(string sql)
    {
        try { using var c = Cmd(sql); var v = c.ExecuteScalar(); return v is DBNull ? null : v; }
        catch (SqliteException e) { throw Map(e); }
    }

    /// <summary>Runs SQL without touching the parameters being collected for the statement in translation.</summary>
    object RawScalar(string sql)
    {
        var saved = prms; prms = new List<object>();
        try { return Scalar(sql); } finally { prms = saved; }
    }

    void Raw(string sql) { using var c = conn.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

    ResultSet Rows(string sql, List<SqlType> hints)
    {
        var rs = new ResultSet();
        try
        {
            using var c = Cmd(sql);
            using var r = c.ExecuteReader();
            var decl = new SqlType[r.FieldCount];
            for (int i = 0; i < r.FieldCount; i++)
            {
                string d = null;
                try { d = r.GetDataTypeName(i); } catch (InvalidOperationException) { }
                decl[i] = d is null or "INTEGER" or "REAL" or "TEXT" or "BLOB" ? null : SqlType.Parse(d);
                rs.Columns.Add(new Column { Name = r.GetName(i) });
            }
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                rs.Rows.Add(row);
            }
            for (int i = 0; i < rs.Columns.Count; i++)
            {
                var t = decl[i] ?? (hints != null && i < hints.Count ? hints[i] : null);
                rs.Columns[i].Type = Fit(rs, i, t) ?? Fit(rs, i, FromValues(rs, i)) ?? Fit(rs, i, new SqlType("NVARCHAR", -1));
            }
        }
        catch (SqliteException e) { throw Map(e); }
        return rs;
    }

    /// <summary>Coerces column i to the type; null (and the column unchanged) when a value doesn't fit.</summary>
    static SqlType Fit(ResultSet rs, int i, SqlType t)
    {
        if (t == null || t.Name == "TABLE") return null;
        var vals = new object[rs.Rows.Count];
        try { for (int r = 0; r < vals.Length; r++) vals[r] = Values.Coerce(rs.Rows[r][i], t); }
        catch (SqlError) { return null; }
        for (int r = 0; r < vals.Length; r++) rs.Rows[r][i] = vals[r];
        if (t.IsText && !t.IsMax && vals.Any(v => v is string s && s.Length > 4000)) return new SqlType("NVARCHAR", -1);
        return t;
    }

    static SqlType FromValues(ResultSet rs, int i)
    {
        var vals = rs.Rows.Select(r => r[i]).Where(v => v != null).ToList();
        // A column with no non-null value is typed INT here, whatever its expression; SQL Server
        // types each result column from the query itself, so an empty or all-null result keeps its
        // real type there.
        if (vals.Count == 0) return new SqlType("INT");
        if (vals.All(v => v is long)) return vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? new SqlType("INT") : new SqlType("BIGINT");
        // With no declared type or hint, integers mixed with reals, or reals alone, become FLOAT,
        // where SQL Server would type a literal such as 1.5 as numeric(2,1).
        if (vals.All(v => v is long or double)) return new SqlType("FLOAT");
        if (vals.All(v => v is byte[])) return new SqlType("VARBINARY", -1);
        return new SqlType("NVARCHAR", vals.Any(v => Values.Text(v).Length > 4000) ? -1 : 4000);
    }

    static SqlError Map(SqliteException e)
    {
        var m = Regex.Match(e.Message, @"'(.*)'\.?$", RegexOptions.Singleline) is { Success: true } x ? x.Groups[1].Value : e.Message;
        string After(string p) => m.Substring(m.IndexOf(p) + p.Length).Trim();
        if (m.Contains("no such table:")) return new SqlError(208, "Invalid object name '" + After("no such table:").Replace("main.", "") + "'.");
        if (m.Contains("no such column:")) return new SqlError(207, "Invalid column name '" + After("no such column:").Split(' ')[0].Trim('"') + "'.");
        if (m.Contains("ambiguous column name:")) return new SqlError(209, "Ambiguous column name '" + After("ambiguous column name:") + "'.");
        // Every UNIQUE failure is reported as a primary key violation (2627) named PK_ plus the
        // table, even when a unique constraint or index was broken; SQL Server names the actual
        // constraint and uses 2601 for a unique index.
        if (m.Contains("UNIQUE constraint failed:"))
        {
            var t = After("UNIQUE constraint failed:").Split('.')[0];
            return new SqlError(2627, "Violation of PRIMARY KEY constraint 'PK_" + t + "'. Cannot insert duplicate key in object 'dbo." + t + "'.", 14);
        }
        if (m.Contains("NOT NULL constraint failed:"))
        {
            var p = After("NOT NULL constraint failed:").Split('.');
            return new SqlError(515, "Cannot insert the value NULL into column '" + p[^1] + "', table '" + p[0] + "'; column does not allow nulls. INSERT fails.");
        }
        if (m.Contains("already exists")) return new SqlError(2714, "There is already an object named '" + Regex.Match(m, @"\b(\S+) already exists").Groups[1].Value.Trim('"') + "' in the database.");
        if (m.StartsWith("Conversion failed")) return new SqlError(m.Contains("date") ? 241 : 245, m);
        return new SqlError(50000, m);
    }

    /// <summary>The columns of a table (schema null: the current database), as declared; null if there is no such table.</summary>
    List<Column> Columns(string schema, string table)
    {
        var key = (schema ?? "") + "." + table;
        if (colCache.TryGetValue(key, out var cols)) return cols;
        using var c = conn.CreateCommand();
        c.CommandText = "PRAGMA " + (schema == null ? "" : Q(schema) + ".") + "table_info(" + Q(table) + ")";
        using var r = c.ExecuteReader();
        cols = new List<Column>();
        while (r.Read()) cols.Add(new Column { Name = r.GetString(1), Type = SqlType.Parse(r.GetString(2)) });
        return colCache[key] = cols.Count == 0 ? null : cols;
    }

    public string Attach(string name)
    {
        var info = server.Find(name) ?? throw new SqlError(208, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
        if (info.Name.Equals(Database, StringComparison.OrdinalIgnoreCase)) return "main";
        if (info.Offline) throw new SqlError(942, "Database '" + info.Name + "' cannot be opened because it is offline.", 14);
        if (!attached.Contains(info.Name))
        {
            // SQLite refuses ATTACH inside a transaction, so a first reference to another database
            // fails here, where SQL Server would allow it.
            if (tranCount > 0) throw new SqlError(50000, "The SQL Server stand-in cannot reach database '" + info.Name + "' for the first time inside a transaction.");
            // At most nine other databases stay attached, under SQLite's default limit of ten; SQL
            // Server has no such limit on databases one session can reach.
            if (attached.Count >= 9)
            {
                var old = attached.First(a => !a.Equals(info.Name, StringComparison.OrdinalIgnoreCase));
                Raw("DETACH DATABASE " + Q(old));
                attached.Remove(old);
                colCache.Clear();
            }
            Raw("ATTACH DATABASE " + Lit(info.File) + " AS " + Q(info.Name));
            attached.Add(info.Name);
        }
        return info.Name;
    }

    // ---------------------------------------------------------------- transactions

    byte[] Descriptor => BitConverter.GetBytes(tranId);

    public void BeginTran(TdsWriter writer)
    {
        // Transactions don't nest here: the count is set to one rather than raised, and a single
        // COMMIT or ROLLBACK ends the transaction, whereas SQL Server raises @@TRANCOUNT on each
        // BEGIN TRANSACTION and commits only at the outermost COMMIT.
        tranCount = 1;
        // BEGIN IMMEDIATE takes the whole database file's write lock at once, so other sessions'
        // writes wait until commit or rollback, where SQL Server locks rows and pages.
        Raw("BEGIN IMMEDIATE");
        tranId++;
        writer.EnvChangeBytes(8, Descriptor, Array.Empty<byte>());
    }

    public void CommitTran(TdsWriter writer)
    {
        if (tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        tranCount = 0;
        try { Raw("COMMIT"); } catch (SqliteException e) { throw Map(e); }
        writer.EnvChangeBytes(9, Array.Empty<byte>(), Descriptor);
    }

    public void RollbackTran(TdsWriter writer)
    {
        if (tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        tranCount = 0;
        try { Raw("ROLLBACK"); } catch (SqliteException) { }
        colCache.Clear();
        writer.EnvChangeBytes(10, Array.Empty<byte>(), Descriptor);
    }

    // ---------------------------------------------------------------- statements

    void Done(long? count) => w.Done(inProc ? 0xFF : 0xFD, 0x01, count);

    object Eval(ScalarExpression e) => Scalar("SELECT " + Expr(e));

    bool Test(BooleanExpression b) => Convert.ToInt64(Scalar("SELECT CASE WHEN " + Bool(b) + " THEN 1 ELSE 0 END")) == 1;

    void Assign(string name, object value) { var v = Variable(name); v.Value = Values.Coerce(value, v.Type); }

    Flow ExecList(IList<TSqlStatement> list)
    {
        foreach (var s in list)
        {
            var f = Exec(s);
            if (f != Flow.Next) return f;
        }
        return Flow.Next;
    }

    Flow Exec(TSqlStatement s)
    {
        prms = new List<object>();
        switch (s)
        {
            case SelectStatement sel: Select(sel); break;
            case InsertStatement ins: Insert(ins.InsertSpecification, ins.WithCtesAndXmlNamespaces); break;
            case UpdateStatement upd: Update(upd.UpdateSpecification, upd.WithCtesAndXmlNamespaces); break;
            case DeleteStatement del: Delete(del.DeleteSpecification, del.WithCtesAndXmlNamespaces); break;
            case DeclareVariableStatement d:
                foreach (var e in d.Declarations)
                {
                    var t = TypeOf(e.DataType);
                    var v = frame.Vars[e.VariableName.Value] = new Var { Type = t };
                    if (e.Value != null) v.Value = Values.Coerce(Eval(e.Value), t);
                }
                break;
            case SetVariableStatement sv when sv.AssignmentKind == AssignmentKind.Equals: Assign(sv.Variable.Name, Eval(sv.Expression)); break;
            case IfStatement i:
                return Test(i.Predicate) ? Exec(i.ThenStatement) : i.ElseStatement != null ? Exec(i.ElseStatement) : Flow.Next;
            case BeginEndBlockStatement be: return ExecList(be.StatementList.Statements);
            case ReturnStatement r:
                returnStatus = r.Expression == null ? 0 : Convert.ToInt32(Values.Coerce(Eval(r.Expression), new SqlType("INT")));
                return Flow.Return;
            case AlterDatabaseSetStatement ad:
                {
                    var info = server.Find(ad.DatabaseName.Value) ?? throw new SqlError(5011, "User does not have permission to alter database '" + ad.DatabaseName.Value + "', the database does not exist, or the database is not in a state that allows access checks.", 14);
                    // Only the in-memory Offline flag changes: sessions already open keep their
                    // connections, and any other SET option is accepted without effect, while SQL
                    // Server applies the option and needs other connections closed to take a
                    // database offline.
                    var words = Enumerable.Range(ad.FirstTokenIndex, ad.LastTokenIndex - ad.FirstTokenIndex + 1).Select(i => ad.ScriptTokenStream[i].Text.ToUpperInvariant()).ToList();
                    if (words.Contains("OFFLINE")) info.Offline = true;
                    if (words.Contains("ONLINE")) info.Offline = false;
                    break;
                }
            default:
                if (Ddl(s)) { colCache.Clear(); break; }
                throw Unsupported(s);
        }
        return Flow.Next;
    }

    void Select(SelectStatement sel)
    {
        var q = sel.QueryExpression;
        var with = With(sel.WithCtesAndXmlNamespaces);
        if (sel.Into != null) throw Unsupported(sel.Into);
        if (q is QuerySpecification qs && qs.SelectElements.Any(e => e is SelectSetVariable))
        {
            var hints = Hints(q);
            var rs = Rows(with + Query(q), hints);
            rowCount = rs.Rows.Count;
            if (rs.Rows.Count > 0)
            {
                var last = rs.Rows[^1];
                for (int i = 0; i < qs.SelectElements.Count; i++)
                {
                    var v = (SelectSetVariable)qs.SelectElements[i];
                    if (v.AssignmentKind != AssignmentKind.Equals) throw Unsupported(v);
                    Assign(v.Variable.Name, Values.ToSqlite(last[i]));
                }
            }
            return;
        }
        var result = Rows(with + Query(q), Hints(q));
        rowCount = result.Rows.Count;
        w.Rows(result);
        w.Done(inProc ? 0xFF : 0xFD, 0x01, null);
    }

    (string sql, string schema, string table) Target(TableReference t) => t switch
    {
        NamedTableReference n => (Table(n.SchemaObject), Schema(n.SchemaObject.DatabaseIdentifier), n.SchemaObject.BaseIdentifier.Value),
        _ => throw Unsupported(t),
    };

    /// <summary>A value stored into a column takes the column's type, as SQL Server converts it.</summary>
    static string DateWrap(Column c, string x) => c?.Type == null ? x : c.Type.IsDate ? "_dt(" + x + ", " + (c.Type.Name == "DATE" ? 1 : 0) + ")"
        : c.Type.Wire is 0x26 or 0x68 or 0x6A ? "_cast(" + x + ", '" + c.Type.Decl + "', 0)" : x;

    void Insert(InsertSpecification spec, WithCtesAndXmlNamespaces with)
    {
        var (target, schema, table) = Target(spec.Target);
        var cols = Columns(schema, table) ?? throw new SqlError(208, "Invalid object name '" + table + "'.");
        var names = spec.Columns.Count > 0 ? spec.Columns.Select(c => c.MultiPartIdentifier.Identifiers[^1].Value).ToList()
            : cols.Select(c => c.Name).ToList();
        var byName = names.Select(n => cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase))).ToList();
        string Wrap(int i, string x) => i < byName.Count ? DateWrap(byName[i], x) : x;
        string src;
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v: src = "VALUES " + string.Join(", ", v.RowValues.Select(r => "(" + string.Join(", ", r.ColumnValues.Select((e, i) => Wrap(i, Expr(e)))) + ")")); break;
            case SelectInsertSource s: src = Query(s.Select, Wrap); break;
            default: throw Unsupported(spec.InsertSource);
        }
        var sql = With(with) + "INSERT INTO " + target + " (" + string.Join(", ", names.Select(Q)) + ") " + src;
        rowCount = NonQuery(sql);
        Done(rowCount);
    }

    /// <summary>The FROM-clause table that an UPDATE … FROM names as its target.</summary>
    static NamedTableReference FindRef(IEnumerable<TableReference> refs, string name)
    {
        foreach (var t in refs)
            switch (t)
            {
                case NamedTableReference n when (n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value).Equals(name, StringComparison.OrdinalIgnoreCase): return n;
                case JoinTableReference j: var r = FindRef(new[] { j.FirstTableReference, j.SecondTableReference }, name); if (r != null) return r; break;
                case JoinParenthesisTableReference p: var q = FindRef(new[] { p.Join }, name); if (q != null) return q; break;
            }
        return null;
    }

    void Update(UpdateSpecification u, WithCtesAndXmlNamespaces with)
    {
        var (target, schema, table) = Target(u.Target);
        NamedTableReference found = null;
        if (u.FromClause != null && u.Target is NamedTableReference tn && tn.SchemaObject.SchemaIdentifier == null && tn.SchemaObject.DatabaseIdentifier == null)
        {
            found = FindRef(u.FromClause.TableReferences, table);
            if (found != null) (target, schema, table) = Target(new NamedTableReference { SchemaObject = found.SchemaObject });
        }
        var cols = Columns(schema, table);
        var setCols = new List<string>();
        var setVals = new List<string>();
        foreach (var c in u.SetClauses)
        {
            if (c is not AssignmentSetClause a || a.Column == null) throw Unsupported(c);
            var name = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            var val = Expr(a.NewValue);
            if (a.AssignmentKind != AssignmentKind.Equals) throw Unsupported(c);
            setCols.Add(Q(name));
            setVals.Add(DateWrap(cols?.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)), val));
        }
        string sql;
        if (u.FromClause == null)
            sql = With(with) + "UPDATE " + target + " SET " + string.Join(", ", setCols.Select((c, i) => c + " = " + setVals[i])) + (u.WhereClause != null ? " WHERE " + Bool(u.WhereClause.SearchCondition) : "");
        else
        {
            var alias = Q(found?.Alias?.Value ?? table);
            var from = string.Join(", ", u.FromClause.TableReferences.Select(From));
            var where = u.WhereClause != null ? "(" + Bool(u.WhereClause.SearchCondition) + ")" : "1";
            var sub = "(SELECT " + string.Join(", ", setVals) + " FROM " + from + " WHERE " + alias + ".rowid = __t.rowid AND " + where + " LIMIT 1)";
            sql = With(with) + "UPDATE " + target + " AS __t SET " + (setCols.Count == 1 ? setCols[0] : "(" + string.Join(", ", setCols) + ")") + " = " + sub
                + " WHERE __t.rowid IN (SELECT " + alias + ".rowid FROM " + from + " WHERE " + where + ")";
        }
        rowCount = NonQuery(sql);
        Done(rowCount);
    }

    void Delete(DeleteSpecification d, WithCtesAndXmlNamespaces with)
    {
        if (d.FromClause != null) throw Unsupported(d.FromClause);
        var sql = With(with) + "DELETE FROM " + Target(d.Target).sql + (d.WhereClause != null ? " WHERE " + Bool(d.WhereClause.SearchCondition) : "");
        rowCount = NonQuery(sql);
        Done(rowCount);
    }

    /// <summary>Runs a stored procedure kept in the database's procedure table.</summary>
    (int, object[]) CallProc(string name, List<RpcParam> args)
    {
        var (schema, proc) = SplitName(name);
        var body = RawScalar("SELECT body FROM " + (schema == null ? "" : Q(schema) + ".") + "__procs WHERE name = " + Lit(proc)) as string
            ?? throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
        var def = (ProcedureStatementBody)Parse(body).Batches[0].Statements[0];
        var f = new Frame();
        var outs = new object[args.Count];
        var map = new int[args.Count];
        for (int i = 0; i < args.Count; i++)
        {
            map[i] = string.IsNullOrEmpty(args[i].Name) ? i : def.Parameters.ToList().FindIndex(p => p.VariableName.Value.Equals(args[i].Name.StartsWith('@') ? args[i].Name : "@" + args[i].Name, StringComparison.OrdinalIgnoreCase));
            if (map[i] < 0 || map[i] >= def.Parameters.Count) throw new SqlError(8145, args[i].Name + " is not a parameter for procedure " + proc + ".");
        }
        prms = new List<object>();
        // An OUTPUT parameter that is neither passed nor defaulted starts as null here, whereas
        // SQL Server raises error 201 for it just as for any other parameter without a default.
        for (int p = 0; p < def.Parameters.Count; p++)
        {
            var pd = def.Parameters[p];
            var t = TypeOf(pd.DataType);
            int ai = Array.IndexOf(map, p);
            var given = ai >= 0;
            var v = f.Vars[pd.VariableName.Value] = new Var { Type = t };
            if (t.Name == "TABLE")
            {
                v.Table = TableVar(t.TypeName, given ? args[ai].Value as List<object[]> : null);
            }
            else if (given) v.Value = Values.Coerce(args[ai].Value, t);
            else if (pd.Value != null) v.Value = Values.Coerce(Eval(pd.Value), t);
            else if (pd.Modifier != ParameterModifier.Output)
                throw new SqlError(201, "Procedure or function '" + proc + "' expects parameter '" + pd.VariableName.Value + "', which was not supplied.");
        }
        var saved = (frame, inProc, returnStatus);
        frame = f; inProc = true; returnStatus = 0;
        try
        {
            ExecList(def.StatementList?.Statements ?? new List<TSqlStatement>());
            for (int i = 0; i < args.Count; i++) if (args[i].Output) outs[i] = f.Vars[def.Parameters[map[i]].VariableName.Value].Value;
            return (returnStatus, outs);
        }
        finally
        {
            DropTableVars(f);
            (frame, inProc, returnStatus) = saved;
        }
    }

    /// <summary>A table variable of a user table type, filled with the given rows (by column position).</summary>
    string TableVar(string typeName, List<object[]> rows)
    {
        var body = RawScalar("SELECT body FROM __types WHERE name = " + Lit(typeName)) as string
            ?? throw new SqlError(2715, "Column, parameter, or variable: Cannot find data type " + typeName + ".");
        var def = (CreateTypeTableStatement)Parse(body).Batches[0].Statements[0];
        var name = "__tv" + Interlocked.Increment(ref tableVars);
        Create("temp." + Q(name), def.Definition, true);
        if (rows != null && rows.Count > 0)
        {
            var cols = Columns("temp", name);
            foreach (var r in rows)
            {
                prms = new List<object>();
                int n = Math.Min(r.Length, cols.Count);
                NonQuery("INSERT INTO temp." + Q(name) + " (" + string.Join(", ", cols.Take(n).Select(c => Q(c.Name))) + ") VALUES ("
                    + string.Join(", ", Enumerable.Range(0, n).Select(i => DateWrap(cols[i], P(r[i])))) + ")");
            }
        }
        return name;
    }

    void DropTableVars(Frame f)
    {
        foreach (var v in f.Vars.Values)
            if (v.Table != null) try { Raw("DROP TABLE IF EXISTS temp." + Q(v.Table)); } catch (SqliteException) { }
        colCache.Clear();
    }
}
