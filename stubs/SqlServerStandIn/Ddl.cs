// Stand-in for Microsoft SQL Server: CREATE/ALTER/DROP of tables; CREATE of procedures and table types.
// Procedures and table types are kept as T-SQL text in each database's __procs / __types tables.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

partial class Session
{
    static string Text(TSqlFragment f) =>
        string.Concat(Enumerable.Range(f.FirstTokenIndex, f.LastTokenIndex - f.FirstTokenIndex + 1).Select(i => f.ScriptTokenStream[i].Text));

    /// <summary>A column of the table's primary key is NOT NULL, as on SQL Server (SQLite would let it hold NULL).</summary>
    string ColumnDef(ColumnDefinition c, bool alter, bool key = false)
    {
        var t = TypeOf(c.DataType);
        var s = Ident(c.ColumnIdentifier) + " " + t.Decl;
        if (t.IsText) s += " COLLATE NOCASE";
        bool hasDefault = c.DefaultConstraint != null;
        foreach (var k in c.Constraints)
            switch (k)
            {
                // When a column is added by ALTER without a default, NOT NULL is dropped here and
                // the column takes NULLs, unlike SQL Server, which keeps it NOT NULL.
                case NullableConstraintDefinition n when !n.Nullable && (!alter || hasDefault): s += " NOT NULL"; break;
                // A column's PRIMARY KEY or UNIQUE is dropped on ALTER here, unlike SQL Server,
                // which adds the constraint with the column.
                case UniqueConstraintDefinition u when !alter && u.Columns.Count == 0: s += u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE"; key |= u.IsPrimaryKey; break;
            }
        if (key && !s.Contains(" NOT NULL")) s += " NOT NULL";
        if (hasDefault) s += " DEFAULT (" + Expr(c.DefaultConstraint.Expression) + ")";
        return s;
    }

    /// <summary>CREATE TABLE from a T-SQL table definition; a key with a column list after a column (no comma) is the table's, as on SQL Server.</summary>
    void Create(string target, TableDefinition def, bool temp)
    {
        var tableKeys = def.TableConstraints.Concat(def.ColumnDefinitions.SelectMany(c => c.Constraints))
            .OfType<UniqueConstraintDefinition>().Where(u => u.Columns.Count > 0).ToList();
        var keys = tableKeys.Where(u => u.IsPrimaryKey)
            .SelectMany(u => u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers[^1].Value)).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var parts = def.ColumnDefinitions.Select(c => ColumnDef(c, false, keys.Contains(c.ColumnIdentifier.Value))).ToList();
        foreach (var u in tableKeys)
            parts.Add((u.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", u.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers[^1].Value))) + ")");
        NonQuery("CREATE " + (temp ? "TEMP " : "") + "TABLE " + target + " (" + string.Join(", ", parts) + ")");
        colCache.Clear();
    }

    void StoreObject(string kind, SchemaObjectName name, TSqlFragment f)
    {
        if (RawScalar("SELECT count(*) FROM " + kind + " WHERE name = " + Lit(name.BaseIdentifier.Value)) is long n && n > 0)
            throw new SqlError(2714, "There is already an object named '" + name.BaseIdentifier.Value + "' in the database.");
        prms = new List<object>();
        P(name.BaseIdentifier.Value); P(Text(f));
        NonQuery("INSERT INTO " + kind + " (name, body) VALUES (@_0, @_1)");
    }

    bool Ddl(TSqlStatement s)
    {
        switch (s)
        {
            case CreateTableStatement ct:
                Create(Table(ct.SchemaObjectName), ct.Definition, false);
                return true;
            case DropTableStatement dt:
                foreach (var o in dt.Objects)
                {
                    if (dt.IsIfExists) { NonQuery("DROP TABLE IF EXISTS " + Table(o)); continue; }
                    try { NonQuery("DROP TABLE " + Table(o)); }
                    catch (SqlError e) when (e.Number == 208) { throw new SqlError(3701, "Cannot drop the table '" + o.BaseIdentifier.Value + "', because it does not exist or you do not have permission.", 11); }
                }
                return true;
            case AlterTableAddTableElementStatement at:
                foreach (var c in at.Definition.ColumnDefinitions)
                    NonQuery("ALTER TABLE " + Table(at.SchemaObjectName) + " ADD COLUMN " + ColumnDef(c, true));
                return true;
            case CreateProcedureStatement p:
                StoreObject("__procs", p.ProcedureReference.Name, p);
                return true;
            case CreateTypeTableStatement tt:
                StoreObject("__types", tt.Name, tt);
                return true;
        }
        return false;
    }
}
