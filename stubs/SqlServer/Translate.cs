// Stand-in for Microsoft SQL Server: rewrites one T-SQL statement or expression into SQLite SQL ([names], db.dbo.table,
// TOP n, ISNULL, CONVERT/CAST, date functions, + on strings, @@ variables, catalog views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed partial class Engine
    {
        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "RTRIM", "LTRIM", "UPPER", "LOWER", "SUBSTRING", "LEFT", "RIGHT", "REPLACE", "DB_NAME", "NEWID", "CHAR", "TRIM" };

        private static readonly HashSet<string> Clauses = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "WHERE", "ORDER", "GROUP", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "UNION", "HAVING", "SET",
            "VALUES", "SELECT", "EXCEPT", "INTERSECT", "AND", "OR", "WITH" };

        private static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "ISNULL", "ifnull" }, { "LEFT", "tsql_left" }, { "RIGHT", "tsql_right" }, { "LEN", "tsql_len" }, { "DATALENGTH", "length" },
            { "SCOPE_IDENTITY", "last_insert_rowid" }, { "CEILING", "ceil" }, { "CHAR", "char" }, { "SUBSTRING", "substr" }, { "STRING_AGG", "group_concat" } };

        private static readonly HashSet<string> SqliteOnly = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "ABORT", "ACTION", "AFTER", "ANALYZE", "ATTACH", "CONFLICT", "DETACH", "FAIL", "GLOB", "IGNORE", "INDEXED", "INSTEAD",
            "NOTNULL", "OFFSET", "PLAN", "PRAGMA", "QUERY", "RAISE", "REGEXP", "REINDEX", "RELEASE", "RENAME", "ROW", "ROWS",
            "SAVEPOINT", "TEMP", "TEMPORARY", "VACUUM", "VIRTUAL", "WITHOUT", "LIMIT", "NOTHING", "OTHERS", "GROUPS", "RANGE",
            "FILTER", "FIRST", "LAST", "NULLS", "DO", "EXCLUDE", "TIES", "CURRENT", "GENERATED", "ALWAYS", "MATERIALIZED" };

        private static Token Op(string s) { return new Token { Kind = Tk.Op, Text = s }; }

        private HashSet<string> Schemas()
        {
            if (schemas == null)
            {
                List<Column> cols;
                schemas = new HashSet<string>(Query("SELECT name FROM main.__schemas", out cols).Select(r => (string)r[0]), StringComparer.OrdinalIgnoreCase);
            }
            return schemas;
        }

        internal string Tr(List<Token> t)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<int, string> limits = new Dictionary<int, string>();
            HashSet<int> concat = new HashSet<int>();
            int depth = 0;
            for (int i = 0; i < t.Count; i++)
            {
                Token x = t[i];
                Token next = i + 1 < t.Count ? t[i + 1] : null;
                string piece;
                if (x.Is("("))
                {
                    depth++;
                    piece = "(";
                }
                else if (x.Is(")"))
                {
                    piece = (limits.ContainsKey(depth) ? " LIMIT " + limits[depth] : "") + ")";
                    limits.Remove(depth);
                    concat.Remove(depth);
                    depth--;
                }
                else if (x.Kind == Tk.Str)
                    piece = Sql.Lit(x.Text);
                else if (x.Kind == Tk.Num)
                    piece = x.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? "X'" + x.Text.Substring(2) + "'" : x.Text;
                else if (x.Kind == Tk.Var)
                    piece = Variable(x.Text);
                else if (x.Kind == Tk.Op)
                {
                    piece = x.Text;
                    if (x.Text == "+" && (concat.Contains(depth) || IsStringy(t, i - 1, false) || IsStringy(t, i + 1, true)))
                    {
                        piece = "||";
                        concat.Add(depth);
                    }
                    else if (x.Text == ",")
                        concat.Remove(depth);
                }
                else if (x.Kind == Tk.Word && next != null && next.Is("(") && !(i > 0 && t[i - 1].Is(".")))
                    piece = Function(t, ref i);
                else if (x.Kind == Tk.Word && x.U == "SELECT")
                {
                    piece = "SELECT";
                    int j = i + 1;
                    if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL")))
                        piece += " " + t[j++].Text;
                    if (j < t.Count && t[j].Is("TOP"))
                    {
                        j++;
                        if (t[j].Is("("))
                        {
                            int e = Sql.Close(t, j);
                            limits[depth] = Tr(t.GetRange(j + 1, e - j - 1));
                            j = e + 1;
                        }
                        else
                            limits[depth] = Tr(t.GetRange(j++, 1));
                        if (j < t.Count && t[j].Is("PERCENT")) j++;
                        if (j + 1 < t.Count && t[j].Is("WITH") && t[j + 1].Is("TIES")) j += 2;
                    }
                    i = j - 1;
                }
                else if (x.Kind == Tk.Word && x.U == "WITH" && next != null && next.Is("(") && i + 2 < t.Count && (t[i + 2].Is("NOLOCK") || t[i + 2].Is("ROWLOCK") || t[i + 2].Is("UPDLOCK") || t[i + 2].Is("HOLDLOCK")))
                {
                    i = Sql.Close(t, i + 1);
                    continue;
                }
                else
                    piece = Name(t, ref i);
                if (x.Kind == Tk.Word && Clauses.Contains(x.Text))
                    concat.Remove(depth);
                if (sb.Length > 0 && !(piece == ")" || piece == "," || piece == "." || piece.StartsWith(" ") || sb[sb.Length - 1] == '.' || sb[sb.Length - 1] == '('))
                    sb.Append(' ');
                sb.Append(piece);
            }
            if (limits.ContainsKey(0))
                sb.Append(" LIMIT " + limits[0]);
            return sb.ToString();
        }

        private HashSet<string> charColumns;

        /// <summary>Names of the character columns of the current database (to tell + on strings from + on numbers).</summary>
        private HashSet<string> CharColumns()
        {
            if (charColumns == null)
            {
                List<Column> cols;
                charColumns = new HashSet<string>(Query("SELECT DISTINCT p.name FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p WHERE m.type IN ('table', 'view') "
                    + "AND (p.type LIKE '%char%' OR p.type LIKE '%text%' OR p.type LIKE 'sysname%')", out cols).Select(r => Convert.ToString(r[0])), StringComparer.OrdinalIgnoreCase);
            }
            return charColumns;
        }

        private bool IsStringy(List<Token> t, int i, bool forward)
        {
            if (i < 0 || i >= t.Count) return false;
            if (t[i].Kind == Tk.Str) return true;
            if (t[i].Kind == Tk.Var) { object v; return vars.TryGetValue(t[i].Text, out v) && v is string; }
            if (t[i].IsName && !(forward && i + 1 < t.Count && t[i + 1].Is("(")))
            {
                int k = i;
                while (forward && k + 2 < t.Count && t[k + 1].Is(".") && t[k + 2].IsName) k += 2;
                return CharColumns().Contains(t[k].Text);
            }
            if (forward && t[i].Kind == Tk.Word && i + 1 < t.Count && t[i + 1].Is("(")) return StringFunctions.Contains(t[i].Text) || IsCharConvert(t, i);
            if (!forward && t[i].Is(")"))
            {
                int depth = 0;
                for (int k = i; k >= 0; k--)
                {
                    if (t[k].Is(")")) depth++;
                    if (t[k].Is("(") && --depth == 0)
                        return k > 0 && t[k - 1].Kind == Tk.Word && (StringFunctions.Contains(t[k - 1].Text) || IsCharConvert(t, k - 1));
                }
            }
            return false;
        }

        private static bool IsCharConvert(List<Token> t, int i)
        {
            if (t[i].Is("CONVERT")) return i + 2 < t.Count && t[i + 2].Text.ToUpperInvariant().Contains("CHAR");
            if (!t[i].Is("CAST")) return false;
            List<Token> inner = t.GetRange(i + 2, Sql.Close(t, i + 1) - i - 2);
            int at = IndexAt0(inner, "AS");
            return at >= 0 && at + 1 < inner.Count && inner[at + 1].Text.ToUpperInvariant().Contains("CHAR");
        }

        private string Variable(string v)
        {
            switch (v.ToUpperInvariant())
            {
                case "@@IDENTITY": return "last_insert_rowid()";
                case "@@ROWCOUNT": return rowCount.ToString();
                case "@@TRANCOUNT": return tranCount.ToString();
                case "@@ERROR": return "0";
                case "@@SPID": return "51";
                case "@@VERSION": return "'Microsoft SQL Server stand-in (SQLite)'";
                case "@@SERVERNAME": return "'TORLEVIK-SQL'";
                case "@@LANGUAGE": return "'us_english'";
            }
            return v;
        }

        private string Function(List<Token> t, ref int i)
        {
            string name = t[i].Text;
            int open = i + 1, close = Sql.Close(t, open);
            List<List<Token>> args = Sql.SplitCommas(t, open + 1, close);
            string U = name.ToUpperInvariant();
            string r;
            switch (U)
            {
                case "CONVERT":
                    r = "tsql_convert(" + Sql.Lit(Sql.Text(args[0])) + ", " + string.Join(", ", args.Skip(1).Select(Tr)) + ")";
                    break;
                case "CAST":
                    {
                        List<Token> inner = t.GetRange(open + 1, close - open - 1);
                        int at = IndexAt0(inner, "AS");
                        r = "tsql_convert(" + Sql.Lit(Sql.Text(inner.Skip(at + 1))) + ", " + Tr(inner.Take(at).ToList()) + ")";
                        break;
                    }
                case "DATEADD":
                    r = U.ToLowerInvariant() + "(" + Sql.Lit(args[0][0].Text) + ", " + string.Join(", ", args.Skip(1).Select(Tr)) + ")";
                    break;
                case "OBJECT_ID":
                    {
                        string full = Convert.ToString(Eval(args[0]));
                        List<string> parts = full.Replace("[", "").Replace("]", "").Split('.').ToList();
                        string db = parts.Count >= 3 ? parts[0] : "";
                        string obj = parts[parts.Count - 1];
                        string sch = parts.Count >= 2 ? parts[parts.Count - 2] : "";
                        if (obj.StartsWith("#"))
                            r = "(SELECT rowid FROM temp.sqlite_master WHERE name = " + Sql.Lit(obj) + ")";
                        else
                            r = "(SELECT id FROM " + Catalog(db, "", "sysobjects") + " WHERE name = " + Sql.Lit(ObjKey(sch, obj)) + ")";
                        break;
                    }
                case "DB_ID":
                    r = args.Count == 0 ? "1" : "(SELECT dbid FROM " + Catalog("", "", "sysdatabases") + " WHERE name = " + Tr(args[0]) + ")";
                    break;
                case "GETDATE":
                    r = U.ToLowerInvariant() + "()";
                    if (close + 2 < t.Count && (t[close + 1].Is("-") || t[close + 1].Is("+")) && (t[close + 2].Kind == Tk.Num || t[close + 2].Kind == Tk.Var))
                    {
                        r = "dateadd('day', " + t[close + 1].Text + Tr(t.GetRange(close + 2, 1)) + ", " + r + ")";
                        close += 2;
                    }
                    break;
                case "IDENT_CURRENT":
                    r = "last_insert_rowid()";
                    break;
                case "COL_LENGTH":
                    r = "(SELECT CHARACTER_MAXIMUM_LENGTH FROM " + Catalog("", "INFORMATION_SCHEMA", "COLUMNS") + " WHERE TABLE_NAME = " + Tr(args[0]) + " AND COLUMN_NAME = " + Tr(args[1]) + ")";
                    break;
                default:
                    string n;
                    r = (Renamed.TryGetValue(name, out n) ? n : name) + "(" + Tr(t.GetRange(open + 1, close - open - 1)) + ")";
                    break;
            }
            i = close;
            return r;
        }

        /// <summary>A (dotted) name: database, schema, object parts resolved to SQLite names or catalog subqueries.</summary>
        private string Name(List<Token> t, ref int i)
        {
            List<string> parts = new List<string> { t[i].Text };
            bool quoted = t[i].Kind == Tk.Quoted;
            while (i + 1 < t.Count && t[i + 1].Is("."))
            {
                if (i + 2 < t.Count && t[i + 2].Is(".")) { parts.Add(""); i++; continue; }
                if (i + 2 < t.Count && t[i + 2].IsName) { parts.Add(t[i + 2].Text); i += 2; continue; }
                break;
            }
            string tail = "";
            if (parts.Count > 3)
            {
                tail = "." + string.Join(".", parts.Skip(3).Select(Sql.Q));
                parts = parts.Take(3).ToList();
            }
            string r;
            Token after = i + 1 < t.Count ? t[i + 1] : null;
            if (after != null && after.Is("(") && parts.Count > 1 && (r = UserFunction(parts, t, ref i)) != null)
                return r;
            if (parts.Count == 3)
                r = Catalog(parts[0], parts[1], parts[2]) ?? DbRef(parts[0]) + "." + Sql.Q(ObjKey(parts[1], parts[2]));
            else if (parts.Count == 2)
            {
                r = Catalog("", parts[0], parts[1]);
                if (r == null)
                {
                    if (parts[0].Equals("dbo", StringComparison.OrdinalIgnoreCase))
                        r = Sql.Q(parts[1]);
                    else if (Schemas().Contains(parts[0]))
                        r = Sql.Q(parts[0] + "." + parts[1]);
                    else
                        r = Sql.Q(parts[0]) + "." + Sql.Q(parts[1]);
                }
            }
            else
                r = Catalog("", "", parts[0]) ?? (quoted || parts[0].StartsWith("#") || SqliteOnly.Contains(parts[0]) ? Sql.Q(parts[0]) : parts[0]);
            if (r.StartsWith("(SELECT ") && !(after != null && (after.Is("AS") || (after.IsName && !Clauses.Contains(after.Text)))))
                r += " AS " + Sql.Q(parts[parts.Count - 1]);
            return r + tail;
        }

        /// <summary>A call of a user function (CREATE FUNCTION ... RETURN (expression) END) inlined: its parameters become the
        /// arguments and its unqualified names those of its database; null when the database has no such function.</summary>
        private string UserFunction(List<string> parts, List<Token> t, ref int i)
        {
            string db = parts.Count == 3 ? parts[0] : "";
            List<Column> cols;
            List<object[]> fn = Query("SELECT params, body FROM " + DbRef(db) + ".__procs WHERE name = " + Sql.Lit(parts[parts.Count - 1]), out cols);
            if (fn.Count == 0)
                return null;
            int close = Sql.Close(t, i + 1);
            List<List<Token>> args = Sql.SplitCommas(t, i + 2, close);
            List<string> ps = Sql.Lex((string)fn[0][0]).Where(x => x.Kind == Tk.Var).Select(x => x.Text.ToUpperInvariant()).ToList();
            List<Token> body = Sql.Lex((string)fn[0][1]);
            int ret = body.FindIndex(x => x.Is("RETURN"));
            body = body.GetRange(ret + 1, body.FindLastIndex(x => x.Is("END")) - ret - 1);
            string outer = home;
            home = db == "" ? home : db;
            try
            {
                i = close;
                return Tr(body.SelectMany(x => x.Kind == Tk.Var && ps.Contains(x.Text.ToUpperInvariant()) ? args[ps.IndexOf(x.Text.ToUpperInvariant())] : new List<Token> { x }).ToList());
            }
            finally
            {
                home = outer;
            }
        }

        private static string ObjKey(string sch, string obj)
        {
            return sch == "" || sch.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? obj : sch + "." + obj;
        }

        /// <summary>System catalog views as subqueries over sqlite_master and the stand-in's own tables.</summary>
        private string Catalog(string db, string sch, string obj)
        {
            string s = sch.ToUpperInvariant(), o = obj.ToUpperInvariant();
            if (!(s == "" || s == "DBO" || s == "SYS" || s == "INFORMATION_SCHEMA"))
                return null;
            if (s == "INFORMATION_SCHEMA" && o == "COLUMNS" || s == "SYS" && o == "COLUMNS" || s != "SYS" && o == "SYSCOLUMNS")
            {
                string d = DbRef(db), dbName = db == "" ? Database : db;
                return "(SELECT " + Sql.Lit(dbName) + " AS TABLE_CATALOG, " + SchemaOf("m.name") + " AS TABLE_SCHEMA, " + TableOf("m.name") + " AS TABLE_NAME, "
                    + "p.name COLLATE TSQL AS COLUMN_NAME, p.name COLLATE TSQL AS name, p.cid + 1 AS ORDINAL_POSITION, p.cid + 1 AS colid, p.cid + 1 AS column_id, m.rowid AS id, m.rowid AS object_id, "
                    + "p.dflt_value AS COLUMN_DEFAULT, CASE WHEN p.\"notnull\" THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, "
                    + "replace(lower(CASE WHEN instr(p.type, '(') > 0 THEN substr(p.type, 1, instr(p.type, '(') - 1) ELSE p.type END), 'integer', 'int') COLLATE TSQL AS DATA_TYPE, "
                    + "CASE WHEN instr(p.type, '(') > 0 THEN CAST(substr(p.type, instr(p.type, '(') + 1) AS INTEGER) END AS CHARACTER_MAXIMUM_LENGTH "
                    + "FROM " + d + ".sqlite_master m JOIN pragma_table_info(m.name, " + Sql.Lit(d.Trim('"')) + ") p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE '!_!_%' ESCAPE '!' AND m.name NOT LIKE 'sqlite!_%' ESCAPE '!')";
            }
            if (s == "INFORMATION_SCHEMA" && o == "TABLES")
            {
                string d = DbRef(db), dbName = db == "" ? Database : db;
                return "(SELECT " + Sql.Lit(dbName) + " AS TABLE_CATALOG, " + SchemaOf("name") + " AS TABLE_SCHEMA, " + TableOf("name") + " AS TABLE_NAME, "
                    + "CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM " + d + ".sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE '!_!_%' ESCAPE '!' AND name NOT LIKE 'sqlite!_%' ESCAPE '!')";
            }
            if (s == "SYS" && o == "DATABASES" || s != "SYS" && o == "SYSDATABASES")
            {
                List<string[]> dbs = Databases();
                return "(SELECT column1 COLLATE TSQL AS name, column2 AS dbid, column2 AS database_id, column3 AS filename, column3 AS physical_name, 'ONLINE' AS state_desc, 0 AS state, 0 AS status, NULL AS crdate FROM (VALUES "
                    + string.Join(", ", dbs.Select((d, k) => "(" + Sql.Lit(d[0]) + ", " + (k + 1) + ", " + Sql.Lit(WinPath(d[1])) + ")")) + "))";
            }
            if (s != "SYS" && o == "SYSFILES" || s == "SYS" && o == "DATABASE_FILES")
            {
                string[] d = FindOrFail(db == "" ? Database : db);
                return "(SELECT column1 AS fileid, column1 AS file_id, column2 AS filename, column2 AS physical_name, column3 AS name FROM (VALUES (1, " + Sql.Lit(WinPath(d[1])) + ", "
                    + Sql.Lit(d[0]) + "), (2, " + Sql.Lit(WinPath(LogOf(d[1]))) + ", " + Sql.Lit(d[0] + "_log") + ")))";
            }
            if (s == "SYS" && (o == "OBJECTS" || o == "TABLES" || o == "VIEWS" || o == "PROCEDURES") || s != "SYS" && o == "SYSOBJECTS")
            {
                string d = DbRef(db);
                string all = "SELECT name COLLATE TSQL AS name, rowid AS id, rowid AS object_id, CASE type WHEN 'view' THEN 'V' ELSE 'U' END COLLATE TSQL AS xtype, "
                    + "CASE type WHEN 'view' THEN 'V' ELSE 'U' END COLLATE TSQL AS type, 1 AS uid, 1 AS schema_id, 0 AS parent_obj FROM " + d + ".sqlite_master WHERE type IN ('table', 'view') "
                    + "AND name NOT LIKE '!_!_%' ESCAPE '!' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' "
                    + "UNION ALL SELECT name, 1000000 + rowid, 1000000 + rowid, 'P', 'P', 1, 1, 0 FROM " + d + ".__procs";
                string filter = o == "TABLES" ? "U" : o == "VIEWS" ? "V" : o == "PROCEDURES" ? "P" : null;
                return filter == null ? "(" + all + ")" : "(SELECT * FROM (" + all + ") WHERE type = '" + filter + "')";
            }
            if (s != "SYS" && o == "SYSINDEXES")
                return "(SELECT i.name COLLATE TSQL AS name, t.rowid AS id, i.rowid AS indid FROM " + DbRef(db) + ".sqlite_master i JOIN " + DbRef(db)
                    + ".sqlite_master t ON t.type = 'table' AND t.name = i.tbl_name WHERE i.type = 'index' AND i.name NOT LIKE 'sqlite!_%' ESCAPE '!')";
            if (s == "SYS" && o == "TRIGGERS" || s != "SYS" && o == "SYSCOMMENTS" || s == "SYS" && o == "SQL_MODULES")
                return "(SELECT '' AS name, 0 AS id, 0 AS object_id, 0 AS parent_id, 0 AS colid, '' AS text, '' AS definition WHERE 0)"; // no triggers here
            if (s == "SYS" && (o == "SERVER_PRINCIPALS" || o == "SQL_LOGINS" || o == "SYSLOGINS") || s != "SYS" && o == "SYSLOGINS")
                return "(SELECT name COLLATE TSQL AS name, name AS loginname, 'S' AS type, 'SQL_LOGIN' AS type_desc, rowid + 256 AS principal_id, rowid + 256 AS sid, dbname AS dbname, dbname AS default_database_name, 0 AS is_disabled FROM "
                    + DbRef("master") + ".__logins UNION ALL SELECT 'sa', 'sa', 'S', 'SQL_LOGIN', 1, 1, 'master', 'master', 0)";
            return null;
        }

        private static string SchemaOf(string col) { return "(CASE WHEN instr(" + col + ", '.') > 0 THEN substr(" + col + ", 1, instr(" + col + ", '.') - 1) ELSE 'dbo' END) COLLATE TSQL"; }
        private static string TableOf(string col) { return "(CASE WHEN instr(" + col + ", '.') > 0 THEN substr(" + col + ", instr(" + col + ", '.') + 1) ELSE " + col + " END) COLLATE TSQL"; }
    }
}
