// Stand-in for Microsoft SQL Server: CREATE/ALTER/DROP of tables, indexes, views, procedures and table types.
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
        if (c.ComputedColumnExpression != null)
            return Ident(c.ColumnIdentifier) + " GENERATED ALWAYS AS (" + Expr(c.ComputedColumnExpression) + ") VIRTUAL";
        var t = TypeOf(c.DataType);
        var s = Ident(c.ColumnIdentifier) + " " + t.Decl + (c.IdentityOptions != null ? "_IDENTITY" : "");
        if (t.IsText) s += " COLLATE NOCASE";
        bool hasDefault = c.DefaultConstraint != null;
        foreach (var k in c.Constraints)
            switch (k)
            {
                case NullableConstraintDefinition n when !n.Nullable && (!alter || hasDefault) && c.IdentityOptions == null: s += " NOT NULL"; break;
                case UniqueConstraintDefinition u when !alter: s += u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE"; key |= u.IsPrimaryKey; break;
            }
        if (key && c.IdentityOptions == null && !s.Contains(" NOT NULL")) s += " NOT NULL";
        if (hasDefault) s += " DEFAULT (" + Expr(c.DefaultConstraint.Expression) + ")";
        return s;
    }

    /// <summary>CREATE TABLE from a T-SQL table definition; IDENTITY columns are filled by a trigger from the rowid.</summary>
    void Create(string target, string name, TableDefinition def, bool temp)
    {
        var keys = def.TableConstraints.OfType<UniqueConstraintDefinition>().Where(u => u.IsPrimaryKey)
            .SelectMany(u => u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers[^1].Value)).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var parts = def.ColumnDefinitions.Select(c => ColumnDef(c, false, keys.Contains(c.ColumnIdentifier.Value))).ToList();
        foreach (var k in def.TableConstraints)
            if (k is UniqueConstraintDefinition u)
                parts.Add((u.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", u.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers[^1].Value))) + ")");
        NonQuery("CREATE " + (temp ? "TEMP " : "") + "TABLE " + target + " (" + string.Join(", ", parts) + ")");
        foreach (var c in def.ColumnDefinitions.Where(c => c.IdentityOptions != null))
            Identity(target, name, c.ColumnIdentifier.Value, temp);
        colCache.Clear();
    }

    void Identity(string target, string name, string column, bool temp)
    {
        var schema = target.Contains('.') && !temp ? target.Substring(0, target.IndexOf('.') + 1) : "";
        Raw("CREATE " + (temp ? "TEMP " : "") + "TRIGGER " + schema + Q("__id_" + name + "_" + column) + " AFTER INSERT ON " + Q(name) + " WHEN NEW." + Q(column)
            + " IS NULL BEGIN UPDATE " + Q(name) + " SET " + Q(column) + " = NEW.rowid WHERE rowid = NEW.rowid; END");
    }

    string Pre(Identifier db) => Schema(db) is string s ? Q(s) + "." : "";

    void StoreObject(string kind, SchemaObjectName name, TSqlFragment f, bool replace)
    {
        var pre = Pre(name.DatabaseIdentifier);
        if (!replace && RawScalar("SELECT count(*) FROM " + pre + kind + " WHERE name = " + Lit(name.BaseIdentifier.Value)) is long n && n > 0)
            throw new SqlError(2714, "There is already an object named '" + name.BaseIdentifier.Value + "' in the database.");
        prms = new List<object>();
        P(name.BaseIdentifier.Value); P(Text(f));
        NonQuery("INSERT OR REPLACE INTO " + pre + kind + " (name, body) VALUES (@_0, @_1)");
    }

    void DropObject(string kind, SchemaObjectName name, bool ifExists, string what)
    {
        prms = new List<object>();
        P(name.BaseIdentifier.Value);
        if (NonQuery("DELETE FROM " + Pre(name.DatabaseIdentifier) + kind + " WHERE name = @_0") == 0 && !ifExists)
            throw new SqlError(3701, "Cannot drop the " + what + " '" + name.BaseIdentifier.Value + "', because it does not exist or you do not have permission.", 11);
    }

    string IndexName(string table, string index) => Q(table + "$" + index);

    bool Ddl(TSqlStatement s)
    {
        switch (s)
        {
            case CreateTableStatement ct:
                {
                    var temp = ct.SchemaObjectName.BaseIdentifier.Value.StartsWith('#');
                    Create(Table(ct.SchemaObjectName), ct.SchemaObjectName.BaseIdentifier.Value, ct.Definition, temp);
                    return true;
                }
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
                {
                    NonQuery("ALTER TABLE " + Table(at.SchemaObjectName) + " ADD COLUMN " + ColumnDef(c, true));
                    if (c.IdentityOptions != null) Identity(Table(at.SchemaObjectName), at.SchemaObjectName.BaseIdentifier.Value, c.ColumnIdentifier.Value, false);
                }
                return true;
            case AlterTableDropTableElementStatement ad:
                foreach (var e in ad.AlterTableDropTableElements)
                    if (e.TableElementType == TableElementType.Column)
                        NonQuery("ALTER TABLE " + Table(ad.SchemaObjectName) + " DROP COLUMN " + Ident(e.Name));
                return true;
            case AlterTableStatement: return true; // ALTER COLUMN, constraints, triggers: SQLite keeps no such detail
            case CreateIndexStatement ci:
                {
                    var (schema, table) = (Pre(ci.OnName.DatabaseIdentifier), ci.OnName.BaseIdentifier.Value);
                    NonQuery("CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + schema + IndexName(table, ci.Name.Value) + " ON " + Q(table) + " ("
                        + string.Join(", ", ci.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers[^1].Value) + (c.SortOrder == SortOrder.Descending ? " DESC" : ""))) + ")");
                    return true;
                }
            case DropIndexStatement di:
                foreach (var c in di.DropIndexClauses)
                    if (c is DropIndexClause d) NonQuery("DROP INDEX IF EXISTS " + Pre(d.Object.DatabaseIdentifier) + IndexName(d.Object.BaseIdentifier.Value, d.Index.Value));
                    else if (c is BackwardsCompatibleDropIndexClause b) NonQuery("DROP INDEX IF EXISTS " + IndexName(b.Index.BaseIdentifier.Value, b.Index.ChildIdentifier.Value));
                return true;
            case ViewStatementBody v:
                {
                    var target = Table(v.SchemaObjectName);
                    if (v is not CreateViewStatement) NonQuery("DROP VIEW IF EXISTS " + target);
                    var sql = Query(v.SelectStatement.QueryExpression);
                    if (prms.Count > 0) throw new SqlError(4506, "A view cannot use variables.");
                    NonQuery("CREATE VIEW " + target + (v.Columns.Count > 0 ? " (" + string.Join(", ", v.Columns.Select(Ident)) + ")" : "") + " AS " + sql);
                    return true;
                }
            case DropViewStatement dv:
                foreach (var o in dv.Objects) NonQuery("DROP VIEW " + (dv.IsIfExists ? "IF EXISTS " : "") + Table(o));
                return true;
            case ProcedureStatementBody p:
                StoreObject("__procs", p.ProcedureReference.Name, p, p is not CreateProcedureStatement);
                return true;
            case DropProcedureStatement dp:
                foreach (var o in dp.Objects) DropObject("__procs", o, dp.IsIfExists, "procedure");
                return true;
            case CreateTypeTableStatement tt:
                StoreObject("__types", tt.Name, tt, false);
                return true;
            case DropTypeStatement dty:
                DropObject("__types", dty.Name, dty.IsIfExists, "type");
                return true;
            case CreateTriggerStatement or AlterTriggerStatement or DropTriggerStatement or GrantStatement or DenyStatement or RevokeStatement
                or CreateStatisticsStatement or UpdateStatisticsStatement or CheckpointStatement or DbccStatement:
                return true; // nothing for SQLite to do
        }
        return false;
    }
}
