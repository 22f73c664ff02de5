// Stand-in for Microsoft SQL Server: the TDS 7.4 protocol (MS-TDS) that SqlClient speaks.
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServer;

/// <summary>A TDS TYPE_INFO: the type of a column or parameter on the wire.</summary>
sealed class TI
{
    public byte Type; public int Len; public byte Prec, Scale;
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, MoneyN = 0x6E, DateTimeN = 0x6F, Guid = 0x24, DecN = 0x6A, NumN = 0x6C,
        DateN = 0x28, DateTime2N = 0x2A, NVarChar = 0xE7, NChar = 0xEF, VarChar = 0xA7, Char = 0xAF, VarBin = 0xA5, Bin = 0xAD;
    static readonly DateTime Y1900 = new(1900, 1, 1);

    bool IsChar => Type is NVarChar or NChar or VarChar or Char;
    bool Unicode => Type is NVarChar or NChar;
    bool Plp => Len == 0xFFFF && Type is NVarChar or VarChar or VarBin;

    static int DecLen(int p) => p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17;

    /// <summary>The wire type for a T-SQL type name; a string column widens to fit its longest value.</summary>
    public static TI From(string t, int longest = 0)
    {
        var p = t.ToLowerInvariant().Split('(', ',', ')');
        string b = p[0].Trim();
        int.TryParse(p.ElementAtOrDefault(1), out int n);
        int.TryParse(p.ElementAtOrDefault(2), out int s);
        switch (b)
        {
            case "int": return new TI { Type = IntN, Len = 4 };
            case "bigint": return new TI { Type = IntN, Len = 8 };
            case "smallint": return new TI { Type = IntN, Len = 2 };
            case "tinyint": return new TI { Type = IntN, Len = 1 };
            case "bit": return new TI { Type = BitN, Len = 1 };
            case "float": return new TI { Type = FltN, Len = 8 };
            case "real": return new TI { Type = FltN, Len = 4 };
            case "money": return new TI { Type = MoneyN, Len = 8 };
            case "decimal": case "numeric":
                if (n == 0) n = 18;
                return new TI { Type = DecN, Prec = (byte)n, Scale = (byte)s, Len = DecLen(n) };
            case "datetime": return new TI { Type = DateTimeN, Len = 8 };
            case "datetime2": return new TI { Type = DateTime2N, Scale = 7 };
            case "date": return new TI { Type = DateN };
            case "uniqueidentifier": return new TI { Type = Guid, Len = 16 };
            // Every binary type is described as varbinary(max) and sent in PLP chunks, whatever
            // length was declared, while SQL Server reports the declared binary or varbinary type
            // and length.
            case "varbinary": case "binary": case "image": return new TI { Type = VarBin, Len = 0xFFFF };
        }
        bool max = p.ElementAtOrDefault(1) == "max" || b.Contains("text") || longest > 4000 || !Dialect.IsString(b) && longest > 4000;
        if (n == 0 || n < longest) n = Math.Max(longest, 1);
        // Every other type name, varchar and char included, becomes nvarchar sized to the larger
        // of the declared length and the longest value, while SQL Server reports the declared type
        // and length; text names, max or a value over 4000 characters give nvarchar(max).
        return new TI { Type = NVarChar, Len = max ? 0xFFFF : Math.Min(n, 4000) * 2 };
    }

    /// <summary>The T-SQL name of a parameter's type, to declare it as a variable.</summary>
    public string Name => Type switch
    {
        IntN => Len switch { 1 => "tinyint", 2 => "smallint", 4 => "int", _ => "bigint" },
        BitN => "bit", FltN => Len == 4 ? "real" : "float", MoneyN => "money", DateTimeN => "datetime",
        DateTime2N => "datetime2", DateN => "date", Guid => "uniqueidentifier",
        DecN or NumN => $"decimal({Prec},{Scale})",
        NVarChar or NChar => (Type == NChar ? "nchar" : "nvarchar") + (Plp ? "(max)" : $"({Len / 2})"),
        VarChar or Char => (Type == Char ? "char" : "varchar") + (Plp ? "(max)" : $"({Len})"),
        _ => "varbinary(max)"
    };

    public static TI Read(BinaryReader r)
    {
        var t = new TI { Type = r.ReadByte() };
        switch (t.Type)
        {
            case IntN: case BitN: case FltN: case MoneyN: case DateTimeN: case Guid: t.Len = r.ReadByte(); break;
            case DecN: case NumN: t.Len = r.ReadByte(); t.Prec = r.ReadByte(); t.Scale = r.ReadByte(); break;
            case DateN: break;
            case DateTime2N: t.Scale = r.ReadByte(); break;
            case NVarChar: case NChar: case VarChar: case Char: t.Len = r.ReadUInt16(); r.ReadBytes(5); break;
            case VarBin: case Bin: t.Len = r.ReadUInt16(); break;
            default: throw new SqlError(8016, $"The incoming request has a parameter of a type this server does not support (0x{t.Type:X2}).");
        }
        return t;
    }

    public void Write(BinaryWriter w)
    {
        w.Write(Type);
        switch (Type)
        {
            case DecN: case NumN: w.Write((byte)Len); w.Write(Prec); w.Write(Scale); break;
            case DateN: break;
            case DateTime2N: w.Write(Scale); break;
            case NVarChar: case NChar: case VarChar: case Char: w.Write((ushort)Len); w.Write(Collation); break;
            case VarBin: case Bin: w.Write((ushort)Len); break;
            default: w.Write((byte)Len); break;
        }
    }

    static int TimeLen(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;

    static void WriteInt(BinaryWriter w, long v, int n) { for (int i = 0; i < n; i++) w.Write((byte)(v >> (8 * i))); }
    static long ReadInt(BinaryReader r, int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)r.ReadByte() << (8 * i); return v; }

    public object ReadValue(BinaryReader r)
    {
        if (Plp)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (uint c; (c = r.ReadUInt32()) != 0;) ms.Write(r.ReadBytes((int)c));
            return Type == VarBin ? ms.ToArray() : (Unicode ? Encoding.Unicode : Conv.Ansi).GetString(ms.ToArray());
        }
        int n;
        if (Type is NVarChar or NChar or VarChar or Char or VarBin or Bin)
        {
            n = r.ReadUInt16();
            if (n == 0xFFFF) return null;
        }
        else n = r.ReadByte();
        if (n == 0 && !IsChar && Type is not (VarBin or Bin)) return null;
        var bytes = r.ReadBytes(n);
        var br = new BinaryReader(new MemoryStream(bytes));
        switch (Type)
        {
            case IntN: return n == 1 ? bytes[0] : ReadInt(br, n) << (64 - 8 * n) >> (64 - 8 * n);
            case BitN: return bytes[0] != 0;
            case FltN: return n == 4 ? br.ReadSingle() : br.ReadDouble();
            case MoneyN: return n == 4 ? br.ReadInt32() / 10000m : ((long)br.ReadInt32() << 32 | br.ReadUInt32()) / 10000m;
            case DateTimeN: return Y1900.AddDays(br.ReadInt32()).AddTicks((long)Math.Round(br.ReadUInt32() * 10000000.0 / 300));
            case Guid: return new System.Guid(bytes);
            case DecN: case NumN:
                var m = new BigInteger(bytes.AsSpan(1), true);
                var d = (decimal)m / (decimal)Math.Pow(10, Scale);
                return bytes[0] == 1 ? d : -d;
            case DateN: return DateTime.MinValue.AddDays(ReadInt(br, 3));
            case DateTime2N:
                long time = ReadInt(br, TimeLen(Scale)) * (long)Math.Pow(10, 7 - Scale);
                return DateTime.MinValue.AddDays(ReadInt(br, 3)).AddTicks(time);
            case VarBin: case Bin: return bytes;
            default: return (Unicode ? Encoding.Unicode : Conv.Ansi).GetString(bytes);
        }
    }

    public void WriteValue(BinaryWriter w, object v)
    {
        if (v is DBNull) v = null;
        if (IsChar || Type is VarBin or Bin)
        {
            byte[] b = v == null ? null : v is byte[] x ? x : (Unicode ? Encoding.Unicode : Conv.Ansi).GetBytes(Conv.ToStr(v));
            if (Plp)
            {
                if (b == null) { w.Write(ulong.MaxValue); return; }
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
                w.Write(0u);
                return;
            }
            if (b == null) { w.Write((ushort)0xFFFF); return; }
            if (b.Length > Len) b = b[..(Len & ~(Unicode ? 1 : 0))];
            w.Write((ushort)b.Length); w.Write(b);
            return;
        }
        if (v == null) { w.Write((byte)0); return; }
        switch (Type)
        {
            case IntN: w.Write((byte)Len); WriteInt(w, Conv.ToLong(v, "bigint"), Len); break;
            case BitN: w.Write((byte)1); w.Write((byte)(Conv.ToBool(v) ? 1 : 0)); break;
            case FltN: w.Write((byte)Len); if (Len == 4) w.Write((float)Conv.ToDouble(v)); else w.Write(Conv.ToDouble(v)); break;
            case MoneyN:
                long money = (long)Math.Round(Conv.ToDecimal(v) * 10000);
                w.Write((byte)8); w.Write((int)(money >> 32)); w.Write((uint)money);
                break;
            case DecN: case NumN:
                var dec = Math.Round(Conv.ToDecimal(v), Scale, MidpointRounding.AwayFromZero);
                var mag = BigInteger.Abs(new BigInteger(dec * (decimal)Math.Pow(10, Scale))).ToByteArray(true);
                w.Write((byte)Len); w.Write((byte)(dec < 0 ? 0 : 1));
                w.Write(mag.Take(Len - 1).ToArray()); for (int i = mag.Length; i < Len - 1; i++) w.Write((byte)0);
                break;
            case DateTimeN:
                var dt = Conv.ToDate(v);
                w.Write((byte)8); w.Write((dt.Date - Y1900).Days); w.Write((uint)Math.Round(dt.TimeOfDay.Ticks * 300.0 / 10000000));
                break;
            case DateN: var da = Conv.ToDate(v); w.Write((byte)3); WriteInt(w, (da.Date - DateTime.MinValue).Days, 3); break;
            case DateTime2N:
                var d2 = Conv.ToDate(v);
                int tl = TimeLen(Scale);
                w.Write((byte)(tl + 3));
                WriteInt(w, d2.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - Scale), tl);
                WriteInt(w, (d2.Date - DateTime.MinValue).Days, 3);
                break;
            case Guid: w.Write((byte)16); w.Write(System.Guid.Parse(Conv.ToStr(v)).ToByteArray()); break;
            default: throw new SqlError(50000, $"This server cannot send values of type 0x{Type:X2}.");
        }
    }
}

/// <summary>One client connection: reads its requests and answers them in TDS packets.</summary>
sealed class Tds : ISink
{
    readonly TcpClient client; readonly Stream net; readonly Db db; readonly Session ses;
    readonly MemoryStream buf = new(); readonly BinaryWriter w;
    int packetSize = 4096; long tranId;

    public Tds(TcpClient c, Db d) { client = c; net = c.GetStream(); db = d; w = new BinaryWriter(buf, Encoding.Unicode); ses = new Session(d, this) { Cancelled = Attention }; }

    /// <summary>Has the client sent ATTENTION (cancel), or gone, while its request runs?</summary>
    bool Attention()
    {
        if (!client.Client.Poll(0, SelectMode.SelectRead)) return false;
        var h = new byte[1];
        return client.Client.Receive(h, SocketFlags.Peek) != 1 || h[0] == 6;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, data) = Read();
                if (type == 0) break;
                if ((status & 0x08) != 0) Reset();
                var r = new BinaryReader(new MemoryStream(data), Encoding.Unicode);
                try
                {
                    switch (type)
                    {
                        case 18: Prelogin(); break;
                        case 16: Login(r); break;
                        case 1:
                            Headers(r);
                            string sql = Encoding.Unicode.GetString(data, (int)r.BaseStream.Position, data.Length - (int)r.BaseStream.Position);
                            if (Request(false, () => ses.Batch(sql))) Done(0xFD, 0, 0, null);
                            break;
                        case 3: Headers(r); Rpc(r); break;
                        case 14: Headers(r); Transaction(r); break;
                        case 6: Done(0xFD, 0x20, 0, null); break;
                        // Other request types, bulk load among them, end with error 50000 here,
                        // while SQL Server accepts bulk load.
                        default: throw new SqlError(50000, $"Unsupported request type {type}.");
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    buf.SetLength(0);
                    Error(e as SqlError ?? new SqlError(50000, "Malformed request: " + e.Message));
                    Done(0xFD, 2, 0, null);
                }
                Flush();
            }
        }
        catch (IOException) { }
        finally
        {
            Reset();
            client.Close();
        }
    }

    void Reset()
    {
        // A reset here only clears NOCOUNT and rolls back an open transaction, while SQL Server's
        // connection reset also restores the other SET options and drops temporary tables.
        ses.NoCount = false;
        if (ses.TranCount == 0) return;
        lock (db.Gate) try { ses.Rollback(); } catch (Exception) { }
        buf.SetLength(0);
    }

    (byte, byte, byte[]) Read()
    {
        var ms = new MemoryStream();
        byte type = 0, status = 0, first = 0;
        var h = new byte[8];
        do
        {
            if (!Fill(h)) return (0, 0, null);
            if (ms.Length == 0) first = h[1];
            type = h[0]; status = h[1];
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(body)) return (0, 0, null);
            ms.Write(body);
        } while ((status & 1) == 0);
        return (type, first, ms.ToArray());
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, k; n < b.Length; n += k)
            if ((k = net.Read(b, n, b.Length - n)) <= 0) return false;
        return true;
    }

    void Flush()
    {
        var data = buf.ToArray();
        buf.SetLength(0);
        int max = packetSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            // Every response packet carries the same fixed SPID, while SQL Server puts each
            // session's own SPID in the header.
            net.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, id++, 0 });
            net.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        net.Flush();
    }

    static void Headers(BinaryReader r)
    {
        uint total = r.ReadUInt32();
        r.BaseStream.Position = Math.Max(total, 4u);
    }

    // ---------------------------------------------------------------- login
    void Prelogin()
    {
        // options: VERSION, ENCRYPTION (2 = not supported, so no TLS), INSTOPT, THREADID, MARS; then their data
        byte[][] opts = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.Write((byte)i); w.Write((byte)(off >> 8)); w.Write((byte)off); w.Write((byte)0); w.Write((byte)opts[i].Length);
            off += opts[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var o in opts) w.Write(o);
    }

    /// <summary>
    /// No user name or password is read or checked, so any login succeeds, unlike SQL Server, which
    /// refuses a failed login with error 18456; only the packet size and the database name are
    /// taken.
    /// </summary>
    void Login(BinaryReader r)
    {
        r.BaseStream.Position = 8;
        int size = r.ReadInt32();
        r.BaseStream.Position = 68;
        int ib = r.ReadUInt16(), cch = r.ReadUInt16();
        r.BaseStream.Position = ib;
        // With no database in the login the session opens on "acc", while SQL Server uses the
        // login's default database.
        string database = cch > 0 ? Encoding.Unicode.GetString(r.ReadBytes(cch * 2)) : "acc";
        ses.Database = database;
        EnvString(1, database, "master");
        EnvChange(7, TI.Collation, Array.Empty<byte>());
        EnvString(2, "us_english", "");
        packetSize = size is >= 512 and <= 32767 ? size : 4096;
        EnvString(4, packetSize.ToString(), "4096");
        var name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + name.Length + 4));
        w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 });
        w.Write((byte)(name.Length / 2)); w.Write(name);
        w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        Done(0xFD, 0, 0, null);
    }

    void EnvString(byte type, string now, string before) => EnvChange(type, BVar(now), BVar(before));

    static byte[] BVar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

    void EnvChange(byte type, byte[] now, byte[] before)
    {
        bool bytes = type is 7 or 8 or 9 or 10;
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + now.Length + before.Length + (bytes ? 2 : 0)));
        w.Write(type);
        if (bytes) w.Write((byte)now.Length);
        w.Write(now);
        if (bytes) w.Write((byte)before.Length);
        w.Write(before);
    }

    // ---------------------------------------------------------------- requests
    /// <summary>Runs a request with the database to itself; an error ends it with an ERROR token.</summary>
    bool Request(bool proc, Action run)
    {
        try
        {
            lock (db.Gate) run();
            return true;
        }
        catch (OperationCanceledException)
        {
            Read();
            buf.SetLength(0);
            Done(0xFD, 0x20, 0, null);
            return false;
        }
        catch (Exception e)
        {
            var err = e as SqlError ?? new SqlError(50000, e.Message);
            if (e is not SqlError) Console.Error.WriteLine("stand-in: " + e);
            Error(err);
            Done(proc ? (byte)0xFE : (byte)0xFD, 2, 0, null);
            return false;
        }
        finally { Session.Current = null; }
    }

    void Rpc(BinaryReader r)
    {
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            int len = r.ReadUInt16();
            // Of the procedures named by number only sp_executesql is known; others, such as
            // sp_prepare or sp_execute, get the name "?" here, where SQL Server runs them.
            string name = len == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(len * 2));
            r.ReadUInt16();
            var args = new List<Arg>();
            var types = new List<TI>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                byte nl = (byte)r.BaseStream.ReadByte();
                if (nl is 0xFF or 0xFE or 0x80) break;
                string pn = Encoding.Unicode.GetString(r.ReadBytes(nl * 2));
                byte st = r.ReadByte();
                var ti = TI.Read(r);
                var v = ti.ReadValue(r);
                args.Add(new Arg { Name = pn == "" ? null : pn, Output = (st & 1) != 0, Default = (st & 2) != 0, Value = Conv.Norm(v) });
                types.Add(ti);
            }
            int status = 0;
            string proc = name;
            int dot = proc.LastIndexOf('.');
            if (dot >= 0) proc = proc[(dot + 1)..];
            proc = proc.Trim('[', ']');
            bool ok = Request(true, () =>
            {
                if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var decl = args.Count > 1 && types[1].Name.Contains("char") && args[1].Name is null or "@params" ? 2 : 1;
                    var dyn = args.Skip(decl).ToList();
                    foreach (var (a, t) in dyn.Zip(types.Skip(decl))) a.Value = Conv.Coerce(a.Value, t.Name);
                    ses.Dynamic(Conv.ToStr(args[0].Value), decl == 2 ? Conv.ToStr(args[1].Value) : null, dyn, true);
                }
                else status = ses.Call(proc, args);
            });
            if (!ok) return;
            w.Write((byte)0x79); w.Write(status);
            for (int i = 0; i < args.Count; i++)
            {
                if (!args[i].Output) continue;
                var pn = Encoding.Unicode.GetBytes(args[i].Name ?? "");
                w.Write((byte)0xAC); w.Write((ushort)i); w.Write((byte)(pn.Length / 2)); w.Write(pn);
                w.Write((byte)1); w.Write(0u); w.Write((ushort)1);
                types[i].Write(w);
                types[i].WriteValue(w, args[i].Value);
            }
            Done(0xFE, (ushort)(r.BaseStream.Position < r.BaseStream.Length ? 1 : 0), 0, null);
        }
    }

    void Transaction(BinaryReader r)
    {
        int kind = r.ReadUInt16();
        if (Request(false, () =>
        {
            switch (kind)
            {
                case 5: ses.Begin(); break;
                case 7: ses.Commit(); if (Flags(r)) ses.Begin(); break;
                case 8: ses.Rollback(); if (Flags(r)) ses.Begin(); break;
                // A save-transaction request is acknowledged but sets no savepoint, unlike SQL
                // Server.
                case 9: break;
                default: throw new SqlError(50000, "Distributed transactions are not supported.");
            }
        }))
            Done(0xFD, 0, 0, null);
    }

    static bool Flags(BinaryReader r)
    {
        if (r.BaseStream.Position >= r.BaseStream.Length) return false;
        int n = r.ReadByte();
        r.ReadBytes(n * 2);
        return r.BaseStream.Position < r.BaseStream.Length && (r.ReadByte() & 1) != 0;
    }

    // ---------------------------------------------------------------- tokens
    void Done(byte token, ushort status, ushort cmd, long? count)
    {
        w.Write(token);
        w.Write((ushort)(status | (count != null ? 0x10 : 0) | (ses.TranCount > 0 ? 0x04 : 0)));
        w.Write(cmd);
        w.Write((ulong)(count ?? 0));
    }

    void Error(SqlError e)
    {
        var msg = Encoding.Unicode.GetBytes(e.Message);
        // Errors name the server with a fixed string, where SQL Server gives its own instance
        // name.
        var srv = Encoding.Unicode.GetBytes("ACC");
        var proc = Encoding.Unicode.GetBytes(e.Proc ?? "");
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length + 1 + srv.Length + 1 + proc.Length + 4));
        w.Write(e.Number); w.Write(e.State); w.Write(e.Class);
        w.Write((ushort)(msg.Length / 2)); w.Write(msg);
        w.Write((byte)(srv.Length / 2)); w.Write(srv);
        w.Write((byte)(proc.Length / 2)); w.Write(proc);
        w.Write(Math.Max(e.Line, 1));
    }

    public void Result(List<Column> cols, List<object[]> rows)
    {
        var types = new List<TI>();
        w.Write((byte)0x81); w.Write((ushort)cols.Count);
        for (int k = 0; k < cols.Count; k++)
        {
            int longest = Dialect.IsString(cols[k].Type) || cols[k].Type.StartsWith("nvarchar") ? rows.Select(r => Conv.ToStr(r[k])?.Length ?? 0).DefaultIfEmpty(0).Max() : 0;
            var ti = TI.From(cols[k].Type, longest);
            types.Add(ti);
            w.Write(0u); w.Write((ushort)(0x0001 | 0x0008));
            ti.Write(w);
            var name = Encoding.Unicode.GetBytes(cols[k].Name ?? "");
            w.Write((byte)(name.Length / 2)); w.Write(name);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int k = 0; k < cols.Count; k++) types[k].WriteValue(w, row[k]);
        }
    }

    public void Done(bool inProc, ushort cmd, long? count) => Done(inProc ? (byte)0xFF : (byte)0xFD, 1, cmd, count);

    public void Tran(byte kind)
    {
        var id = BitConverter.GetBytes(kind == 8 ? ++tranId : tranId);
        if (kind == 8) EnvChange(8, id, Array.Empty<byte>()); else EnvChange(kind, Array.Empty<byte>(), id);
    }
}
