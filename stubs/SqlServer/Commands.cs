// Stand-in for Microsoft SQL Server: DDL (tables, indexes, views, databases, logins, users, schemas), stored
// procedures and EXEC, system procedures and BACKUP/RESTORE as SQLite file copies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed partial class Engine
    {
        private static string NameOf(List<Token> t, ref int i, out string db, out string sch)
        {
            List<string> parts = new List<string> { t[i].Text };
            while (i + 1 < t.Count && t[i + 1].Is("."))
            {
                i++;
                if (i + 1 < t.Count && t[i + 1].IsName && !t[i + 1].Is("."))
                    parts.Add(t[++i].Text);
                else
                    parts.Add("");
            }
            i++;
            db = parts.Count >= 3 ? parts[parts.Count - 3] : "";
            sch = parts.Count >= 2 ? parts[parts.Count - 2] : "";
            return parts[parts.Count - 1];
        }

        private string Ref(string db, string sch, string obj)
        {
            return DbRef(db) + "." + Sql.Q(ObjKey(sch, obj));
        }

        private void Create(List<Token> t)
        {
            charColumns = null;
            int i = 2;
            string db, sch, name;
            switch (t[1].U)
            {
                case "DATABASE":
                    {
                        name = t[2].Text;
                        if (Find(name) != null)
                            throw new SqlError(1801, "Database '" + name + "' already exists. Choose a different database name.");
                        int f = t.FindIndex(x => x.Is("FILENAME"));
                        string file = LocalPath(f > 0 ? t[f + 2].Text : Path.Combine(Program.DataFolder, name + ".mdf"));
                        if (!Directory.Exists(Path.GetDirectoryName(file)))
                            throw new SqlError(5133, "Directory lookup for the file \"" + WinPath(file) + "\" failed.");
                        if (File.Exists(file))
                            throw new SqlError(5170, "Cannot create file '" + WinPath(file) + "' because it already exists.");
                        EnsureDatabase(name, file);
                        break;
                    }
                case "TABLE":
                    {
                        name = NameOf(t, ref i, out db, out sch);
                        List<Token> s = Sql.CreateTable(t, i);
                        bool temp = name.StartsWith("#");
                        Exec("CREATE " + (temp ? "TEMP " : "") + "TABLE " + (temp ? Sql.Q(name) : Ref(db, sch, name)) + " " + Tr(Sql.Strip(s.Skip(i).ToList())));
                        break;
                    }
                case "UNIQUE":
                case "INDEX":
                case "CLUSTERED":
                case "NONCLUSTERED":
                    {
                        List<Token> s = Sql.Strip(t);
                        bool unique = s[1].Is("UNIQUE");
                        int k = s.FindIndex(x => x.Is("INDEX")) + 1;
                        string index = s[k].Text;
                        k += 2;
                        name = NameOf(s, ref k, out db, out sch);
                        int e = Sql.Close(s, k);
                        Exec("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + DbRef(db) + "." + Sql.Q(index) + " ON " + Sql.Q(ObjKey(sch, name)) + " " + Tr(s.GetRange(k, e - k + 1)));
                        break;
                    }
                case "VIEW":
                    {
                        name = NameOf(t, ref i, out db, out sch);
                        Exec("CREATE VIEW " + Ref(db, sch, name) + " " + Tr(t.Skip(i).ToList()));
                        break;
                    }
                case "LOGIN":
                    {
                        name = t[2].Text;
                        if (Scalar("SELECT 1 FROM " + DbRef("master") + ".__logins WHERE name = " + Sql.Lit(name)) != null || name.Equals("sa", StringComparison.OrdinalIgnoreCase))
                            throw new SqlError(15025, "The server principal '" + name + "' already exists.");
                        Exec("INSERT INTO " + DbRef("master") + ".__logins VALUES (" + Sql.Lit(name) + ", " + Sql.Lit(Option(t, "PASSWORD") ?? "") + ", " + Sql.Lit(Option(t, "DEFAULT_DATABASE") ?? "master") + ")");
                        break;
                    }
                case "USER":
                    {
                        name = t[2].Text;
                        int l = t.FindIndex(x => x.Is("LOGIN"));
                        if (Scalar("SELECT 1 FROM main.__users WHERE name = " + Sql.Lit(name)) != null)
                            throw new SqlError(15023, "User, group, or role '" + name + "' already exists in the current database.");
                        Exec("INSERT INTO main.__users VALUES (" + Sql.Lit(name) + ", " + Sql.Lit(l > 0 ? t[l + 1].Text : name) + ")");
                        break;
                    }
                case "SCHEMA":
                    Exec("INSERT OR IGNORE INTO main.__schemas VALUES (" + Sql.Lit(t[2].Text) + ")");
                    schemas = null;
                    break;
                case "ROLE":
                    break;
                default:
                    throw new SqlError(50000, "CREATE " + t[1].Text + " is not supported by this server.");
            }
            Done(-1, false);
        }

        private static string Option(List<Token> t, string key)
        {
            int k = t.FindIndex(x => x.Is(key));
            return k > 0 && k + 2 < t.Count ? t[k + 2].Text : null;
        }

        private void Drop(List<Token> t)
        {
            charColumns = null;
            int i = 2;
            bool ifExists = t.Count > 3 && t[2].Is("IF") && t[3].Is("EXISTS");
            if (ifExists) i = 4;
            string kind = t[1].U, db, sch, name;
            switch (kind)
            {
                case "TABLE":
                case "VIEW":
                    while (i < t.Count)
                    {
                        name = NameOf(t, ref i, out db, out sch);
                        Exec("DROP " + kind + (ifExists ? " IF EXISTS " : " ") + (name.StartsWith("#") ? "temp." + Sql.Q(name) : Ref(db, sch, name)));
                        if (i < t.Count && t[i].Is(",")) i++;
                    }
                    break;
                case "PROC":
                case "PROCEDURE":
                    name = NameOf(t, ref i, out db, out sch);
                    Exec("DELETE FROM " + DbRef(db) + ".__procs WHERE name = " + Sql.Lit(name));
                    if (Changes() == 0 && !ifExists)
                        throw new SqlError(3701, "Cannot drop the procedure '" + name + "', because it does not exist or you do not have permission.");
                    break;
                case "INDEX":
                    {
                        name = NameOf(t, ref i, out db, out sch);
                        string index = name;
                        if (i < t.Count && t[i].Is("ON"))
                        {
                            i++;
                            NameOf(t, ref i, out db, out sch);
                        }
                        else
                            db = "";
                        Exec("DROP INDEX " + (ifExists ? "IF EXISTS " : "") + DbRef(db) + "." + Sql.Q(index));
                        break;
                    }
                case "DATABASE":
                    {
                        string[] d = FindOrFail(t[i].Text);
                        if (d[0].Equals(Database, StringComparison.OrdinalIgnoreCase) || d[0].Equals("master", StringComparison.OrdinalIgnoreCase))
                            throw new SqlError(3702, "Cannot drop database \"" + d[0] + "\" because it is currently in use.");
                        Detach(d[0]);
                        Master("DELETE FROM __databases WHERE name = $0", d[0]);
                        Changed();
                        foreach (string f in new[] { d[1], LogOf(d[1]) })
                            File.Delete(f);
                        break;
                    }
                case "LOGIN":
                    Exec("DELETE FROM " + DbRef("master") + ".__logins WHERE name = " + Sql.Lit(t[i].Text));
                    break;
                case "USER":
                    Exec("DELETE FROM main.__users WHERE name = " + Sql.Lit(t[i].Text));
                    break;
                case "SCHEMA":
                    Exec("DELETE FROM main.__schemas WHERE name = " + Sql.Lit(t[i].Text));
                    schemas = null;
                    break;
                case "ROLE":
                case "CONSTRAINT":
                case "DEFAULT":
                case "STATISTICS":
                    break;
                default:
                    throw new SqlError(50000, "DROP " + t[1].Text + " is not supported by this server.");
            }
            Done(-1, false);
        }

        private void Alter(List<Token> t)
        {
            charColumns = null;
            if (t[1].Is("TABLE"))
            {
                int i = 2;
                string db, sch;
                string name = NameOf(t, ref i, out db, out sch);
                string table = Ref(db, sch, name);
                if (i < t.Count && t[i].Is("ADD"))
                {
                    foreach (List<Token> item in Sql.SplitCommas(t, i + 1, t.Count))
                    {
                        string first = item[0].U;
                        if (first == "CONSTRAINT" || first == "PRIMARY" || first == "UNIQUE" || first == "FOREIGN" || first == "CHECK" || first == "DEFAULT")
                            continue;
                        List<Token> wrapped = new List<Token> { Op("(") };
                        wrapped.AddRange(item);
                        wrapped.Add(Op(")"));
                        List<Token> col = Sql.CreateTable(wrapped, 0);
                        Exec("ALTER TABLE " + table + " ADD COLUMN " + Tr(col.GetRange(1, col.Count - 2)));
                    }
                }
                else if (i + 1 < t.Count && t[i].Is("DROP") && t[i + 1].Is("COLUMN"))
                {
                    foreach (List<Token> item in Sql.SplitCommas(t, i + 2, t.Count))
                        Exec("ALTER TABLE " + table + " DROP COLUMN " + Sql.Q(item[0].Text));
                }
                else if (!(i < t.Count && (t[i].Is("ALTER") || t[i].Is("DROP") || t[i].Is("NOCHECK") || t[i].Is("CHECK") || t[i].Is("WITH"))))
                    throw new SqlError(102, "Incorrect syntax near '" + (i < t.Count ? t[i].Text : name) + "'.");
            }
            else if (t[1].Is("LOGIN") && Option(t, "PASSWORD") != null)
                Exec("UPDATE " + DbRef("master") + ".__logins SET password = " + Sql.Lit(Option(t, "PASSWORD")) + " WHERE name = " + Sql.Lit(t[2].Text));
            else if (!(t[1].Is("DATABASE") || t[1].Is("LOGIN") || t[1].Is("USER") || t[1].Is("ROLE") || t[1].Is("AUTHORIZATION") || t[1].Is("SCHEMA")))
                throw new SqlError(50000, "ALTER " + t[1].Text + " is not supported by this server.");
            Done(-1, false);
        }

        // ---- procedures -----------------------------------------------------------------------------------------

        private void CreateProc(Stmt s)
        {
            List<Token> t = s.Toks;
            bool alter = t[0].Is("ALTER") || t[1].Is("OR");
            int i = t[1].Is("OR") ? 4 : 2;
            string db, sch;
            string name = NameOf(t, ref i, out db, out sch);
            int at = IndexAt0(t, "AS", i);
            if (at < 0)
                throw new SqlError(156, "Incorrect syntax near the keyword 'PROCEDURE'.");
            List<Token> ps = t.GetRange(i, at - i);
            if (ps.Count > 0 && ps[0].Is("(") && ps[ps.Count - 1].Is(")"))
                ps = ps.GetRange(1, ps.Count - 2);
            int w = IndexAt0(ps, "WITH");
            if (w >= 0) ps = ps.Take(w).ToList();
            string d = DbRef(db);
            if (!alter && Scalar("SELECT 1 FROM " + d + ".__procs WHERE name = " + Sql.Lit(name)) != null)
                throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            Exec("INSERT OR REPLACE INTO " + d + ".__procs VALUES (" + Sql.Lit(name) + ", " + Sql.Lit(Sql.Text(ps)) + ", " + Sql.Lit(s.Raw.Substring(t[at + 1].Pos - t[0].Pos)) + ")");
            Done(-1, false);
        }

        private void Execute(List<Token> t)
        {
            int i = 1;
            if (t.Count > 1 && t[1].Is("("))
            {
                string text = Convert.ToString(Eval(t.GetRange(2, Sql.Close(t, 1) - 2)));
                RunText(text);
                return;
            }
            string result = null;
            if (t.Count > 2 && t[1].Kind == Tk.Var && t[2].Is("="))
            {
                result = t[1].Text;
                i = 3;
            }
            if (t[i].Kind == Tk.Var && (i + 1 >= t.Count || !t[i + 1].Is("=")))
            {
                RunText(Convert.ToString(vars[t[i].Text]));
                return;
            }
            string db, sch;
            string name = NameOf(t, ref i, out db, out sch);
            List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
            foreach (List<Token> a in Sql.SplitCommas(t, i, t.Count))
            {
                List<Token> v = a.Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList();
                string key = null;
                if (v.Count > 2 && v[0].Kind == Tk.Var && v[1].Is("="))
                {
                    key = v[0].Text;
                    v = v.Skip(2).ToList();
                }
                args.Add(new KeyValuePair<string, object>(key, v.Count == 1 && v[0].Kind == Tk.Word && !v[0].Is("NULL") && !v[0].Is("DEFAULT") ? v[0].Text : v.Count == 1 && v[0].Is("DEFAULT") ? DBNull.Value : Eval(v)));
            }
            int rc = CallProc(db, name, args);
            if (result != null)
                vars[result] = (long)rc;
        }

        private object Arg(List<KeyValuePair<string, object>> args, int index, string key)
        {
            KeyValuePair<string, object> named = args.FirstOrDefault(a => a.Key != null && a.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (named.Key != null) return named.Value;
            return index < args.Count && args[index].Key == null ? args[index].Value : null;
        }

        private string ArgS(List<KeyValuePair<string, object>> args, int index, string key)
        {
            return Convert.ToString(Arg(args, index, key), CultureInfo.InvariantCulture);
        }

        private int CallProc(string db, string name, List<KeyValuePair<string, object>> args)
        {
            string master = DbRef("master");
            switch (name.ToLowerInvariant())
            {
                case "sp_executesql":
                    {
                        Dictionary<string, object> saved = vars;
                        vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        foreach (KeyValuePair<string, object> a in args.Skip(2))
                            if (a.Key != null) vars[a.Key] = a.Value;
                        try
                        {
                            RunText(ArgS(args, 0, "@stmt"));
                        }
                        finally
                        {
                            vars = saved;
                        }
                        return 0;
                    }
                case "sp_addumpdevice":
                    Exec("INSERT OR REPLACE INTO " + master + ".__devices VALUES (" + Sql.Lit(ArgS(args, 1, "@logicalname")) + ", " + Sql.Lit(LocalPath(ArgS(args, 2, "@physicalname"))) + ")");
                    break;
                case "sp_dropdevice":
                    Exec("DELETE FROM " + master + ".__devices WHERE name = " + Sql.Lit(ArgS(args, 0, "@logicalname")));
                    if (Changes() == 0)
                        throw new SqlError(15012, "The device '" + ArgS(args, 0, "@logicalname") + "' does not exist. Use sys.backup_devices to show available devices.");
                    break;
                case "sp_attach_db":
                    {
                        string dbName = ArgS(args, 0, "@dbname"), file = LocalPath(ArgS(args, 1, "@filename1"));
                        if (Find(dbName) != null)
                            throw new SqlError(1801, "Database '" + dbName + "' already exists. Choose a different database name.");
                        if (!File.Exists(file))
                            throw new SqlError(5120, "Unable to open the physical file \"" + WinPath(file) + "\".");
                        EnsureDatabase(dbName, file);
                        break;
                    }
                case "sp_detach_db":
                    {
                        string[] d = FindOrFail(ArgS(args, 0, "@dbname"));
                        if (d[0].Equals(Database, StringComparison.OrdinalIgnoreCase))
                            throw new SqlError(3703, "Cannot detach the database '" + d[0] + "' because it is currently in use.");
                        Detach(d[0]);
                        using (SqliteConnection c = Connect(d[1]))
                            NonQuery(c, "PRAGMA wal_checkpoint(TRUNCATE)");
                        Master("DELETE FROM __databases WHERE name = $0", d[0]);
                        Changed();
                        break;
                    }
                case "sp_addlogin":
                    Exec("INSERT OR REPLACE INTO " + master + ".__logins VALUES (" + Sql.Lit(ArgS(args, 0, "@loginame")) + ", " + Sql.Lit(ArgS(args, 1, "@passwd")) + ", " + Sql.Lit(ArgS(args, 2, "@defdb") == "" ? "master" : ArgS(args, 2, "@defdb")) + ")");
                    break;
                case "sp_droplogin":
                    Exec("DELETE FROM " + master + ".__logins WHERE name = " + Sql.Lit(ArgS(args, 0, "@loginame")));
                    break;
                case "sp_password":
                    Exec("UPDATE " + master + ".__logins SET password = " + Sql.Lit(ArgS(args, 1, "@new")) + " WHERE name = " + Sql.Lit(ArgS(args, 2, "@loginame")));
                    break;
                case "sp_defaultdb":
                    Exec("UPDATE " + master + ".__logins SET dbname = " + Sql.Lit(ArgS(args, 1, "@defdb")) + " WHERE name = " + Sql.Lit(ArgS(args, 0, "@loginame")));
                    break;
                case "sp_adduser":
                case "sp_grantdbaccess":
                    {
                        string login = ArgS(args, 0, "@loginame"), user = ArgS(args, 1, "@name_in_db");
                        Exec("INSERT OR REPLACE INTO main.__users VALUES (" + Sql.Lit(user == "" ? login : user) + ", " + Sql.Lit(login) + ")");
                        break;
                    }
                case "sp_revokedbaccess":
                case "sp_dropuser":
                    Exec("DELETE FROM main.__users WHERE name = " + Sql.Lit(ArgS(args, 0, "@name_in_db")));
                    break;
                case "sp_addrolemember":
                case "sp_addsrvrolemember":
                case "sp_configure":
                    break;
                case "xp_cmdshell":
                    return CmdShell(ArgS(args, 0, "@command_string"));
                default:
                    UserProc(db, name, args);
                    return 0;
            }
            Done(-1, false);
            return 0;
        }

        /// <summary>xp_cmdshell: only the file copy the program asks for (copy "a" "b"), done as a file copy.</summary>
        private int CmdShell(string command)
        {
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(command, "^\\s*copy\\s+(/y\\s+)?\"([^\"]+)\"\\s+\"([^\"]+)\"\\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            string output;
            int rc = 0;
            if (!m.Success)
            {
                output = "'" + command.Trim().Split(' ')[0] + "' is not recognized as an internal or external command,";
                rc = 1;
            }
            else
            {
                try
                {
                    File.Copy(LocalPath(m.Groups[2].Value), LocalPath(m.Groups[3].Value), true);
                    output = "        1 file(s) copied.";
                }
                catch (Exception e)
                {
                    output = e.Message;
                    rc = 1;
                }
            }
            Result("SELECT " + Sql.Lit(output) + " AS output UNION ALL SELECT NULL");
            return rc;
        }

        private void UserProc(string db, string name, List<KeyValuePair<string, object>> args)
        {
            List<Column> cols;
            List<object[]> rows = Query("SELECT params, body FROM " + DbRef(db) + ".__procs WHERE name = " + Sql.Lit(name), out cols);
            if (rows.Count == 0)
                throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            Dictionary<string, object> saved = vars;
            Dictionary<string, object> locals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<List<Token>> ps = Sql.SplitCommas(Sql.Lex((string)rows[0][0]), 0, Sql.Lex((string)rows[0][0]).Count);
            for (int k = 0; k < ps.Count; k++)
            {
                string p = ps[k][0].Text;
                KeyValuePair<string, object> named = args.FirstOrDefault(a => a.Key != null && a.Key.Equals(p, StringComparison.OrdinalIgnoreCase));
                int eq = ps[k].FindIndex(x => x.Is("="));
                if (named.Key != null)
                    locals[p] = named.Value;
                else if (k < args.Count && args[k].Key == null && !(args[k].Value is DBNull))
                    locals[p] = args[k].Value;
                else if (eq > 0)
                    locals[p] = Eval(ps[k].Skip(eq + 1).Where(x => !x.Is("OUTPUT") && !x.Is("OUT")).ToList());
                else
                    throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + p + "', which was not supplied.");
            }
            string[] home = db == "" ? null : Find(db);
            string back = Database;
            bool switchDb = home != null && tranCount == 0 && !home[0].Equals(Database, StringComparison.OrdinalIgnoreCase);
            if (switchDb) OpenFile(home);
            vars = locals;
            try
            {
                RunText((string)rows[0][1]);
            }
            catch (ReturnSignal)
            {
            }
            finally
            {
                vars = saved;
                if (switchDb) OpenFile(Find(back));
            }
        }

        // ---- BACKUP / RESTORE -----------------------------------------------------------------------------------

        private string Target(List<Token> t, int i)
        {
            if (t[i].Is("DISK") || t[i].Is("FILE"))
                return LocalPath(Convert.ToString(Eval(new List<Token> { t[i + 2] })));
            object path = Scalar("SELECT path FROM " + DbRef("master") + ".__devices WHERE name = " + Sql.Lit(t[i].Text));
            if (path == null)
                throw new SqlError(3206, "No entry in sysdevices for backup device '" + t[i].Text + "'.");
            return (string)path;
        }

        private void Backup(List<Token> t)
        {
            if (!t[1].Is("DATABASE"))
                throw new SqlError(50000, "BACKUP " + t[1].Text + " is not supported by this server.");
            string[] d = FindOrFail(t[2].Kind == Tk.Var ? Convert.ToString(vars[t[2].Text]) : t[2].Text);
            string file = Target(t, 4);
            File.Delete(file);
            Exec("VACUUM " + DbRef(d[0]) + " INTO " + Sql.Lit(file));
            W.Info(3014, 1, 0, "BACKUP DATABASE successfully processed.");
            Done(-1, false);
        }

        private void Restore(List<Token> t)
        {
            if (!t[1].Is("DATABASE"))
            {
                throw new SqlError(50000, "RESTORE " + t[1].Text + " is not supported by this server.");
            }
            string name = t[2].Kind == Tk.Var ? Convert.ToString(vars[t[2].Text]) : t[2].Text;
            string source = Target(t, 4);
            if (!File.Exists(source))
                throw new SqlError(3201, "Cannot open backup device '" + source + "'. Operating system error 2(The system cannot find the file specified.).");
            string[] d = Find(name);
            if (d != null && d[0].Equals(Database, StringComparison.OrdinalIgnoreCase))
                throw new SqlError(3101, "Exclusive access could not be obtained because the database is in use.");
            int move = t.FindIndex(x => x.Is("MOVE"));
            string file = d != null ? d[1] : Path.Combine(Program.DataFolder, name + ".mdf");
            for (int k = move; k > 0 && k + 3 < t.Count; k = t.FindIndex(k + 1, x => x.Is("MOVE")))
                if (t[k + 3].Kind == Tk.Str && !t[k + 3].Text.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase) && d == null)
                    file = LocalPath(t[k + 3].Text);
            if (d != null) Detach(d[0]);
            using (SqliteConnection src = Connect(source))
            using (SqliteConnection dst = Connect(file))
                src.BackupDatabase(dst);
            if (d == null)
                EnsureDatabase(name, file);
            Changed();
            W.Info(3014, 1, 0, "RESTORE DATABASE successfully processed.");
            Done(-1, false);
        }
    }

    /// <summary>Result column types from the declared column types (or, for expressions, from the values).</summary>
    internal static class Typing
    {
        internal static Column Make(string name, string decl, List<object[]> rows, int i)
        {
            Column c = new Column { Name = name ?? "" };
            string d = (decl ?? "").ToLowerInvariant().Trim();
            string bas = d.Contains("(") ? d.Substring(0, d.IndexOf('(')).Trim() : d;
            string[] args = d.Contains("(") ? d.Substring(d.IndexOf('(') + 1).TrimEnd(')').Split(',') : new string[0];
            switch (bas)
            {
                case "int": case "integer": c.Kind = ColKind.Int; break;
                case "bigint": c.Kind = ColKind.Int; c.Size = 8; break;
                case "smallint": c.Kind = ColKind.Int; c.Size = 2; break;
                case "tinyint": c.Kind = ColKind.Int; c.Size = 1; break;
                case "bit": c.Kind = ColKind.Bit; break;
                case "float": c.Kind = ColKind.Float; c.Size = 8; break;
                case "real": c.Kind = ColKind.Float; break;
                case "decimal":
                case "numeric":
                    c.Kind = ColKind.Decimal;
                    if (args.Length > 0) c.Precision = int.Parse(args[0].Trim());
                    if (args.Length > 1) c.Scale = int.Parse(args[1].Trim());
                    break;
                case "money": c.Kind = ColKind.Decimal; c.Precision = 19; c.Scale = 4; break;
                case "smallmoney": c.Kind = ColKind.Decimal; c.Precision = 10; c.Scale = 4; break;
                case "datetime": case "smalldatetime": case "date": case "datetime2": c.Kind = ColKind.DateTime; break;
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname":
                case "uniqueidentifier": case "xml": case "time":
                    c.Kind = ColKind.String; break;
                case "binary": case "varbinary": case "image": case "timestamp": case "rowversion": case "blob":
                    c.Kind = ColKind.Binary; break;
                default:
                    c.Kind = Infer(rows, i, c); break;
            }
            int pad = (bas == "char" || bas == "nchar") && args.Length == 1 ? int.Parse(args[0].Trim()) : 0;
            foreach (object[] row in rows)
            {
                row[i] = Convert(row[i], c);
                if (pad > 0 && row[i] is string)
                    row[i] = ((string)row[i]).PadRight(pad);
            }
            if (c.Kind == ColKind.String || c.Kind == ColKind.Binary)
                c.Max = rows.Any(r => r[i] != null && (r[i] is string ? ((string)r[i]).Length > 4000 : ((byte[])r[i]).Length > 8000)) || bas == "text" || bas == "ntext" || bas == "image" || d.Contains("2147483647");
            return c;
        }

        private static ColKind Infer(List<object[]> rows, int i, Column c)
        {
            ColKind k = ColKind.Int;
            bool any = false;
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v == null) continue;
                ColKind vk = v is long ? ColKind.Int : v is double ? ColKind.Float : v is byte[] ? ColKind.Binary : ColKind.String;
                if (!any || vk == ColKind.String || vk == ColKind.Binary || (vk == ColKind.Float && k == ColKind.Int)) k = any && k == ColKind.String ? k : vk;
                any = true;
                if (v is long && ((long)v > int.MaxValue || (long)v < int.MinValue)) c.Size = 8;
            }
            if (k == ColKind.Float) c.Size = 8;
            return k;
        }

        private static object Convert(object v, Column c)
        {
            if (v == null) return null;
            IFormatProvider inv = CultureInfo.InvariantCulture;
            switch (c.Kind)
            {
                case ColKind.Int:
                    if (v is string) { double dv; return double.TryParse((string)v, NumberStyles.Float, inv, out dv) ? (long)dv : 0L; }
                    return v is double ? (long)(double)v : v is byte[] ? 0L : (long)v;
                case ColKind.Bit:
                    return v is string ? ((string)v == "1" || ((string)v).Equals("true", StringComparison.OrdinalIgnoreCase)) : System.Convert.ToDouble(v, inv) != 0;
                case ColKind.Float:
                    return v is string ? double.Parse((string)v, inv) : System.Convert.ToDouble(v, inv);
                case ColKind.Decimal:
                    return v is string ? decimal.Parse((string)v, NumberStyles.Float, inv) : System.Convert.ToDecimal(v, inv);
                case ColKind.DateTime:
                    return Functions.ToDate(v);
                case ColKind.String:
                    return v is byte[] ? Encoding(v) : v is double ? ((double)v).ToString("R", inv) : System.Convert.ToString(v, inv);
                default:
                    return v is byte[] ? v : System.Text.Encoding.UTF8.GetBytes(System.Convert.ToString(v, inv));
            }
        }

        private static string Encoding(object v) { return System.Text.Encoding.UTF8.GetString((byte[])v); }
    }
}
