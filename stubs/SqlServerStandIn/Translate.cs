// Stand-in for Microsoft SQL Server: turns T-SQL (ScriptDom's tree) into SQLite SQL. Variables become bound
// parameters; what SQLite lacks (TOP, ISNULL, '+' on strings, CONVERT styles, FOR XML PATH(''), UPDATE … FROM,
// 3-part names, sysobjects, sys.databases, OBJECT_ID, DATABASEPROPERTYEX, @@VERSION …) is rewritten or emulated.
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

partial class Session
{
    public const string Version = "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64) \n\tSep 24 2019 13:48:23 \n\tCopyright (C) 2019 Microsoft Corporation\n\tDeveloper Edition (64-bit) on Linux (SQLite stand-in)";

    /// <summary>Values bound to the statement being translated (@_0, @_1, …).</summary>
    List<object> prms = new();

    static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
    static string Lit(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";
    string P(object v) { prms.Add(Values.ToSqlite(v)); return "@_" + (prms.Count - 1); }

    Var Variable(string name)
    {
        if (frame.Vars.TryGetValue(name, out var v)) return v;
        throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
    }

    /// <summary>Schema (as SQLite names it) of a database given in a 3-part name; null for the current one.</summary>
    string Schema(Identifier db)
    {
        if (db == null || db.Value.Equals(Database, StringComparison.OrdinalIgnoreCase)) return null;
        return db.Value.Equals("tempdb", StringComparison.OrdinalIgnoreCase) ? "temp" : Attach(db.Value);
    }

    string Table(SchemaObjectName n)
    {
        var b = n.BaseIdentifier.Value;
        var s = Schema(n.DatabaseIdentifier);
        if (s == null && b.StartsWith('#')) return "temp." + Q(b);
        return (s == null ? "" : Q(s) + ".") + Q(b);
    }

    string Ident(Identifier i) => Q(i.Value);

    // ---------------------------------------------------------------- queries

    string With(WithCtesAndXmlNamespaces w)
    {
        if (w == null || w.CommonTableExpressions.Count == 0) return "";
        return "WITH " + string.Join(", ", w.CommonTableExpressions.Select(c => Ident(c.ExpressionName)
            + (c.Columns.Count > 0 ? "(" + string.Join(", ", c.Columns.Select(Ident)) + ")" : "") + " AS (" + Query(c.QueryExpression) + ")")) + " ";
    }

    public string Query(QueryExpression q, Func<int, string, string> wrap = null)
    {
        switch (q)
        {
            case QuerySpecification qs: return Spec(qs, wrap);
            case QueryParenthesisExpression p:
                {
                    var inner = Query(p.QueryExpression, wrap);
                    return p.OrderByClause == null && p.OffsetClause == null ? inner : "SELECT * FROM (" + inner + ")" + OrderBy(p.OrderByClause) + Offset(p.OffsetClause, null);
                }
            case BinaryQueryExpression b:
                {
                    string Side(QueryExpression s) => s is QuerySpecification x && x.TopRowFilter == null && x.OrderByClause == null && x.OffsetClause == null
                        ? Query(x, wrap) : "SELECT * FROM (" + Query(s is QueryParenthesisExpression pp ? pp.QueryExpression : s, wrap) + ")";
                    var op = b.BinaryQueryExpressionType switch { BinaryQueryExpressionType.Union => b.All ? " UNION ALL " : " UNION ", BinaryQueryExpressionType.Except => " EXCEPT ", _ => " INTERSECT " };
                    return Side(b.FirstQueryExpression) + op + Side(b.SecondQueryExpression) + OrderBy(b.OrderByClause) + Offset(b.OffsetClause, null);
                }
        }
        throw Unsupported(q);
    }

    string OrderBy(OrderByClause o) => o == null ? "" : " ORDER BY " + string.Join(", ", o.OrderByElements.Select(e => Expr(e.Expression) + (e.SortOrder == SortOrder.Descending ? " DESC" : "")));

    string Offset(OffsetClause o, TopRowFilter top)
    {
        if (o != null) return " LIMIT " + (o.FetchExpression == null ? "-1" : Expr(o.FetchExpression)) + " OFFSET " + Expr(o.OffsetExpression);
        if (top != null && !top.Percent) return " LIMIT " + Expr(top.Expression);
        return "";
    }

    string Spec(QuerySpecification qs, Func<int, string, string> wrap)
    {
        var sb = new StringBuilder("SELECT ");
        if (qs.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        var tail = new StringBuilder();
        if (qs.FromClause != null) tail.Append(" FROM ").Append(string.Join(", ", qs.FromClause.TableReferences.Select(From)));
        if (qs.WhereClause != null) tail.Append(" WHERE ").Append(Bool(qs.WhereClause.SearchCondition));
        if (qs.GroupByClause != null) tail.Append(" GROUP BY ").Append(string.Join(", ", qs.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification e ? Expr(e.Expression) : throw Unsupported(g))));
        if (qs.HavingClause != null) tail.Append(" HAVING ").Append(Bool(qs.HavingClause.SearchCondition));
        if (qs.ForClause is XmlForClause xml)
        {
            var path = xml.Options.FirstOrDefault(o => o.OptionKind == XmlForClauseOptions.Path)?.Value?.Value ?? "row";
            var parts = qs.SelectElements.Select(e => e is SelectScalarExpression s
                ? (s.ColumnName == null ? "ifnull(" + Expr(s.Expression) + ", '')" : "ifnull('<" + s.ColumnName.Value + ">' || " + Expr(s.Expression) + " || '</" + s.ColumnName.Value + ">', '')")
                : throw Unsupported(e)).ToList();
            var piece = string.Join(" || ", parts);
            if (path.Length > 0) piece = "'<" + path + ">' || " + piece + " || '</" + path + ">'";
            return "SELECT group_concat(__x, '') FROM (SELECT " + piece + " AS __x" + tail + OrderBy(qs.OrderByClause) + Offset(qs.OffsetClause, qs.TopRowFilter) + ")";
        }
        else if (qs.ForClause != null) throw Unsupported(qs.ForClause);
        sb.Append(string.Join(", ", qs.SelectElements.Select((e, i) => Element(e, i, wrap))));
        return sb.Append(tail).Append(OrderBy(qs.OrderByClause)).Append(Offset(qs.OffsetClause, qs.TopRowFilter)).ToString();
    }

    string Element(SelectElement e, int i, Func<int, string, string> wrap)
    {
        switch (e)
        {
            case SelectStarExpression s:
                return s.Qualifier == null ? "*" : Q(s.Qualifier.Identifiers[^1].Value) + ".*";
            case SelectScalarExpression s:
                {
                    var x = Expr(s.Expression);
                    if (wrap != null) x = wrap(i, x);
                    var name = s.ColumnName?.Value ?? (s.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers[^1].Value : "");
                    return x + " AS " + Q(name);
                }
            case SelectSetVariable v: return Expr(v.Expression);
        }
        throw Unsupported(e);
    }

    string From(TableReference t)
    {
        switch (t)
        {
            case NamedTableReference n:
                {
                    var alias = n.Alias?.Value;
                    var special = SystemView(n.SchemaObject);
                    if (special != null) return "(" + special + ") AS " + Q(alias ?? n.SchemaObject.BaseIdentifier.Value);
                    return Table(n.SchemaObject) + (alias != null ? " AS " + Q(alias) : "");
                }
            case QualifiedJoin j:
                {
                    var kind = j.QualifiedJoinType switch { QualifiedJoinType.LeftOuter => " LEFT JOIN ", QualifiedJoinType.RightOuter => " RIGHT JOIN ", QualifiedJoinType.FullOuter => " FULL JOIN ", _ => " JOIN " };
                    return From(j.FirstTableReference) + kind + From(j.SecondTableReference) + " ON " + Bool(j.SearchCondition);
                }
            case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return From(u.FirstTableReference) + " CROSS JOIN " + From(u.SecondTableReference);
            case JoinParenthesisTableReference p: return "(" + From(p.Join) + ")";
            case QueryDerivedTable d:
                {
                    var alias = Q(d.Alias?.Value ?? "__d");
                    if (d.Columns.Count == 0) return "(" + Query(d.QueryExpression) + ") AS " + alias;
                    return "(WITH __c(" + string.Join(", ", d.Columns.Select(Ident)) + ") AS (" + Query(d.QueryExpression) + ") SELECT * FROM __c) AS " + alias;
                }
            case InlineDerivedTable v:
                return "(SELECT " + string.Join(", ", v.Columns.Select((c, i) => "column" + (i + 1) + " AS " + Ident(c))) + " FROM (VALUES "
                    + string.Join(", ", v.RowValues.Select(r => "(" + string.Join(", ", r.ColumnValues.Select(Expr)) + ")")) + ")) AS " + Q(v.Alias.Value);
            case VariableTableReference vt:
                return "temp." + Q(TableVar(vt.Variable.Name)) + " AS " + Q(vt.Alias?.Value ?? vt.Variable.Name);
        }
        throw Unsupported(t);
    }

    string TableVar(string name) => Variable(name).Table ?? throw new SqlError(1087, "Must declare the table variable \"" + name + "\".", 15);

    /// <summary>sys.databases, sysobjects and friends.</summary>
    string SystemView(SchemaObjectName n)
    {
        var b = n.BaseIdentifier.Value.ToLowerInvariant();
        var sch = n.SchemaIdentifier?.Value.ToLowerInvariant();
        if ((sch == "sys" && b == "databases") || b == "sysdatabases")
            return string.Join(" UNION ALL ", server.All.Select((d, i) => "SELECT " + Lit(d.Name) + " AS name, " + (i + 1) + " AS database_id, " + (i + 1) + " AS dbid, "
                + Lit(d.Created.ToString(Values.DateFormat)) + " AS create_date, " + Lit(d.Created.ToString(Values.DateFormat)) + " AS crdate, " + (d.Offline ? 6 : 0) + " AS state, "
                + Lit(d.Offline ? "OFFLINE" : "ONLINE") + " AS state_desc"));
        var s = Schema(n.DatabaseIdentifier);
        var pre = s == null ? "" : Q(s) + ".";
        if (sch == "sys" || sch == "information_schema")
            return (sch, b) switch
            {
                ("sys", "objects") => "SELECT * FROM " + pre + "sysobjects",
                ("sys", "tables") => "SELECT * FROM " + pre + "sysobjects WHERE xtype = 'U'",
                ("sys", "views") => "SELECT * FROM " + pre + "sysobjects WHERE xtype = 'V'",
                ("sys", "procedures") => "SELECT * FROM " + pre + "sysobjects WHERE xtype = 'P'",
                ("sys", "columns") => "SELECT * FROM " + pre + "syscolumns",
                ("information_schema", "tables") => "SELECT name AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, CASE xtype WHEN 'V' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM " + pre + "sysobjects WHERE xtype IN ('U','V')",
                ("information_schema", "columns") => "SELECT table_name AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, name AS COLUMN_NAME, colid AS ORDINAL_POSITION, type_name AS DATA_TYPE FROM " + pre + "syscolumns",
                ("information_schema", "routines") => "SELECT name AS ROUTINE_NAME, 'PROCEDURE' AS ROUTINE_TYPE FROM " + pre + "sysobjects WHERE xtype = 'P'",
                _ => throw new SqlError(208, "Invalid object name '" + sch + "." + b + "'."),
            };
        return null;
    }

    // ---------------------------------------------------------------- expressions

    public string Expr(ScalarExpression e)
    {
        switch (e)
        {
            case null: return "NULL";
            case ColumnReferenceExpression c:
                if (c.ColumnType == ColumnType.Wildcard) return "*";
                if (c.MultiPartIdentifier == null) throw Unsupported(c);
                var ids = c.MultiPartIdentifier.Identifiers;
                return ids.Count == 1 ? Ident(ids[0]) : Ident(ids[^2]) + "." + Ident(ids[^1]);
            case IntegerLiteral i: return i.Value;
            case NumericLiteral n: return n.Value;
            case RealLiteral r: return r.Value;
            case MoneyLiteral m: return m.Value.TrimStart('$');
            case StringLiteral s: return Lit(s.Value);
            case NullLiteral: return "NULL";
            case BinaryLiteral b: return "X'" + b.Value.Substring(2) + (b.Value.Length % 2 == 1 ? "0" : "") + "'";
            case DefaultLiteral: return "DEFAULT";
            case VariableReference v:
                {
                    var x = Variable(v.Name);
                    if (x.Table != null) throw new SqlError(137, "Must declare the scalar variable \"" + v.Name + "\".", 15);
                    return P(x.Value);
                }
            case GlobalVariableExpression g:
                return g.Name.ToUpperInvariant() switch
                {
                    "@@VERSION" => Lit(Version),
                    "@@ROWCOUNT" => rowCount.ToString(),
                    "@@TRANCOUNT" => tranCount.ToString(),
                    "@@ERROR" => lastError.ToString(),
                    "@@IDENTITY" => "last_insert_rowid()",
                    "@@SPID" => "51",
                    "@@SERVERNAME" or "@@SERVICENAME" => "'STANDIN'",
                    "@@FETCH_STATUS" => "-1",
                    "@@DATEFIRST" => "7",
                    _ => throw Unsupported(g),
                };
            case ParenthesisExpression p: return "(" + Expr(p.Expression) + ")";
            case UnaryExpression u:
                return (u.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : u.UnaryExpressionType == UnaryExpressionType.BitwiseNot ? "~" : "+") + Expr(u.Expression);
            case BinaryExpression b:
                {
                    string l = Expr(b.FirstExpression), r = Expr(b.SecondExpression);
                    switch (b.BinaryExpressionType)
                    {
                        case BinaryExpressionType.Add:
                            if (b.FirstExpression is StringLiteral || b.SecondExpression is StringLiteral) return l + " || " + r;
                            if (b.FirstExpression is IntegerLiteral or NumericLiteral && b.SecondExpression is IntegerLiteral or NumericLiteral) return l + " + " + r;
                            return "_add(" + l + ", " + r + ")";
                        case BinaryExpressionType.Subtract: return l + " - " + r;
                        case BinaryExpressionType.Multiply: return l + " * " + r;
                        case BinaryExpressionType.Divide: return l + " / " + r;
                        case BinaryExpressionType.Modulo: return l + " % " + r;
                        case BinaryExpressionType.BitwiseAnd: return l + " & " + r;
                        case BinaryExpressionType.BitwiseOr: return l + " | " + r;
                        default: return "((" + l + " | " + r + ") - (" + l + " & " + r + "))";
                    }
                }
            case ScalarSubquery sq: return "(" + Query(sq.QueryExpression) + ")";
            case CastCall cc: return "_cast(" + Expr(cc.Parameter) + ", " + Lit(TypeOf(cc.DataType).Decl) + ", 0)";
            case ConvertCall cv: return "_cast(" + Expr(cv.Parameter) + ", " + Lit(TypeOf(cv.DataType).Decl) + ", " + (cv.Style == null ? "0" : Expr(cv.Style)) + ")";
            case TryCastCall tc: return "_cast(" + Expr(tc.Parameter) + ", " + Lit(TypeOf(tc.DataType).Decl) + ", 0)";
            case TryConvertCall tv: return "_cast(" + Expr(tv.Parameter) + ", " + Lit(TypeOf(tv.DataType).Decl) + ", " + (tv.Style == null ? "0" : Expr(tv.Style)) + ")";
            case SearchedCaseExpression sc:
                return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
            case SimpleCaseExpression sc:
                return "CASE " + Expr(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
            case CoalesceExpression co: return "coalesce(" + string.Join(", ", co.Expressions.Select(Expr)) + ")";
            case NullIfExpression ni: return "nullif(" + Expr(ni.FirstExpression) + ", " + Expr(ni.SecondExpression) + ")";
            case IIfCall ii: return "CASE WHEN " + Bool(ii.Predicate) + " THEN " + Expr(ii.ThenExpression) + " ELSE " + Expr(ii.ElseExpression) + " END";
            case LeftFunctionCall lf: return "_left(" + Expr(lf.Parameters[0]) + ", " + Expr(lf.Parameters[1]) + ")";
            case RightFunctionCall rf: return "_right(" + Expr(rf.Parameters[0]) + ", " + Expr(rf.Parameters[1]) + ")";
            case ParameterlessCall pc:
                return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "_getdate()" : "'dbo'";
            case FunctionCall f: return Function(f);
        }
        throw Unsupported(e);
    }

    string Function(FunctionCall f)
    {
        var name = f.FunctionName.Value.ToUpperInvariant();
        var a = f.Parameters;
        string A(int i) => i < a.Count ? Expr(a[i]) : "NULL";
        string Arg(int i) => (a[i] is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers[^1].Value : a[i] is Literal l ? l.Value : Expr(a[i]).Trim('\'')).ToLowerInvariant();
        string StrArg(int i) => a[i] is StringLiteral s ? s.Value : throw new SqlError(8114, name + " needs a literal argument in the stand-in.");
        if (f.CallTarget != null) throw Unsupported(f);
        if (f.OverClause != null)
        {
            var o = f.OverClause;
            return name.ToLowerInvariant() + "(" + string.Join(", ", a.Select(Expr)) + ") OVER ("
                + (o.Partitions.Count > 0 ? "PARTITION BY " + string.Join(", ", o.Partitions.Select(Expr)) : "") + OrderBy(o.OrderByClause) + ")";
        }
        var distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        switch (name)
        {
            case "ISNULL": return "ifnull(" + A(0) + ", " + A(1) + ")";
            case "COUNT": case "COUNT_BIG": return "count(" + distinct + (a.Count == 0 ? "*" : A(0)) + ")";
            case "SUM": case "MAX": case "MIN": case "AVG": return name.ToLowerInvariant() + "(" + distinct + A(0) + ")";
            case "LEN": return "_len(" + A(0) + ")";
            case "DATALENGTH": return "length(CAST(" + A(0) + " AS BLOB))";
            case "SUBSTRING": return "substr(" + A(0) + ", " + A(1) + ", " + A(2) + ")";
            case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "REPLACE": case "ABS": case "SIGN": case "POWER": case "SQRT": case "UNICODE": case "CHAR": case "NCHAR":
                return (name switch { "UNICODE" => "unicode", "CHAR" or "NCHAR" => "char", "POWER" => "pow", _ => name.ToLowerInvariant() }) + "(" + string.Join(", ", a.Select(Expr)) + ")";
            case "TRIM": return "trim(" + A(0) + ")";
            case "CHARINDEX": return "_charindex(" + A(0) + ", " + A(1) + ", " + (a.Count > 2 ? A(2) : "1") + ")";
            case "PATINDEX": return "_charindex(replace(" + A(0) + ", '%', ''), " + A(1) + ", 1)";
            case "STUFF": return "_stuff(" + A(0) + ", " + A(1) + ", " + A(2) + ", " + A(3) + ")";
            case "REPLICATE": return "_replicate(" + A(0) + ", " + A(1) + ")";
            case "SPACE": return "_space(" + A(0) + ")";
            case "REVERSE": return "(SELECT group_concat(c, '') FROM (WITH RECURSIVE r(i, c) AS (SELECT length(" + A(0) + "), NULL UNION ALL SELECT i - 1, substr(" + A(0) + ", i, 1) FROM r WHERE i > 0) SELECT c FROM r WHERE c IS NOT NULL))";
            case "CONCAT": return "_concat(" + string.Join(", ", a.Select(Expr)) + ")";
            case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "CURRENT_TIMESTAMP": return "_getdate()";
            case "NEWID": return "_newid()";
            case "DATEADD": return "_dateadd('" + Arg(0) + "', " + A(1) + ", " + A(2) + ")";
            case "DATEDIFF": return "_datediff('" + Arg(0) + "', " + A(1) + ", " + A(2) + ")";
            case "DATEPART": return "_datepart('" + Arg(0) + "', " + A(1) + ")";
            case "DATENAME": return "CAST(_datepart('" + Arg(0) + "', " + A(1) + ") AS TEXT)";
            case "YEAR": case "MONTH": case "DAY": return "_datepart('" + name.ToLowerInvariant() + "', " + A(0) + ")";
            case "ISNUMERIC": return "_isnumeric(" + A(0) + ")";
            case "ISDATE": return "_isdate(" + A(0) + ")";
            case "CEILING": return "_ceiling(" + A(0) + ")";
            case "FLOOR": return "_floor(" + A(0) + ")";
            case "ROUND": return "_round(" + A(0) + ", " + A(1) + ", " + (a.Count > 2 ? A(2) : "0") + ")";
            case "STR": return "CAST(_round(" + A(0) + ", " + (a.Count > 2 ? A(2) : "0") + ", 0) AS TEXT)";
            case "SCOPE_IDENTITY": case "IDENT_CURRENT": return "last_insert_rowid()";
            case "DB_NAME": return Lit(Database);
            case "DB_ID": return (server.All.FindIndex(d => d.Name.Equals(a.Count > 0 ? StrArg(0) : Database, StringComparison.OrdinalIgnoreCase)) is var i && i >= 0 ? (i + 1).ToString() : "NULL");
            case "SUSER_SNAME": case "USER_NAME": case "SUSER_NAME": case "CURRENT_USER": return "'sa'";
            case "HOST_NAME": case "APP_NAME": return "'STANDIN'";
            case "SERVERPROPERTY": return Lit(StrArg(0).ToLowerInvariant() switch { "productversion" => "15.0.2000.5", "edition" => "Developer Edition (64-bit)", "productlevel" => "RTM", _ => "STANDIN" });
            case "ERROR_MESSAGE": return Lit(errorMessage);
            case "ERROR_NUMBER": return errorNumber.ToString();
            case "ERROR_SEVERITY": return "16";
            case "ERROR_STATE": return "1";
            case "ERROR_LINE": return "1";
            case "ERROR_PROCEDURE": return "NULL";
            case "OBJECT_ID": return ObjectId(StrArg(0), a.Count > 1 ? StrArg(1) : null);
            case "OBJECT_NAME": return "(SELECT name FROM sysobjects WHERE id = " + A(0) + ")";
            case "COL_LENGTH": return ColLength(StrArg(0), StrArg(1));
            case "OBJECTPROPERTY":
                {
                    var prop = StrArg(1).ToLowerInvariant();
                    var kind = prop switch { "isusertable" => "'U'", "isprocedure" => "'P'", "isview" => "'V'", _ => null };
                    if (kind == null) throw new SqlError(8114, "OBJECTPROPERTY '" + prop + "' is not supported by the stand-in.");
                    return "(CASE WHEN " + A(0) + " IN (SELECT id FROM sysobjects WHERE xtype = " + kind + ") THEN 1 ELSE 0 END)";
                }
            case "DATABASEPROPERTYEX":
                {
                    var d = server.Find(StrArg(0));
                    var prop = StrArg(1).ToLowerInvariant();
                    if (d == null) return "NULL";
                    return prop switch { "status" => d.Offline ? "'OFFLINE'" : "'ONLINE'", "collation" => "'Chinese_PRC_CI_AS'", "recovery" => "'SIMPLE'", "updateability" => "'READ_WRITE'", "useraccess" => "'MULTI_USER'", _ => "NULL" };
                }
            case "HAS_DBACCESS": return server.Find(StrArg(0)) is { Offline: false } ? "1" : "0";
        }
        throw new SqlError(195, "'" + f.FunctionName.Value + "' is not a recognized built-in function name.", 15);
    }

    /// <summary>OBJECT_ID('[db.][dbo.]name'[, type]) worked out now: the id, or NULL.</summary>
    string ObjectId(string name, string type)
    {
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToArray();
        string db = parts.Length >= 3 ? parts[^3] : null, obj = parts[^1];
        if (obj.StartsWith('#')) db = null;
        if (db != null && server.Find(db) == null) return "NULL";
        var pre = obj.StartsWith('#') ? "temp." : db == null || db.Equals(Database, StringComparison.OrdinalIgnoreCase) ? "" : Q(Attach(db)) + ".";
        var x = pre == "temp." ? Scalar("SELECT count(*) FROM temp.sqlite_master WHERE name = " + Lit(obj) + " COLLATE NOCASE")
            : Scalar("SELECT count(*) FROM " + pre + "sysobjects WHERE name = " + Lit(obj) + (type != null ? " AND xtype = " + Lit(type.Trim().ToUpperInvariant()) : ""));
        return Convert.ToInt64(x) > 0 ? (Values.Hash(obj) & 0x3FFFFFFF) + 1000 + "" : "NULL";
    }

    string ColLength(string table, string column)
    {
        var (schema, name) = SplitName(table);
        var cols = Columns(schema, name);
        var c = cols?.FirstOrDefault(x => x.Name.Equals(column, StringComparison.OrdinalIgnoreCase));
        return c == null ? "NULL" : c.Type.IsText ? (c.Type.Length == -1 ? "-1" : (c.Type.Name.StartsWith('N') ? 2 * c.Type.Length : c.Type.Length).ToString()) : "8";
    }

    /// <summary>'[db].[dbo].[name]' as (SQLite schema or null, name).</summary>
    (string, string) SplitName(string name)
    {
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToArray();
        var db = parts.Length >= 3 ? parts[^3] : null;
        return (db == null || db.Equals(Database, StringComparison.OrdinalIgnoreCase) ? (parts[^1].StartsWith('#') ? "temp" : null) : Attach(db), parts[^1]);
    }

    public string Bool(BooleanExpression b)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                {
                    var op = c.ComparisonType switch
                    {
                        BooleanComparisonType.Equals => " = ", BooleanComparisonType.GreaterThan => " > ", BooleanComparisonType.LessThan => " < ",
                        BooleanComparisonType.GreaterThanOrEqualTo => " >= ", BooleanComparisonType.LessThanOrEqualTo => " <= ",
                        BooleanComparisonType.NotLessThan => " >= ", BooleanComparisonType.NotGreaterThan => " <= ", _ => " <> ",
                    };
                    return Expr(c.FirstExpression) + op + Expr(c.SecondExpression);
                }
            case BooleanBinaryExpression bb: return Bool(bb.FirstExpression) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression);
            case BooleanNotExpression n: return "NOT " + Bool(n.Expression);
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression) + ")";
            case BooleanIsNullExpression n: return Expr(n.Expression) + (n.IsNot ? " IS NOT NULL" : " IS NULL");
            case InPredicate i:
                return Expr(i.Expression) + (i.NotDefined ? " NOT IN (" : " IN (") + (i.Subquery != null ? Query(i.Subquery.QueryExpression) : string.Join(", ", i.Values.Select(Expr))) + ")";
            case LikePredicate l:
                return Expr(l.FirstExpression) + (l.NotDefined ? " NOT LIKE " : " LIKE ") + Expr(l.SecondExpression) + (l.EscapeExpression != null ? " ESCAPE " + Expr(l.EscapeExpression) : "");
            case ExistsPredicate e: return "EXISTS (" + Query(e.Subquery.QueryExpression) + ")";
            case BooleanTernaryExpression t:
                return Expr(t.FirstExpression) + (t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ") + Expr(t.SecondExpression) + " AND " + Expr(t.ThirdExpression);
            case SubqueryComparisonPredicate s:
                {
                    var inner = Query(s.Subquery.QueryExpression);
                    if (s.ComparisonType == BooleanComparisonType.Equals && s.SubqueryComparisonPredicateType == SubqueryComparisonPredicateType.Any) return Expr(s.Expression) + " IN (" + inner + ")";
                    if (s.ComparisonType is BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation && s.SubqueryComparisonPredicateType == SubqueryComparisonPredicateType.All) return Expr(s.Expression) + " NOT IN (" + inner + ")";
                    break;
                }
        }
        throw Unsupported(b);
    }

    static SqlError Unsupported(TSqlFragment f)
    {
        var text = f == null ? "" : string.Concat(Enumerable.Range(f.FirstTokenIndex, Math.Min(12, f.LastTokenIndex - f.FirstTokenIndex + 1)).Select(i => f.ScriptTokenStream?[i].Text));
        return new SqlError(102, "The SQL Server stand-in does not support " + f?.GetType().Name + " near '" + text + "'.", 15);
    }

    // ---------------------------------------------------------------- types

    public static SqlType TypeOf(DataTypeReference d)
    {
        switch (d)
        {
            case SqlDataTypeReference s:
                {
                    var ps = s.Parameters.Select(p => p is MaxLiteral ? -1 : int.Parse(p.Value)).ToList();
                    var name = s.SqlDataTypeOption.ToString();
                    if (name is "Decimal" or "Numeric") return new SqlType("DECIMAL", 0, ps.Count > 0 ? ps[0] : 18, ps.Count > 1 ? ps[1] : 0);
                    if (name == "Float" && ps.Count > 0 && ps[0] <= 24) return new SqlType("REAL");
                    var t = new SqlType(name, ps.Count > 0 ? ps[0] : 0);
                    if (t.IsText && ps.Count == 0 && (t.Name is "NVARCHAR" or "VARCHAR" or "CHAR" or "NCHAR")) return new SqlType(name, 30);
                    if (t.Name is "VARBINARY" or "BINARY" && ps.Count == 0) return new SqlType(name, 30);
                    return t;
                }
            case UserDataTypeReference u:
                return SqlType.Parse(u.Name.BaseIdentifier.Value) ?? new SqlType("TABLE") { TypeName = u.Name.BaseIdentifier.Value };
        }
        throw Unsupported(d);
    }

    /// <summary>The table a table expression of a FROM clause names: (alias, schema, table), for typing result columns.</summary>
    void Tables(TableReference t, List<(string alias, string schema, string table)> list)
    {
        switch (t)
        {
            case NamedTableReference n when SystemView(n.SchemaObject) == null:
                {
                    var (s, b) = n.SchemaObject.BaseIdentifier.Value.StartsWith('#') ? ("temp", n.SchemaObject.BaseIdentifier.Value) : (Schema(n.SchemaObject.DatabaseIdentifier), n.SchemaObject.BaseIdentifier.Value);
                    list.Add((n.Alias?.Value ?? b, s, b));
                    break;
                }
            case VariableTableReference v: list.Add((v.Alias?.Value ?? v.Variable.Name, "temp", TableVar(v.Variable.Name))); break;
            case JoinTableReference j: Tables(j.FirstTableReference, list); Tables(j.SecondTableReference, list); break;
            case JoinParenthesisTableReference p: Tables(p.Join, list); break;
        }
    }

    /// <summary>The SQL type of a select-list expression, where it can be told from the tree; null otherwise.</summary>
    SqlType Infer(ScalarExpression e, List<(string alias, string schema, string table)> scope)
    {
        switch (e)
        {
            case ColumnReferenceExpression c when c.MultiPartIdentifier != null:
                {
                    var ids = c.MultiPartIdentifier.Identifiers;
                    var col = ids[^1].Value;
                    foreach (var (alias, schema, table) in scope)
                        if (ids.Count == 1 || alias.Equals(ids[^2].Value, StringComparison.OrdinalIgnoreCase))
                        {
                            var t = Columns(schema, table)?.FirstOrDefault(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
                            if (t != null) return t.Type;
                        }
                    return null;
                }
            case CastCall cc: return TypeOf(cc.DataType);
            case ConvertCall cv: return TypeOf(cv.DataType);
            case ParenthesisExpression p: return Infer(p.Expression, scope);
            case IntegerLiteral: return new SqlType("INT");
            case NumericLiteral n: return new SqlType("DECIMAL", 0, 38, n.Value.Contains('.') ? n.Value.Length - n.Value.IndexOf('.') - 1 : 0);
            case StringLiteral: return new SqlType("NVARCHAR", 4000);
            case VariableReference v: return frame.Vars.TryGetValue(v.Name, out var x) ? x.Type : null;
            case ScalarSubquery sq when sq.QueryExpression is QuerySpecification qs:
                {
                    if (qs.ForClause != null) return new SqlType("NVARCHAR", -1);
                    if (qs.SelectElements.Count != 1 || qs.SelectElements[0] is not SelectScalarExpression s) return null;
                    var inner = new List<(string, string, string)>();
                    if (qs.FromClause != null) foreach (var t in qs.FromClause.TableReferences) Tables(t, inner);
                    return Infer(s.Expression, inner);
                }
            case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression, scope)).FirstOrDefault(t => t != null) ?? Infer(sc.ElseExpression, scope);
            case SimpleCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression, scope)).FirstOrDefault(t => t != null) ?? Infer(sc.ElseExpression, scope);
            case CoalesceExpression co: return Infer(co.Expressions[0], scope);
            case BinaryExpression b:
                {
                    SqlType l = Infer(b.FirstExpression, scope), r = Infer(b.SecondExpression, scope);
                    if (l == null || r == null) return null;
                    if (l.IsText || r.IsText) return l.IsText && r.IsText ? new SqlType("NVARCHAR", l.Length == -1 || r.Length == -1 ? -1 : Math.Min(4000, l.Length + r.Length)) : (l.IsText ? r : l);
                    if (l.Name is "FLOAT" or "REAL" || r.Name is "FLOAT" or "REAL") return new SqlType("FLOAT");
                    if (l.Wire == 0x6A || r.Wire == 0x6A)
                        return new SqlType("DECIMAL", 0, 38, b.BinaryExpressionType == BinaryExpressionType.Multiply ? Math.Min(l.Scale + r.Scale, 12) : b.BinaryExpressionType == BinaryExpressionType.Divide ? 6 : Math.Max(l.Wire == 0x6A ? l.Scale : 0, r.Wire == 0x6A ? r.Scale : 0));
                    if (l.IsDate) return l;
                    return l.Name == "BIGINT" || r.Name == "BIGINT" ? new SqlType("BIGINT") : new SqlType("INT");
                }
            case FunctionCall f:
                switch (f.FunctionName.Value.ToUpperInvariant())
                {
                    case "COUNT": case "LEN": case "CHARINDEX": case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY": case "ISNUMERIC": case "OBJECT_ID": case "DB_ID": case "DATALENGTH": case "ISDATE":
                        return new SqlType("INT");
                    case "ROW_NUMBER": case "RANK": case "DENSE_RANK": case "COUNT_BIG": return new SqlType("BIGINT");
                    case "GETDATE": return new SqlType("DATETIME");
                    case "NEWID": return new SqlType("UNIQUEIDENTIFIER");
                    case "SUM": case "MAX": case "MIN": case "ISNULL": case "ABS": case "ROUND": case "CEILING": case "FLOOR":
                        {
                            var t = f.Parameters.Count > 0 ? Infer(f.Parameters[0], scope) : null;
                            if (t != null && f.FunctionName.Value.Equals("SUM", StringComparison.OrdinalIgnoreCase))
                                return t.Wire == 0x6A ? new SqlType(t.Name == "DECIMAL" ? "DECIMAL" : t.Name, 0, 38, t.Scale) : t.Name is "INT" or "SMALLINT" or "TINYINT" or "BIT" ? new SqlType("INT") : t;
                            return t;
                        }
                    case "AVG":
                        {
                            var t = Infer(f.Parameters[0], scope);
                            return t == null ? null : t.Wire == 0x6A ? new SqlType("DECIMAL", 0, 38, 6) : t.Wire == 0x26 ? new SqlType("INT") : t;
                        }
                    case "DATEADD": return Infer(f.Parameters[2], scope) is { IsDate: true } dt ? dt : new SqlType("DATETIME");
                    case "SUBSTRING": case "REPLACE": case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "STUFF": case "DB_NAME": case "OBJECT_NAME": case "CONCAT": case "REPLICATE":
                    case "DATABASEPROPERTYEX": case "SERVERPROPERTY": case "ERROR_MESSAGE":
                        return new SqlType("NVARCHAR", 4000);
                }
                return null;
            case LeftFunctionCall or RightFunctionCall: return new SqlType("NVARCHAR", 4000);
            case GlobalVariableExpression g: return g.Name.Equals("@@VERSION", StringComparison.OrdinalIgnoreCase) ? new SqlType("NVARCHAR", 300) : new SqlType("INT");
        }
        return null;
    }

    /// <summary>The SQL types of a query's columns that the tree tells (null where it doesn't).</summary>
    List<SqlType> Hints(QueryExpression q)
    {
        while (q is QueryParenthesisExpression p) q = p.QueryExpression;
        if (q is BinaryQueryExpression b) return Hints(b.FirstQueryExpression);
        if (q is not QuerySpecification qs) return null;
        if (qs.ForClause is XmlForClause) return new List<SqlType> { new SqlType("NVARCHAR", -1) };
        var scope = new List<(string, string, string)>();
        if (qs.FromClause != null) foreach (var t in qs.FromClause.TableReferences) Tables(t, scope);
        var list = new List<SqlType>();
        foreach (var e in qs.SelectElements)
        {
            if (e is SelectScalarExpression s) list.Add(Infer(s.Expression, scope));
            else if (e is SelectSetVariable v) list.Add(Infer(v.Expression, scope));
            else return list.Count == 0 ? null : list; // '*': SQLite's declared types tell the rest
        }
        return list;
    }
}
