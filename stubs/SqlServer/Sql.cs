// Stand-in for Microsoft SQL Server: T-SQL tokens, statement splitting and the rewrites that turn the T-SQL forms the
// program sends into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal enum Tk { Word, Quoted, Str, Num, Var, Op }

    internal sealed class Token
    {
        internal Tk Kind;
        internal string Text;
        internal int Pos;
        internal string U { get { return Kind == Tk.Word ? Text.ToUpperInvariant() : Kind == Tk.Op ? Text : ""; } }
        internal bool Is(string s) { return (Kind == Tk.Word || Kind == Tk.Op) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase); }
        internal bool IsName { get { return Kind == Tk.Word || Kind == Tk.Quoted; } }
        public override string ToString() { return Text; }
    }

    internal sealed class SqlError : Exception
    {
        internal int Number;
        internal SqlError(int number, string message) : base(message) { Number = number; }
    }

    internal sealed class Stmt
    {
        internal string Kind = "";   // "" simple, IF, BLOCK, PROC
        internal List<Token> Toks = new List<Token>();
        internal Stmt Then, Else;
        internal List<Stmt> Body;
        internal string Raw;
    }

    internal static class Sql
    {
        internal static List<Token> Lex(string s)
        {
            List<Token> r = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int start = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    if (c != '\'') i++;
                    StringBuilder sb = new StringBuilder();
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Token { Kind = Tk.Str, Text = sb.ToString(), Pos = start });
                    continue;
                }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    StringBuilder sb = new StringBuilder();
                    i++;
                    while (i < s.Length)
                    {
                        if (s[i] == close) { if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Token { Kind = Tk.Quoted, Text = sb.ToString(), Pos = start });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    if (c == '0' && i < s.Length && (s[i] == 'x' || s[i] == 'X'))
                    {
                        i++;
                        while (i < s.Length && Uri.IsHexDigit(s[i])) i++;
                    }
                    r.Add(new Token { Kind = Tk.Num, Text = s.Substring(start, i - start), Pos = start });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#' || c == '@' || c == '$')
                {
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    r.Add(new Token { Kind = c == '@' ? Tk.Var : Tk.Word, Text = s.Substring(start, i - start), Pos = start });
                    continue;
                }
                string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "+=" || two == "-=" || two == "!<" || two == "!>")
                {
                    r.Add(new Token { Kind = Tk.Op, Text = two, Pos = start });
                    i += 2;
                    continue;
                }
                r.Add(new Token { Kind = Tk.Op, Text = c.ToString(), Pos = start });
                i++;
            }
            return r;
        }

        /// <summary>Splits a script at lines holding only GO.</summary>
        internal static IEnumerable<string> SplitGo(string sql)
        {
            return System.Text.RegularExpressions.Regex.Split(sql, @"^\s*GO\s*;?\s*$", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        private static readonly HashSet<string> Starters = new HashSet<string> {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "IF", "ELSE", "BEGIN", "END", "EXEC",
            "EXECUTE", "USE", "SET", "DECLARE", "PRINT", "RETURN", "GRANT", "DENY", "REVOKE", "BACKUP", "RESTORE", "TRUNCATE",
            "COMMIT", "ROLLBACK", "RAISERROR", "DBCC", "CHECKPOINT", "RECONFIGURE", "WITH" };

        internal static List<Stmt> Parse(List<Token> t, string raw)
        {
            int i = 0;
            return ParseList(t, ref i, raw, null);
        }

        private static List<Stmt> ParseList(List<Token> t, ref int i, string raw, string endWord)
        {
            List<Stmt> list = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].Is(";")) { i++; continue; }
                if (endWord != null && t[i].Is("END"))
                {
                    i++;
                    if (endWord != "" && i < t.Count && t[i].Is(endWord)) i++;
                    return list;
                }
                list.Add(ParseOne(t, ref i, raw));
            }
            if (endWord != null)
                throw new SqlError(102, "Incorrect syntax near the end of the batch: END expected.");
            return list;
        }

        private static bool Next(List<Token> t, int i, string w) { return i < t.Count && t[i].Is(w); }

        private static Stmt ParseOne(List<Token> t, ref int i, string raw)
        {
            while (i < t.Count && t[i].Is(";")) i++;
            if (i >= t.Count)
                return new Stmt();
            string u = t[i].U;
            if (u == "IF")
            {
                Stmt s = new Stmt { Kind = u };
                i++;
                s.Toks = ReadUntilStarter(t, ref i, "IF");
                s.Then = ParseOne(t, ref i, raw);
                int save = i;
                while (i < t.Count && t[i].Is(";")) i++;
                if (u == "IF" && Next(t, i, "ELSE"))
                {
                    i++;
                    s.Else = ParseOne(t, ref i, raw);
                }
                else
                    i = save;
                return s;
            }
            if (u == "BEGIN" && !(Next(t, i + 1, "TRAN") || Next(t, i + 1, "TRANSACTION") || Next(t, i + 1, "DISTRIBUTED")))
            {
                i++;
                return new Stmt { Kind = "BLOCK", Body = ParseList(t, ref i, raw, "") };
            }
            if ((u == "CREATE" || u == "ALTER") && i + 1 < t.Count && (Next(t, i + 1, "PROC") || Next(t, i + 1, "PROCEDURE") || Next(t, i + 1, "FUNCTION")
                || (Next(t, i + 1, "OR") && (Next(t, i + 3, "PROC") || Next(t, i + 3, "PROCEDURE")))))
            {
                Stmt s = new Stmt { Kind = "PROC", Raw = raw.Substring(t[i].Pos), Toks = t.GetRange(i, t.Count - i) };
                i = t.Count;
                return s;
            }
            Stmt simple = new Stmt();
            simple.Toks.Add(t[i++]);
            simple.Toks.AddRange(ReadUntilStarter(t, ref i, u));
            return simple;
        }

        /// <summary>Reads tokens of the statement begun by keyword k until a token that starts another statement.</summary>
        private static List<Token> ReadUntilStarter(List<Token> t, ref int i, string k)
        {
            List<Token> r = new List<Token>();
            int depth = 0, cases = 0;
            bool seenSet = false, seenValues = false, seenTo = false;
            while (i < t.Count)
            {
                Token x = t[i];
                if (x.Is("(")) depth++;
                else if (x.Is(")")) depth--;
                else if (depth == 0)
                {
                    if (x.Is(";")) break;
                    string u = x.U;
                    string prev = r.Count > 0 ? r[r.Count - 1].U : k;
                    if (u == "CASE") cases++;
                    else if (u == "END" && cases > 0) cases--;
                    else if (Starters.Contains(u) && !(u == "END" && cases > 0))
                    {
                        bool belongs =
                            (u == "SELECT" && (prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || prev == "AS"))
                            || ((u == "SELECT" || u == "EXEC" || u == "EXECUTE") && k == "INSERT" && !seenValues)
                            || (u == "SET" && k == "UPDATE" && !seenSet)
                            || ((u == "DELETE" || u == "UPDATE") && prev == "ON")
                            || ((u == "DROP" || u == "ALTER") && k == "ALTER" && (Next(t, i + 1, "COLUMN") || Next(t, i + 1, "CONSTRAINT")))
                            || ((k == "GRANT" || k == "DENY" || k == "REVOKE") && !seenTo)
                            || (u == "WITH" && k != "IF")
                            || (u == "SET" && prev == "DELETE")
                            || (u == "ELSE" && cases > 0);
                        if (!belongs)
                            break;
                        if (u == "SET") seenSet = true;
                        if (u == "SELECT" || u == "EXEC" || u == "EXECUTE") seenValues = true;
                    }
                    if (u == "VALUES") seenValues = true;
                    if (u == "TO") seenTo = true;
                }
                r.Add(x);
                i++;
            }
            return r;
        }

        internal static string Q(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }
        internal static string Lit(string s) { return "'" + s.Replace("'", "''") + "'"; }

        /// <summary>Splits tokens at commas of depth 0.</summary>
        internal static List<List<Token>> SplitCommas(List<Token> t, int from, int to)
        {
            List<List<Token>> r = new List<List<Token>>();
            List<Token> cur = new List<Token>();
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].Is("(")) depth++;
                if (t[i].Is(")")) depth--;
                if (depth == 0 && t[i].Is(",")) { r.Add(cur); cur = new List<Token>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Count > 0) r.Add(cur);
            return r;
        }

        internal static int Close(List<Token> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                if (t[i].Is(")") && --depth == 0) return i;
            }
            throw new SqlError(102, "Incorrect syntax: missing ')'.");
        }

        internal static string Text(IEnumerable<Token> t)
        {
            StringBuilder sb = new StringBuilder();
            Token prev = null;
            foreach (Token x in t)
            {
                if (prev != null && !(x.Is(".") || prev.Is(".") || x.Is(",") || x.Is(")") || prev.Is("(") || (x.Is("(") && prev.IsName)))
                    sb.Append(' ');
                sb.Append(x.Kind == Tk.Str ? Lit(x.Text) : x.Kind == Tk.Quoted ? "[" + x.Text + "]" : x.Text);
                prev = x;
            }
            return sb.ToString();
        }

        private static readonly HashSet<string> CharTypes = new HashSet<string> { "CHAR", "VARCHAR", "NCHAR", "NVARCHAR", "TEXT", "NTEXT", "SYSNAME" };

        /// <summary>CREATE TABLE: IDENTITY columns, collations, (max) sizes, storage clauses.</summary>
        internal static List<Token> CreateTable(List<Token> t, int open)
        {
            int close = Close(t, open);
            List<List<Token>> items = SplitCommas(t, open + 1, close);
            string identity = null;
            List<List<Token>> outItems = new List<List<Token>>();
            foreach (List<Token> item in items)
            {
                List<Token> it = Strip(item);
                if (it.Count == 0) continue;
                string first = it[0].U;
                if (first == "CONSTRAINT" || first == "PRIMARY" || first == "UNIQUE" || first == "FOREIGN" || first == "CHECK" || first == "INDEX")
                {
                    outItems.Add(it);
                    continue;
                }
                int idIdx = it.FindIndex(x => x.Is("IDENTITY"));
                if (idIdx > 0)
                {
                    identity = it[0].Text;
                    int end = idIdx + 1 < it.Count && it[idIdx + 1].Is("(") ? Close(it, idIdx + 1) : idIdx;
                    List<Token> rest = it.Skip(end + 1).Where(x => !x.Is("PRIMARY") && !x.Is("KEY")).ToList();
                    List<Token> col = Lex(Q(identity) + " INTEGER PRIMARY KEY AUTOINCREMENT");
                    col.AddRange(rest);
                    outItems.Add(col);
                    continue;
                }
                List<Token> c = new List<Token> { it[0] };
                int i = 1;
                if (i < it.Count && it[i].IsName)
                {
                    string type = it[i].Text.ToUpperInvariant();
                    c.Add(new Token { Kind = Tk.Word, Text = it[i++].Text });
                    if (i < it.Count && it[i].Is("("))
                    {
                        int e = Close(it, i);
                        for (; i <= e; i++)
                            c.Add(it[i].Is("MAX") ? new Token { Kind = Tk.Num, Text = "2147483647" } : it[i]);
                    }
                    if (CharTypes.Contains(type))
                        c.AddRange(Lex("COLLATE TSQL"));
                }
                for (; i < it.Count; i++)
                {
                    if (it[i].Is("COLLATE")) { i++; continue; }
                    if (it[i].Is("DEFAULT") && i + 2 < it.Count && it[i + 1].Kind == Tk.Word && it[i + 2].Is("("))
                    {
                        int e = Close(it, i + 2);
                        c.Add(it[i]);
                        c.Add(new Token { Kind = Tk.Op, Text = "(" });
                        c.AddRange(it.GetRange(i + 1, e - i));
                        c.Add(new Token { Kind = Tk.Op, Text = ")" });
                        i = e;
                        continue;
                    }
                    c.Add(it[i]);
                }
                outItems.Add(c);
            }
            if (identity != null)
            {
                for (int k = 0; k < outItems.Count; k++)
                {
                    List<Token> it = outItems[k];
                    int pk = it.FindIndex(x => x.Is("PRIMARY"));
                    if (pk < 0 || (it.Count > 1 && it[1].Is("INTEGER") && it[2].Is("PRIMARY")))
                        continue;
                    int o = it.FindIndex(pk, x => x.Is("("));
                    List<Token> cols = o < 0 ? new List<Token>() : it.Skip(o + 1).Where(x => x.IsName && !x.Is("ASC") && !x.Is("DESC")).ToList();
                    if (o >= 0 && cols.Count == 1 && string.Equals(cols[0].Text, identity, StringComparison.OrdinalIgnoreCase))
                        outItems.RemoveAt(k--);
                    else
                    {
                        it[pk] = new Token { Kind = Tk.Word, Text = "UNIQUE" };
                        it.RemoveAt(pk + 1);
                    }
                }
            }
            List<Token> r = t.GetRange(0, open + 1);
            for (int k = 0; k < outItems.Count; k++)
            {
                if (k > 0) r.Add(new Token { Kind = Tk.Op, Text = "," });
                r.AddRange(outItems[k]);
            }
            r.Add(t[close]);
            return r;
        }

        /// <summary>Drops CLUSTERED, NONCLUSTERED, WITH (...) and ON [filegroup] storage clauses.</summary>
        internal static List<Token> Strip(List<Token> t)
        {
            List<Token> r = new List<Token>();
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Is("CLUSTERED") || t[i].Is("NONCLUSTERED") || t[i].Is("ROWGUIDCOL")) continue;
                if (t[i].Is("WITH") && i + 1 < t.Count && t[i + 1].Is("(")) { i = Close(t, i + 1); continue; }
                if ((t[i].Is("ON") || t[i].Is("TEXTIMAGE_ON")) && i + 1 < t.Count && t[i + 1].IsName && t[i + 1].Text.ToUpperInvariant() == "PRIMARY")
                { i++; continue; }
                r.Add(t[i]);
            }
            return r;
        }
    }
}
