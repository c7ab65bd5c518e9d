// Stand-in for Microsoft SQL Server: SQL Server types, value conversions and the T-SQL functions SQLite lacks.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>A SQL Server type. In SQLite column declarations it is written NAME, NAME_LEN, NAME_P_S or NAME_MAX
/// (SQLite's declared-type name loses anything in parentheses).</summary>
class SqlType
{
    public readonly string Name;
    public readonly int Length;
    public readonly byte Precision, Scale;
    public string TypeName;
    public SqlType(string name, int length = 0, int precision = 0, int scale = 0)
    {
        Name = name.ToUpperInvariant();
        if (Name == "NUMERIC") Name = "DECIMAL";
        if (Name == "INTEGER") Name = "INT";
        Length = length; Precision = (byte)precision; Scale = (byte)scale;
        if (Name == "DECIMAL" && Precision == 0) Precision = 18;
        if (Name == "MONEY") { Precision = 19; Scale = 4; }
        if (IsText && length == 0) Length = Name.Contains("CHAR") ? 1 : -1;
    }

    public bool IsText => Name is "NVARCHAR" or "VARCHAR" or "NCHAR" or "CHAR";
    public bool IsMax => Length == -1;
    public bool IsDate => Name is "DATETIME" or "DATE";

    public static SqlType Parse(string decl)
    {
        if (string.IsNullOrEmpty(decl)) return null;
        var parts = decl.Replace('(', '_').Replace(',', '_').Replace(")", "").Replace(" ", "").Split('_', StringSplitOptions.RemoveEmptyEntries);
        var name = parts[0].ToUpperInvariant();
        if (!Known.Contains(name)) return null;
        int a = parts.Length > 1 ? (parts[1].Equals("MAX", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(parts[1])) : 0;
        int b = parts.Length > 2 ? int.Parse(parts[2]) : 0;
        return new SqlType(name, name is "DECIMAL" or "NUMERIC" ? 0 : a, name is "DECIMAL" or "NUMERIC" ? a : 0, b) ;
    }

    static readonly HashSet<string> Known = new(StringComparer.OrdinalIgnoreCase) {
        "INT", "INTEGER", "BIGINT", "SMALLINT", "TINYINT", "BIT", "DECIMAL", "NUMERIC", "MONEY", "FLOAT", "REAL",
        "DATETIME", "DATE", "NVARCHAR", "VARCHAR", "NCHAR", "CHAR", "UNIQUEIDENTIFIER", "VARBINARY" };

    /// <summary>The form written into SQLite column declarations.</summary>
    public string Decl => Name == "DECIMAL" ? $"DECIMAL_{Precision}_{Scale}"
        : IsText || Name == "VARBINARY" ? Name + "_" + (Length == -1 ? "MAX" : Length.ToString()) : Name;

    public int Wire => Name switch
    {
        "INT" or "BIGINT" or "SMALLINT" or "TINYINT" => 0x26,
        "BIT" => 0x68,
        "DECIMAL" or "MONEY" => 0x6A,
        "FLOAT" or "REAL" => 0x6D,
        "DATETIME" => 0x6F,
        "DATE" => 0x28,
        "UNIQUEIDENTIFIER" => 0x24,
        "VARBINARY" => 0xA5,
        _ => 0xE7,
    };
    public int IntSize => Name switch { "TINYINT" => 1, "SMALLINT" => 2, "INT" => 4, _ => 8 };
    public bool IsNumeric => Wire is 0x26 or 0x68 or 0x6A or 0x6D;
    public override string ToString() => Decl;
}

/// <summary>A result-set column.</summary>
class Column
{
    public string Name;
    public SqlType Type;
}

class ResultSet
{
    public List<Column> Columns = new();
    public List<object[]> Rows = new();
}

static class Values
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

    /// <summary>A .NET value (from TDS or C#) in the form SQLite stores.</summary>
    public static object ToSqlite(object v) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        byte or short or int or long or sbyte or ushort or uint => Convert.ToInt64(v),
        decimal d => d == decimal.Truncate(d) && Math.Abs(d) < long.MaxValue ? (object)(long)d : (double)d,
        float f => (double)f,
        DateTime t => t.ToString(DateFormat, Inv),
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v,
    };

    public static DateTime ParseDate(object v)
    {
        if (v is DateTime dt) return dt;
        if (v is long or double) return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v));
        var s = Convert.ToString(v, Inv).Trim();
        if (s.Length == 8 && s.All(char.IsDigit)) return DateTime.ParseExact(s, "yyyyMMdd", Inv);
        if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out dt)) return dt;
        throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
    }

    /// <summary>Converts a value (SQLite's or .NET's) to the .NET type of the SQL type; null for NULL.</summary>
    public static object Coerce(object v, SqlType t)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (t.Name)
            {
                case "INT": return Convert.ToInt32(Num(v));
                case "BIGINT": return Convert.ToInt64(Num(v));
                case "SMALLINT": return Convert.ToInt16(Num(v));
                case "TINYINT": return Convert.ToByte(Num(v));
                case "BIT": return v is string s0 ? (s0.Equals("true", StringComparison.OrdinalIgnoreCase) || (double.TryParse(s0, NumberStyles.Float, Inv, out var x) && x != 0)) : Convert.ToDouble(v, Inv) != 0;
                case "DECIMAL": case "MONEY":
                    return decimal.Round(v is double dd ? (decimal)dd : Convert.ToDecimal(v is string s1 ? decimal.Parse(s1.Trim(), NumberStyles.Float, Inv) : v, Inv), t.Name == "DECIMAL" ? t.Scale : 4, MidpointRounding.AwayFromZero);
                case "FLOAT": case "REAL": return v is string s2 ? double.Parse(s2, NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                case "DATETIME": case "DATE":
                    return t.Name == "DATE" ? ParseDate(v).Date : ParseDate(v);
                case "UNIQUEIDENTIFIER": return v is byte[] gb ? new Guid(gb) : v is Guid g ? g : Guid.Parse(Convert.ToString(v, Inv));
                case "VARBINARY":
                    // An integer becomes its eight bytes in little-endian order here, while SQL
                    // Server's CAST gives the value's big-endian bytes at the width of its type,
                    // e.g. 0x00000001 for int 1.
                    return v is byte[] b ? b : v is string s3 ? Encoding.Unicode.GetBytes(s3) : BitConverter.GetBytes(Convert.ToInt64(v));
                default:
                    var str = Text(v);
                    return t.Length > 0 && str.Length > t.Length ? str.Substring(0, t.Length) : str;
            }
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
        {
            throw new SqlError(245, "Conversion failed when converting the value '" + Text(v) + "' to data type " + t.Name.ToLowerInvariant() + ".");
        }
    }

    static object Num(object v)
    {
        if (v is string s)
        {
            s = s.Trim();
            if (s.Length == 0) return 0L;
            if (long.TryParse(s, NumberStyles.Integer, Inv, out var l)) return l;
            throw new FormatException();
        }
        if (v is double d) return Math.Truncate(d);
        if (v is decimal m) return decimal.Truncate(m);
        return v;
    }

    public static string Text(object v) => v switch
    {
        null => null,
        string s => s,
        double d => d.ToString("0.###############", Inv),
        DateTime t => t.ToString(DateFormat, Inv),
        byte[] b => Encoding.Unicode.GetString(b),
        bool b => b ? "1" : "0",
        _ => Convert.ToString(v, Inv),
    };

    /// <summary>T-SQL CAST/CONVERT, giving a value SQLite can store.</summary>
    public static object Cast(object v, string type, long style)
    {
        var t = SqlType.Parse(type);
        if (v == null || v is DBNull || t == null) return v is DBNull ? null : v;
        // Of the CONVERT styles, only 20 is applied, and only to strings that parse as dates; SQL
        // Server honours many other styles, which are ignored here.
        if (t.IsText && (style != 0 || v is string) && !(v is long or double))
        {
            if (style == 20 && v is string ds && ds.Length >= 8 && char.IsDigit(ds[0]) && DateTime.TryParse(ds, Inv, DateTimeStyles.None, out var dt))
                v = dt.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            var s = (string)v;
            return t.Length > 0 && s.Length > t.Length ? s.Substring(0, t.Length) : s;
        }
        var c = Coerce(v, t);
        if (t.IsText && c is string cs && v is double) return cs;
        return ToSqlite(c);
    }

    /// <summary>Normalises a value stored into a date column.</summary>
    public static object Date(object v, bool dateOnly)
    {
        if (v == null || v is DBNull) return null;
        if (v is string s && s.Length == 0) v = new DateTime(1900, 1, 1);
        var d = ParseDate(v);
        return dateOnly ? d.ToString("yyyy-MM-dd", Inv) : d.ToString(DateFormat, Inv);
    }

    static string Str(object v) => v == null || v is DBNull ? null : Text(v);
    static object N(object v) => v is DBNull ? null : v;

    /// <summary>T-SQL '+': concatenation when both sides are text, else arithmetic.</summary>
    public static object Add(object a, object b)
    {
        a = N(a); b = N(b);
        if (a == null || b == null) return null;
        if (a is string sa && b is string sb) return sa + sb;
        // A non-numeric string added to a number is concatenated here, whereas SQL Server converts
        // the string to the number's type and raises a conversion error.
        if (a is string s1 && !double.TryParse(s1, NumberStyles.Float, Inv, out _)) return s1 + Text(b);
        if (b is string s2 && !double.TryParse(s2, NumberStyles.Float, Inv, out _)) return Text(a) + s2;
        if (a is long la && b is long lb) return la + lb;
        // Operands where either side is a double or a numeric string are added as doubles, so '1'
        // + 2 gives 3.0 here rather than SQL Server's integer 3.
        if (a is long || a is double || a is string) return Convert.ToDouble(a, Inv) + Convert.ToDouble(b, Inv);
        return null;
    }

    public static void Register(SqliteConnection c)
    {
        c.CreateFunction("_add", (object a, object b) => Add(a, b), true);
        c.CreateFunction("_cast", (object v, string t, long style) => Cast(N(v), t, style), true);
        c.CreateFunction("_dt", (object v, long dateOnly) => Date(N(v), dateOnly != 0), true);
        // A negative length gives an empty string here, while SQL Server's RIGHT raises an
        // invalid-length error.
        c.CreateFunction("_right", (object s, long n) => Str(s) is string x ? x.Substring(x.Length - (int)Math.Clamp(n, 0, x.Length)) : null, true);
        c.CreateFunction("_objid", (string name) => (long)(Hash(name) & 0x3FFFFFFF) + 1000, true);
    }

    public static long Hash(string s)
    {
        uint h = 2166136261;
        foreach (var ch in s.ToLowerInvariant()) { h ^= ch; h *= 16777619; }
        return h;
    }
}
