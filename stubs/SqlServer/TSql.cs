// Stand-in for SQL Server: turns the T-SQL that the program sends into MariaDB statements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServer
{
    // One MariaDB statement made from one T-SQL statement.
    class Stmt
    {
        public string Sql;
        public char Kind = 'Q';  // Q plain, A select that only assigns variables, E procedure call, U use, N nothing to run
        public int Cmd;          // DONE curcmd: 0xC1 select, 0xC3 insert, 0xC4 delete, 0xC5 update, 0xE0 exec
        public string Ret;       // the variable of exec @r = proc
        public string Db;        // the database of use
    }

    class TSql
    {
        enum K { Ws, Str, Id, Var, Num, Op, Grp }

        class Tok
        {
            public K K; public string T; public bool Text;
            public Tok(K k, string t, bool text = false) { K = k; T = t; Text = text; }
        }

        const StringComparison IC = StringComparison.OrdinalIgnoreCase;
        static readonly StringComparer Cmp = StringComparer.OrdinalIgnoreCase;
        static readonly HashSet<string> Hints = new(Cmp) { "nolock", "rowlock", "updlock", "holdlock", "readpast", "readuncommitted", "tablock", "xlock", "paglock", "nowait" };
        static readonly HashSet<string> Funcs = new(Cmp) { "isnull", "coalesce", "getdate", "len", "charindex", "isnumeric", "substring", "datediff", "dateadd", "convert", "cast", "ltrim", "rtrim", "upper", "lower", "left", "right", "replace", "char", "space", "reverse" };
        static readonly HashSet<string> TextFuncs = new(Cmp) { "ltrim", "rtrim", "upper", "lower", "left", "right", "replace", "char", "space", "reverse", "substring" };
        static readonly HashSet<string> Keywords = new(Cmp) { "select", "from", "where", "and", "or", "not", "as", "on", "join", "inner", "outer", "left", "right", "cross", "full", "case", "when", "then", "else", "end", "like", "in", "is", "set", "values", "into", "by", "order", "group", "having", "union", "all", "distinct", "top", "between", "exists", "asc", "desc", "update", "delete", "insert", "with", "escape" };
        static readonly HashSet<string> Starts = new(Cmp) { "select", "insert", "update", "delete", "declare", "exec", "execute", "set", "use", "truncate" };
        static readonly HashSet<string> Verbs = new(Cmp) { "begin", "commit", "rollback", "if", "while", "print", "return", "raiserror", "create", "alter", "drop", "go", "waitfor", "backup" };
        static readonly Dictionary<string, string> Styles = new() { ["103"] = "%d/%m/%Y", ["112"] = "%Y%m%d", ["113"] = "%d %b %Y %H:%i:%s", ["120"] = "%Y-%m-%d %H:%i:%s", ["14"] = "%H:%i:%s" };

        // 'yyyyMMdd HH:mm:ss', a date to SQL Server.
        const string FechaPat = @"(\d{4})(\d\d)(\d\d) (\d\d?:\d\d(:\d\d(\.\d+)?)?)";
        public static object Fecha(object v) => v is string t ? Regex.Replace(t, "^" + FechaPat + "$", "$1-$2-$3 $4") : v;

        // Parameter names of a procedure in order, or null where there is none: (database or null, name).
        public Func<string, string, List<string>> ProcParams;
        readonly HashSet<string> textVars = new(Cmp);

        // The statements of a batch, each translated when it is reached.
        public IEnumerable<Stmt> Translate(string batch, IEnumerable<string> textParams)
        {
            textVars.Clear();
            textVars.UnionWith(textParams);
            bool first = true;
            foreach (var st in Split(Names(Lex(batch))))
            {
                var t = Trim(st);
                // A procedure named without exec (db..proc, ..proc) runs when it opens the batch.
                if (first && (t[0].K == K.Id || t[0].T == ".") && !Starts.Contains(t[0].T) && !Keywords.Contains(t[0].T) && !Verbs.Contains(t[0].T))
                    t.InsertRange(0, new[] { new Tok(K.Id, "exec"), new Tok(K.Ws, " ") });
                first = false;
                yield return One(t);
            }
        }

        static List<Tok> Lex(string s)
        {
            var l = new List<Tok>();
            for (int i = 0, j; i < s.Length; i = j)
            {
                char c = s[i]; j = i + 1;
                if (char.IsWhiteSpace(c)) { while (j < s.Length && char.IsWhiteSpace(s[j])) j++; l.Add(new Tok(K.Ws, s[i..j])); }
                else if (c == '-' && At(s, j, '-')) { while (j < s.Length && s[j] != '\n') j++; l.Add(new Tok(K.Ws, " ")); }
                else if (c == '/' && At(s, j, '*')) { j = s.IndexOf("*/", j + 1); j = j < 0 ? s.Length : j + 2; l.Add(new Tok(K.Ws, " ")); }
                else if (c == '\'' || c is 'N' or 'n' && At(s, j, '\''))
                {
                    if (c != '\'') j++;
                    while (j < s.Length) { if (s[j++] == '\'') { if (At(s, j, '\'')) j++; else break; } }
                    // T-SQL strings know no backslash escapes; MariaDB's do. SQL Server reads 'yyyyMMdd HH:mm:ss' as a date; MariaDB wants the dashes.
                    l.Add(new Tok(K.Str, Regex.Replace(s[i..j].Replace("\\", "\\\\"), "^'" + FechaPat + "'$", "'$1-$2-$3 $4'"), true));
                }
                else if (c == '[')
                {
                    int e = s.IndexOf(']', j); if (e < 0) e = s.Length;
                    l.Add(new Tok(K.Id, "`" + s[j..e].Replace("`", "``") + "`"));
                    j = Math.Min(e + 1, s.Length);
                }
                else if (c == '@' || c == '_' || c == '#' || char.IsLetter(c))
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '@' or '#' or '$')) j++;
                    l.Add(new Tok(c == '@' ? K.Var : K.Id, s[i..j]));
                }
                else if (char.IsDigit(c) || c == '.' && j < s.Length && char.IsDigit(s[j]))
                {
                    while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
                    l.Add(new Tok(K.Num, s[i..j]));
                    // T-SQL reads 1and as 1 and.
                    int w = j; while (w < s.Length && char.IsLetter(s[w])) w++;
                    if (w > j && Keywords.Contains(s[j..w])) l.Add(new Tok(K.Ws, " "));
                }
                else
                {
                    if (j < s.Length && s.Substring(i, 2) is "<>" or "!=" or ">=" or "<=") j++;
                    l.Add(new Tok(K.Op, s[i..j]));
                }
            }
            return l;
        }

        static bool At(string s, int i, char c) => i < s.Length && s[i] == c;
        static bool Is(Tok t, string w) => t.K == K.Id && t.T.Equals(w, IC) || t.K == K.Op && t.T == w;
        static int Next(List<Tok> l, int i) { do i++; while (i < l.Count && l[i].K == K.Ws); return i; }
        static int Prev(List<Tok> l, int i) { do i--; while (i >= 0 && l[i].K == K.Ws); return i; }
        static string Render(IEnumerable<Tok> l) => string.Concat(l.Select(t => t.T));

        static List<Tok> Trim(List<Tok> l)
        {
            int a = Next(l, -1), b = Prev(l, l.Count);
            return a > b ? new List<Tok>() : l.GetRange(a, b - a + 1);
        }

        // db..x and db.dbo.x become db.x, dbo.x becomes x; table hints go.
        static List<Tok> Names(List<Tok> l)
        {
            var o = new List<Tok>();
            for (int i = 0; i < l.Count; i++)
            {
                var t = l[i];
                if (t.T == "." && o.Count > 0 && o[^1].T == ".") continue;
                if (t.K == K.Ws && o.Count > 0 && o[^1].T == ".") continue;
                if (t.K == K.Id && t.T.Trim('`').Equals("dbo", IC) && i + 1 < l.Count && l[i + 1].T == ".") { i++; continue; }
                int h = Is(t, "with") ? Next(l, i) : i;
                if (h < l.Count && Is(l[h], "("))
                {
                    int k = Next(l, h);
                    while (k < l.Count && l[k].K == K.Id && Hints.Contains(l[k].T))
                    {
                        k = Next(l, k);
                        if (k < l.Count && Is(l[k], ",")) k = Next(l, k);
                        else break;
                    }
                    if (k < l.Count && k > Next(l, h) && Is(l[k], ")")) { i = k; continue; }
                }
                o.Add(t);
            }
            return o;
        }

        // Statements end at ';' or where a new one starts.
        static List<List<Tok>> Split(List<Tok> l)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            foreach (var t in l)
            {
                if (Is(t, "(")) depth++; else if (Is(t, ")")) depth--;
                if (depth == 0 && Is(t, ";")) { res.Add(cur); cur = new List<Tok>(); continue; }
                if (depth == 0 && t.K == K.Id && Starts.Contains(t.T) && NewStatement(t.T, cur)) { res.Add(cur); cur = new List<Tok>(); }
                cur.Add(t);
            }
            res.Add(cur);
            return res.Where(s => s.Any(t => t.K != K.Ws)).ToList();
        }

        static bool NewStatement(string w, List<Tok> cur)
        {
            int f = Next(cur, -1), p = Prev(cur, cur.Count);
            if (f >= cur.Count) return false;
            bool Has(string word) { int d = 0; foreach (var t in cur) { if (Is(t, "(")) d++; else if (Is(t, ")")) d--; else if (d == 0 && Is(t, word)) return true; } return false; }
            if (w.Equals("select", IC))
                return !(cur[p].T.ToLower() is "union" or "all" or "except" or "intersect") && !(Is(cur[f], "insert") && !Has("values"));
            if (w.Equals("set", IC)) return !(Is(cur[f], "update") && !Has("set"));
            return true;
        }

        Stmt One(List<Tok> st)
        {
            var r = new Stmt();
            switch (st[0].T.ToLower())
            {
                case "set":
                    int v = Next(st, 0);
                    if (v >= st.Count || st[v].K != K.Var) { r.Kind = 'N'; return r; }
                    break;
                case "declare": return Declare(st);
                case "exec": case "execute": return Exec(st);
                case "use":
                    r.Kind = 'U'; r.Db = Render(st.Skip(1)).Trim().Trim('`');
                    r.Sql = "use `" + r.Db + "`";
                    return r;
                case "select":
                    r.Cmd = 0xC1;
                    if (Assigns(st)) r.Kind = 'A';
                    else st = Aliases(st);
                    break;
                case "insert": r.Cmd = 0xC3; break;
                case "update": r.Cmd = 0xC5; break;
                case "delete":
                    r.Cmd = 0xC4;
                    int n = Next(st, 0);
                    if (n < st.Count && !Is(st[n], "from")) st.Insert(1, new Tok(K.Ws, " from"));
                    break;
            }
            r.Sql = Render(Expr(st));
            return r;
        }

        // select @v = x, @w = y from ... becomes select @v := x, @w := y from ...
        static bool Assigns(List<Tok> st)
        {
            bool any = false;
            int depth = 0;
            for (int i = 1; i < st.Count; i++)
            {
                var t = st[i];
                if (Is(t, "(")) depth++; else if (Is(t, ")")) depth--;
                if (depth == 0 && Is(t, "from")) break;
                if (depth != 0 || t.K != K.Var) continue;
                int p = Prev(st, i), n = Next(st, i);
                if (n < st.Count && Is(st[n], "=") && (Is(st[p], ",") || Is(st[p], "select") || st[p].K == K.Num))
                {
                    st[n] = new Tok(K.Op, ":=");
                    any = true;
                }
            }
            return any;
        }

        // select 'a' = x, y becomes select x as `a`, y.
        static List<Tok> Aliases(List<Tok> st)
        {
            var o = new List<Tok> { st[0] };
            var item = new List<Tok>();
            void Flush()
            {
                int a = Next(item, -1), e = Next(item, a);
                if (e < item.Count && item[a].K == K.Str && Is(item[e], "="))
                    o.AddRange(item.Skip(e + 1).Append(new Tok(K.Ws, " as `" + item[a].T.TrimStart('N', 'n').Trim('\'') + "`")));
                else o.AddRange(item);
                item.Clear();
            }
            int i = 1;
            for (int depth = 0; i < st.Count; i++)
            {
                if (Is(st[i], "(")) depth++; else if (Is(st[i], ")")) depth--;
                if (depth == 0 && Is(st[i], "from")) break;
                if (depth == 0 && Is(st[i], ",")) { Flush(); o.Add(st[i]); }
                else item.Add(st[i]);
            }
            Flush();
            o.AddRange(st.Skip(i));
            return o;
        }

        // declare @a int, @b char(5) = 'x' becomes set @a = NULL, @b = 'x'.
        Stmt Declare(List<Tok> st)
        {
            var sets = new List<string>();
            foreach (var it in SplitTop(st.GetRange(1, st.Count - 1)))
            {
                int v = Next(it, -1);
                if (v >= it.Count || it[v].K != K.Var) continue;
                int eq = it.FindIndex(v, t => Is(t, "="));
                var type = Render(it.GetRange(v + 1, (eq < 0 ? it.Count : eq) - v - 1)).Trim();
                if (Regex.IsMatch(type, @"^(n?(var)?char|n?text|xml|sysname)\b", RegexOptions.IgnoreCase)) textVars.Add(it[v].T);
                sets.Add(it[v].T + " = " + (eq < 0 ? "NULL" : Render(Expr(it.GetRange(eq + 1, it.Count - eq - 1))).Trim()));
            }
            return sets.Count == 0 ? new Stmt { Kind = 'N' } : new Stmt { Sql = "set " + string.Join(", ", sets) };
        }

        // exec [@r =] [db.]proc args becomes call db.proc(...), named arguments put in the procedure's order.
        Stmt Exec(List<Tok> st)
        {
            var r = new Stmt { Kind = 'E', Cmd = 0xE0 };
            int i = Next(st, 0);
            if (i < st.Count && st[i].K == K.Var && Next(st, i) < st.Count && Is(st[Next(st, i)], "="))
            {
                r.Ret = st[i].T;
                i = Next(st, Next(st, i));
            }
            var name = new List<string>();
            for (; i < st.Count && (st[i].K == K.Id || Is(st[i], ".")); i++)
                if (st[i].K == K.Id) name.Add(st[i].T.Trim('`'));
            if (name.Count == 0) throw new InvalidOperationException("Incorrect syntax near 'exec'.");
            string proc = name[^1], db = name.Count > 1 ? name[0] : null;
            var pos = new List<string>();
            var named = new List<(string, string)>();
            foreach (var raw in SplitTop(st.GetRange(i, st.Count - i)))
            {
                var a = Trim(raw);
                if (a.Count == 0) continue;
                if (a[^1].K == K.Id && a[^1].T.ToLower() is "output" or "out") a = Trim(a.GetRange(0, a.Count - 1));
                int e = Next(a, 0);
                if (a[0].K == K.Var && e < a.Count && Is(a[e], "="))
                    named.Add((a[0].T.TrimStart('@'), Render(Expr(a.GetRange(e + 1, a.Count - e - 1))).Trim()));
                else pos.Add(Render(Expr(a)).Trim());
            }
            var ps = ProcParams(db, proc);
            var vals = pos;
            if (ps == null) vals.AddRange(named.Select(x => x.Item2));
            else
            {
                while (vals.Count < ps.Count) vals.Add("NULL");
                foreach (var (n, v) in named)
                {
                    int k = ps.FindIndex(x => x.TrimStart('@').Equals(n, IC));
                    if (k < 0) throw new InvalidOperationException("@" + n + " is not a parameter for procedure " + proc + ".");
                    vals[k] = v;
                }
            }
            r.Sql = "call " + (db != null ? "`" + db + "`." : "") + "`" + proc + "`(" + string.Join(", ", vals) + ")";
            return r;
        }

        static List<List<Tok>> SplitTop(List<Tok> l)
        {
            var res = new List<List<Tok>> { new List<Tok>() };
            int depth = 0;
            foreach (var t in l)
            {
                if (Is(t, "(")) depth++; else if (Is(t, ")")) depth--;
                if (depth == 0 && Is(t, ",")) res.Add(new List<Tok>());
                else res[^1].Add(t);
            }
            return res;
        }

        static int Close(List<Tok> l, int i)
        {
            for (int d = 0; i < l.Count; i++)
                if (Is(l[i], "(")) d++;
                else if (Is(l[i], ")") && --d == 0) return i;
            return l.Count;
        }

        // One parenthesis level: functions, CASE, TOP and string '+' are rewritten, inner levels first.
        List<Tok> Expr(List<Tok> l)
        {
            l = new List<Tok>(l);
            string limit = Top(l);
            var o = new List<Tok>();
            for (int i = 0; i < l.Count; i++)
            {
                var t = l[i];
                if (Is(t, "("))
                {
                    int j = Close(l, i);
                    var inner = l.GetRange(i + 1, Math.Min(j, l.Count) - i - 1);
                    int f = Prev(o, o.Count);
                    if (f >= 0 && o[f].K == K.Id && Funcs.Contains(o[f].T))
                    {
                        var fn = o[f].T.ToLower();
                        o.RemoveRange(f, o.Count - f);
                        o.Add(Func(fn, SplitTop(inner).Select(Expr).ToList()));
                    }
                    else
                    {
                        var e = Expr(inner);
                        var g = Render(e);
                        // MariaDB takes no LIMIT in an IN subquery, but does in a derived table inside it.
                        if (f >= 0 && Is(o[f], "in") && e.Count > 0 && e[^1].T.StartsWith(" limit ")) g = "select * from (" + g + ") top_";
                        o.Add(new Tok(K.Grp, "(" + g + ")", IsText(e)));
                    }
                    i = j;
                }
                else if (Is(t, "case"))
                {
                    int j = i + 1;
                    for (int d = 1; j < l.Count; j++)
                        if (Is(l[j], "case")) d++;
                        else if (Is(l[j], "end") && --d == 0) break;
                    var e = Expr(l.GetRange(i + 1, Math.Min(j, l.Count) - i - 1));
                    bool text = e.Where((x, k) => x.Text && Prev(e, k) >= 0 && (Is(e[Prev(e, k)], "then") || Is(e[Prev(e, k)], "else"))).Any();
                    o.Add(new Tok(K.Grp, t.T + Render(e) + (j < l.Count ? l[j].T : ""), text));
                    i = j;
                }
                else o.Add(t);
            }
            o = Concat(o);
            if (limit != null) o.Add(new Tok(K.Ws, " limit " + limit));
            return o;
        }

        // select [distinct] top n: the n is taken out and returned for a limit at the end of the level.
        static string Top(List<Tok> l)
        {
            int s = Next(l, -1);
            if (s >= l.Count || !Is(l[s], "select")) return null;
            int j = Next(l, s);
            if (j < l.Count && Is(l[j], "distinct")) j = Next(l, j);
            if (j >= l.Count || !Is(l[j], "top")) return null;
            int n = Next(l, j);
            if (n >= l.Count || l[n].K != K.Num) return null;
            var v = l[n].T;
            l.RemoveRange(j, n - j + 1);
            return v;
        }

        static bool IsText(List<Tok> e)
        {
            int f = Next(e, -1);
            if (f < e.Count && Is(e[f], "select")) f = Next(e, f);
            return f < e.Count && e[f].Text;
        }

        static bool Atom(Tok t) => t.K is K.Grp or K.Str or K.Num or K.Var || t.K == K.Id && !Keywords.Contains(t.T);

        // a + 'b' + c, where a term is text, becomes concat(a, 'b', c).
        List<Tok> Concat(List<Tok> o)
        {
            var m = new List<Tok>();
            foreach (var t in o)
            {
                int p = Prev(m, m.Count);
                if (t.K == K.Var && textVars.Contains(t.T)) m.Add(new Tok(K.Var, t.T, true));
                else if (t.K == K.Id && p >= 1 && Is(m[p], ".") && m[p - 1].K == K.Id && p == m.Count - 1)
                {
                    var d = new Tok(K.Id, m[p - 1].T + "." + t.T);
                    m.RemoveRange(p - 1, 2); m.Add(d);
                }
                else if (t.K == K.Grp && t.T.StartsWith("(") && p >= 0 && m[p].K == K.Id && !Keywords.Contains(m[p].T))
                {
                    var d = new Tok(K.Grp, m[p].T + t.T);
                    m.RemoveRange(p, m.Count - p); m.Add(d);
                }
                else m.Add(t);
            }
            var sig = Enumerable.Range(0, m.Count).Where(k => m[k].K != K.Ws).ToList();
            int Term(int k)
            {
                int j = k + 1;
                while (j + 1 < sig.Count && m[sig[j]].K == K.Op && m[sig[j]].T is "*" or "/" or "%" && Atom(m[sig[j + 1]])) j += 2;
                return j;
            }
            var res = new List<Tok>();
            int last = 0;
            for (int k = 0; k < sig.Count;)
            {
                if (!Atom(m[sig[k]])) { k++; continue; }
                var terms = new List<(int, int)>();
                int e = Term(k);
                terms.Add((k, e));
                while (e + 1 < sig.Count && Is(m[sig[e]], "+") && Atom(m[sig[e + 1]]))
                {
                    int e2 = Term(e + 1);
                    terms.Add((e + 1, e2));
                    e = e2;
                }
                if (terms.Count > 1 && terms.Any(x => x.Item2 - x.Item1 == 1 && m[sig[x.Item1]].Text))
                {
                    res.AddRange(m.GetRange(last, sig[k] - last));
                    var parts = terms.Select(x => Render(m.GetRange(sig[x.Item1], sig[x.Item2 - 1] - sig[x.Item1] + 1))).ToList();
                    var cat = "concat(" + string.Join(", ", parts) + ")";
                    // A yyyyMMdd date (style 112) joined to an ' HH:mm' time is a date to SQL Server.
                    if (parts.Count == 2 && parts[0].Contains("'%Y%m%d')") && Regex.IsMatch(parts[1], @"^' \d\d?:\d\d(:\d\d)?'$"))
                        cat = $"str_to_date({cat}, '%Y%m%d %H:%i{(parts[1].Length > 8 ? ":%s" : "")}')";
                    res.Add(new Tok(K.Grp, cat, true));
                    last = sig[e - 1] + 1;
                }
                k = e;
            }
            res.AddRange(m.GetRange(last, m.Count - last));
            return res;
        }

        Tok Func(string n, List<List<Tok>> a)
        {
            var s = a.Select(x => Render(x).Trim()).ToList();
            string Arg(int i) => i < s.Count ? s[i] : "NULL";
            string r;
            bool text = false;
            switch (n)
            {
                case "isnull": case "coalesce":
                    r = (n == "isnull" ? "ifnull" : n) + "(" + string.Join(", ", s) + ")";
                    text = a.Any(IsText);
                    break;
                case "getdate": r = "now()"; break;
                case "len": r = "char_length(rtrim(" + Arg(0) + "))"; break;
                case "charindex": r = s.Count > 2 && s[2] != "0" ? $"locate({s[0]}, {s[1]}, greatest({s[2]}, 1))" : $"locate({Arg(0)}, {Arg(1)})"; break;
                case "isnumeric": r = $"ifnull(({Arg(0)}) regexp '^[[:space:]]*[-+]?([0-9]+[.]?[0-9]*|[.][0-9]+)([eE][-+]?[0-9]+)?[[:space:]]*$', 0)"; break;
                case "substring":
                    r = Arg(1) == "0" ? $"substring({s[0]}, 1, ({Arg(2)}) - 1)" : "substring(" + string.Join(", ", s) + ")";
                    text = true;
                    break;
                case "datediff": r = Unit(Arg(0)) == "day" ? $"datediff({Arg(2)}, {Arg(1)})" : $"timestampdiff({Unit(Arg(0))}, {Arg(1)}, {Arg(2)})"; break;
                case "dateadd": r = $"timestampadd({Unit(Arg(0))}, {Arg(1)}, {Arg(2)})"; break;
                case "convert": return Convert(Arg(0), Arg(1), a.Count > 1 ? a[1] : new List<Tok>(), s.Count > 2 ? s[2] : null);
                case "cast":
                    var c = a[0];
                    int asAt = c.FindLastIndex(t => Is(t, "as"));
                    if (asAt < 0) throw new InvalidOperationException("Incorrect syntax near 'cast'.");
                    var x = c.GetRange(0, asAt);
                    return Convert(Render(c.Skip(asAt + 1)), Render(x).Trim(), x, null);
                default:
                    r = n + "(" + string.Join(", ", s) + ")";
                    text = TextFuncs.Contains(n);
                    break;
            }
            return new Tok(K.Grp, r, text);
        }

        static string Unit(string u) => u.ToLower() switch
        {
            "yy" or "yyyy" => "year", "qq" or "q" => "quarter", "mm" or "m" => "month",
            "dd" or "d" or "dy" or "y" or "dayofyear" => "day", "wk" or "ww" => "week",
            "hh" => "hour", "mi" or "n" => "minute", "ss" or "s" => "second", var x => x
        };

        static Tok Convert(string type, string x, List<Tok> xt, string style)
        {
            var m = Regex.Match(type.Trim(), @"^(\w+)\s*(?:\((.*)\))?$");
            string b = m.Groups[1].Value.ToLower(), len = m.Groups[2].Success ? m.Groups[2].Value.Trim() : null;
            if (len != null && len.Equals("max", IC)) len = null;
            string fmt = style != null && Styles.TryGetValue(style, out var f) ? f : null;
            switch (b)
            {
                case "xml": return new Tok(K.Grp, x, IsText(xt));
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname":
                    // A datetime without a style: SQL Server's 'mon dd yyyy hh:miAM'.
                    if (style == null && !IsText(xt))
                        x = $"if(cast({x} as char) regexp '^[0-9]{{4}}-[0-9]{{2}}-[0-9]{{2}} [0-9]{{2}}:[0-9]{{2}}:[0-9]{{2}}', concat(date_format({x}, '%b '), " +
                            $"lpad(day({x}), 2, ' '), date_format({x}, ' %Y '), lpad(date_format({x}, '%l'), 2, ' '), date_format({x}, ':%i%p')), {x})";
                    if (fmt == null) return new Tok(K.Grp, $"cast({x} as char{(len != null ? "(" + len + ")" : "")})", true);
                    return new Tok(K.Grp, len != null ? $"left(date_format({x}, '{fmt}'), {len})" : $"date_format({x}, '{fmt}')", true);
                case "datetime": case "smalldatetime": case "datetime2": case "date":
                    if (fmt != null && IsText(xt)) return new Tok(K.Grp, $"str_to_date({x}, '{fmt}')");
                    return new Tok(K.Grp, $"cast({(x == "''" ? "'1900-01-01'" : x)} as {(b == "date" ? "date" : "datetime")})");
            }
            string t = b switch
            {
                "int" or "integer" or "smallint" or "tinyint" or "bigint" => "signed",
                "bit" => "unsigned",
                "numeric" or "decimal" or "dec" => "decimal(" + (len ?? "18,0") + ")",
                "money" or "smallmoney" => "decimal(19,4)",
                "float" or "real" => "double",
                "uniqueidentifier" => "char(36)",
                _ => type
            };
            return new Tok(K.Grp, $"cast({x} as {t})");
        }
    }
}
