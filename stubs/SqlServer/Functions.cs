// Stand-in for Microsoft SQL Server: the T-SQL built-in functions SQLite lacks, registered on each SQLite connection
// (dates are stored as 'yyyy-MM-dd HH:mm:ss.fff' text).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class Functions
    {
        private const string Fmt = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static readonly string[] DateFormats = {
            "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss.ff", "yyyy-MM-dd HH:mm:ss.f", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.fff", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss" };

        private static bool Null(object v) { return v == null || v is DBNull; }
        private static string S(object v) { return Null(v) ? null : Convert.ToString(v, Inv); }
        private static long L(object v) { return Convert.ToInt64(Convert.ToDouble(v, Inv)); }

        internal static void Register(SqliteConnection c)
        {
            c.CreateFunction<object>("getdate", a => DateTime.Now.ToString(Fmt, Inv));
            // a plain SQL Server (EngineEdition 3: Enterprise/Developer), not SQL Azure (5)
            c.CreateFunction<object>("serverproperty", a => string.Equals(S(a[0]), "EngineEdition", StringComparison.OrdinalIgnoreCase) ? (object)3L : null);
            c.CreateFunction<object>("newid", a => Guid.NewGuid().ToString().ToUpperInvariant());
            c.CreateFunction<object>("tsql_len", a => Null(a[0]) ? null : (object)(long)S(a[0]).TrimEnd(' ').Length);
            c.CreateFunction<object>("tsql_left", a => Null(a[0]) ? null : new string(S(a[0]).Take((int)Math.Max(0, L(a[1]))).ToArray()));
            c.CreateFunction<object>("tsql_right", a => { string s = S(a[0]); if (s == null) return null; int n = (int)Math.Min(s.Length, Math.Max(0, L(a[1]))); return s.Substring(s.Length - n); });
            c.CreateFunction<object>("charindex", a =>
            {
                if (Null(a[0]) || Null(a[1])) return null;
                int start = a.Length > 2 ? Math.Max(0, (int)L(a[2]) - 1) : 0;
                string s = S(a[1]);
                return start > s.Length ? 0L : (long)(s.IndexOf(S(a[0]), start, StringComparison.OrdinalIgnoreCase) + 1);
            });
            c.CreateFunction<object>("year", a => Null(a[0]) ? null : (object)(long)ToDate(a[0]).Year);
            c.CreateFunction<object>("month", a => Null(a[0]) ? null : (object)(long)ToDate(a[0]).Month);
            c.CreateFunction<object>("day", a => Null(a[0]) ? null : (object)(long)ToDate(a[0]).Day);
            c.CreateFunction<object>("dateadd", a => Null(a[2]) ? null : Add(S(a[0]), Convert.ToDouble(a[1], Inv), ToDate(a[2])).ToString(Fmt, Inv));
            c.CreateFunction<object>("tsql_convert", a => ConvertTo(S(a[0]), a[1], a.Length > 2 && !Null(a[2]) ? (int)L(a[2]) : -1));
        }

        internal static void Session(SqliteConnection c, Func<string> database)
        {
            c.CreateFunction<object>("db_name", a => database());
        }

        internal static DateTime ToDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is long)
            {
                long n = (long)v;
                DateTime d;
                if (n > 17530000 && DateTime.TryParseExact(n.ToString(Inv), "yyyyMMdd", Inv, DateTimeStyles.None, out d)) return d;
                return new DateTime(1900, 1, 1).AddDays(n);
            }
            if (v is double) return new DateTime(1900, 1, 1).AddDays((double)v);
            string s = S(v).Trim();
            DateTime r;
            if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out r)) return r;
            if (DateTime.TryParseExact(s, new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "dd.MM.yyyy", "dd-MM-yyyy" }, Inv, DateTimeStyles.None, out r)) return r;
            if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out r)) return r;
            throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
        }

        private static string StyleFormat(int style)
        {
            switch (style)
            {
                case 1: return "MM/dd/yy";
                case 2: return "yy.MM.dd";
                case 3: return "dd/MM/yy";
                case 4: return "dd.MM.yy";
                case 5: return "dd-MM-yy";
                case 101: return "MM/dd/yyyy";
                case 102: return "yyyy.MM.dd";
                case 103: return "dd/MM/yyyy";
                case 104: return "dd.MM.yyyy";
                case 105: return "dd-MM-yyyy";
                case 108: case 8: case 24: return "HH:mm:ss";
                case 110: return "MM-dd-yyyy";
                case 111: return "yyyy/MM/dd";
                case 112: return "yyyyMMdd";
                case 120: case 20: return "yyyy-MM-dd HH:mm:ss";
                case 121: case 21: case 25: return Fmt;
                case 23: return "yyyy-MM-dd";
                case 126: case 127: return "yyyy-MM-ddTHH:mm:ss.fff";
                default: return "MMM d yyyy h:mmtt";
            }
        }

        private static object ConvertTo(string type, object v, int style)
        {
            if (Null(v)) return null;
            string t = type.ToLowerInvariant().Trim();
            string bas = t.Contains("(") ? t.Substring(0, t.IndexOf('(')).Trim() : t;
            int size = -1;
            if (t.Contains("(") && !t.Contains("max") && !t.Contains(","))
                int.TryParse(t.Substring(t.IndexOf('(') + 1).TrimEnd(')', ' '), out size);
            switch (bas)
            {
                case "int": case "bigint": case "smallint": case "tinyint": case "integer":
                    {
                        if (v is long) return v;
                        if (v is double) return (long)(double)v;
                        double d;
                        if (double.TryParse(S(v).Trim(), NumberStyles.Float, Inv, out d)) return (long)d;
                        throw new SqlError(245, "Conversion failed when converting the varchar value '" + S(v) + "' to data type int.");
                    }
                case "bit":
                    return v is string ? (((string)v).Trim() == "0" || ((string)v).Trim().Equals("false", StringComparison.OrdinalIgnoreCase) ? 0L : 1L) : Convert.ToDouble(v, Inv) != 0 ? 1L : 0L;
                case "decimal": case "numeric": case "money": case "smallmoney": case "float": case "real":
                    {
                        double d = v is string ? double.Parse(((string)v).Trim(), NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                        if ((bas == "decimal" || bas == "numeric") && t.Contains(","))
                            d = Math.Round(d, int.Parse(t.Substring(t.IndexOf(',') + 1).TrimEnd(')', ' ')));
                        else if (bas == "decimal" || bas == "numeric")
                            d = Math.Round(d);
                        return d;
                    }
                case "datetime": case "smalldatetime": case "datetime2":
                case "date":
                    {
                        DateTime d;
                        if (v is string && style > 0 && DateTime.TryParseExact(((string)v).Trim(), StyleFormat(style), Inv, DateTimeStyles.None, out d)) { }
                        else d = ToDate(v);
                        return (bas == "date" ? d.Date : d).ToString(Fmt, Inv);
                    }
                case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname":
                    {
                        string s;
                        if (style >= 0 && v is string)
                            s = ToDate(v).ToString(StyleFormat(style), Inv);
                        else
                            s = v is double ? ((double)v).ToString("0.##########", Inv) : v is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])v) : S(v);
                        return size > 0 && s.Length > size ? s.Substring(0, size) : s;
                    }
                default:
                    return v;
            }
        }

        private static DateTime Add(string part, double n, DateTime d)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return d.AddYears((int)n);
                case "quarter": case "qq": case "q": return d.AddMonths(3 * (int)n);
                case "month": case "mm": case "m": return d.AddMonths((int)n);
                case "week": case "wk": case "ww": return d.AddDays(7 * (int)n);
                case "hour": case "hh": return d.AddHours((int)n);
                case "minute": case "mi": case "n": return d.AddMinutes((int)n);
                case "second": case "ss": case "s": return d.AddSeconds((int)n);
                case "millisecond": case "ms": return d.AddMilliseconds((int)n);
                default: return d.AddDays((int)n);
            }
        }
    }
}
