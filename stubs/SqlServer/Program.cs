// Stand-in for Microsoft SQL Server: listens for TDS clients on 127.0.0.1 and keeps its rows in SQLite.
// Usage: dotnet run --project stubs/SqlServer -- [--port 14330] [--db :memory:|FILE] [script.sql ...]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SqlServer;

// Reads --port, --db and script paths, runs each script's GO-separated batches through a startup
// session under the database lock while counting failures, then accepts TDS clients on loopback,
// serving each on its own background thread against the shared Db.
int port = 1433;
string path = ":memory:";
var scripts = new List<string>();
for (int i = 0; i < args.Length; i++)
    if (args[i] == "--port") port = int.Parse(args[++i]);
    else if (args[i] == "--db") path = args[++i];
    else scripts.Add(args[i]);

var db = new Db(path);
var boot = new Session(db, new NullSink()) { Startup = true };
int failed = 0;
foreach (var file in scripts)
    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
    {
        if (string.IsNullOrWhiteSpace(batch)) continue;
        try { lock (db.Gate) boot.Batch(batch); }
        catch (Exception e)
        {
            failed++;
            int line = e is SqlError s ? s.Line : 0;
            Console.Error.WriteLine($"{file}: {(e is SqlError x ? $"Msg {x.Number}, line {line}" : e.GetType().Name)}: {e.Message} — in: {batch.Trim().Split('\n')[0]}");
        }
    }
boot.Startup = false;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port} ({scripts.Count} scripts, {failed} failed batches, data in {path})");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new Tds(client, db).Run()) { IsBackground = true }.Start();
}

namespace SqlServer
{
    /// <summary>The database: one SQLite connection (used under Gate), the declared column types, procedures and functions.</summary>
    sealed class Db
    {
        public readonly object Gate = new();
        public readonly SqliteConnection Conn;
        public readonly Dictionary<string, Routine> Routines = new();
        public readonly Dictionary<string, string> Identity = new();
        readonly Dictionary<string, Dictionary<string, string>> tables = new();
        readonly Dictionary<string, string> byName = new();
        public const string Version = "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64) (stand-in on SQLite)";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public Db(string path)
        {
            Conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            Conn.Open();
            // SQL Server's default collation: case-insensitive, trailing blanks ignored
            Conn.CreateCollation("MSSQL", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
            Functions();
        }

        public void AddTable(string t, List<(string name, string type)> cols, string identity)
        {
            var d = new Dictionary<string, string>();
            foreach (var (n, ty) in cols) { d[n.ToLowerInvariant()] = ty; byName.TryAdd(n.ToLowerInvariant(), ty); }
            tables[t.ToLowerInvariant()] = d;
            if (identity != null) Identity[t.ToLowerInvariant()] = identity;
        }

        public void DropTable(string t) { tables.Remove(t.ToLowerInvariant()); Identity.Remove(t.ToLowerInvariant()); }

        /// <summary>A column's declared type, looked up in the tables a statement names, else in any table.</summary>
        public string ColumnType(string col, List<string> names) =>
            names.Select(t => ColumnType(t, col)).FirstOrDefault(x => x != null) ?? byName.GetValueOrDefault(col.ToLowerInvariant());

        public string ColumnType(string table, string col) =>
            tables.TryGetValue(table.ToLowerInvariant(), out var d) ? d.GetValueOrDefault(col.ToLowerInvariant()) : null;

        public bool Exists(string name)
        {
            using var c = Conn.CreateCommand();
            c.CommandText = "SELECT count(*) FROM (SELECT name FROM sqlite_master UNION ALL SELECT name FROM sqlite_temp_master) WHERE name = $n COLLATE NOCASE";
            c.Parameters.AddWithValue("$n", name);
            return (long)c.ExecuteScalar() > 0;
        }

        static object N(object v) => v is DBNull ? null : v;

        /// <summary>The built-in functions of T-SQL that SQLite lacks or has with another meaning (see Dialect.Renames).</summary>
        void Functions()
        {
            void F1(string n, Func<object, object> f) => Conn.CreateFunction<object, object>(n, a => N(a) == null ? null : f(a), true);
            void F2(string n, Func<object, object, object> f) => Conn.CreateFunction<object, object, object>(n, (a, b) => N(a) == null || N(b) == null ? null : f(a, b), true);
            Conn.CreateFunction<object, object, object>("tsql_add", (a, b) => Add(N(a), N(b)), true);
            Conn.CreateFunction<object, string, object, object>("tsql_cast", (v, t, _) => Conv.Coerce(N(v), t, true), true);
            F1("tsql_len", s => (long)Conv.ToStr(s).TrimEnd(' ').Length);
            // A negative length is clamped to an empty result here, whereas SQL Server raises an
            // invalid length error for LEFT and RIGHT.
            F2("tsql_left", (s, n) => { var x = Conv.ToStr(s); return x[..(int)Math.Clamp(Conv.ToLong(n, "int"), 0, x.Length)]; });
            F2("tsql_right", (s, n) => { var x = Conv.ToStr(s); return x[^(int)Math.Clamp(Conv.ToLong(n, "int"), 0, x.Length)..]; });
            // CHAR and ASCII go through the server's code page, that of SQL_Latin1_General_CP1 (1252)
            F1("tsql_char", n => Conv.ToLong(n, "int") is var c and >= 0 and < 256 ? Conv.Ansi.GetString(new[] { (byte)c }) : null);
            F1("tsql_ascii", s => Conv.ToStr(s) is { Length: > 0 } x ? (long)Conv.Ansi.GetBytes(x[..(char.IsSurrogatePair(x, 0) ? 2 : 1)])[0] : null);
            F2("tsql_replicate", (s, n) => Conv.ToLong(n, "int") is var k and >= 0 ? string.Concat(Enumerable.Repeat(Conv.ToStr(s), (int)k)) : null);
            Conn.CreateFunction<object, long>("tsql_isnumeric", s => IsNumeric(Conv.ToStr(N(s))) ? 1L : 0L, true);
            // LIKE as T-SQL reads its pattern ([…] and [^…] sets, case-insensitive), in place of SQLite's like()
            Conn.CreateFunction<string, string, object>("like", (p, s) => p == null || s == null ? null : Like(s, p, null) ? 1L : 0L, true);
            Conn.CreateFunction<string, string, string, object>("like", (p, s, e) => p == null || s == null || e == null ? null : Like(s, p, e) ? 1L : 0L, true);
            // REPLACE finds the pattern as the input's collation compares: the default one ignores case
            Conn.CreateFunction<object, object, object, object>("tsql_replace", (s, p, r) => N(s) == null || N(p) == null || N(r) == null ? null
                : Conv.ToStr(p) is { Length: > 0 } x ? Conv.ToStr(s).Replace(x, Conv.ToStr(r), StringComparison.OrdinalIgnoreCase) : Conv.ToStr(s), true);
            F2("tsql_charindex", (a, b) => (long)Conv.ToStr(b).IndexOf(Conv.ToStr(a), StringComparison.OrdinalIgnoreCase) + 1);
            Conn.CreateFunction("tsql_now", () => DateTime.Now.ToString(Conv.DateFormat, Inv));
            Conn.CreateFunction("tsql_utcnow", () => DateTime.UtcNow.ToString(Conv.DateFormat, Inv));
            Conn.CreateFunction("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            // DB_ID gives 5 for any name in this stub, unlike SQL Server, which gives the named
            // database's id or NULL when none exists.
            F1("tsql_db_id", _ => 5L);
            // A few properties get fixed values and all others NULL, whereas SQL Server reports
            // the running instance's own values.
            F1("tsql_serverproperty", p => Conv.ToStr(p).ToLowerInvariant() switch
            {
                "engineedition" => 3L, "productversion" => "15.0.2000.5", "edition" => "Developer Edition (64-bit)",
                "productlevel" => "RTM", "servername" => "ACC", _ => null
            });
        }

        static readonly Regex Float = new(@"^[+-]?([0-9]+\.?[0-9]*|\.[0-9]+)([eEdD][+-]?[0-9]+)?$");
        static readonly Regex Money = new(@"^([+-]?\s*[$£¥€¢₤₩₪₫₱₹﷼]?|[$£¥€¢₤₩₪₫₱₹﷼]\s*[+-]?)\s*[0-9,]*\.?[0-9]*$");

        /// <summary>ISNUMERIC: 1 when the text converts to int, numeric, money or float; so a lone '+', '$', '.' or ','
        /// counts, and so does '1d2', but not 'NaN' or NULL.</summary>
        static bool IsNumeric(string s)
        {
            if (s == null) return false;
            var t = s.Trim(' ', '\t', '\n', '\r', '\v', '\f');
            if (t.Length == 0) return s.Length > 0 && s.Any(c => c is '\t' or '\n' or '\r' or '\v' or '\f');
            return Float.IsMatch(t) || Money.IsMatch(t);
        }

        /// <summary>s LIKE p [ESCAPE e] as T-SQL matches it: % any run, _ one character, [abc], [a-f] and [^…] sets;
        /// letters compared without case, as the default collation does.</summary>
        static bool Like(string s, string p, string e)
        {
            if (e != null && e.Length != 1) throw new SqlError(506, $"The invalid escape character \"{e}\" was specified in a LIKE predicate.");
            var key = (p, e);
            Regex re;
            lock (LikeCache)
                if (!LikeCache.TryGetValue(key, out re))
                {
                    var sb = new System.Text.StringBuilder("^");
                    for (int i = 0; i < p.Length; i++)
                    {
                        char c = p[i];
                        if (e != null && c == e[0] && i + 1 < p.Length) { sb.Append(Regex.Escape(p[++i].ToString())); continue; }
                        if (c == '%') sb.Append(".*");
                        else if (c == '_') sb.Append('.');
                        else if (c == '[' && p.IndexOf(']', i + 1) is var close and > 0)
                        {
                            var set = p[(i + 1)..close];
                            bool not = set.StartsWith('^');
                            if (not) set = set[1..];
                            sb.Append(not ? "[^" : "[");
                            for (int k = 0; k < set.Length; k++)
                                sb.Append(set[k] == '-' && k > 0 && k < set.Length - 1 ? "-" : Regex.Escape(set[k].ToString()).Replace("]", "\\]").Replace("-", "\\-"));
                            sb.Append(']');
                            i = close;
                        }
                        else sb.Append(Regex.Escape(c.ToString()));
                    }
                    re = new(sb.Append('$').ToString(), RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                    if (LikeCache.Count > 1000) LikeCache.Clear();
                    LikeCache[key] = re;
                }
            return re.IsMatch(s);
        }

        static readonly Dictionary<(string, string), Regex> LikeCache = new();

        /// <summary>a + b as SQL Server computes it: strings are joined, otherwise numbers added.</summary>
        static object Add(object a, object b)
        {
            if (a == null || b == null) return null;
            if (a is string x && b is string y) return x + y;
            if (a is byte[] p && b is byte[] q) return p.Concat(q).ToArray();
            // Integers are added in 64 bits here, so an int sum past 2147483647 succeeds where SQL
            // Server raises an arithmetic overflow error.
            if (a is long i && b is long j) return checked(i + j);
            if (a is long || a is string && b is long) return Conv.ToLong(a, "int") + Conv.ToLong(b, "int") is var s ? (object)s : null;
            return Conv.ToDouble(a) + Conv.ToDouble(b);
        }

    }
}
