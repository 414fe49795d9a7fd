using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using App.Menus;
using TorlevikApi;
using TorlevikIni;
using TorlevikTunnel.SqlDialogs;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    // The SQL Server stand-in (stubs/SqlServer, built beside the tests) on a free port with a fresh data folder, and a
    // fresh program folder (GlobalSettings.Theme) in which the central database's connection settings are written.
    public sealed class SqlServerFixture : IDisposable
    {
        internal readonly int Port;
        internal readonly string Folder;
        readonly Process server;
        bool created;

        public SqlServerFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "torlevik-sql-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "program"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dll = Path.Combine(Repository.Root, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServerStandIn.dll");
            server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + Port + " \"" + Path.Combine(Folder, "sql") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string banner = server.StandardOutput.ReadLine();
            if (banner == null || !banner.Contains("listening"))
            {
                Dispose();
                throw new InvalidOperationException("The SQL Server stand-in did not start (" + dll + "): " + banner);
            }
        }

        internal string Server
        {
            get { return "127.0.0.1," + Port; }
        }

        // The program's folder, where CreateNewDatabase writes the central database's connection settings.
        internal string Theme
        {
            get { return Path.Combine(Folder, "program") + Path.DirectorySeparatorChar; }
        }

        // Creates the central database MASTER once, as a user does from the application menu: SchemaUpgrader.
        // CreateNewDatabase asks for an administrator login, the code (and folder), and a confirmation.
        internal void CreateCentralDatabase()
        {
            GlobalSettings.Theme = Theme;
            if (created)
                return;
            created = true;
            Dialogs.StopBufferMessages = true;
            Dictionary<Form, int> answered = new Dictionary<Form, int>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null)
                    return;
                if (answered.ContainsKey(dialog))
                {
                    // a dialog that stays open after its answer (a failed login) is cancelled
                    if (++answered[dialog] == 30)
                        dialog.DialogResult = DialogResult.Cancel;
                    return;
                }
                answered[dialog] = 0;
                if (dialog is AskSqlLoginAsAdmin)
                {
                    TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = Server;
                    boxes[1].Text = "sa";
                    boxes[2].Text = "secret";
                    dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
                else if (dialog is DirectoryPromptForm)
                {
                    ((DirectoryPromptForm)dialog).CodeTextBox.Text = "MASTER";
                    ((DirectoryPromptForm)dialog).OkButton.PerformClick();
                }
                else
                    WinForms.All(dialog).OfType<Button>().First().PerformClick();
            };
            timer.Start();
            try
            {
                SchemaUpgrader.CreateNewDatabase();
            }
            finally
            {
                timer.Dispose();
                Dialogs.StopBufferMessages = false;
            }
        }

        public void Dispose()
        {
            try
            {
                server.Kill();
                server.WaitForExit(5000);
            }
            catch (Exception)
            {
                // it has already stopped
            }
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (Exception)
            {
            }
        }
    }

    public class SqlServerTests : IClassFixture<SqlServerFixture>, IDisposable
    {
        readonly SqlServerFixture sql;

        public SqlServerTests(SqlServerFixture sql)
        {
            this.sql = sql;
            sql.CreateCentralDatabase();
            // an SQL error is kept in Api.LastError (for the assertions) instead of being shown in a message box
            Api.IsWeb = true;
        }

        public void Dispose()
        {
            Api.IsWeb = false;
        }

        [Fact]
        public void CreateNewDatabaseCreatesTheCentralDatabaseAndTheSettingsThatReachIt()
        {
            // The root's connection file names the server and the database, as the settings form and
            // GetDatabaseName read them back.
            IniFile ini = new IniFile(sql.Theme + "TorlevikConnect.ini");
            Assert.Equal(sql.Server, ini.IniReadValue("Torlevik", "SqlServer"));
            Assert.Equal("Torlevik_MASTER", ini.IniReadValue("Torlevik", "Database"));
            Assert.Equal("Torlevik_MASTER", Localizer.GetDatabaseName(sql.Theme, true));
            string errors;
            Assert.Equal(sql.Server, TorlevikSqlConnection.GetDynamicSqlServer(TorlevikSqlConnection.DynamicSqlServerContext.SA, sql.Theme, out errors));
            Assert.Equal("Torlevik_MASTER", TorlevikSqlConnection.GetDynamicSqlServer(TorlevikSqlConnection.DynamicSqlServerContext.UserServer, sql.Theme, out errors));

            using (TorlevikSqlConnection connection = new TorlevikSqlConnection(sql.Theme))
            {
                Assert.True(connection.Connection != null, connection.LastError);
                Assert.Equal("Torlevik_MASTER", connection.Connection.Database);
            }
            // The central database holds the tables and values of the creation scripts, the embedded ones included.
            DataSet version = Api.Zselect(sql.Theme, "SELECT Valeur FROM Params WHERE Cle = @Cle", new TorlevikSqlParam("@Cle", "VER", SqlDbType.VarChar));
            Assert.Equal("9.0", version.Tables[0].Rows[0][0].ToString().Trim());
            DataSet scripts = Api.Zselect(sql.Theme, "SELECT Cle FROM Params WHERE Cle LIKE 'PROC%' ORDER BY Cle");
            Assert.Equal(9, scripts.Tables[0].Rows.Count);
        }

        [Fact]
        public void TheConnectionSettingsFormShowsAndSavesTheServerAndLoginThatTheConnectionUses()
        {
            // The settings form of the SQL-engine mode edits the root's connection file that CreateNewDatabase wrote.
            bool initialized = GlobalSettings.IsInitialized;
            GlobalSettings.IsInitialized = true;
            try
            {
                using (ConnectionSettingsForm form = new ConnectionSettingsForm(null))
                {
                    form.Show();
                    Assert.Equal(sql.Server, form.serverTextBox.Text);
                    Assert.Equal("Torlevik_MASTER", form.loginTextBox.Text);
                    form.serverTextBox.Text = " " + sql.Server + " ";
                    ((Button)typeof(ConnectionSettingsForm).GetField("saveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
                }
            }
            finally
            {
                GlobalSettings.IsInitialized = initialized;
            }
            IniFile ini = new IniFile(sql.Theme + "TorlevikConnect.ini");
            Assert.Equal(sql.Server, ini.IniReadValue("Torlevik", "SqlServer"));
            Assert.Equal("Torlevik_MASTER", ini.IniReadValue("Torlevik", "LoginName"));
            Assert.Equal("Torlevik_MASTER", ini.IniReadValue("Torlevik", "Database"));
            Assert.Equal("NON", new IniFile(sql.Theme + "Torlevik.ini").IniReadValue("Torlevik", "IntegratedSecurity"));
            using (TorlevikSqlConnection connection = new TorlevikSqlConnection(sql.Theme))
            {
                Assert.True(connection.Connection != null, connection.LastError);
                Assert.Equal("Torlevik_MASTER", connection.Connection.Database);
            }
        }

        [Fact]
        public void ARowWrittenWithParametersIsReadBackWithParameters()
        {
            // As ImportDatabaseArchive registers a dossier and DeleteDatabase looks it up (their string-table statements).
            using (SqlCommand insert = new SqlCommand(StringTable.Lookup(96684)))
            {
                insert.Parameters.AddWithValue(StringTable.Lookup(90176), "SHOP").SqlDbType = SqlDbType.Char;
                insert.Parameters.AddWithValue(StringTable.Lookup(96868), "/srv/torlevik/Shop/").SqlDbType = SqlDbType.Char;
                insert.Parameters.AddWithValue(StringTable.Lookup(90072), "C0042").SqlDbType = SqlDbType.Char;
                insert.Parameters.AddWithValue(StringTable.Lookup(90131), "GES").SqlDbType = SqlDbType.Char;
                Assert.True(Api.SqlExec(sql.Theme, insert), Api.LastError);
            }
            DataSet found = Api.Zselect(sql.Theme, StringTable.Lookup(152404), new TorlevikSqlParam(StringTable.Lookup(90176), "SHOP", SqlDbType.Char));
            Assert.Equal(1, found.Tables[0].Rows.Count);
            Assert.Equal("SHOP", found.Tables[0].Rows[0]["Nom"].ToString().Trim());
            Assert.Equal("/srv/torlevik/Shop/", found.Tables[0].Rows[0]["CheminSql"].ToString().Trim());
            DataSet none = Api.Zselect(sql.Theme, StringTable.Lookup(152404), new TorlevikSqlParam(StringTable.Lookup(90176), "NOSUCH", SqlDbType.Char));
            Assert.Equal(0, none.Tables[0].Rows.Count);
        }

        [Fact]
        public void AStatementInATransactionThatIsRolledBackLeavesNoRow()
        {
            using (TorlevikSqlConnection connection = new TorlevikSqlConnection(sql.Theme))
            {
                Assert.True(connection.Connection != null, connection.LastError);
                SqlTransaction transaction = connection.Connection.BeginTransaction();
                using (SqlCommand insert = new SqlCommand("INSERT INTO Params (Cle, Valeur) VALUES (@Cle, @Valeur)", connection.Connection, transaction))
                {
                    insert.Parameters.AddWithValue("@Cle", "ROLLEDBACK");
                    insert.Parameters.AddWithValue("@Valeur", "1");
                    Assert.True(Api.SqlExec(insert), Api.LastError);
                }
                DataSet inside = Api.Zselect(connection.Connection, new SqlCommand("SELECT COUNT(*) AS Res FROM Params WHERE Cle = 'ROLLEDBACK'", connection.Connection, transaction));
                Assert.Equal(1, Convert.ToInt32(inside.Tables[0].Rows[0]["Res"]));
                transaction.Rollback();
            }
            DataSet after = Api.Zselect(sql.Theme, "SELECT COUNT(*) AS Res FROM Params WHERE Cle = @Cle", new TorlevikSqlParam("@Cle", "ROLLEDBACK", SqlDbType.VarChar));
            Assert.Equal(0, Convert.ToInt32(after.Tables[0].Rows[0]["Res"]));
        }
    }
}
