// Stand-in for Microsoft SQL Server: the TDS 7.4 wire protocol (PRELOGIN, LOGIN7, SQLBatch, RPC,
// TransactionManager, Attention) as Mono's SqlClient speaks it, in plain TCP (no encryption).
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads a TDS request payload.</summary>
class TdsReader
{
    public readonly byte[] B;
    public int Pos;
    public TdsReader(byte[] b, int pos = 0) { B = b; Pos = pos; }
    public bool More => Pos < B.Length;
    public byte U8() => B[Pos++];
    public ushort U16() { var v = BitConverter.ToUInt16(B, Pos); Pos += 2; return v; }
    public int I32() { var v = BitConverter.ToInt32(B, Pos); Pos += 4; return v; }
    public uint U32() { var v = BitConverter.ToUInt32(B, Pos); Pos += 4; return v; }
    public long I64() { var v = BitConverter.ToInt64(B, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(B, Pos, r, 0, n); Pos += n; return r; }
    public string UStr(int chars) { var s = Encoding.Unicode.GetString(B, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => UStr(U8());

    /// <summary>TYPE_INFO of an RPC parameter or TVP column.</summary>
    public TdsType TypeInfo()
    {
        var t = new TdsType { Token = U8() };
        switch (t.Token)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: case 0x6A: case 0x6C:
                t.MaxLen = U8();
                if (t.Token == 0x6A || t.Token == 0x6C) { t.Precision = U8(); t.Scale = U8(); }
                break;
            case 0x28: break;
            case 0x2A: t.Scale = U8(); break;
            // The five collation bytes are skipped unread, so char and varchar values are always
            // decoded with the fixed code page set up in TdsType. SQL Server uses the collation
            // sent with each parameter instead.
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: t.MaxLen = U16(); Pos += 5; break;
            case 0xA5: case 0xAD: t.MaxLen = U16(); break;
            case 0xF3:
                BVarChar(); BVarChar(); t.TypeName = BVarChar();
                var n = U16();
                t.Columns = new List<TdsType>();
                if (n != 0xFFFF)
                    for (int i = 0; i < n; i++) { U32(); U16(); t.Columns.Add(TypeInfo()); BVarChar(); }
                for (byte tok; (tok = U8()) != 0;)
                    if (tok == 0x10) Pos += U16() * 2; else if (tok == 0x11) { var m = U16(); Pos += m * 3; }
                break;
            // Any type token not listed here ends the request with error 8016. SQL Server also
            // accepts other parameter types, such as time and datetimeoffset.
            default: throw new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Type 0x" + t.Token.ToString("X2") + " is not supported.");
        }
        return t;
    }

    byte[] Plp()
    {
        var total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int len; (len = I32()) != 0;) { ms.Write(B, Pos, len); Pos += len; }
        return ms.ToArray();
    }

    /// <summary>A value in the given TYPE_INFO, as a .NET value (null for NULL); a TVP gives its rows.</summary>
    public object Value(TdsType t)
    {
        switch (t.Token)
        {
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                byte[] b;
                if (t.MaxLen == 0xFFFF) b = Plp();
                else { int n = U16(); b = n == 0xFFFF ? null : Bytes(n); }
                if (b == null) return null;
                if (t.Token == 0xA5 || t.Token == 0xAD) return b;
                return t.Token == 0xE7 || t.Token == 0xEF ? Encoding.Unicode.GetString(b) : TdsType.Ansi.GetString(b);
            case 0xF3:
                {
                    var rows = new List<object[]>();
                    while (U8() == 0x01)
                    {
                        var r = new object[t.Columns.Count];
                        for (int i = 0; i < r.Length; i++) r[i] = Value(t.Columns[i]);
                        rows.Add(r);
                    }
                    return rows;
                }
        }
        int len = U8();
        if (len == 0) return null;
        int start = Pos;
        Pos += len;
        switch (t.Token)
        {
            case 0x26: return len == 1 ? B[start] : len == 2 ? BitConverter.ToInt16(B, start) : len == 4 ? BitConverter.ToInt32(B, start) : BitConverter.ToInt64(B, start);
            case 0x68: return B[start] != 0;
            case 0x6D: return len == 4 ? (double)BitConverter.ToSingle(B, start) : BitConverter.ToDouble(B, start);
            case 0x6E:
                return len == 4 ? BitConverter.ToInt32(B, start) / 10000m
                    : ((long)BitConverter.ToInt32(B, start) << 32 | BitConverter.ToUInt32(B, start + 4)) / 10000m;
            case 0x6F:
                if (len == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(B, start)).AddMinutes(BitConverter.ToUInt16(B, start + 2));
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(B, start)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(B, start + 4) * 10 / 3.0));
            case 0x24: return new Guid(new ReadOnlySpan<byte>(B, start, 16));
            case 0x6A: case 0x6C:
                {
                    var mag = new byte[16];
                    Array.Copy(B, start + 1, mag, 0, len - 1);
                    var v = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), B[start] == 0, t.Scale);
                    return v;
                }
            case 0x28: return Date3(start);
            case 0x2A:
                {
                    int tlen = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
                    long ticks = 0;
                    for (int i = tlen - 1; i >= 0; i--) ticks = ticks << 8 | B[start + i];
                    for (int i = t.Scale; i < 7; i++) ticks *= 10;
                    return Date3(start + tlen).AddTicks(ticks);
                }
        }
        throw new SqlError(8016, "Unsupported parameter type.");
    }

    DateTime Date3(int p) => new DateTime(1, 1, 1).AddDays(B[p] | B[p + 1] << 8 | B[p + 2] << 16);
}

/// <summary>A TDS type as a parameter arrives in it (kept to send OUTPUT values back the same way).</summary>
class TdsType
{
    public static readonly Encoding Ansi;
    static TdsType()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Ansi = Encoding.GetEncoding(936);
    }
    public byte Token, Precision, Scale;
    public int MaxLen;
    public string TypeName;
    public List<TdsType> Columns;

    /// <summary>The SQL type this TDS type declares.</summary>
    public SqlType ToSqlType()
    {
        switch (Token)
        {
            case 0x26: return new SqlType(MaxLen == 1 ? "TINYINT" : MaxLen == 2 ? "SMALLINT" : MaxLen == 4 ? "INT" : "BIGINT");
            case 0x68: return new SqlType("BIT");
            case 0x6D: return new SqlType(MaxLen == 4 ? "REAL" : "FLOAT");
            case 0x6E: return new SqlType("MONEY");
            case 0x6F: return new SqlType("DATETIME");
            case 0x24: return new SqlType("UNIQUEIDENTIFIER");
            case 0x6A: case 0x6C: return new SqlType("DECIMAL", 0, Precision, Scale);
            case 0x28: return new SqlType("DATE");
            // A datetime2 parameter is treated as DATETIME, which drops its scale. SQL Server
            // keeps it as datetime2.
            case 0x2A: return new SqlType("DATETIME");
            case 0xA5: case 0xAD: return new SqlType("VARBINARY", MaxLen == 0xFFFF ? -1 : MaxLen);
            case 0xE7: case 0xEF: return new SqlType("NVARCHAR", MaxLen == 0xFFFF ? -1 : MaxLen / 2);
            case 0xF3: return new SqlType("TABLE") { TypeName = TypeName };
            default: return new SqlType("VARCHAR", MaxLen == 0xFFFF ? -1 : MaxLen);
        }
    }
}

/// <summary>Builds the token stream of a reply.</summary>
class TdsWriter
{
    public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 }; // Chinese_PRC_CI_AS
    public readonly MemoryStream S = new();
    public void U8(int v) => S.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) => S.Write(BitConverter.GetBytes(v));
    public void I64(long v) => S.Write(BitConverter.GetBytes(v));
    public void Bytes(byte[] b) => S.Write(b);
    public void BVarChar(string s) { s ??= ""; U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void Done(int token, int status, long? count)
    {
        U8(token); U16(status | (count.HasValue ? 0x10 : 0)); U16(0); I64(count ?? 0);
    }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        var t = new TdsWriter(); t.U8(type); t.BVarChar(newValue); t.BVarChar(oldValue);
        U8(0xE3); U16((int)t.S.Length); Bytes(t.S.ToArray());
    }

    public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
    {
        U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(type);
        U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
    }

    public void Message(bool error, int number, int cls, string text)
    {
        var t = new TdsWriter();
        // The server name in every message is fixed, and the state and line number are always 1.
        // SQL Server reports its own server name and the line that raised the message.
        t.I32(number); t.U8(1); t.U8(cls); t.UsVarChar(text); t.BVarChar("STANDIN"); t.BVarChar(""); t.I32(1);
        U8(error ? 0xAA : 0xAB); U16((int)t.S.Length); Bytes(t.S.ToArray());
    }

    /// <summary>TYPE_INFO for a result column of the given SQL type.</summary>
    public void TypeInfo(SqlType t)
    {
        switch (t.Wire)
        {
            case 0x26: U8(0x26); U8(t.IntSize); break;
            case 0x68: U8(0x68); U8(1); break;
            case 0x6A: U8(0x6A); U8(17); U8(t.Precision == 0 ? 38 : t.Precision); U8(t.Scale); break;
            case 0x6D: U8(0x6D); U8(t.Name == "REAL" ? 4 : 8); break;
            case 0x6F: U8(0x6F); U8(8); break;
            case 0x28: U8(0x28); break;
            case 0x24: U8(0x24); U8(16); break;
            // A varbinary column that is not max is always declared with length 8000. SQL Server
            // sends the column's declared length.
            case 0xA5: U8(0xA5); U16(t.IsMax ? 0xFFFF : 8000); break;
            default: U8(0xE7); U16(t.IsMax ? 0xFFFF : Math.Clamp(t.Length, 1, 4000) * 2); Bytes(Collation); break;
        }
    }

    public void ColMetadata(IList<Column> cols)
    {
        U8(0x81); U16(cols.Count);
        foreach (var c in cols) { I32(0); U16(0x09); TypeInfo(c.Type); BVarChar(c.Name); }
    }

    /// <summary>A value (already coerced to the column's .NET type) in the column's wire form.</summary>
    public void Value(SqlType t, object v)
    {
        switch (t.Wire)
        {
            case 0x26:
                if (v == null) { U8(0); break; }
                U8(t.IntSize);
                var l = Convert.ToInt64(v);
                for (int i = 0; i < t.IntSize; i++) U8((int)(l >> (8 * i)));
                break;
            case 0x68: if (v == null) U8(0); else { U8(1); U8((bool)v ? 1 : 0); } break;
            case 0x6A:
                {
                    if (v == null) { U8(0); break; }
                    var d = decimal.Round((decimal)v, t.Scale);
                    var bits = decimal.GetBits(d);
                    int sc = (bits[3] >> 16) & 0xFF;
                    var m = new System.Numerics.BigInteger(new decimal(bits[0], bits[1], bits[2], false, 0));
                    for (int i = sc; i < t.Scale; i++) m *= 10;
                    U8(17); U8(d < 0 ? 0 : 1);
                    var mb = m.ToByteArray();
                    for (int i = 0; i < 16; i++) U8(i < mb.Length ? mb[i] : 0);
                    break;
                }
            case 0x6D:
                if (v == null) { U8(0); break; }
                if (t.Name == "REAL") { U8(4); Bytes(BitConverter.GetBytes((float)Convert.ToDouble(v))); }
                else { U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
                break;
            case 0x6F:
                {
                    if (v == null) { U8(0); break; }
                    var d = (DateTime)v; var day = d.Date;
                    U8(8); I32((int)(day - new DateTime(1900, 1, 1)).TotalDays);
                    I32((int)Math.Round((d - day).TotalMilliseconds * 0.3));
                    break;
                }
            case 0x28:
                {
                    if (v == null) { U8(0); break; }
                    int days = (int)(((DateTime)v).Date - DateTime.MinValue).TotalDays;
                    U8(3); U8(days); U8(days >> 8); U8(days >> 16);
                    break;
                }
            case 0x24: if (v == null) U8(0); else { U8(16); Bytes(((Guid)v).ToByteArray()); } break;
            default:
                {
                    byte[] b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    if (t.IsMax)
                    {
                        if (b == null) { I64(-1); break; }
                        I64(b.Length);
                        if (b.Length > 0) { I32(b.Length); Bytes(b); }
                        I32(0);
                    }
                    else if (b == null) U16(0xFFFF);
                    else { U16(b.Length); Bytes(b); }
                    break;
                }
        }
    }

    public void Rows(ResultSet rs)
    {
        ColMetadata(rs.Columns);
        foreach (var r in rs.Rows)
        {
            U8(0xD1);
            for (int i = 0; i < r.Length; i++) Value(rs.Columns[i].Type, r[i]);
        }
    }

    /// <summary>An OUTPUT parameter's value in the TDS type it came in.</summary>
    public void ReturnValue(int ordinal, string name, TdsType t, object v)
    {
        U8(0xAC); U16(ordinal); BVarChar(name); U8(1); I32(0); U16(0x09);
        var st = t.ToSqlType();
        // Every non-Unicode or nvarchar OUTPUT parameter that is not max is sent back as
        // nvarchar(4000). SQL Server returns it in the type and length it was declared with.
        if (t.Token == 0xA7 || t.Token == 0xAF || t.Token == 0xEF) st = new SqlType("NVARCHAR", t.MaxLen == 0xFFFF ? -1 : 4000);
        TypeInfo(st);
        Value(st, Values.Coerce(v, st));
    }
}

/// <summary>One client connection.</summary>
class TdsSession
{
    readonly Server server;
    readonly TcpClient client;
    readonly NetworkStream stream;
    int packetSize = 4096;
    Session session;

    public TdsSession(Server server, TcpClient client) { this.server = server; this.client = client; stream = client.GetStream(); }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, payload) = ReadMessage();
                if (type < 0) break;
                var w = new TdsWriter();
                try
                {
                    if ((status & 0x18) != 0) session?.Reset();
                    switch (type)
                    {
                        case 0x12: Prelogin(w); break;
                        case 0x10: if (!Login(payload, w)) { Send(w); return; } break;
                        case 0x01: Batch(payload, w); break;
                        case 0x03: Rpc(payload, w); break;
                        case 0x0E: TransactionManager(payload, w); break;
                        case 0x06: w.Done(0xFD, 0x20, null); break;
                        default: return;
                    }
                }
                catch (SqlError e)
                {
                    w.Message(true, e.Number, e.Class, e.Message);
                    w.Done(type == 0x03 ? 0xFE : 0xFD, 0x02, null);
                }
                Send(w);
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            session?.Dispose();
            client.Close();
        }
    }

    (int, int, byte[]) ReadMessage()
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        int type = -1, status0 = 0;
        while (true)
        {
            if (!ReadFull(h, 8)) return (-1, 0, null);
            if (type < 0) { type = h[0]; status0 = h[1]; }
            int len = h[2] << 8 | h[3];
            var body = new byte[len - 8];
            if (!ReadFull(body, body.Length)) return (-1, 0, null);
            ms.Write(body);
            if ((h[1] & 1) != 0) return (type, status0, ms.ToArray());
        }
    }

    bool ReadFull(byte[] b, int n)
    {
        for (int off = 0; off < n;)
        {
            int r = stream.Read(b, off, n - off);
            if (r <= 0) return false;
            off += r;
        }
        return true;
    }

    void Send(TdsWriter w)
    {
        var data = w.S.ToArray();
        int max = packetSize - 8, off = 0, id = 1;
        var ms = new MemoryStream();
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            ms.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, (byte)id++, 0 });
            ms.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        stream.Write(ms.ToArray());
    }

    void Prelogin(TdsWriter w)
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
        byte[][] opts = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.U8(i); w.U8(off >> 8); w.U8(off); w.U8(0); w.U8(opts[i].Length);
            off += opts[i].Length;
        }
        w.U8(0xFF);
        foreach (var o in opts) w.Bytes(o);
    }

    bool Login(byte[] p, TdsWriter w)
    {
        var r = new TdsReader(p);
        packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
        string Field(int at)
        {
            int off = BitConverter.ToUInt16(p, at), len = BitConverter.ToUInt16(p, at + 2);
            return Encoding.Unicode.GetString(p, off, len * 2);
        }
        string user = Field(40), db = Field(68);
        var pw = new byte[BitConverter.ToUInt16(p, 46) * 2];
        Array.Copy(p, BitConverter.ToUInt16(p, 44), pw, 0, pw.Length);
        for (int i = 0; i < pw.Length; i++) { int b = pw[i] ^ 0xA5; pw[i] = (byte)((b << 4 | b >> 4) & 0xFF); }
        var password = Encoding.Unicode.GetString(pw);
        // Only the password is checked, so any user name is accepted. SQL Server authenticates the
        // login name together with its password.
        if (Program.Password != null && password != Program.Password)
        {
            w.Message(true, 18456, 14, "Login failed for user '" + user + "'.");
            w.Done(0xFD, 0x02, null);
            return false;
        }
        // An empty database name falls back to master. SQL Server uses the login's default
        // database instead.
        if (string.IsNullOrEmpty(db)) db = "master";
        try
        {
            session = new Session(server, db);
        }
        catch (SqlError e)
        {
            w.Message(true, e.Number, e.Class, e.Message);
            w.Done(0xFD, 0x02, null);
            return false;
        }
        w.EnvChange(1, session.Database, "master");
        w.EnvChangeBytes(7, TdsWriter.Collation, Array.Empty<byte>());
        w.Message(false, 5701, 0, "Changed database context to '" + session.Database + "'.");
        w.U8(0xAD);
        var t = new TdsWriter();
        // The login acknowledgement always carries the same program name and version. SQL Server
        // reports its own build.
        t.U8(1); t.Bytes(new byte[] { 0x74, 0, 0, 4 }); t.BVarChar("Microsoft SQL Server"); t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        w.U16((int)t.S.Length); w.Bytes(t.S.ToArray());
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(0xFD, 0, null);
        return true;
    }

    static void SkipHeaders(TdsReader r)
    {
        int total = BitConverter.ToInt32(r.B, r.Pos);
        r.Pos += total;
    }

    void Batch(byte[] p, TdsWriter w)
    {
        var r = new TdsReader(p);
        SkipHeaders(r);
        var sql = r.UStr((p.Length - r.Pos) / 2);
        session.RunBatch(sql, w);
    }

    void Rpc(byte[] p, TdsWriter w)
    {
        var r = new TdsReader(p);
        SkipHeaders(r);
        while (r.More)
        {
            int n = r.U16();
            // Of the well-known procedure IDs, only one is recognised, and any other ID runs as
            // "sp_unknown". SQL Server also accepts the other IDs, such as sp_prepexec.
            string name = n == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unknown") : r.UStr(n);
            r.U16();
            var ps = new List<RpcParam>();
            while (r.More && r.B[r.Pos] != 0x80 && r.B[r.Pos] != 0xFF)
            {
                var prm = new RpcParam { Name = r.BVarChar(), Status = r.U8() };
                prm.Type = r.TypeInfo();
                prm.Value = r.Value(prm.Type);
                ps.Add(prm);
            }
            session.RunRpc(name, ps, w);
            if (r.More) r.Pos++;
        }
    }

    void TransactionManager(byte[] p, TdsWriter w)
    {
        var r = new TdsReader(p);
        SkipHeaders(r);
        int req = r.U16();
        switch (req)
        {
            // The isolation level and transaction name of a begin request are never read. SQL
            // Server applies the requested isolation level.
            case 5: session.BeginTran(w); break;
            case 7: case 8:
                {
                    r.BVarChar();
                    int flags = r.U8();
                    if (req == 7) session.CommitTran(w); else session.RollbackTran(w);
                    if ((flags & 1) != 0) session.BeginTran(w);
                    break;
                }
            // Any other request type, including save transaction, is rejected with the
            // distributed-transaction error. SQL Server supports save transaction through this
            // message.
            default: throw new SqlError(8523, "Distributed transactions are not supported.");
        }
        w.Done(0xFD, 0, null);
    }
}

class RpcParam
{
    public string Name;
    public byte Status;
    public TdsType Type;
    public object Value;
    public bool Output => (Status & 1) != 0;
}

class SqlError : Exception
{
    public readonly int Number, Class;
    public SqlError(int number, string message, int cls = 16) : base(message) { Number = number; Class = cls; }
}
