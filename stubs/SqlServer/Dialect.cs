// Stand-in for Microsoft SQL Server: reads T-SQL and rewrites it into SQLite's dialect.
using System.Text;

namespace SqlServer;

enum K { Word, Quoted, Str, Num, Var, Op, Group, Case, Raw }

sealed class Tok
{
    public K K; public string T; public bool N; public int Line; public List<Tok> Kids;
    public Tok(K k, string t, int line = 0) { K = k; T = t; Line = line; }
    public bool Is(string w) => K == K.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
    public bool IsOp(string o) => K == K.Op && T == o;
    public bool IsName => K == K.Word || K == K.Quoted;
    public override string ToString() => Dialect.Text(this);
}

/// <summary>What a rewritten statement needs to run: its SQLite text, the variables it reads,
/// and for a SELECT the names, types and assignments of its columns.</summary>
sealed class Query
{
    public string Sql; public HashSet<string> Vars = new();
    public bool Select; public List<string> Assign; public List<string> Hints; public List<string> Names;
    public string Table; public ushort Cmd;
}

static class Dialect
{
    static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","FROM","WHERE","AND","OR","NOT","IS","IN","LIKE","BETWEEN","AS","ON","THEN","WHEN","ELSE","END",
        "CASE","JOIN","INNER","LEFT","RIGHT","OUTER","FULL","CROSS","ORDER","GROUP","BY","HAVING","ASC","DESC","UNION",
        "ALL","DISTINCT","TOP","SET","VALUES","INTO","EXISTS","ESCAPE","LIMIT","OFFSET","INSERT","UPDATE","DELETE",
        "WITH","OVER","PARTITION","ROWS","FETCH","NEXT","ONLY","DEFAULT","EXCEPT","INTERSECT","OUTPUT","OUT"
    };

    static readonly Dictionary<string, string> Renames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "ifnull", ["SUBSTRING"] = "substr", ["LEN"] = "tsql_len", ["LEFT"] = "tsql_left",
        ["RIGHT"] = "tsql_right", ["CHAR"] = "tsql_char", ["NCHAR"] = "tsql_char", ["ASCII"] = "tsql_ascii",
        ["GETDATE"] = "tsql_now", ["GETUTCDATE"] = "tsql_utcnow", ["NEWID"] = "tsql_newid", ["CHARINDEX"] = "tsql_charindex",
        ["ISNUMERIC"] = "tsql_isnumeric", ["REPLICATE"] = "tsql_replicate", ["SERVERPROPERTY"] = "tsql_serverproperty",
        ["DB_ID"] = "tsql_db_id", ["REPLACE"] = "tsql_replace"
    };

    // ---------------------------------------------------------------- lexer
    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0, line = 1;
        while (i < s.Length)
        {
            char c = s[i];
            if (c == '\n') { line++; i++; continue; }
            if (char.IsWhiteSpace(c)) { i++; continue; }
            char d = i + 1 < s.Length ? s[i + 1] : '\0';
            if (c == '-' && d == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
            if (c == '/' && d == '*')
            {
                int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                e = e < 0 ? s.Length : e + 2;
                for (int j = i; j < e; j++) if (s[j] == '\n') line++;
                i = e; continue;
            }
            int st = i;
            if ((c == 'N' || c == 'n') && d == '\'') { i++; r.Add(new Tok(K.Str, Delim(s, ref i, '\'', ref line), line) { N = true }); continue; }
            if (c == '\'') { r.Add(new Tok(K.Str, Delim(s, ref i, '\'', ref line), line)); continue; }
            if (c == '[') { r.Add(new Tok(K.Quoted, Delim(s, ref i, ']', ref line), line)); continue; }
            if (c == '"') { r.Add(new Tok(K.Quoted, Delim(s, ref i, '"', ref line), line)); continue; }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
            {
                if (c == '0' && (d == 'x' || d == 'X')) { i += 2; while (i < s.Length && Uri.IsHexDigit(s[i])) i++; }
                else
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
                    {
                        i++; if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                }
                r.Add(new Tok(K.Num, s[st..i], line)); continue;
            }
            if (c == '@')
            {
                i++; if (i < s.Length && s[i] == '@') i++;
                while (i < s.Length && IsWordChar(s[i])) i++;
                r.Add(new Tok(K.Var, s[st..i], line)); continue;
            }
            if (char.IsLetter(c) || c == '_')
            {
                while (i < s.Length && IsWordChar(s[i])) i++;
                r.Add(new Tok(K.Word, s[st..i], line)); continue;
            }
            string two = s.Substring(i, Math.Min(2, s.Length - i));
            if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=" or "%=" or "||")
            { r.Add(new Tok(K.Op, two, line)); i += 2; continue; }
            r.Add(new Tok(K.Op, c.ToString(), line)); i++;
        }
        return r;
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_';

    static string Delim(string s, ref int i, char close, ref int line)
    {
        var sb = new StringBuilder();
        i++;
        while (i < s.Length)
        {
            if (s[i] == close)
            {
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                i++; return sb.ToString();
            }
            if (s[i] == '\n') line++;
            sb.Append(s[i++]);
        }
        throw new SqlError(105, $"Unclosed quotation mark after the character string '{sb}'.");
    }

    // ---------------------------------------------------------------- tree
    /// <summary>Groups parentheses and CASE … END into nested tokens.</summary>
    public static List<Tok> Tree(List<Tok> t)
    {
        int i = 0;
        var r = Tree(t, ref i, null);
        if (i < t.Count) throw Syntax(t[i]);
        return r;
    }

    static List<Tok> Tree(List<Tok> t, ref int i, string close)
    {
        var r = new List<Tok>();
        while (i < t.Count)
        {
            var x = t[i];
            if (close == ")" && x.IsOp(")")) { i++; return r; }
            if (close == "END" && x.Is("END")) { i++; return r; }
            if (x.IsOp(")") || x.Is("END")) { if (close == null) break; throw Syntax(x); }
            i++;
            if (x.IsOp("(")) r.Add(new Tok(K.Group, "(", x.Line) { Kids = Tree(t, ref i, ")") });
            else if (x.Is("CASE")) r.Add(new Tok(K.Case, "CASE", x.Line) { Kids = Tree(t, ref i, "END") });
            else r.Add(x);
        }
        if (close != null) throw new SqlError(102, "Incorrect syntax near the end of the statement.");
        return r;
    }

    public static SqlError Syntax(Tok t) => new(102, $"Incorrect syntax near '{t.T}'.", t.Line);

    public static string Text(Tok t) => t.K switch
    {
        K.Quoted => "\"" + t.T.Replace("\"", "\"\"") + "\"",
        K.Str => "'" + t.T.Replace("'", "''") + "'",
        K.Var => VarParam(t.T),
        K.Group => "(" + Emit(t.Kids) + ")",
        K.Case => "CASE " + Emit(t.Kids) + " END",
        _ => t.T
    };

    public static string VarParam(string v) =>
        v.StartsWith("@@") ? "@_g_" + v[2..].ToLowerInvariant() : v.ToLowerInvariant();

    public static string Emit(IEnumerable<Tok> l) => string.Join(" ", l.Select(Text));

    static List<List<Tok>> Split(List<Tok> l, Func<Tok, bool> sep)
    {
        var r = new List<List<Tok>> { new() };
        foreach (var t in l) if (sep(t)) r.Add(new()); else r[^1].Add(t);
        return r;
    }

    public static List<List<Tok>> Commas(List<Tok> l)
    {
        int depth = 0;
        return Split(l, t => (depth += t.IsOp("(") ? 1 : t.IsOp(")") ? -1 : 0) == 0 && t.IsOp(","));
    }

    // ---------------------------------------------------------------- statements
    /// <summary>Removes what SQLite has no use for: schema prefixes and ';'; COLLATE becomes SQLite's.</summary>
    public static List<Tok> Clean(List<Tok> t)
    {
        var r = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            bool next(string op) => i + 1 < t.Count && t[i + 1].IsOp(op);
            if (x.IsName && x.T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next("."))
            {
                if (r.Count >= 2 && r[^1].IsOp(".") && r[^2].IsName) r.RemoveRange(r.Count - 2, 2);
                i++; continue;
            }
            if (x.Is("COLLATE") && i + 1 < t.Count)
            {
                var c = t[++i].T.ToUpperInvariant();
                // Every collation name without _BIN or _CS maps to the one MSSQL collation, so SQL
                // Server's distinctions between such collations, such as accent-sensitive _AS
                // versus accent-insensitive _AI, are lost. Every _CS collation becomes byte-wise
                // BINARY here.
                r.Add(new Tok(K.Raw, c.Contains("_BIN") || c.Contains("_CS") ? "COLLATE BINARY" : "COLLATE MSSQL"));
                continue;
            }
            if (x.IsOp(";")) continue;
            r.Add(x);
        }
        return r;
    }

    /// <summary>Rewrites one DML statement (SELECT/INSERT/UPDATE/DELETE) into SQLite.</summary>
    public static Query Translate(List<Tok> flat, Func<string, string> varType, Db db)
    {
        var c = Clean(flat);
        var q = new Query();
        foreach (var t in c)
            if (t.K == K.Var) q.Vars.Add(t.T.ToLowerInvariant());
            else if (t.Is("SCOPE_IDENTITY")) q.Vars.Add("@@identity");
        var l = Tree(c);
        if (l.Count == 0) throw new SqlError(102, "Incorrect syntax near the end of the statement.");
        string head = l[0].T.ToUpperInvariant();
        if (head == "INSERT" && l.Count > 1 && !l[1].Is("INTO")) l.Insert(1, new Tok(K.Word, "INTO"));
        if (head == "DELETE" && l.Count > 1 && !l[1].Is("FROM")) l.Insert(1, new Tok(K.Word, "FROM"));
        if (head == "INSERT" && l.Count > 2) q.Table = l[2].T;
        q.Cmd = head switch { "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0xC1 };
        var tables = c.Where(t => t.IsName).Select(t => t.T).ToList();
        if (head == "SELECT") SelectList(l, q, n => n.StartsWith('@') ? varType(n) : db.ColumnType(n, tables), db);
        Rewrite(l, db);
        q.Sql = Emit(l);
        return q;
    }

    /// <summary>Reads the select list: the variables it assigns, its column names and their types.</summary>
    static void SelectList(List<Tok> l, Query q, Func<string, string> varType, Db db)
    {
        int s = l.FindIndex(t => t.Is("SELECT"));
        if (s < 0) return;
        int a = s + 1;
        if (a < l.Count && (l[a].Is("DISTINCT") || l[a].Is("ALL"))) a++;
        if (a < l.Count && l[a].Is("TOP")) { a += 2; if (a < l.Count && l[a].Is("PERCENT")) a++; if (a + 1 < l.Count && l[a].Is("WITH") && l[a + 1].Is("TIES")) a += 2; }
        int e = a;
        while (e < l.Count && !(l[e].K == K.Word && l[e].T.ToUpperInvariant() is "FROM" or "INTO" or "WHERE" or "GROUP" or "ORDER" or "UNION" or "HAVING" or "EXCEPT" or "INTERSECT" or "OPTION")) e++;
        if (e < l.Count && l[e].Is("INTO")) { q.Select = false; return; }
        q.Select = true;
        var items = Commas(l.GetRange(a, e - a));
        var outItems = new List<Tok>();
        bool star = false;
        q.Hints = new(); q.Names = new();
        foreach (var item0 in items)
        {
            var item = item0;
            if (item.Count >= 2 && item[0].K == K.Var && item[1].IsOp("="))
            {
                (q.Assign ??= new()).Add(item[0].T.ToLowerInvariant());
                item = item.GetRange(2, item.Count - 2);
            }
            else if (item.Count >= 3 && (item[0].IsName || item[0].K == K.Str) && item[1].IsOp("="))
                item = item.GetRange(2, item.Count - 2).Append(new Tok(K.Word, "AS")).Append(item[0]).ToList();
            if (item.Count > 0 && item[^1].IsOp("*")) star = true;
            string name = null;
            var expr = item;
            if (item.Count >= 2 && (item[^1].IsName || item[^1].K == K.Str) && (item[^2].Is("AS") || !(item[^2].K == K.Op)))
            {
                name = item[^1].T;
                expr = item.GetRange(0, item.Count - (item[^2].Is("AS") ? 2 : 1));
            }
            else if (IsColumnRef(item)) name = item[^1].T;
            q.Names.Add(name ?? "");
            q.Hints.Add(Hint(expr, varType, db));
            if (outItems.Count > 0) outItems.Add(new Tok(K.Op, ","));
            outItems.AddRange(item);
        }
        if (star) { q.Hints = null; q.Names = null; }
        l.RemoveRange(a, e - a);
        l.InsertRange(a, outItems);
    }

    static bool IsColumnRef(List<Tok> l)
    {
        if (l.Count == 0 || l.Count % 2 == 0) return false;
        for (int i = 0; i < l.Count; i++)
            if (i % 2 == 0 ? !(l[i].IsName && !Reserved.Contains(l[i].T) && !l[i].Is("NULL") || l[i].K == K.Quoted) : !l[i].IsOp(".")) return false;
        return true;
    }

    // ---------------------------------------------------------------- types of computed columns
    static readonly Dictionary<string, string> FuncTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["COUNT"] = "int", ["COUNT_BIG"] = "bigint", ["LEN"] = "int", ["CHARINDEX"] = "int", ["ASCII"] = "int",
        ["ISNUMERIC"] = "int", ["SUBSTRING"] = "nvarchar(4000)", ["LEFT"] = "nvarchar(4000)", ["RIGHT"] = "nvarchar(4000)",
        ["LTRIM"] = "nvarchar(4000)", ["RTRIM"] = "nvarchar(4000)", ["REPLACE"] = "nvarchar(4000)",
        ["REPLICATE"] = "nvarchar(4000)", ["CHAR"] = "varchar(1)", ["NCHAR"] = "nvarchar(1)", ["GETDATE"] = "datetime",
        ["GETUTCDATE"] = "datetime", ["NEWID"] = "uniqueidentifier", ["SCOPE_IDENTITY"] = "decimal(38,0)", ["ROW_NUMBER"] = "bigint"
    };

    public static string Hint(List<Tok> e, Func<string, string> varType, Db db)
    {
        if (e.Count == 0) return null;
        if (e.Count == 1)
        {
            var t = e[0];
            switch (t.K)
            {
                case K.Num:
                    // An integer literal outside the int range is typed bigint here, where SQL
                    // Server types it decimal. Literals such as 1e5 or 0x1F fail long.TryParse and
                    // are also typed bigint, where SQL Server gives float and varbinary. Decimal
                    // literals agree: 1.50 has length 4, which gives decimal(3,2).
                    if (!t.T.Contains('.')) return long.TryParse(t.T, out var n) && n is >= int.MinValue and <= int.MaxValue ? "int" : "bigint";
                    return $"decimal({Math.Max(t.T.Length - 1, 1)},{t.T.Length - t.T.IndexOf('.') - 1})";
                // SQL Server sizes a literal by its length, so 'abc' is varchar(3); here every
                // literal gets the widest size.
                case K.Str: return t.N ? "nvarchar(4000)" : "varchar(8000)";
                // Only @@VERSION and @@IDENTITY get SQL Server's types. Every other @@ name is int
                // here, even ones SQL Server returns as text, such as @@SERVERNAME.
                case K.Var: return t.T.StartsWith("@@") ? (t.T.Equals("@@VERSION", StringComparison.OrdinalIgnoreCase) ? "nvarchar(300)" : t.T.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) ? "decimal(38,0)" : "int") : varType(t.T);
                case K.Group: return Hint(t.Kids, varType, db);
                case K.Case: return CaseHint(t.Kids, varType, db);
            }
        }
        if (e.Count == 2 && e[0].K == K.Word && e[1].K == K.Group) return FuncHint(e[0].T, e[1].Kids, varType, db);
        if (e.Count == 4 && e[2].K == K.Word && e[3].K == K.Group && e[1].IsOp(".")) return FuncHint(e[2].T, e[3].Kids, varType, db);
        if (IsColumnRef(e)) return varType(e[^1].T);
        // an arithmetic expression: a string operand makes it a string, then decimal, bigint, int
        string best = null; int rank = 0;
        int i = 0;
        while (i < e.Count)
        {
            int j = i;
            while (j < e.Count && !(e[j].K == K.Op && e[j].T is "+" or "-" or "*" or "/" or "%")) j++;
            if (i == 0 && j == e.Count) return null;
            var h = j > i ? Hint(e.GetRange(i, j - i), varType, db) : null;
            // SQL Server converts a string operand to the numeric type (1 + '2' is int 3) and
            // ranks float above decimal. Here a string operand makes the whole expression a
            // string, and decimal outranks float.
            int r = h == null ? 0 : IsString(h) ? 5 : h.StartsWith("decimal") || h.StartsWith("numeric") || h.Contains("money") ? 4 : h == "float" || h == "real" ? 3 : h == "bigint" ? 2 : 1;
            if (r > rank) { rank = r; best = h; }
            i = j + 1;
        }
        return best;
    }

    static string CaseHint(List<Tok> k, Func<string, string> varType, Db db)
    {
        var cur = new List<Tok>(); bool result = false;
        foreach (var t in k.Append(new Tok(K.Word, "WHEN")))
        {
            if (t.Is("WHEN") || t.Is("THEN") || t.Is("ELSE"))
            {
                // SQL Server types a CASE by the highest-precedence type among all its branches.
                // Here the first non-NULL branch with a known type decides, so CASE WHEN x THEN 1
                // ELSE 2.5 END is int here but decimal in SQL Server.
                if (result && !(cur.Count == 1 && cur[0].Is("NULL"))) { var h = Hint(cur, varType, db); if (h != null) return h; }
                result = !t.Is("WHEN"); cur = new(); continue;
            }
            cur.Add(t);
        }
        return null;
    }

    static string FuncHint(string f, List<Tok> args, Func<string, string> varType, Db db)
    {
        var a = Commas(args);
        string u = f.ToUpperInvariant();
        if (u == "CONVERT" || u == "TRY_CONVERT") return TypeText(a[0]);
        if (u == "CAST" || u == "TRY_CAST") { int i = args.FindLastIndex(x => x.Is("AS")); return i < 0 ? null : TypeText(args.GetRange(i + 1, args.Count - i - 1)); }
        if (db.Routines.TryGetValue(f.ToLowerInvariant(), out var fn) && fn.IsFunction) return fn.ReturnType;
        // Where SQL Server follows the argument's type, these fixed types differ: SUBSTRING, LEFT,
        // RIGHT, LTRIM, RTRIM, REPLACE and REPLICATE return their string argument's type there.
        // CHAR and NCHAR give char(1) and nchar(1) rather than varchar(1) and nvarchar(1).
        if (FuncTypes.TryGetValue(u, out var ft)) return ft;
        if (u is "SUM" or "AVG")
        {
            var h = Hint(a[0].Where(x => !x.Is("DISTINCT")).ToList(), varType, db);
            if (h == null) return null;
            // SQL Server rejects SUM and AVG of a bit operand; here the result is typed int.
            if (h is "int" or "smallint" or "tinyint" or "bit") return "int";
            // SQL Server types AVG of decimal(p,s) as decimal(38, max(s,6)). Here AVG keeps s, so
            // AVG of decimal(10,2) splits to scale 2 and gives decimal(38,2) rather than
            // decimal(38,6).
            if (h.StartsWith("decimal") || h.StartsWith("numeric")) return "decimal(38," + (h.Split(',', ')').ElementAtOrDefault(1) ?? "0") + ")";
            return h;
        }
        if (u is "MAX" or "MIN" or "ABS" or "ROUND" or "FLOOR" or "CEILING" or "ISNULL" or "COALESCE" or "IIF")
            foreach (var x in u == "IIF" ? a.Skip(1) : a) { var h = Hint(x.Where(t => !t.Is("DISTINCT")).ToList(), varType, db); if (h != null) return h; }
        return null;
    }

    static string TypeText(List<Tok> t) => t.Count == 0 ? null : t[0].T.ToLowerInvariant() + (t.Count > 1 && t[1].K == K.Group ? "(" + string.Join(",", t[1].Kids.Where(x => !x.IsOp(",")).Select(x => x.T.ToLowerInvariant())) + ")" : "");

    public static bool IsString(string t) => t != null && (t.Contains("char") || t.Contains("text"));

    // ---------------------------------------------------------------- rewriting
    static void Rewrite(List<Tok> l, Db db)
    {
        for (int i = 0; i < l.Count; i++)
            if (l[i].Kids != null)
            {
                // the target type of CONVERT/CAST is a type name, not a call: nchar(2) stays nchar(2)
                var f = l[i].K == K.Group && i > 0 && l[i - 1].K == K.Word ? l[i - 1].T.ToUpperInvariant() : "";
                if (f is "CONVERT" or "TRY_CONVERT" && l[i].Kids.Count > 0)
                {
                    var a = Commas(l[i].Kids);
                    var kids = new List<Tok>(a[0]);
                    foreach (var x in a.Skip(1)) { Rewrite(x, db); kids.Add(new Tok(K.Op, ",")); kids.AddRange(x); }
                    l[i].Kids = kids;
                }
                else if (f is "CAST" or "TRY_CAST" && l[i].Kids.FindLastIndex(x => x.Is("AS")) is var k and >= 0)
                {
                    var e = l[i].Kids.GetRange(0, k);
                    Rewrite(e, db);
                    l[i].Kids = e.Concat(l[i].Kids.Skip(k)).ToList();
                }
                else Rewrite(l[i].Kids, db);
            }
        for (int i = 0; i < l.Count; i++)
        {
            var t = l[i];
            bool call = i + 1 < l.Count && l[i + 1].K == K.Group && t.K == K.Word && !(i > 0 && l[i - 1].IsOp("."));
            if (!call) continue;
            var args = l[i + 1].Kids;
            string u = t.T.ToUpperInvariant();
            if (u is "CONVERT" or "TRY_CONVERT" && args.Count > 0)
            {
                var a = Commas(args);
                l[i] = new Tok(K.Raw, $"tsql_cast({Emit(a[1])}, '{TypeText(a[0])}', {(a.Count > 2 ? Emit(a[2]) : "NULL")})");
                l.RemoveAt(i + 1);
            }
            else if (u is "CAST" or "TRY_CAST")
            {
                int k = args.FindLastIndex(x => x.Is("AS"));
                if (k < 0) throw Syntax(t);
                l[i] = new Tok(K.Raw, $"tsql_cast({Emit(args.GetRange(0, k))}, '{TypeText(args.GetRange(k + 1, args.Count - k - 1))}', NULL)");
                l.RemoveAt(i + 1);
            }
            else if (u == "SCOPE_IDENTITY") { l[i] = new Tok(K.Var, "@@IDENTITY"); l.RemoveAt(i + 1); }
            else if (Renames.TryGetValue(t.T, out var rn) && !db.Routines.ContainsKey(t.T.ToLowerInvariant())) t.T = rn;
        }
        Top(l);
        Offset(l);
        Arith(l);
        Collate(l);
        Joins(l);
    }

    /// <summary>SQL Server compares text by the default collation even where no column takes part (@v = N'', N'a' = N'A'),
    /// where SQLite would compare bytes; a literal or variable on the right of a comparison takes MSSQL's.</summary>
    static void Collate(List<Tok> l)
    {
        for (int i = l.Count - 2; i >= 0; i--)
            if (l[i].K == K.Op && l[i].T is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=" && l[i + 1].K is K.Str or K.Var
                && !(i + 2 < l.Count && l[i + 2].K == K.Raw && l[i + 2].T.StartsWith("COLLATE")))
                l.Insert(i + 2, new Tok(K.Raw, "COLLATE MSSQL"));
    }

    static bool JoinWord(Tok t) => t.K == K.Word && t.T.ToUpperInvariant() is "INNER" or "LEFT" or "RIGHT" or "FULL" or "OUTER" or "CROSS" or "JOIN";

    /// <summary>T-SQL lets ON clauses follow a chain of joins (A JOIN B JOIN C ON c1 ON c2), each closing the
    /// innermost open join; SQLite needs those inner joins in parentheses.</summary>
    static void Joins(List<Tok> l)
    {
        for (int f = l.FindIndex(t => t.Is("FROM")); f >= 0 && f < l.Count; f = l.FindIndex(f + 1, t => t.Is("FROM")))
            Joins(l, f);
    }

    static void Joins(List<Tok> l, int f)
    {
        int e = f + 1;
        while (e < l.Count && !(l[e].K == K.Word && l[e].T.ToUpperInvariant() is "WHERE" or "GROUP" or "ORDER" or "HAVING" or "UNION" or "EXCEPT" or "INTERSECT" or "OPTION" || l[e].K == K.Raw && l[e].T.StartsWith("LIMIT"))) e++;
        var from = l.GetRange(f + 1, e - f - 1);
        if (!from.Any(t => t.Is("ON"))) return;
        var items = new Stack<(string sql, bool join)>();
        var ops = new Stack<string>();
        for (int i = 0; i < from.Count;)
        {
            int s = i;
            if (JoinWord(from[i]))
            {
                while (i < from.Count && JoinWord(from[i])) if (from[i++].Is("JOIN")) break;
                ops.Push(Emit(from.GetRange(s, i - s)));
                continue;
            }
            if (from[i].IsOp(",")) { ops.Push(","); i++; continue; }
            bool on = from[i].Is("ON");
            if (on) s = ++i;
            while (i < from.Count && !JoinWord(from[i]) && !from[i].Is("ON") && !from[i].IsOp(",")) i++;
            var text = Emit(from.GetRange(s, i - s));
            if (!on) { items.Push((text, false)); continue; }
            if (items.Count < 2 || ops.Count == 0) throw new SqlError(102, "Incorrect syntax near the keyword 'ON'.");
            var (r, rj) = items.Pop();
            var (left, _) = items.Pop();
            items.Push(($"{left} {ops.Pop()} {(rj ? "(" + r + ")" : r)} ON {text}", true));
        }
        var all = items.Reverse().Select(x => x.sql).ToList();
        var ol = ops.Reverse().ToList();
        var sql = all[0];
        for (int k = 1; k < all.Count; k++) sql += $" {ol.ElementAtOrDefault(k - 1) ?? ","} {all[k]}";
        l.RemoveRange(f + 1, e - f - 1);
        l.Insert(f + 1, new Tok(K.Raw, sql));
    }

    static void Top(List<Tok> l)
    {
        int s = l.FindIndex(t => t.Is("SELECT"));
        if (s < 0) return;
        int a = s + 1;
        if (a < l.Count && (l[a].Is("DISTINCT") || l[a].Is("ALL"))) a++;
        if (a + 1 >= l.Count || !l[a].Is("TOP")) return;
        var n = l[a + 1];
        int len = 2;
        // TOP n PERCENT becomes LIMIT n, which returns n rows rather than n percent of the rows.
        // WITH TIES is dropped, so rows tied with the last one are not added as SQL Server would
        // add them.
        if (a + len < l.Count && l[a + len].Is("PERCENT")) len++;
        if (a + len + 1 < l.Count && l[a + len].Is("WITH") && l[a + len + 1].Is("TIES")) len += 2;
        l.RemoveRange(a, len);
        int end = l.FindIndex(s, t => t.Is("UNION") || t.Is("EXCEPT") || t.Is("INTERSECT"));
        var lim = new Tok(K.Raw, "LIMIT " + Text(n));
        if (end < 0) l.Add(lim); else l.Insert(end, lim);
    }

    static void Offset(List<Tok> l)
    {
        int o = l.FindIndex(t => t.Is("OFFSET"));
        if (o < 0 || o + 2 >= l.Count || !(l[o + 2].Is("ROWS") || l[o + 2].Is("ROW"))) return;
        string skip = Text(l[o + 1]), take = "-1";
        int len = 3;
        if (o + 7 < l.Count && l[o + 3].Is("FETCH")) { take = Text(l[o + 5]); len = 8; }
        l.RemoveRange(o, Math.Min(len, l.Count - o));
        l.Insert(o, new Tok(K.Raw, $"LIMIT {take} OFFSET {skip}"));
    }

    /// <summary>Turns each chain a + b - c into tsql_add calls, which add numbers and join strings as SQL Server does.</summary>
    static void Arith(List<Tok> l)
    {
        for (int i = 0; i < l.Count; i++)
        {
            int s = i, j = i;
            if (!Term(l, ref j)) continue;
            string acc = Emit(l.GetRange(s, j - s));
            bool plus = false;
            while (j < l.Count && (l[j].IsOp("+") || l[j].IsOp("-")))
            {
                int k = j + 1;
                if (!Term(l, ref k)) break;
                string rhs = Emit(l.GetRange(j + 1, k - j - 1));
                if (l[j].T == "+") { acc = $"tsql_add({acc}, {rhs})"; plus = true; }
                else acc = $"({acc} - {rhs})";
                j = k;
            }
            if (plus) { l.RemoveRange(s, j - s); l.Insert(s, new Tok(K.Raw, acc)); }
            else i = j - 1;
        }
    }

    static bool Term(List<Tok> l, ref int i)
    {
        while (true)
        {
            while (i < l.Count && (l[i].IsOp("-") || l[i].IsOp("+") || l[i].IsOp("~"))) i++;
            if (!Primary(l, ref i)) return false;
            if (i < l.Count && l[i].K == K.Op && l[i].T is "*" or "/" or "%" or "&" or "|" or "^" or "||") { i++; continue; }
            return true;
        }
    }

    static bool Primary(List<Tok> l, ref int i)
    {
        if (i >= l.Count) return false;
        var t = l[i];
        if (t.K is K.Num or K.Str or K.Var or K.Group or K.Case or K.Raw) { i++; return true; }
        if (!t.IsName || t.K == K.Word && Reserved.Contains(t.T)) return false;
        i++;
        while (i + 1 < l.Count && l[i].IsOp(".") && l[i + 1].IsName) i += 2;
        if (i < l.Count && l[i].K == K.Group) i++;
        return true;
    }

    // ---------------------------------------------------------------- DDL
    /// <summary>CREATE TABLE: keeps the declared types (SQLite keeps them as declared too), turns IDENTITY into
    /// an INTEGER PRIMARY KEY AUTOINCREMENT, and compares text as SQL Server's default collation does.</summary>
    public static string CreateTable(List<Tok> flat, Db db)
    {
        var l = Tree(Clean(flat));
        int n = l.FindIndex(t => t.K == K.Group);
        if (n < 3) throw Syntax(l[0]);
        string table = l[n - 1].T;
        var cols = new List<(string name, string type)>();
        var defs = new List<string>();
        var trims = new List<(string name, int max)>();
        string identity = null, pk = null;
        foreach (var item in Commas(l[n].Kids))
        {
            if (item.Count == 0) continue;
            int i = 0;
            if (item[0].Is("CONSTRAINT")) i = 2;
            if (item[i].Is("PRIMARY"))
            {
                pk = "PRIMARY KEY (" + string.Join(", ", Commas(item.First(x => x.K == K.Group).Kids).Select(c => Text(c[0]))) + ")";
                continue;
            }
            string name = item[0].T, type = TypeText(item.Skip(1).Take(2).ToList());
            i = item.Count > 2 && item[2].K == K.Group ? 3 : 2;
            bool ident = false, notNull = false, ci = true;
            var extra = new StringBuilder();
            for (; i < item.Count; i++)
            {
                var t = item[i];
                // The seed and increment in IDENTITY(seed, increment) are skipped, so
                // AUTOINCREMENT counts from 1 in steps of 1 whatever they say. The column becomes
                // INTEGER whatever its declared type.
                if (t.Is("IDENTITY")) ident = true;
                else if (t.Is("NOT") && i + 1 < item.Count && item[i + 1].Is("NULL")) { notNull = true; i++; }
                else if (t.Is("PRIMARY")) { pk = $"PRIMARY KEY (\"{name}\")"; i++; if (i + 1 < item.Count && (item[i + 1].Is("CLUSTERED") || item[i + 1].Is("NONCLUSTERED"))) i++; }
                else if (t.Is("CONSTRAINT")) i++;
                else if (t.Is("DEFAULT") && i + 1 < item.Count)
                {
                    var d = new List<Tok> { item[++i] };
                    while (i + 1 < item.Count && (item[i + 1].K == K.Group || item[i + 1].IsOp(".") || d[^1].IsOp("."))) d.Add(item[++i]);
                    Rewrite(d, db);
                    extra.Append(" DEFAULT (" + Emit(d) + ")");
                }
                else if (t.K == K.Raw && t.T.StartsWith("COLLATE")) ci = t.T.EndsWith("MSSQL");
            }
            cols.Add((name, type));
            var sb = new StringBuilder($"\"{name}\" ");
            if (ident) { identity = name; sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT"); }
            else sb.Append(type.Replace("(max)", ""));
            if (notNull) sb.Append(" NOT NULL");
            sb.Append(extra);
            if (IsString(type))
            {
                if (ci) sb.Append(" COLLATE MSSQL");
                var len = type.Split('(', ')').ElementAtOrDefault(1);
                // An over-long value fails here as a CHECK constraint violation, not with SQL
                // Server's truncation error.
                if (int.TryParse(len, out var max)) { sb.Append($" CHECK (length(rtrim(\"{name}\")) <= {max})"); trims.Add((name, max)); }
            }
            defs.Add(sb.ToString());
        }
        // With an IDENTITY column, that column becomes SQLite's primary key, and a declared
        // PRIMARY KEY on other columns is kept only as UNIQUE.
        if (pk != null) defs.Add(identity != null ? pk.Replace("PRIMARY KEY", "UNIQUE") : pk);
        db.AddTable(table, cols, identity);
        var sql = $"CREATE TABLE \"{table}\" ({string.Join(", ", defs)})";
        // SQL Server stores a value whose characters past the column's length are all blanks without them,
        // where other characters there fail (the CHECK above): after each write, cut those blanks off.
        if (trims.Count > 0)
        {
            string when = string.Join(" OR ", trims.Select(c => $"length(NEW.\"{c.name}\") > {c.max}"));
            string set = string.Join(", ", trims.Select(c => $"\"{c.name}\" = substr(\"{c.name}\", 1, {c.max})"));
            foreach (var ev in new[] { "INSERT", "UPDATE" })
                sql += $"; CREATE TRIGGER \"{table}__blanks_{ev.ToLowerInvariant()}\" AFTER {ev} ON \"{table}\" WHEN {when} " +
                       $"BEGIN UPDATE \"{table}\" SET {set} WHERE rowid = NEW.rowid; END";
        }
        return sql;
    }
}
