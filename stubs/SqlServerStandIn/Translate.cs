// Stand-in for Microsoft SQL Server: turns T-SQL (ScriptDom's tree) into SQLite SQL. Variables become bound
// parameters; what SQLite lacks (TOP, ISNULL, '+' on strings, CONVERT style 20, FOR XML PATH(''), UPDATE … FROM,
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
        return Attach(db.Value);
    }

    string Table(SchemaObjectName n)
    {
        var s = Schema(n.DatabaseIdentifier);
        return (s == null ? "" : Q(s) + ".") + Q(n.BaseIdentifier.Value);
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
                    return p.OrderByClause == null ? inner : "SELECT * FROM (" + inner + ")" + OrderBy(p.OrderByClause);
                }
            case BinaryQueryExpression b when b.BinaryQueryExpressionType == BinaryQueryExpressionType.Union:
                {
                    string Side(QueryExpression s) => s is QuerySpecification x && x.TopRowFilter == null && x.OrderByClause == null
                        ? Query(x, wrap) : "SELECT * FROM (" + Query(s is QueryParenthesisExpression pp ? pp.QueryExpression : s, wrap) + ")";
                    return Side(b.FirstQueryExpression) + (b.All ? " UNION ALL " : " UNION ") + Side(b.SecondQueryExpression) + OrderBy(b.OrderByClause);
                }
        }
        throw Unsupported(q);
    }

    string OrderBy(OrderByClause o) => o == null ? "" : " ORDER BY " + string.Join(", ", o.OrderByElements.Select(e => Expr(e.Expression) + (e.SortOrder == SortOrder.Descending ? " DESC" : "")));

    /// <summary>
    /// TOP ... PERCENT is rejected here, though SQL Server accepts it; only a row-count TOP is
    /// turned into LIMIT.
    /// </summary>
    string Top(TopRowFilter top) => top == null ? "" : top.Percent ? throw Unsupported(top) : " LIMIT " + Expr(top.Expression);

    string Spec(QuerySpecification qs, Func<int, string, string> wrap)
    {
        var sb = new StringBuilder("SELECT ");
        if (qs.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        var tail = new StringBuilder();
        if (qs.FromClause != null) tail.Append(" FROM ").Append(string.Join(", ", qs.FromClause.TableReferences.Select(From)));
        if (qs.WhereClause != null) tail.Append(" WHERE ").Append(Bool(qs.WhereClause.SearchCondition));
        if (qs.GroupByClause != null) tail.Append(" GROUP BY ").Append(string.Join(", ", qs.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification e ? Expr(e.Expression) : throw Unsupported(g))));
        if (qs.ForClause is XmlForClause xml)
        {
            // FOR XML PATH('') over unnamed columns: the rows' text run together.
            if (xml.Options.FirstOrDefault(o => o.OptionKind == XmlForClauseOptions.Path)?.Value?.Value != "") throw Unsupported(xml);
            // The row values are joined as raw text, while SQL Server's FOR XML PATH('') escapes
            // characters such as & and < as XML entities; any PATH name other than the empty one
            // is rejected here.
            var piece = string.Join(" || ", qs.SelectElements.Select(e => e is SelectScalarExpression { ColumnName: null } s ? "ifnull(" + Expr(s.Expression) + ", '')" : throw Unsupported(e)));
            return "SELECT group_concat(__x, '') FROM (SELECT " + piece + " AS __x" + tail + OrderBy(qs.OrderByClause) + Top(qs.TopRowFilter) + ")";
        }
        else if (qs.ForClause != null) throw Unsupported(qs.ForClause);
        sb.Append(string.Join(", ", qs.SelectElements.Select((e, i) => Element(e, i, wrap))));
        return sb.Append(tail).Append(OrderBy(qs.OrderByClause)).Append(Top(qs.TopRowFilter)).ToString();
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
                    // Only inner and left outer joins are translated; RIGHT and FULL outer joins,
                    // which SQL Server accepts, raise an error here.
                    var kind = j.QualifiedJoinType switch { QualifiedJoinType.LeftOuter => " LEFT JOIN ", QualifiedJoinType.Inner => " JOIN ", _ => throw Unsupported(j) };
                    return From(j.FirstTableReference) + kind + From(j.SecondTableReference) + " ON " + Bool(j.SearchCondition);
                }
            case JoinParenthesisTableReference p: return "(" + From(p.Join) + ")";
            case QueryDerivedTable d when d.Columns.Count == 0:
                return "(" + Query(d.QueryExpression) + ") AS " + Q(d.Alias?.Value ?? "__d");
            case VariableTableReference vt:
                return "temp." + Q(TableVar(vt.Variable.Name)) + " AS " + Q(vt.Alias?.Value ?? vt.Variable.Name);
        }
        throw Unsupported(t);
    }

    string TableVar(string name) => Variable(name).Table ?? throw new SqlError(1087, "Must declare the table variable \"" + name + "\".", 15);

    /// <summary>sys.databases.</summary>
    string SystemView(SchemaObjectName n)
    {
        if (!(n.SchemaIdentifier?.Value.Equals("sys", StringComparison.OrdinalIgnoreCase) == true && n.BaseIdentifier.Value.Equals("databases", StringComparison.OrdinalIgnoreCase))) return null;
        // This sys.databases has only name and create_date columns, far fewer than SQL Server's
        // view.
        return string.Join(" UNION ALL ", server.All.Select(d => "SELECT " + Lit(d.Name) + " AS name, " + Lit(d.Created.ToString(Values.DateFormat)) + " AS create_date"));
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
            case StringLiteral s: return Lit(s.Value);
            case NullLiteral: return "NULL";
            case VariableReference v:
                {
                    var x = Variable(v.Name);
                    if (x.Table != null) throw new SqlError(137, "Must declare the scalar variable \"" + v.Name + "\".", 15);
                    return P(x.Value);
                }
            case GlobalVariableExpression g when g.Name.Equals("@@VERSION", StringComparison.OrdinalIgnoreCase): return Lit(Version);
            case ParenthesisExpression p: return "(" + Expr(p.Expression) + ")";
            case UnaryExpression u when u.UnaryExpressionType == UnaryExpressionType.Negative: return "-" + Expr(u.Expression);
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
                    }
                    break;
                }
            case ScalarSubquery sq: return "(" + Query(sq.QueryExpression) + ")";
            case CastCall cc: return "_cast(" + Expr(cc.Parameter) + ", " + Lit(TypeOf(cc.DataType).Decl) + ", 0)";
            case ConvertCall cv: return "_cast(" + Expr(cv.Parameter) + ", " + Lit(TypeOf(cv.DataType).Decl) + ", " + (cv.Style == null ? "0" : Expr(cv.Style)) + ")";
            case SearchedCaseExpression sc:
                return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
            case SimpleCaseExpression sc:
                return "CASE " + Expr(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
                    + (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
            case RightFunctionCall rf: return "_right(" + Expr(rf.Parameters[0]) + ", " + Expr(rf.Parameters[1]) + ")";
            case FunctionCall f: return Function(f);
        }
        throw Unsupported(e);
    }

    string Function(FunctionCall f)
    {
        var name = f.FunctionName.Value.ToUpperInvariant();
        var a = f.Parameters;
        string A(int i) => i < a.Count ? Expr(a[i]) : "NULL";
        // The name and property arguments of OBJECT_ID, OBJECTPROPERTY and DATABASEPROPERTYEX must
        // be string literals here, while SQL Server accepts any expression, such as a variable.
        string StrArg(int i) => a[i] is StringLiteral s ? s.Value : throw new SqlError(8114, name + " needs a literal argument in the stand-in.");
        if (f.CallTarget != null) throw Unsupported(f);
        if (f.OverClause != null)
        {
            // Window functions with PARTITION BY are rejected here, though SQL Server supports
            // them.
            if (f.OverClause.Partitions.Count > 0) throw Unsupported(f.OverClause);
            return name.ToLowerInvariant() + "(" + string.Join(", ", a.Select(Expr)) + ") OVER (" + OrderBy(f.OverClause.OrderByClause) + ")";
        }
        // Aggregates over DISTINCT, such as COUNT(DISTINCT x), are rejected here, though SQL
        // Server accepts them.
        if (f.UniqueRowFilter == UniqueRowFilter.Distinct) throw Unsupported(f);
        switch (name)
        {
            case "ISNULL": return "ifnull(" + A(0) + ", " + A(1) + ")";
            case "COUNT": return "count(" + (a.Count == 0 ? "*" : A(0)) + ")";
            case "SUM": case "MAX": case "MIN": return name.ToLowerInvariant() + "(" + A(0) + ")";
            case "REPLACE": return "replace(" + string.Join(", ", a.Select(Expr)) + ")";
            case "OBJECT_ID": return ObjectId(StrArg(0), a.Count > 1 ? StrArg(1) : null);
            case "OBJECTPROPERTY":
                // Only the IsUserTable property is answered; SQL Server's OBJECTPROPERTY knows
                // many more.
                if (!StrArg(1).Equals("IsUserTable", StringComparison.OrdinalIgnoreCase)) throw new SqlError(8114, "OBJECTPROPERTY '" + StrArg(1) + "' is not supported by the stand-in.");
                return "(CASE WHEN " + A(0) + " IN (SELECT id FROM sysobjects WHERE xtype = 'U') THEN 1 ELSE 0 END)";
            case "DATABASEPROPERTYEX":
                {
                    var d = server.Find(StrArg(0));
                    // Only the Status property is answered, and only as ONLINE or OFFLINE; every
                    // other property yields NULL here, unlike SQL Server.
                    if (d == null || !StrArg(1).Equals("status", StringComparison.OrdinalIgnoreCase)) return "NULL";
                    return d.Offline ? "'OFFLINE'" : "'ONLINE'";
                }
        }
        throw new SqlError(195, "'" + f.FunctionName.Value + "' is not a recognized built-in function name.", 15);
    }

    /// <summary>OBJECT_ID('[db.][dbo.]name'[, type]) worked out now: the id, or NULL.</summary>
    string ObjectId(string name, string type)
    {
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToArray();
        string db = parts.Length >= 3 ? parts[^3] : null, obj = parts[^1];
        if (db != null && server.Find(db) == null) return "NULL";
        var pre = db == null || db.Equals(Database, StringComparison.OrdinalIgnoreCase) ? "" : Q(Attach(db)) + ".";
        var x = Scalar("SELECT count(*) FROM " + pre + "sysobjects WHERE name = " + Lit(obj) + (type != null ? " AND xtype = " + Lit(type.Trim().ToUpperInvariant()) : ""));
        // The id is a hash of the bare name, not the catalog-assigned object_id that SQL Server
        // returns, so objects with the same name in different databases get the same id.
        return Convert.ToInt64(x) > 0 ? (Values.Hash(obj) & 0x3FFFFFFF) + 1000 + "" : "NULL";
    }

    /// <summary>'[db].[dbo].[name]' as (SQLite schema or null, name).</summary>
    (string, string) SplitName(string name)
    {
        var parts = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToArray();
        var db = parts.Length >= 3 ? parts[^3] : null;
        return (db == null || db.Equals(Database, StringComparison.OrdinalIgnoreCase) ? null : Attach(db), parts[^1]);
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
                return Expr(l.FirstExpression) + (l.NotDefined ? " NOT LIKE " : " LIKE ") + Expr(l.SecondExpression);
            case ExistsPredicate e: return "EXISTS (" + Query(e.Subquery.QueryExpression) + ")";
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
                    // A char type with no length gets 30 wherever it appears; SQL Server uses 30
                    // only inside CAST and CONVERT and 1 in declarations.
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
                    var b = n.SchemaObject.BaseIdentifier.Value;
                    list.Add((n.Alias?.Value ?? b, Schema(n.SchemaObject.DatabaseIdentifier), b));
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
                    case "COUNT": case "OBJECT_ID": return new SqlType("INT");
                    case "ROW_NUMBER": return new SqlType("BIGINT");
                    case "SUM": case "MAX": case "MIN": case "ISNULL":
                        {
                            var t = f.Parameters.Count > 0 ? Infer(f.Parameters[0], scope) : null;
                            if (t != null && f.FunctionName.Value.Equals("SUM", StringComparison.OrdinalIgnoreCase))
                                return t.Wire == 0x6A ? new SqlType(t.Name == "DECIMAL" ? "DECIMAL" : t.Name, 0, 38, t.Scale) : t.Name is "INT" or "SMALLINT" or "TINYINT" or "BIT" ? new SqlType("INT") : t;
                            return t;
                        }
                    case "REPLACE": case "DATABASEPROPERTYEX": return new SqlType("NVARCHAR", 4000);
                }
                return null;
            case RightFunctionCall: return new SqlType("NVARCHAR", 4000);
            case GlobalVariableExpression: return new SqlType("NVARCHAR", 300);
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
