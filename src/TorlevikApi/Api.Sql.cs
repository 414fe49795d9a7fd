using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace TorlevikApi
{
    public static partial class Api
    {
        /// <summary>The roots of the files kept in the database (SqlFileView).</summary>
        public enum SqlFilePathRoots
        {
            _05_Technical_support
        }

        /// <summary>Paths of files kept in the database start with this.</summary>
        const string SqlFilePrefix = "sql:";

        /// <summary>When true, errors are only kept in LastError, never shown (unattended or expected failures).</summary>
        public static bool IsWeb;

        /// <summary>The text of the last error.</summary>
        public static string LastError = "";

        /// <summary>Seconds an SQL command may run.</summary>
        public static int TimeOutSqlCommands = 30;

        /// <summary>The folder of the last SQL connection that opened: the database of the calls that name none.</summary>
        internal static string CurrentSqlFolder = "";

        static void AddParameters(SqlCommand command, IEnumerable<TorlevikSqlParam> parameters)
        {
            if (parameters == null)
                return;
            foreach (TorlevikSqlParam parameter in parameters)
                command.Parameters.Add(parameter.ToSqlParameter());
        }

        /// <summary>Runs a query on the connection; its result sets, or null (error reported) when it fails.</summary>
        public static DataSet Zselect(SqlConnection connection, SqlCommand command, params TorlevikSqlParam[] parameters)
        {
            if (connection == null)
                return null;
            if (command.Connection != connection)
                command.Connection = connection;
            command.CommandTimeout = TimeOutSqlCommands;
            AddParameters(command, parameters);
            try
            {
                DataSet result = new DataSet();
                using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                    adapter.Fill(result);
                return result;
            }
            catch (Exception ex)
            {
                Zstoperror("", command, ex);
                return null;
            }
        }

        public static DataSet Zselect(SqlConnection connection, string sql, params TorlevikSqlParam[] parameters)
        {
            using (SqlCommand command = new SqlCommand(sql, connection))
                return Zselect(connection, command, parameters);
        }

        public static DataSet Zselect(TorlevikSqlConnection connection, string sql, params TorlevikSqlParam[] parameters)
        {
            if (connection.Connection == null)
            {
                LastError = connection.LastError;
                return null;
            }
            return Zselect(connection.Connection, sql, parameters);
        }

        /// <summary>Runs a query on the database whose connection settings are in folder.</summary>
        public static DataSet Zselect(string folder, string sql, params TorlevikSqlParam[] parameters)
        {
            using (TorlevikSqlConnection connection = OpenOrReport(folder))
                return Zselect(connection, sql, parameters);
        }

        public static DataSet Zselect(string folder, SqlCommand command, params TorlevikSqlParam[] parameters)
        {
            using (TorlevikSqlConnection connection = OpenOrReport(folder))
            {
                if (connection.Connection == null)
                    return null;
                return Zselect(connection.Connection, command, parameters);
            }
        }

        public static DataSet Zselect(string folder, string sql, List<TorlevikSqlParam> parameters)
        {
            return Zselect(folder, sql, parameters.ToArray());
        }

        /// <summary>Runs a query on a folder of DBF tables. ?PREFIX? is dropped, @names become positional.</summary>
        public static DataSet Zselect(TorlevikDbfConnection connection, string sql, params TorlevikDbParam[] parameters)
        {
            if (connection.Connection == null)
            {
                LastError = connection.LastError;
                return null;
            }
            sql = Regex.Replace(sql.Replace("?PREFIX?", ""), @"@\w+", "?");
            try
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection.Connection))
                {
                    foreach (TorlevikDbParam parameter in parameters)
                        command.Parameters.Add(parameter.ToOleDbParameter());
                    DataSet result = new DataSet();
                    using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
                        adapter.Fill(result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Zstoperror("", null, ex);
                return null;
            }
        }

        static TorlevikSqlConnection OpenOrReport(string folder)
        {
            return new TorlevikSqlConnection(folder, true);
        }

        /// <summary>
        /// Runs a command on its own connection (and transaction); false (error reported) when it fails. A command
        /// whose text is a bare name, with parameters, runs as that stored procedure.
        /// </summary>
        public static bool SqlExec(SqlCommand command)
        {
            command.CommandTimeout = TimeOutSqlCommands;
            if (command.Parameters.Count > 0 && Regex.IsMatch(command.CommandText, @"^[\w.\[\]]+$"))
                command.CommandType = CommandType.StoredProcedure;
            try
            {
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Zstoperror("", command, ex);
                return false;
            }
        }

        public static bool SqlExec(TorlevikSqlConnection connection, SqlCommand command)
        {
            if (connection.Connection == null)
            {
                LastError = connection.LastError;
                return false;
            }
            command.Connection = connection.Connection;
            return SqlExec(command);
        }

        /// <summary>Runs a command on the database whose connection settings are in folder.</summary>
        public static bool SqlExec(string folder, SqlCommand command)
        {
            using (TorlevikSqlConnection connection = OpenOrReport(folder))
                return SqlExec(connection, command);
        }

        /// <summary>
        /// Inserts every row of table into the SQL table destination (columns matched by name), within transaction
        /// when one is given; false (error reported under title) when it fails.
        /// </summary>
        public static bool BulkDataTable(DataTable table, string destination, SqlConnection connection, SqlTransaction transaction, string title)
        {
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            using (SqlCommand command = new SqlCommand("", connection, transaction))
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    columns.Append(i == 0 ? "" : ", ").Append("[").Append(table.Columns[i].ColumnName).Append("]");
                    values.Append(i == 0 ? "" : ", ").Append("@p").Append(i);
                    command.Parameters.Add(new SqlParameter("@p" + i, DBNull.Value));
                }
                command.CommandText = "INSERT INTO " + destination + " (" + columns + ") VALUES (" + values + ")";
                command.CommandTimeout = TimeOutSqlCommands;
                try
                {
                    foreach (DataRow row in table.Rows)
                    {
                        for (int i = 0; i < table.Columns.Count; i++)
                            command.Parameters[i].Value = row[i];
                        command.ExecuteNonQuery();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Zstoperror(title, command, ex);
                    return false;
                }
            }
        }

        /// <summary>Rolls the transaction back, ignoring a transaction that is already over.</summary>
        public static void SafeRollback(SqlTransaction transaction)
        {
            try
            {
                if (transaction != null && transaction.Connection != null)
                    transaction.Rollback();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>True when the table exists in the current database (that of the last connection opened).</summary>
        public static bool ZtableExists(string table)
        {
            DataSet result = Zselect(CurrentSqlFolder, "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @table",
                new TorlevikSqlParam("@table", table, SqlDbType.VarChar));
            return result != null && Convert.ToInt32(result.Tables[0].Rows[0][0]) > 0;
        }

        /// <summary>True for the path of a file kept in the database ("sql:" followed by its path).</summary>
        public static bool IsPathForSqlFileView(string path)
        {
            return path != null && path.StartsWith(SqlFilePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The content of a file kept in the database (table SqlFiles), null when absent.</summary>
        public static byte[] SqlFileToBytes(string path)
        {
            DataSet result = Zselect(CurrentSqlFolder, "SELECT Content FROM SqlFiles WHERE Path = @path",
                new TorlevikSqlParam("@path", path.Substring(SqlFilePrefix.Length), SqlDbType.VarChar));
            if (result == null || result.Tables[0].Rows.Count == 0 || result.Tables[0].Rows[0][0] is DBNull)
                return null;
            return (byte[])result.Tables[0].Rows[0][0];
        }

        /// <summary>The DBF table file (its extension optional) read whole through the Visual FoxPro OLE DB provider; null when it fails.</summary>
        public static DataTable DataTableFromDbf(string fileName)
        {
            using (TorlevikDbfConnection connection = new TorlevikDbfConnection(JustPath(fileName)))
            {
                DataSet result = Zselect(connection, "SELECT * FROM [" + JustStem(fileName) + "]");
                return result == null ? null : result.Tables[0];
            }
        }
    }
}
