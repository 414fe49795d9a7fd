// Stand-in for Microsoft SQL Server: runs T-SQL batches of one connection against SQLite files (one file a database,
// the others ATTACHed under their names), with variables, IF/ELSE, BEGIN..END, procedures, logins, backups and the
// catalog views the program reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    internal enum ColKind { Int, Bit, Float, Decimal, DateTime, String, Binary }

    internal sealed class Column
    {
        internal string Name;
        internal ColKind Kind;
        internal int Size = 4, Precision = 18, Scale;
        internal bool Max;
    }

    internal sealed class ReturnSignal : Exception { }

    internal sealed partial class Engine
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly object MasterLock = new object();
        private static int generation;
        private int seenGeneration;
        private readonly TdsSession session;
        private SqliteConnection cn;
        private sqlite3 db;
        internal string Database;
        private string home; // the database of the user function being inlined, whose unqualified names are its own
        private readonly HashSet<string> attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private bool nocount, inRpc;
        private int tranCount;
        private long txId, rowCount;
        private HashSet<string> schemas;
        private List<string> hints;

        internal Engine(TdsSession session)
        {
            this.session = session;
        }

        private TdsWriter W { get { return session.W; } }

        // ---- databases -------------------------------------------------------------------------------------------

        private static string MasterFile { get { return Path.Combine(Program.DataFolder, "master.mdf"); } }

        private static SqliteConnection Connect(string file)
        {
            SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Pooling=False");
            c.Open();
            c.CreateCollation("TSQL", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
            Functions.Register(c);
            using (SqliteCommand k = c.CreateCommand())
            {
                k.CommandText = "PRAGMA busy_timeout = 20000";
                k.ExecuteNonQuery();
            }
            return c;
        }

        private static void NonQuery(SqliteConnection c, string sql, params object[] args)
        {
            using (SqliteCommand k = c.CreateCommand())
            {
                k.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    k.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
                k.ExecuteNonQuery();
            }
        }

        /// <summary>Creates a database file with the stand-in's own tables (procedures, users, schemas) and registers it in master.</summary>
        internal static void EnsureDatabase(string name, string file = null)
        {
            bool isMaster = name.Equals("master", StringComparison.OrdinalIgnoreCase);
            file = file ?? (isMaster ? MasterFile : Path.Combine(Program.DataFolder, name + ".mdf"));
            using (SqliteConnection c = Connect(file))
            {
                NonQuery(c, "CREATE TABLE IF NOT EXISTS __procs (name TEXT COLLATE TSQL PRIMARY KEY, params TEXT, body TEXT);"
                    + "CREATE TABLE IF NOT EXISTS __users (name TEXT COLLATE TSQL PRIMARY KEY, login TEXT);"
                    + "CREATE TABLE IF NOT EXISTS __schemas (name TEXT COLLATE TSQL PRIMARY KEY);");
                if (isMaster)
                    NonQuery(c, "CREATE TABLE IF NOT EXISTS __databases (name TEXT COLLATE TSQL PRIMARY KEY, filename TEXT, crdate TEXT);"
                        + "CREATE TABLE IF NOT EXISTS __logins (name TEXT COLLATE TSQL PRIMARY KEY, password TEXT, dbname TEXT);"
                        + "CREATE TABLE IF NOT EXISTS __devices (name TEXT COLLATE TSQL PRIMARY KEY, path TEXT);");
            }
            if (!isMaster && !File.Exists(LogOf(file)))
                File.WriteAllBytes(LogOf(file), new byte[0]);
            if (!isMaster)
                Changed();
            if (!isMaster)
                Master("INSERT OR REPLACE INTO __databases VALUES ($0, $1, $2)", name, file, DateTime.Now.ToString(DateFormat));
        }

        internal static string LogOf(string file)
        {
            return (file.EndsWith(".mdf", StringComparison.OrdinalIgnoreCase) ? file.Substring(0, file.Length - 4) : file) + "_log.ldf";
        }

        /// <summary>Paths travel as a Windows server shows them (backslashes) and are taken back in either form.</summary>
        internal static string WinPath(string p) { return p.Replace('/', '\\'); }
        internal static string LocalPath(string p) { return Path.GetFullPath(p.Replace('\\', '/')); }

        /// <summary>A database file was dropped, detached, attached or restored: sessions let go of what they attached.</summary>
        internal static void Changed() { System.Threading.Interlocked.Increment(ref generation); }

        private static void Master(string sql, params object[] args)
        {
            lock (MasterLock)
                using (SqliteConnection c = Connect(MasterFile))
                    NonQuery(c, sql, args);
        }

        /// <summary>name, file of every database, master first.</summary>
        internal static List<string[]> Databases()
        {
            List<string[]> r = new List<string[]> { new[] { "master", MasterFile } };
            lock (MasterLock)
                using (SqliteConnection c = Connect(MasterFile))
                using (SqliteCommand k = c.CreateCommand())
                {
                    k.CommandText = "SELECT name, filename FROM __databases ORDER BY rowid";
                    using (SqliteDataReader rd = k.ExecuteReader())
                        while (rd.Read())
                            r.Add(new[] { rd.GetString(0), rd.GetString(1) });
                }
            return r;
        }

        private static string[] Find(string name)
        {
            return Databases().FirstOrDefault(d => d[0].Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static string[] FindOrFail(string name)
        {
            string[] d = Find(name);
            if (d == null)
                throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            return d;
        }

        internal string Open(string name, string user)
        {
            string[] d = Find(name);
            if (d == null)
                return "Cannot open database \"" + name + "\" requested by the login. The login failed.";
            OpenFile(d);
            return null;
        }

        private void OpenFile(string[] d)
        {
            Close();
            cn = Connect(d[1]);
            db = cn.Handle;
            Database = d[0];
            Functions.Session(cn, () => Database);
            attached.Clear();
            schemas = null;
            charColumns = null;
        }

        internal void Close()
        {
            if (cn != null)
                cn.Dispose();
            cn = null;
        }

        internal void Reset(string loginDatabase, bool keepTransaction)
        {
            if (!keepTransaction && tranCount > 0)
            {
                tranCount = 0;
                Try("ROLLBACK");
            }
            nocount = false;
            if (tranCount == 0 && !Database.Equals(loginDatabase, StringComparison.OrdinalIgnoreCase) && Find(loginDatabase) != null)
                OpenFile(Find(loginDatabase));
        }

        private void Use(string name)
        {
            string[] d = FindOrFail(name);
            if (d[0].Equals(Database, StringComparison.OrdinalIgnoreCase))
                return;
            if (tranCount > 0)
                throw new SqlError(226, "USE statement not allowed within multi-statement transaction.");
            string old = Database;
            OpenFile(d);
            W.EnvChange(1, Database, old);
            W.Info(5701, 2, 0, "Changed database context to '" + Database + "'.");
        }

        /// <summary>The SQLite schema name under which database name is reachable.</summary>
        private string DbRef(string name)
        {
            if (name == "" && home != null)
                name = home;
            if (name == "" || name.Equals(Database, StringComparison.OrdinalIgnoreCase))
                return "main";
            if (name.Equals("tempdb", StringComparison.OrdinalIgnoreCase))
                return "temp";
            string[] d = FindOrFail(name);
            if (!attached.Contains(d[0]))
            {
                // SQLite attaches at most 10 databases: let go of one that is not in use first
                foreach (string other in attached.ToList())
                    if (attached.Count >= 9 && Try("DETACH " + Sql.Q(other)) == null)
                        attached.Remove(other);
                Exec("ATTACH " + Sql.Lit(d[1]) + " AS " + Sql.Q(d[0]));
                attached.Add(d[0]);
            }
            return Sql.Q(d[0]);
        }

        private void Detach(string name)
        {
            if (attached.Remove(name))
                Try("DETACH " + Sql.Q(name));
        }

        // ---- batches --------------------------------------------------------------------------------------------

        internal void ExecuteBatch(string sql, Dictionary<string, object> parameters, bool rpc)
        {
            Run(rpc, () =>
            {
                vars = parameters ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                RunText(sql);
            });
        }

        internal void ExecuteProcCall(string name, List<KeyValuePair<string, object>> args)
        {
            Run(true, () =>
            {
                vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                List<string> parts = name.Replace("[", "").Replace("]", "").Split('.').ToList();
                CallProc(parts.Count >= 3 ? parts[0] : "", parts[parts.Count - 1], args.Select(a => new KeyValuePair<string, object>(a.Key == "" ? null : a.Key, a.Value)).ToList());
            });
        }

        private void Run(bool rpc, Action body)
        {
            inRpc = rpc;
            if (seenGeneration != generation && tranCount == 0)
            {
                seenGeneration = generation;
                foreach (string name in attached.ToList())
                    Detach(name);
            }
            bool failed = false;
            try
            {
                body();
            }
            catch (ReturnSignal)
            {
            }
            catch (SqlError e)
            {
                W.Error(e.Number, 1, 16, e.Message);
                failed = true;
            }
            catch (Exception e)
            {
                W.Error(50000, 1, 16, e.Message);
                failed = true;
            }
            if (rpc)
            {
                W.ReturnStatus(0);
                W.Done(0xFE, failed ? 2 : 0, 0xE0, 0);
            }
            else
                W.Done(0xFD, failed ? 2 : 0, 0, 0);
        }

        private void RunText(string sql)
        {
            foreach (string piece in Sql.SplitGo(sql))
                RunList(Sql.Parse(Sql.Lex(piece), piece));
        }

        private void RunList(List<Stmt> list)
        {
            foreach (Stmt s in list)
                Run(s);
        }

        private void Run(Stmt s)
        {
            switch (s.Kind)
            {
                case "IF":
                    if (Cond(s.Toks)) Run(s.Then);
                    else if (s.Else != null) Run(s.Else);
                    break;
                case "BLOCK":
                    RunList(s.Body);
                    break;
                case "PROC":
                    CreateProc(s);
                    break;
                default:
                    if (s.Toks.Count > 0)
                        Simple(s.Toks);
                    break;
            }
        }

        private void Done(long count, bool select)
        {
            W.Done(inRpc ? 0xFF : 0xFD, 0x01 | (count >= 0 && !nocount ? 0x10 : 0), select ? 0xC1 : 0xC3, count < 0 ? 0 : count);
        }

        private bool Cond(List<Token> t)
        {
            return Convert.ToInt64(Scalar("SELECT CASE WHEN " + Tr(t) + " THEN 1 ELSE 0 END") ?? 0L) == 1;
        }

        private object Eval(List<Token> t)
        {
            return t.Count == 0 ? null : Scalar("SELECT " + Tr(t));
        }

        private object Scalar(string sql)
        {
            List<Column> cols;
            List<object[]> rows = Query(sql, out cols);
            return rows.Count > 0 && rows[0].Length > 0 ? rows[0][0] : null;
        }

        private void Simple(List<Token> t)
        {
            switch (t[0].U)
            {
                case "SELECT":
                case "WITH":
                    if (t.Count > 2 && t[1].Kind == Tk.Var && t[2].Is("="))
                        AssignSelect(t);
                    else if (t[0].U == "SELECT" && IndexAt0(t, "INTO") > 0 && t[IndexAt0(t, "INTO") + 1].Kind != Tk.Var)
                    {
                        int into = IndexAt0(t, "INTO"), from = IndexAt0(t, "FROM");
                        List<Token> sel = t.Take(into).Concat(t.Skip(from)).ToList();
                        Exec("CREATE TABLE " + Tr(t.GetRange(into + 1, from - into - 1)) + " AS " + Tr(sel));
                        Done(Changes(), false);
                    }
                    else
                    {
                        List<string> h = Hints(t);
                        string sql = Tr(t);
                        hints = h;
                        try
                        {
                            Result(sql);
                        }
                        finally
                        {
                            hints = null;
                        }
                    }
                    break;
                case "INSERT":
                case "UPDATE":
                case "DELETE":
                    if (t[1].Is("STATISTICS"))
                        Done(-1, false); // UPDATE STATISTICS: SQLite keeps none to refresh
                    else
                        Dml(t);
                    break;
                case "TRUNCATE":
                    Exec("DELETE FROM " + Tr(t.Skip(2).ToList()));
                    Done(-1, false);
                    break;
                case "CREATE": Create(t); break;
                case "DROP": Drop(t); break;
                case "ALTER": Alter(t); break;
                case "USE": Use(t[1].Text); Done(-1, false); break;
                case "SET": Set(t); break;
                case "DECLARE": Declare(t); break;
                case "EXEC":
                case "EXECUTE": Execute(t); break;
                case "BEGIN":
                    BeginTransaction();
                    Done(-1, false);
                    break;
                case "COMMIT":
                case "ROLLBACK":
                    string error = EndTransaction(t[0].U == "COMMIT");
                    if (error != null)
                        throw new SqlError(3902, error);
                    Done(-1, false);
                    break;
                case "PRINT":
                    W.Info(0, 1, 0, Convert.ToString(Eval(t.Skip(1).ToList()), CultureInfo.InvariantCulture));
                    break;
                case "RAISERROR":
                    Raise(t);
                    break;
                case "RETURN": throw new ReturnSignal();
                case "RECONFIGURE": Done(-1, false); break;
                case "BACKUP": Backup(t); break;
                case "RESTORE": Restore(t); break;
                case "GRANT":
                case "DENY":
                case "REVOKE":
                case "DBCC":
                case "CHECKPOINT":
                case "WAITFOR":
                case "SAVE":
                    Done(-1, false);
                    break;
                default:
                    throw new SqlError(102, "Incorrect syntax near '" + t[0].Text + "'.");
            }
        }

        private static int IndexAt0(List<Token> t, string word, int from = 0)
        {
            int depth = 0;
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")")) depth--;
                else if (depth == 0 && t[i].Is(word)) return i;
            }
            return -1;
        }

        /// <summary>Result types of CAST, CONVERT, COUNT and date functions in the select list (SQLite gives none).</summary>
        private static List<string> Hints(List<Token> t)
        {
            if (!t[0].Is("SELECT")) return null;
            int i = 1;
            if (i < t.Count && (t[i].Is("DISTINCT") || t[i].Is("ALL"))) i++;
            if (i < t.Count && t[i].Is("TOP")) i += t[i + 1].Is("(") ? Sql.Close(t, i + 1) - i + 1 : 2;
            int end = t.Count;
            foreach (string w in new[] { "FROM", "UNION", "WHERE", "ORDER", "GROUP" })
            {
                int k = IndexAt0(t, w, i);
                if (k >= 0 && k < end) end = k;
            }
            List<string> r = new List<string>();
            foreach (List<Token> item in Sql.SplitCommas(t, i, end))
            {
                if (item.Count == 0 || item.Last().Is("*")) return null;
                string u = item[0].U;
                string h = null;
                if (u == "CAST" && item.Count > 1 && item[1].Is("("))
                {
                    List<Token> inner = item.GetRange(2, Sql.Close(item, 1) - 2);
                    h = Sql.Text(inner.Skip(IndexAt0(inner, "AS") + 1));
                }
                else if (u == "CONVERT" && item.Count > 2)
                    h = Sql.Text(Sql.SplitCommas(item, 2, Sql.Close(item, 1))[0]);
                else if (u == "GETDATE" || u == "DATEADD")
                    h = "datetime";
                else if (u == "COUNT" || u == "LEN" || u == "CHARINDEX")
                    h = "int";
                else if (u == "SCOPE_IDENTITY" || item[0].Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase))
                    h = "numeric(38,0)";
                else if (item[0].Kind == Tk.Str || (u != "CASE" && item.Where((x, k) => x.Is("+") && (item[k - 1].Kind == Tk.Str || (k + 1 < item.Count && item[k + 1].Kind == Tk.Str))).Any()))
                    h = "varchar";
                Token last = item[item.Count - 1];
                r.Add(last.Is(")") && !(item.Count == 3 && item[0].Is("(") && item[1].Kind == Tk.Word) || last.Kind == Tk.Str || last.Kind == Tk.Num || last.Kind == Tk.Var ? "?" + h : h);
            }
            return r;
        }

        private void Raise(List<Token> t)
        {
            List<List<Token>> args = t.Count > 1 && t[1].Is("(") ? Sql.SplitCommas(t, 2, Sql.Close(t, 1)) : Sql.SplitCommas(t, 1, t.Count);
            string msg = Convert.ToString(Eval(args[0]), CultureInfo.InvariantCulture);
            int severity = args.Count > 1 ? Convert.ToInt32(Eval(args[1])) : 16;
            if (severity > 10)
                throw new SqlError(50000, msg);
            W.Info(50000, 1, severity, msg);
        }

        private void AssignSelect(List<Token> t)
        {
            int from = IndexAt0(t, "FROM");
            int end = from < 0 ? t.Count : from;
            List<List<Token>> items = Sql.SplitCommas(t, 1, end);
            List<Token> sel = new List<Token> { t[0] };
            foreach (List<Token> item in items)
            {
                if (sel.Count > 1) sel.Add(new Token { Kind = Tk.Op, Text = "," });
                sel.AddRange(item.Skip(2));
            }
            sel.AddRange(t.Skip(end));
            List<Column> cols;
            List<object[]> rows = Query(Tr(sel), out cols);
            if (rows.Count > 0)
                for (int i = 0; i < items.Count; i++)
                    vars[items[i][0].Text] = rows[rows.Count - 1][i];
            rowCount = rows.Count;
        }

        private void Dml(List<Token> t)
        {
            List<Token> s = new List<Token>(t);
            if (s[0].U == "INSERT" && !s[1].Is("INTO"))
                s.Insert(1, new Token { Kind = Tk.Word, Text = "INTO" });
            if (s[0].U == "DELETE" && !s[1].Is("FROM"))
                s.Insert(1, new Token { Kind = Tk.Word, Text = "FROM" });
            int from = s[0].U == "UPDATE" ? IndexAt0(s, "FROM") : -1;
            if (from > 0 && from + 2 < s.Count && s[from + 2].IsName && s[from + 2].Text.Equals(s[1].Text, StringComparison.OrdinalIgnoreCase)
                && (from + 3 == s.Count || s[from + 3].Is("WHERE")))
            {
                // UPDATE alias SET ... FROM table alias WHERE ...  ->  UPDATE table AS alias SET ... WHERE ...
                List<Token> u = new List<Token> { s[0], s[from + 1], new Token { Kind = Tk.Word, Text = "AS" }, s[1] };
                u.AddRange(s.GetRange(2, from - 2));
                u.AddRange(s.Skip(from + 3));
                s = u;
            }
            if (s[0].U == "INSERT" && IndexAt0(s, "EXEC") > 0 || IndexAt0(s, "EXECUTE") > 0)
                throw new SqlError(50000, "INSERT ... EXEC is not supported by this server.");
            Exec(Tr(s));
            rowCount = Changes();
            Done(rowCount, false);
        }

        private void Set(List<Token> t)
        {
            if (t.Count > 2 && t[1].Kind == Tk.Var)
            {
                string name = t[1].Text;
                object v = Eval(t.Skip(3).ToList());
                if (t[2].Text == "+=") v = Scalar("SELECT " + Sql.Lit(Convert.ToString(vars.ContainsKey(name) ? vars[name] : "")) + " || " + Sql.Lit(Convert.ToString(v)));
                vars[name] = v;
                return;
            }
            if (t.Count > 2 && t[1].Is("NOCOUNT"))
                nocount = t[2].Is("ON");
        }

        private void Declare(List<Token> t)
        {
            foreach (List<Token> item in Sql.SplitCommas(t, 1, t.Count))
            {
                if (item.Count < 2 || item[0].Kind != Tk.Var)
                    throw new SqlError(102, "Incorrect syntax near 'DECLARE'.");
                if (item[1].Is("TABLE") || item[1].Is("CURSOR"))
                    throw new SqlError(50000, "DECLARE " + item[1].Text + " is not supported by this server.");
                int eq = item.FindIndex(x => x.Is("="));
                vars[item[0].Text] = eq > 0 ? Eval(item.Skip(eq + 1).ToList()) : null;
            }
        }

        // ---- transactions ---------------------------------------------------------------------------------------

        internal string BeginTransaction()
        {
            if (tranCount++ == 0)
            {
                Exec("BEGIN");
                txId++;
                W.EnvChangeBytes(8, BitConverter.GetBytes(txId), new byte[0]);
            }
            return null;
        }

        internal string EndTransaction(bool commit)
        {
            if (tranCount == 0)
                return "The " + (commit ? "COMMIT" : "ROLLBACK") + " TRANSACTION request has no corresponding BEGIN TRANSACTION.";
            if (commit && --tranCount > 0)
                return null;
            tranCount = 0;
            string error = Try(commit ? "COMMIT" : "ROLLBACK");
            W.EnvChangeBytes(commit ? 9 : 10, new byte[0], BitConverter.GetBytes(txId));
            return commit ? error : null;
        }

        // ---- SQLite ---------------------------------------------------------------------------------------------

        private string Try(string sql)
        {
            try
            {
                Exec(sql);
                return null;
            }
            catch (SqlError e)
            {
                return e.Message;
            }
        }

        private void Exec(string sql)
        {
            List<Column> cols;
            Query(sql, out cols);
        }

        private long Changes() { return raw.sqlite3_changes(db); }

        private void Result(string sql)
        {
            List<Column> cols;
            List<object[]> rows = Query(sql, out cols);
            W.ColMetadata(cols);
            foreach (object[] row in rows)
                W.Row(cols, row);
            rowCount = rows.Count;
            Done(rows.Count, true);
        }

        /// <summary>Runs one SQLite statement with the variables bound; rows come back converted to the column types.</summary>
        private List<object[]> Query(string sql, out List<Column> cols)
        {
            sqlite3_stmt stmt;
            if (raw.sqlite3_prepare_v2(db, sql, out stmt) != raw.SQLITE_OK)
                throw Failure(sql);
            List<object[]> rows = new List<object[]>();
            try
            {
                int n = raw.sqlite3_bind_parameter_count(stmt);
                for (int i = 1; i <= n; i++)
                {
                    string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string() ?? "?";
                    object v;
                    if (!vars.TryGetValue(name, out v))
                        throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
                    Bind(stmt, i, v);
                }
                int count = raw.sqlite3_column_count(stmt);
                int rc;
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    object[] row = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        switch (raw.sqlite3_column_type(stmt, i))
                        {
                            case raw.SQLITE_INTEGER: row[i] = raw.sqlite3_column_int64(stmt, i); break;
                            case raw.SQLITE_FLOAT: row[i] = raw.sqlite3_column_double(stmt, i); break;
                            case raw.SQLITE_TEXT: row[i] = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: row[i] = raw.sqlite3_column_blob(stmt, i).ToArray(); break;
                        }
                    }
                    rows.Add(row);
                }
                if (rc != raw.SQLITE_DONE)
                    throw Failure(sql);
                cols = new List<Column>();
                for (int i = 0; i < count; i++)
                {
                    // a hint "?type" marks an expression without alias: SQL Server gives it no name
                    string hint = hints != null && i < hints.Count ? hints[i] : null;
                    string name = hint != null && hint.StartsWith("?") ? "" : raw.sqlite3_column_name(stmt, i).utf8_to_string();
                    if (hint != null && hint.StartsWith("?")) hint = hint.Length > 1 ? hint.Substring(1) : null;
                    cols.Add(Typing.Make(name, raw.sqlite3_column_decltype(stmt, i).utf8_to_string() ?? hint, rows, i));
                }
            }
            finally
            {
                raw.sqlite3_finalize(stmt);
            }
            return rows;
        }

        private static void Bind(sqlite3_stmt stmt, int i, object v)
        {
            if (v == null || v is DBNull) raw.sqlite3_bind_null(stmt, i);
            else if (v is bool) raw.sqlite3_bind_int64(stmt, i, (bool)v ? 1 : 0);
            else if (v is long || v is int || v is short || v is byte) raw.sqlite3_bind_int64(stmt, i, Convert.ToInt64(v));
            else if (v is double || v is float || v is decimal) raw.sqlite3_bind_double(stmt, i, Convert.ToDouble(v));
            else if (v is DateTime) raw.sqlite3_bind_text(stmt, i, ((DateTime)v).ToString(DateFormat, CultureInfo.InvariantCulture));
            else if (v is byte[]) raw.sqlite3_bind_blob(stmt, i, (byte[])v);
            else raw.sqlite3_bind_text(stmt, i, Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        private SqlError Failure(string sql)
        {
            string m = raw.sqlite3_errmsg(db).utf8_to_string();
            if (Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") != null)
                Console.Error.WriteLine("SQLite error: " + m + "\n  in: " + sql);
            string Arg(string prefix) { return m.Substring(prefix.Length).Trim(); }
            if (m.StartsWith("no such table: ")) return new SqlError(208, "Invalid object name '" + Arg("no such table: ").Replace("main.", "") + "'.");
            if (m.StartsWith("no such column: ")) return new SqlError(207, "Invalid column name '" + Arg("no such column: ") + "'.");
            if (m.Contains(" has no column named ")) return new SqlError(207, "Invalid column name '" + m.Substring(m.IndexOf(" has no column named ") + 21) + "'.");
            if (m.StartsWith("table ") && m.EndsWith(" already exists")) return new SqlError(2714, "There is already an object named '" + m.Substring(6, m.Length - 21).Trim('"') + "' in the database.");
            if (m.StartsWith("UNIQUE constraint failed: ")) return new SqlError(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key (" + Arg("UNIQUE constraint failed: ") + ").");
            if (m.StartsWith("NOT NULL constraint failed: ")) return new SqlError(515, "Cannot insert the value NULL into column '" + Arg("NOT NULL constraint failed: ") + "'; column does not allow nulls.");
            if (m.Contains("syntax error") || m == "incomplete input") return new SqlError(102, "Incorrect syntax: " + m + ".");
            return new SqlError(50000, m);
        }
    }
}
