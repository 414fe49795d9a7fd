using System;
using System.Data.SqlClient;
using App.Menus;
using TorlevikIni;

namespace TorlevikApi
{
    /// <summary>
    /// An open connection to the SQL Server database of a folder (the multi-dossier root or a dossier), built from
    /// the connection settings kept in that folder: the ini file (string 19365) holds, in section 18237, the server
    /// (the key of SchemaUpgrader's line 120459, the key ConnectionSettingsForm writes), the database (key 19404, as
    /// SchemaUpgrader and GetDatabaseName use it; for the root, the key of line 120484) and the login (key 189216,
    /// written by ConnectionSettingsForm); the parameters ini file (string 18206) says whether Windows
    /// authentication is used (key 18565 = string 18558). Without a login, the login is the database's name, as
    /// SchemaUpgrader creates it; its password is derived from it as SchemaUpgrader sets it.
    /// </summary>
    public class TorlevikSqlConnection : IDisposable
    {
        public enum DynamicSqlServerContext
        {
            SA,
            UserServer
        }

        /// <summary>The key from which SchemaUpgrader derives the passwords of the logins it creates.</summary>
        const string CryptKey = "CRYPT_KEY_PLACEHOLDER";

        /// <summary>Called when the connection fails, before the error is shown or a password asked for.</summary>
        public static EventHandler BeforeRepairOrAskPassword;

        /// <summary>The open connection, or null when it could not open (see LastError).</summary>
        public SqlConnection Connection;
        public string LastError = "";

        public TorlevikSqlConnection(string folder) : this(folder, false)
        {
        }

        /// <summary>Opens the folder's database; when showError, a failure is also shown (unless Api.IsWeb).</summary>
        public TorlevikSqlConnection(string folder, bool showError)
        {
            string connectionString = BuildConnectionString(folder, out LastError);
            if (connectionString != null)
            {
                SqlConnection connection = new SqlConnection(connectionString);
                try
                {
                    connection.Open();
                    Connection = connection;
                    Api.CurrentSqlFolder = folder;
                    return;
                }
                catch (Exception ex)
                {
                    connection.Dispose();
                    LastError = ex.Message;
                }
            }
            Api.LastError = LastError;
            if (BeforeRepairOrAskPassword != null)
                BeforeRepairOrAskPassword(this, EventArgs.Empty);
            if (showError && !Api.IsWeb)
                Api.Stop(LastError);
        }

        /// <summary>
        /// The folder's SQL Server (SA: to log in as administrator) or the login the dossier uses (UserServer);
        /// null, with errors saying why, when the folder has no settings for it.
        /// </summary>
        public static string GetDynamicSqlServer(DynamicSqlServerContext context, string folder, out string errors)
        {
            errors = "";
            IniFile ini = UserIni(folder);
            string server = Server(ini);
            if (server == "")
            {
                errors = "No SQL Server in " + ini.Path;
                return null;
            }
            if (context == DynamicSqlServerContext.SA)
                return server;
            return Login(ini);
        }

        static string Section
        {
            get { return StringTable.Lookup(18237); }
        }

        static IniFile UserIni(string folder)
        {
            return new IniFile(Api.AddBS(folder) + StringTable.Lookup(19365).TrimStart('\\', '/'));
        }

        /// <summary>The server: the key of SchemaUpgrader's line "key = " + server (120459).</summary>
        static string Server(IniFile ini)
        {
            string line = StringTable.Lookup(120459);
            return ini.IniReadValue(Section, line.Substring(0, line.IndexOf('=')).Trim()).Trim();
        }

        static string Login(IniFile ini)
        {
            string login = ini.IniReadValue(Section, StringTable.Lookup(189216)).Trim();
            if (login == "")
                login = Database(ini);
            return login;
        }

        static string Database(IniFile ini)
        {
            return ini.IniReadValue(Section, StringTable.Lookup(19404)).Trim();
        }

        static string BuildConnectionString(string folder, out string error)
        {
            error = "";
            IniFile ini = UserIni(folder);
            if (!System.IO.File.Exists(ini.Path))
            {
                error = "No connection settings: " + ini.Path;
                return null;
            }
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = Server(ini);
            builder.InitialCatalog = Database(ini);
            IniFile parameters = new IniFile(Api.AddBS(folder) + StringTable.Lookup(18206).TrimStart('\\', '/'));
            if (parameters.IniReadValue(Section, StringTable.Lookup(18565)).Trim().ToUpper() == StringTable.Lookup(18558).ToUpper())
                builder.IntegratedSecurity = true;
            else
            {
                string login = Login(ini);
                builder.UserID = login;
                builder.Password = Api.CryptStr(login, CryptKey).Replace(StringTable.Lookup(84284), "").Replace(StringTable.Lookup(105141), "");
            }
            return builder.ConnectionString;
        }

        public void Dispose()
        {
            if (Connection != null)
                Connection.Dispose();
            Connection = null;
        }
    }
}
