// Stand-in for Microsoft SQL Server: runs T-SQL batches, stored procedures and functions statement by statement.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServer;

sealed class SqlError : Exception
{
    public int Number, Line; public byte Class = 16, State = 1; public string Proc;
    public SqlError(int number, string message, int line = 0) : base(message) { Number = number; Line = line; }
}

sealed class Column { public string Name; public string Type; }

/// <summary>Where a session's answers go: result sets, statement completions and transaction changes.</summary>
interface ISink
{
    void Result(List<Column> cols, List<object[]> rows);
    void Done(bool inProc, ushort cmd, long? count);
    void Tran(byte kind);
}

sealed class NullSink : ISink
{
    public void Result(List<Column> cols, List<object[]> rows) { }
    public void Done(bool inProc, ushort cmd, long? count) { }
    public void Tran(byte kind) { }
}

sealed class Var { public string Type; public object Value; }
sealed class Param { public string Name, Type; public List<Tok> Default; public bool Output; }
sealed class Routine { public string Name, ReturnType; public bool IsFunction; public List<Param> Params = new(); public List<Stmt> Body; }
sealed class Arg { public string Name; public object Value; public bool Output, Default; public Tok Target; }

sealed class Stmt
{
    public string Kind, Name; public List<Tok> A; public List<Stmt> Body; public Stmt Then, Else; public int Line;
    public List<(string name, string type, List<Tok> init)> Decl; public List<Arg> Args;
}

sealed class Scope
{
    public Dictionary<string, Var> Vars = new();
    public bool InProc; public Routine Routine; public object Return;
}

// ------------------------------------------------------------------------------------------- parser
static class Parser
{
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT","INSERT","UPDATE","DELETE","SET","DECLARE","IF","ELSE","BEGIN","END","RETURN","EXEC","EXECUTE","PRINT","CREATE"
    };

    static bool Start(Tok t) => t.K == K.Word && Starts.Contains(t.T);

    public static List<Stmt> Parse(List<Tok> t)
    {
        int i = 0; var r = new List<Stmt>();
        // A batch may open with a procedure's name and its arguments, EXEC left out.
        if (t.Count > 0 && t[0].IsName && !Start(t[0])) r.Add(Exec(t, ref i, new Stmt { Line = t[0].Line }));
        while (i < t.Count) { var s = Statement(t, ref i); if (s != null) r.Add(s); }
        return r;
    }

    static bool At(List<Tok> t, int i, params string[] w) => i < t.Count && w.Any(t[i].Is);

    static Stmt Statement(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].IsOp(";")) i++;
        if (i >= t.Count) return null;
        var x = t[i];
        var s = new Stmt { Line = x.Line };
        if (x.K != K.Word) throw Dialect.Syntax(x);
        // Only the statement keywords below parse in this stub; WHILE, TRY...CATCH, BEGIN
        // TRANSACTION, DROP and any other leading word end in a syntax error here, whereas SQL
        // Server runs them.
        switch (x.T.ToUpperInvariant())
        {
            case "BEGIN":
                i++; s.Kind = "block"; s.Body = Block(t, ref i); return s;
            case "IF":
                i++; s.Kind = "if"; s.A = Expr(t, ref i, false); s.Then = Statement(t, ref i);
                while (i < t.Count && t[i].IsOp(";")) i++;
                if (At(t, i, "ELSE")) { i++; s.Else = Statement(t, ref i); }
                return s;
            case "DECLARE":
                i++; s.Kind = "declare"; s.Decl = new();
                while (i < t.Count && t[i].K == K.Var)
                {
                    string name = t[i++].T;
                    if (At(t, i, "AS")) i++;
                    string type = TypeName(t, ref i);
                    List<Tok> init = null;
                    if (i < t.Count && t[i].IsOp("=")) { i++; init = Expr(t, ref i, true); }
                    s.Decl.Add((name, type, init));
                    if (i < t.Count && t[i].IsOp(",")) i++; else break;
                }
                return s;
            case "SET":
                if (i + 2 < t.Count && t[i + 1].K == K.Var && t[i + 2].K == K.Op)
                {
                    s.Kind = "set"; s.Name = t[i + 1].T; s.A = new List<Tok>();
                    var op = t[i + 2].T; i += 3;
                    var e = Expr(t, ref i, false);
                    if (op != "=") { s.A.Add(new Tok(K.Var, s.Name)); s.A.Add(new Tok(K.Op, op[..1])); s.A.Add(new Tok(K.Op, "(")); e.Add(new Tok(K.Op, ")")); }
                    s.A.AddRange(e);
                    return s;
                }
                i++; s.Kind = "option"; s.A = new();
                while (i < t.Count && !t[i].IsOp(";") && !(Start(t[i]) && s.A.Count > 0)) s.A.Add(t[i++]);
                return s;
            case "RETURN":
                i++; s.Kind = "return";
                if (i < t.Count && !t[i].IsOp(";") && !Start(t[i])) s.A = Expr(t, ref i, false);
                return s;
            case "EXEC":
            case "EXECUTE":
                i++; return Exec(t, ref i, s);
            case "PRINT":
                // PRINT's expression is only scanned, never evaluated, so this stub sends no
                // message and never reports an undeclared variable in it, whereas SQL Server
                // evaluates the expression and sends its text to the client as an informational
                // message.
                i++; s.Kind = "noop"; Expr(t, ref i, false); return s;
            case "CREATE":
                int k = i + 1;
                if (At(t, k, "OR") && At(t, k + 1, "ALTER")) k += 2;
                if (At(t, k, "PROC", "PROCEDURE", "FUNCTION")) { s.Kind = "routine"; s.A = t.GetRange(i, t.Count - i); i = t.Count; return s; }
                if (!At(t, k, "TABLE")) break;
                s.Kind = "table"; s.A = Dml(t, ref i); return s;
            case "SELECT": case "INSERT": case "UPDATE": case "DELETE":
                s.Kind = "sql"; s.A = Dml(t, ref i); return s;
        }
        throw Dialect.Syntax(x);
    }

    static List<Stmt> Block(List<Tok> t, ref int i)
    {
        var r = new List<Stmt>();
        while (true)
        {
            while (i < t.Count && t[i].IsOp(";")) i++;
            if (i >= t.Count) throw new SqlError(102, "Incorrect syntax near the end of the batch: END expected.");
            if (t[i].Is("END")) { i++; return r; }
            r.Add(Statement(t, ref i));
        }
    }

    /// <summary>An expression: up to the next statement at the same depth (or a comma in a list).</summary>
    public static List<Tok> Expr(List<Tok> t, ref int i, bool comma)
    {
        int s = i, depth = 0, cs = 0;
        for (; i < t.Count; i++)
        {
            var x = t[i];
            if (x.IsOp("(")) depth++;
            else if (x.IsOp(")")) { if (depth == 0) break; depth--; }
            else if (depth == 0)
            {
                if (x.Is("CASE")) cs++;
                else if (x.Is("END")) { if (cs == 0) break; cs--; }
                else if (cs == 0 && (x.IsOp(";") || comma && x.IsOp(",") || Start(x) && i > s)) break;
            }
        }
        return t.GetRange(s, i - s);
    }

    /// <summary>A SELECT/INSERT/UPDATE/DELETE or DDL statement, up to where the next statement starts.</summary>
    static List<Tok> Dml(List<Tok> t, ref int i)
    {
        int s = i, depth = 0, cs = 0;
        string head = t[i].T.ToUpperInvariant();
        bool set = false, values = false, select = head == "SELECT";
        for (i++; i < t.Count; i++)
        {
            var x = t[i];
            if (x.IsOp("(")) { depth++; continue; }
            if (x.IsOp(")")) { if (--depth < 0) break; continue; }
            if (depth > 0) continue;
            if (x.Is("CASE")) { cs++; continue; }
            if (x.Is("END")) { if (cs == 0) break; cs--; continue; }
            if (cs > 0) continue;
            if (x.IsOp(";")) break;
            if (x.Is("VALUES")) values = true;
            if (!Start(x)) continue;
            var prev = t[i - 1];
            string u = x.T.ToUpperInvariant();
            if (u == "SELECT" && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || head == "INSERT" && !values && !select)) { select = true; continue; }
            if (u == "SET" && head == "UPDATE" && !set) { set = true; continue; }
            break;
        }
        return t.GetRange(s, i - s);
    }

    public static string TypeName(List<Tok> t, ref int i)
    {
        if (i >= t.Count || !t[i].IsName) throw Dialect.Syntax(i < t.Count ? t[i] : new Tok(K.Op, ""));
        string n = t[i++].T.ToLowerInvariant();
        if (i < t.Count && t[i].IsOp("("))
        {
            var a = new List<string>();
            for (i++; i < t.Count && !t[i].IsOp(")"); i++) if (!t[i].IsOp(",")) a.Add(t[i].T.ToLowerInvariant());
            i++; n += "(" + string.Join(",", a) + ")";
        }
        if (At(t, i, "VARYING")) i++;
        return n;
    }

    static Stmt Exec(List<Tok> t, ref int i, Stmt s)
    {
        if (i < t.Count && t[i].IsOp("("))
        {
            i++; s.Kind = "execsql"; s.A = Expr(t, ref i, false); i++;
            return s;
        }
        s.Kind = "exec";
        if (i + 1 < t.Count && t[i].K == K.Var && t[i + 1].IsOp("=")) { s.A = new() { t[i] }; i += 2; }
        if (i >= t.Count || !t[i].IsName) throw Dialect.Syntax(i < t.Count ? t[i] : t[^1]);
        s.Name = t[i++].T;
        while (i + 1 < t.Count && t[i].IsOp(".") && t[i + 1].IsName) { s.Name = t[i + 1].T; i += 2; }
        s.Args = new();
        while (i < t.Count && !t[i].IsOp(";") && !Start(t[i]))
        {
            var a = new Arg();
            if (i + 1 < t.Count && t[i].K == K.Var && t[i + 1].IsOp("=")) { a.Name = t[i].T; i += 2; }
            var v = Expr(t, ref i, true);
            if (v.Count > 0 && (v[^1].Is("OUTPUT") || v[^1].Is("OUT"))) { a.Output = true; v.RemoveAt(v.Count - 1); }
            if (v.Count == 1 && v[0].Is("DEFAULT")) a.Default = true;
            else if (v.Count == 1 && v[0].K == K.Word && !v[0].Is("NULL")) v[0] = new Tok(K.Str, v[0].T);
            a.Target = v.Count == 1 && v[0].K == K.Var ? v[0] : null;
            s.Args.Add(a);
            a.Value = v;
            if (i < t.Count && t[i].IsOp(",")) i++; else break;
        }
        return s;
    }

    /// <summary>CREATE [OR ALTER] PROCEDURE / FUNCTION: its parameters and body.</summary>
    public static Routine Routine(List<Tok> t)
    {
        int i = 1;
        if (At(t, i, "OR")) i += 2;
        var r = new Routine { IsFunction = t[i].Is("FUNCTION") };
        i++;
        r.Name = t[i++].T;
        while (i + 1 < t.Count && t[i].IsOp(".") && t[i + 1].IsName) { r.Name = t[i + 1].T; i += 2; }
        bool paren = i < t.Count && t[i].IsOp("(");
        if (paren) i++;
        while (i < t.Count && t[i].K == K.Var)
        {
            var p = new Param { Name = t[i++].T };
            if (At(t, i, "AS")) i++;
            p.Type = TypeName(t, ref i);
            if (i < t.Count && t[i].IsOp("=")) { i++; p.Default = new(); while (i < t.Count && !t[i].IsOp(",") && !t[i].IsOp(")") && !At(t, i, "OUT", "OUTPUT", "READONLY", "AS")) p.Default.Add(t[i++]); }
            while (At(t, i, "OUT", "OUTPUT", "READONLY")) { p.Output |= !t[i].Is("READONLY"); i++; }
            r.Params.Add(p);
            if (i < t.Count && t[i].IsOp(",")) i++;
        }
        if (paren && i < t.Count && t[i].IsOp(")")) i++;
        if (r.IsFunction)
        {
            if (!At(t, i, "RETURNS")) throw Dialect.Syntax(t[Math.Min(i, t.Count - 1)]);
            i++; r.ReturnType = TypeName(t, ref i);
        }
        while (i < t.Count && !t[i].Is("AS")) i++;
        r.Body = Parse(t.GetRange(i + 1, t.Count - i - 1));
        return r;
    }
}

// ------------------------------------------------------------------------------------------- session
/// <summary>One client connection's state, and the interpreter that runs its T-SQL.</summary>
sealed class Session
{
    [ThreadStatic] public static Session Current;
    public readonly Db Db; public ISink Out;
    public string Database = "acc"; public bool NoCount, Startup; public Func<bool> Cancelled = () => false; public long RowCount; public object Identity; public int TranCount; 

    public Session(Db db, ISink sink) { Db = db; Out = sink; }

    SqliteCommand Cmd(string sql) { var c = Db.Conn.CreateCommand(); c.CommandText = sql; return c; }

    // ---------------------------------------------------------------- entry points
    public void Batch(string sql, Scope sc = null)
    {
        Current = this;
        Run(Parser.Parse(Dialect.Lex(sql)), sc ?? new Scope());
    }

    /// <summary>sp_executesql: @stmt with the parameters that @params declares.</summary>
    public void Dynamic(string stmt, string decl, List<Arg> args, bool inProc)
    {
        var sc = new Scope { InProc = inProc };
        var ps = new List<Param>();
        if (!string.IsNullOrWhiteSpace(decl))
            foreach (var d in Dialect.Commas(Dialect.Lex(decl)))
            {
                int i = 1;
                var p = new Param { Name = d[0].T };
                if (i < d.Count && d[i].Is("AS")) i++;
                p.Type = Parser.TypeName(d, ref i);
                p.Output = i < d.Count && (d[i].Is("OUTPUT") || d[i].Is("OUT"));
                ps.Add(p);
            }
        Bind(new Routine { Name = "sp_executesql", Params = ps }, args, sc);
        Batch(stmt, sc);
        Outputs(ps, args, sc);
    }

    /// <summary>A stored procedure called by name; output arguments get their values back. Answers the return status.</summary>
    public int Call(string name, List<Arg> args, bool inProc = true)
    {
        Current = this;
        if (!Db.Routines.TryGetValue(name.ToLowerInvariant(), out var r) || r.IsFunction)
            throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var sc = new Scope { InProc = inProc, Routine = r };
        Bind(r, args, sc);
        bool nc = NoCount;
        try { Run(r.Body, sc); }
        finally { NoCount = nc; }
        Outputs(r.Params, args, sc);
        return sc.Return == null ? 0 : (int)Conv.ToLong(sc.Return, "int");
    }

    void Bind(Routine r, List<Arg> args, Scope sc)
    {
        int pos = 0;
        var given = new HashSet<Param>();
        foreach (var a in args)
        {
            Param p;
            // An unnamed argument after a named one is still bound by position here, whereas SQL
            // Server rejects that call with error 119, requiring every later argument to be passed
            // as '@name = value'.
            if (a.Name == null)
            {
                if (pos >= r.Params.Count) throw new SqlError(8144, $"Procedure or function {r.Name} has too many arguments specified.");
                p = r.Params[pos++];
            }
            else
            {
                // SQL Server's parser drops the blanks around a name, so "@X " names the parameter @X.
                p = r.Params.Find(x => x.Name.Equals(a.Name.Trim(), StringComparison.OrdinalIgnoreCase));
                if (p == null) throw new SqlError(8145, $"{a.Name} is not a parameter for procedure {r.Name}.");
            }
            if (a.Default) continue;
            given.Add(p);
            sc.Vars[p.Name.ToLowerInvariant()] = new Var { Type = p.Type, Value = Conv.Coerce(a.Value, p.Type) };
        }
        foreach (var p in r.Params.Where(p => !given.Contains(p)))
        {
            if (p.Default == null)
                throw r.Name == "sp_executesql" ? new SqlError(8178, $"The parameterized query expects the parameter '{p.Name}', which was not supplied.")
                    : new SqlError(201, $"Procedure or function '{r.Name}' expects parameter '{p.Name}', which was not supplied.");
            sc.Vars[p.Name.ToLowerInvariant()] = new Var { Type = p.Type, Value = p.Default == null ? null : Conv.Coerce(Eval(p.Default, sc), p.Type) };
        }
    }

    static void Outputs(List<Param> ps, List<Arg> args, Scope sc)
    {
        int pos = 0;
        foreach (var a in args)
        {
            var p = a.Name == null ? ps.ElementAtOrDefault(pos++) : ps.Find(x => x.Name.Equals(a.Name.Trim(), StringComparison.OrdinalIgnoreCase));
            if (a.Output && p != null && p.Output) a.Value = sc.Vars[p.Name.ToLowerInvariant()].Value;
        }
    }

    /// <summary>A scalar function called from SQLite: runs its body and answers its RETURN value.</summary>
    public object Function(Routine r, object[] args)
    {
        var sc = new Scope { InProc = true, Routine = r };
        if (args.Length != r.Params.Count) throw new SqlError(313, $"An insufficient number of arguments were supplied for the procedure or function {r.Name}.");
        for (int i = 0; i < args.Length; i++)
            sc.Vars[r.Params[i].Name.ToLowerInvariant()] = new Var { Type = r.Params[i].Type, Value = Conv.Coerce(args[i] is DBNull ? null : args[i], r.Params[i].Type) };
        var (o, rc) = (Out, RowCount);
        Out = new NullSink();
        try { Run(r.Body, sc); }
        finally { (Out, RowCount) = (o, rc); }
        return Conv.Coerce(sc.Return, r.ReturnType);
    }

    // ---------------------------------------------------------------- statements
    /// <summary>Runs statements; true when one of them was RETURN.</summary>
    bool Run(List<Stmt> body, Scope sc) => body.Any(s => Exec(s, sc));

    bool Exec(Stmt s, Scope sc)
    {
        if (Cancelled()) throw new OperationCanceledException();
        try
        {
            switch (s.Kind)
            {
                case "block": return Run(s.Body, sc);
                case "if": return Truth(s.A, sc) ? Exec(s.Then, sc) : s.Else != null && Exec(s.Else, sc);
                case "return":
                    if (s.A != null) sc.Return = Eval(s.A, sc);
                    return true;
                case "declare":
                    foreach (var (name, type, init) in s.Decl)
                    {
                        if (sc.Vars.ContainsKey(name.ToLowerInvariant()))
                            throw new SqlError(134, $"The variable name '{name}' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                        sc.Vars[name.ToLowerInvariant()] = new Var { Type = type, Value = init == null ? null : Conv.Coerce(Eval(init, sc), type) };
                    }
                    break;
                case "set":
                    var v = Get(sc, s.Name);
                    v.Value = Conv.Coerce(Eval(s.A, sc), v.Type);
                    RowCount = 1;
                    break;
                case "option":
                    // Of all SET options, this stub honours only NOCOUNT; any other option, such
                    // as XACT_ABORT or ANSI_NULLS, is accepted and has no effect, whereas SQL
                    // Server applies it to the session.
                    if (s.A.Count > 1 && s.A[0].Is("NOCOUNT")) NoCount = s.A[1].Is("ON");
                    break;
                case "sql": Sql(s.A, sc); break;
                case "exec": ExecProc(s, sc); break;
                case "execsql": Batch(Conv.ToStr(Eval(s.A, sc)) ?? "", new Scope { InProc = sc.InProc }); Current = this; break;
                case "table": Table(s.A); break;
                case "routine": Define(s.A); break;
            }
            return false;
        }
        catch (SqliteException e)
        {
            Console.Error.WriteLine($"stand-in: SQLite said {e.Message} for: {Dialect.Emit(s.A ?? new())}");
            throw Map(e, s.Line, sc);
        }
        catch (SqlError e)
        {
            if (e.Line == 0) e.Line = s.Line;
            e.Proc ??= sc.Routine?.Name;
            throw;
        }
    }

    void ExecProc(Stmt s, Scope sc)
    {
        var args = s.Args.Select(a => new Arg { Name = a.Name, Output = a.Output, Default = a.Default, Target = a.Target, Value = a.Default ? null : Eval((List<Tok>)a.Value, sc) }).ToList();
        int status = 0;
        if (s.Name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            if (args.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
            Dynamic(Conv.ToStr(args[0].Value), args.Count > 1 && args[1].Name == null ? Conv.ToStr(args[1].Value) : null,
                args.Skip(args.Count > 1 && args[1].Name == null ? 2 : 1).ToList(), true);
        }
        else status = Call(s.Name, args);
        Current = this;
        foreach (var a in args.Where(a => a.Output && a.Target != null)) { var v = Get(sc, a.Target.T); v.Value = Conv.Coerce(a.Value, v.Type); }
        if (s.A != null) Get(sc, s.A[0].T).Value = (long)status;
    }

    // ---------------------------------------------------------------- SQL
    Var Get(Scope sc, string name) => sc.Vars.TryGetValue(name.ToLowerInvariant(), out var v) ? v
        : throw new SqlError(137, $"Must declare the scalar variable \"{name}\".");

    object Global(string name) => name.ToLowerInvariant() switch
    {
        "@@rowcount" => RowCount,
        "@@identity" => Identity,
        "@@trancount" => (long)TranCount,
        "@@version" => Db.Version,
        "@@spid" => 51L,
        "@@servername" => "ACC",
        _ => 0L
    };

    SqliteCommand Prepare(Query q, Scope sc)
    {
        var c = Cmd(q.Sql);
        foreach (var v in q.Vars)
            c.Parameters.AddWithValue(Dialect.VarParam(v), (v.StartsWith("@@") ? Global(v) : Get(sc, v).Value) ?? DBNull.Value);
        return c;
    }

    Query Translate(List<Tok> t, Scope sc) =>
        Dialect.Translate(t, n => n.StartsWith("@@") ? null : sc.Vars.TryGetValue(n.ToLowerInvariant(), out var v) ? v.Type : null, Db);

    public object Eval(List<Tok> e, Scope sc)
    {
        if (e.Count == 1 && e[0].K == K.Var && !e[0].T.StartsWith("@@")) return Get(sc, e[0].T).Value;
        if (e.Count == 1 && e[0].K == K.Str) return e[0].T;
        if (e.Count == 1 && e[0].Is("NULL")) return null;
        var q = Translate(new List<Tok> { new(K.Word, "SELECT") }.Concat(e).ToList(), sc);
        using var c = Prepare(q, sc);
        var r = c.ExecuteScalar();
        return r is DBNull ? null : r;
    }

    bool Truth(List<Tok> cond, Scope sc)
    {
        var e = new List<Tok> { new(K.Word, "CASE"), new(K.Word, "WHEN") };
        e.AddRange(cond);
        e.AddRange(new Tok[] { new(K.Word, "THEN"), new(K.Num, "1"), new(K.Word, "ELSE"), new(K.Num, "0"), new(K.Word, "END") });
        return Conv.ToLong(Eval(e, sc), "int") == 1;
    }

    void Sql(List<Tok> t, Scope sc)
    {
        var q = Translate(t, sc);
        using var c = Prepare(q, sc);
        if (q.Select)
        {
            using var r = c.ExecuteReader();
            if (q.Assign != null)
            {
                long n = 0;
                while (r.Read())
                {
                    n++;
                    for (int k = 0; k < q.Assign.Count && k < r.FieldCount; k++)
                    { var v = Get(sc, q.Assign[k]); v.Value = Conv.Coerce(r.IsDBNull(k) ? null : r.GetValue(k), v.Type); }
                }
                RowCount = n;
                return;
            }
            var (cols, rows) = Result(r, q);
            RowCount = rows.Count;
            Out.Result(cols, rows);
            Out.Done(sc.InProc, 0xC1, NoCount ? null : rows.Count);
            return;
        }
        int count = c.ExecuteNonQuery();
        RowCount = count;
        if (q.Cmd == 0xC3 && count > 0 && q.Table != null && Db.Identity.ContainsKey(q.Table.ToLowerInvariant()))
            Identity = Cmd("SELECT last_insert_rowid()").ExecuteScalar();
        Out.Done(sc.InProc, q.Cmd, NoCount ? null : count);
    }

    /// <summary>Reads a result set, typing each column as its table declares it, else by its expression, else by its values.</summary>
    (List<Column>, List<object[]>) Result(SqliteDataReader r, Query q)
    {
        int n = r.FieldCount;
        var schema = r.GetSchemaTable();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[n];
            for (int k = 0; k < n; k++) row[k] = r.IsDBNull(k) ? null : r.GetValue(k);
            rows.Add(row);
        }
        var cols = new List<Column>();
        for (int k = 0; k < n; k++)
        {
            string type = null;
            var sr = schema.Rows[k];
            if (sr["BaseTableName"] is string bt && sr["BaseColumnName"] is string bc) type = Db.ColumnType(bt, bc);
            type ??= q.Hints?.ElementAtOrDefault(k) ?? Conv.TypeOfValues(rows, k);
            string name = q.Names?.ElementAtOrDefault(k) ?? r.GetName(k);
            if ((type.StartsWith("nchar(") || type.StartsWith("char(")) && int.TryParse(type.Split('(', ')')[1], out var w))
                foreach (var row in rows) if (row[k] != null) row[k] = Conv.ToStr(row[k]).PadRight(w);
            cols.Add(new Column { Name = name, Type = type });
        }
        return (cols, rows);
    }

    static SqlError Map(SqliteException e, int line, Scope sc)
    {
        string m = e.Message, d = m.Contains(": ") ? m[(m.IndexOf(": ", StringComparison.Ordinal) + 2)..].Trim('\'', '.', ' ') : m;
        if (d.StartsWith("SQLite Error")) d = d[(d.IndexOf('\'') + 1)..];
        string tail = d.Contains(": ") ? d[(d.LastIndexOf(": ", StringComparison.Ordinal) + 2)..] : d;
        // Error numbers here come from matching the text of SQLite's message. A message that
        // matches none of these cases keeps SQLite's wording under number 50000, a number SQL
        // Server uses only for user-raised errors and never for its own.
        var (num, msg) =
            d.StartsWith("no such table") ? (208, $"Invalid object name '{tail}'.") :
            d.StartsWith("no such column") ? (207, $"Invalid column name '{tail}'.") :
            d.StartsWith("no such function") ? (195, $"'{tail}' is not a recognized built-in function name.") :
            d.StartsWith("UNIQUE constraint") ? (2627, $"Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key in object 'dbo.{tail.Split('.')[0]}'.") :
            d.StartsWith("NOT NULL constraint") ? (515, $"Cannot insert the value NULL into column '{tail.Split('.').Last()}', table 'dbo.{tail.Split('.')[0]}'; column does not allow nulls. INSERT fails.") :
            d.StartsWith("CHECK constraint") && d.Contains("length(rtrim") ? (8152, "String or binary data would be truncated.") :
            d.StartsWith("CHECK constraint") ? (547, "The statement conflicted with a CHECK constraint.") :
            d.StartsWith("FOREIGN KEY constraint") ? (547, "The statement conflicted with a FOREIGN KEY constraint.") :
            d.Contains("syntax error") ? (102, "Incorrect syntax: " + d) :
            d.Contains("already exists") ? (2714, $"There is already an object named '{d.Split(' ').ElementAtOrDefault(1)?.Trim('"')}' in the database.") :
            (50000, d);
        return new SqlError(num, msg, line) { Proc = sc.Routine?.Name };
    }

    // ---------------------------------------------------------------- transactions
    public void Begin()
    {
        if (TranCount++ > 0) return;
        // The first BEGIN holds one gate for the whole database until the outermost COMMIT or a
        // ROLLBACK, so every other session's transaction waits. SQL Server instead locks rows,
        // pages or tables as the work needs them.
        Monitor.Enter(Db.Gate);
        Cmd("BEGIN").ExecuteNonQuery();
        Out.Tran(8);
    }

    public void Commit()
    {
        if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount > 0) return;
        try { Cmd("COMMIT").ExecuteNonQuery(); }
        finally { Monitor.Exit(Db.Gate); }
        Out.Tran(9);
    }

    public void Rollback()
    {
        if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        TranCount = 0;
        try { Cmd("ROLLBACK").ExecuteNonQuery(); }
        finally { Monitor.Exit(Db.Gate); }
        Out.Tran(10);
    }

    // ---------------------------------------------------------------- definitions
    void Table(List<Tok> t)
    {
        var sql = Dialect.CreateTable(t, Db);
        if (!(Startup && Db.Exists(sql.Split('"')[1])))
            Cmd(sql).ExecuteNonQuery();
    }

    void Define(List<Tok> t)
    {
        var r = Parser.Routine(t);
        string key = r.Name.ToLowerInvariant();
        if (!t[1].Is("OR") && Db.Routines.ContainsKey(key) && !Startup)
            throw new SqlError(2714, $"There is already an object named '{r.Name}' in the database.");
        Db.Routines[key] = r;
        if (r.IsFunction) Db.Conn.CreateFunction(r.Name, (object[] a) => Current.Function(r, a), false);
    }
}

// ------------------------------------------------------------------------------------------- conversions
/// <summary>Values as SQL Server converts them; in SQLite they are long, double, string (dates as text) or byte[].</summary>
static class Conv
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>The code page of the server's collation, SQL_Latin1_General_CP1_CI_AS: varchar text, CHAR and ASCII.</summary>
    public static readonly System.Text.Encoding Ansi = AnsiCodePage();
    static System.Text.Encoding AnsiCodePage()
    {
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        return System.Text.Encoding.GetEncoding(1252);
    }
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

    static (string b, int n, int s) Parts(string type)
    {
        var p = type.ToLowerInvariant().Split('(', ',', ')');
        return (p[0].Trim(), p.Length > 1 && int.TryParse(p[1], out var n) ? n : p.Length > 1 && p[1] == "max" ? -1 : 0,
            p.Length > 2 && int.TryParse(p[2], out var s) ? s : 0);
    }

    /// <summary>Converts a value to a declared type (a variable, a parameter, CONVERT/CAST).</summary>
    public static object Coerce(object v, string type, bool cast = false)
    {
        if (v is DBNull) v = null;
        if (v == null) return null;
        if (type == null) return Norm(v);
        var (b, n, s) = Parts(type);
        switch (b)
        {
            case "int": case "bigint": case "smallint": case "tinyint": return ToLong(v, b);
            case "bit": return ToBool(v) ? 1L : 0L;
            case "decimal": case "numeric": return Round(ToDouble(v, b), s);
            case "money": case "smallmoney": return Round(ToDouble(v, b), 4);
            case "float": case "real": return ToDouble(v, b);
            case "datetime": case "datetime2": case "smalldatetime": case "date":
                var dt = ToDate(v);
                // Date and time values are kept as text to the millisecond with no rounding. SQL
                // Server instead rounds datetime to steps of .000, .003 and .007 seconds, rounds
                // smalldatetime to the minute, and keeps datetime2 to seven fractional digits by
                // default.
                return b == "date" ? dt.ToString("yyyy-MM-dd", Inv) : dt.ToString(DateFormat, Inv);
            case "uniqueidentifier":
                return Guid.TryParse(ToStr(v), out var g) ? g.ToString().ToUpperInvariant() : throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
            case "varbinary": case "binary": case "image": return v is byte[] ? v : System.Text.Encoding.Unicode.GetBytes(ToStr(v));
        }
        if (!Dialect.IsString(b)) return Norm(v);
        string str = ToStr(v);
        if (n == 0 && !b.Contains("text")) n = cast ? 30 : 1;
        if (n > 0 && str.Length > n) str = str[..n];
        if (b is "nchar" or "char" && n > 0) str = str.PadRight(n);
        return str;
    }

    static double Round(double d, int s) => (double)Math.Round((decimal)d, s, MidpointRounding.AwayFromZero);

    /// <summary>A client's value as SQLite keeps it.</summary>
    public static object Norm(object v) => v switch
    {
        null or DBNull => null,
        bool x => x ? 1L : 0L,
        byte or short or int or long or sbyte or ushort or uint => Convert.ToInt64(v),
        decimal m => (double)m,
        float f => (double)f,
        DateTime d => d.ToString(DateFormat, Inv),
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v
    };

    static SqlError Fail(object v, string type) =>
        new(245, $"Conversion failed when converting the nvarchar value '{v}' to data type {type}.");

    public static long ToLong(object v, string type)
    {
        long r = v switch
        {
            long l => l,
            int i => i,
            bool b => b ? 1 : 0,
            double d => (long)Math.Truncate(d),
            decimal m => (long)Math.Truncate(m),
            string s when s.Trim() == "" => 0,
            string s => long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, Inv, out var x) ? x : throw Fail(s, type),
            _ => Convert.ToInt64(v, Inv)
        };
        if (type == "int" && r is < int.MinValue or > int.MaxValue || type == "smallint" && r is < short.MinValue or > short.MaxValue || type == "tinyint" && r is < 0 or > 255)
            throw new SqlError(8115, $"Arithmetic overflow error converting expression to data type {type}.");
        return r;
    }

    public static double ToDouble(object v, string type = "float") => v switch
    {
        long l => l,
        double d => d,
        bool b => b ? 1 : 0,
        string s when s.Trim() == "" && type == "float" => 0,
        string s => double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var x) ? x : throw new SqlError(8114, $"Error converting data type nvarchar to {type}."),
        _ => Convert.ToDouble(v, Inv)
    };

    public static decimal ToDecimal(object v) => v switch
    {
        double d => (decimal)d,
        string s => decimal.Parse(s.Trim(), NumberStyles.Float, Inv),
        _ => Convert.ToDecimal(v, Inv)
    };

    public static bool ToBool(object v) => v switch
    {
        bool b => b,
        string s when bool.TryParse(s.Trim(), out var b) => b,
        string s => ToDouble(s, "bit") != 0,
        _ => ToDouble(v) != 0
    };

    public static DateTime ToDate(object v)
    {
        if (v is DateTime d) return d;
        var s = ToStr(v).Trim();
        string[] f = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyyMMdd", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm" };
        if (DateTime.TryParseExact(s, f, Inv, DateTimeStyles.None, out d) || DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
        throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
    }

    public static string ToStr(object v) => v switch
    {
        null or DBNull => null,
        string s => s,
        double d => d.ToString("0.############", Inv),
        byte[] b => "0x" + Convert.ToHexString(b),
        IFormattable f => f.ToString(null, Inv),
        _ => v.ToString()
    };

    /// <summary>The type of a computed column, from the values SQLite gave: int if they fit, else bigint; text; float.</summary>
    public static string TypeOfValues(List<object[]> rows, int k)
    {
        bool text = false, real = false, blob = false, big = false;
        foreach (var r in rows)
            switch (r[k])
            {
                case string: text = true; break;
                case double: real = true; break;
                case byte[]: blob = true; break;
                case long l when l is < int.MinValue or > int.MaxValue: big = true; break;
            }
        return text ? "nvarchar(4000)" : blob ? "varbinary(max)" : real ? "float" : big ? "bigint" : "int";
    }
}
