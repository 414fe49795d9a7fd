using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Menus;
using TorlevikUi;
using TorlevikUi._Dialogs;
using Xunit;

namespace Torlevik.Tests
{
    public class DossierTests : IClassFixture<SqlServerFixture>
    {
        readonly SqlServerFixture sql;

        public DossierTests(SqlServerFixture sql)
        {
            this.sql = sql;
        }

        [Fact]
        public void OpeningADossierFillsTheGlobalsFromItsDatabaseAndTheLicenceCheckRefuses()
        {
            using (Dossier dossier = Dossier.Create(sql, "DOS1"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                form.Show();
                Globals.IsSqlAzure = true;
                dossier.OpenIn(form);

                Assert.Equal(dossier.Folder, Globals.RepData);
                Assert.Equal(dossier.Database, Globals.DatabaseName);
                Assert.Equal("Exemple SA", Globals.Params["NOMSOCIETE"]);
                Assert.Equal("BE", Globals.Params["PAYS"]);
                Assert.Equal(dossier.Folder, GlobalSettings.ServerAddress);
                Assert.Equal("Exemple SA" + StringTable.Lookup(760950), form.StatusLabel.Text);
                // the dossier's schema batch and the regeneration of its objects ran without an SQL error
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(DialogSqlError).Name));
                Assert.Equal(1, TorlevikApi.Api.Zselect(dossier.Folder, "SELECT * FROM _Params WHERE Cle = 'GEN'").Tables[0].Rows.Count);
                // the dossier's licence checksum is not verified, and the engine's licence check refused: the user
                // was told, the voucher entry was cancelled, the menus stay off and nobody logged in
                Assert.Contains(StringTable.Lookup(763265), dossier.Shown);
                Assert.Contains(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(763999), StringTable.Lookup(764052), StringTable.Lookup(764109)), dossier.Shown);
                Assert.Contains(dossier.Shown, s => s.StartsWith(typeof(VoucherEntryForm).Name));
                Assert.Null(Globals.CurrentUser);
                // the engine reported the end of the opening (the spinner stops) and took its server for a plain SQL
                // Server; on SQL Azure, the licence shield offers the licence-file commands
                Assert.False(form.StatusAnimation.Visible);
                Assert.False(Globals.IsSqlAzure);
                Globals.IsSqlAzure = true;
                LicenseGuard.CheckConnection(false);
                Globals.IsSqlAzure = false;
                Assert.Equal(3, form.logoBox.ContextMenu.MenuItems.Count);
            }
        }

        [Fact]
        public void ThePimTickOfTheHostedProgramShowsTheUsersDueReminder()
        {
            using (Dossier dossier = Dossier.Create(sql, "DOS2"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                dossier.OpenIn(form);
                GlobalSettings.AutoLoginUser = "ADMIN";
                Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));
                // the hosted program's <TL_PIM>: the engine hands the user's due reminders to the host, which shows each
                form.ProcessTorlevikMessage(StringTable.Lookup("y4XCosOuVw"));
                Torlevik.Notify.NotifyAlertPim alert = Application.OpenForms.OfType<Torlevik.Notify.NotifyAlertPim>().Single();
                Assert.Equal(new[] { "1", "ADMIN", "C0001" }, new[] { alert.ObjectCode, alert.OwnerCode, alert.ClientCode }.Select(s => s.Trim()));
                alert.Close();
            }
        }

        [Fact]
        public void TheMailTickShowsTheUsersMailsInProgressAndTicksOn()
        {
            // the internal mail: mails (xa) of a user (cu), their lines (pl) on the send-mail action (an); ADMIN has one
            // in progress and one waiting for him, JAN one in progress
            using (Dossier dossier = Dossier.Create(sql, "DOS3", "CREATE TABLE xa (xa int, cu char(10), xasavedate datetime)\r\n" +
                "CREATE TABLE pl (xa int, an int, plmailstate int, plproc int, plenddate datetime, plactorcu char(10))\r\n" +
                "CREATE TABLE an (an int, anliproot varchar(60))\r\nINSERT INTO cu (cu) VALUES ('JAN')\r\n" +
                "INSERT INTO an VALUES (1, 'util-mms-sendmail')\r\nINSERT INTO xa VALUES (7, 'ADMIN', '2026-03-02 10:00')\r\n" +
                "INSERT INTO xa VALUES (8, 'JAN', '2026-03-02 11:00')\r\nINSERT INTO xa VALUES (9, 'JAN', '2026-03-01 09:00')\r\n" +
                "INSERT INTO pl VALUES (7, 1, 0, 1, NULL, 'JAN')\r\nINSERT INTO pl VALUES (8, 1, 0, 1, NULL, 'ADMIN')\r\n" +
                "INSERT INTO pl VALUES (9, 1, 0, 0, NULL, 'ADMIN')"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                dossier.OpenIn(form);
                GlobalSettings.AutoLoginUser = "ADMIN";
                Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));
                typeof(StarterMainForm).GetMethod("OnMailTimerTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form.MailTimer, EventArgs.Empty });
                Form mail = Application.OpenForms.OfType<TorlevikUi.Forms.Other.MMailForm>().Single();
                // one window, for his mail in progress; its key names the user and the last mail waiting for him
                Assert.Matches("^MMailForm\\(ADMIN *-2026-03-01 09:00, ADMIN *, 7, 1, " + Regex.Escape(new DateTime(2026, 3, 2, 10, 0, 0).ToString()) + "\\)$", mail.Text);
                Assert.True(form.MailTimer.Enabled);
                mail.Close();
                form.MailTimer.Enabled = false;
            }
        }
    }

    // A dossier database on the SQL Server stand-in, with its folder (TorlevikConnect.ini, TorlevikDossier.ini) and
    // the program's folder (Torlevik.ini naming the dossier), as the starter's in-process mode finds them.
    sealed class Dossier : IDisposable
    {
        // The dossier database as the engine makes it: the script start.sh loads too.
        static readonly string Schema = File.ReadAllText(Path.Combine(Repository.Root, "stubs", "Engine", "Dossier.sql"));

        internal string App, Folder, Database;
        internal List<string> Shown;
        internal static List<string> Cancel = new List<string> { typeof(VoucherEntryForm).Name };
        SqlServerFixture sql;
        Timer answers;

        internal static Dossier Create(SqlServerFixture sql, string code, string tables = "")
        {
            Dossier d = new Dossier { sql = sql, App = sql.Theme, Database = "Torlevik" + code };
            d.Folder = Path.Combine(sql.Folder, code) + "/";
            Directory.CreateDirectory(d.Folder);
            // the settings ConnectionSettingsForm and SchemaUpgrader write: server, database
            File.WriteAllText(d.Folder + StringTable.Lookup(19365), "[Torlevik]\r\n" + StringTable.Lookup(120459) + sql.Server + "\r\n" + StringTable.Lookup(19404) + " = " + d.Database + "\r\n");
            File.WriteAllText(d.Folder + StringTable.Lookup(90777), "[Torlevik]\r\n");
            File.WriteAllText(d.App + StringTable.Lookup(18206), "[Torlevik]\r\n" + StringTable.Lookup(19318) + " = " + d.Folder + "\r\n");
            d.Run("master", "CREATE DATABASE " + d.Database);
            // its backups kept in its folder, as start.sh sets for the sample dossier
            d.Run(d.Database, Schema + "\r\nUPDATE PARAMETRES SET PVALUE = '" + d.Folder + "' WHERE PKEY = 'destinationDir'\r\n" + tables);
            d.Shown = new List<string>();
            d.answers = AnswerDialogs(d.Shown);
            return d;
        }

        // The main window in the in-process ("Ws.app") mode, which the constructor takes from a marker file beside
        // the program (Application.StartupPath is the test runner's folder here).
        internal static StarterMainForm MainWindow()
        {
            GlobalSettings.IsInitialized = true;
            return new StarterMainForm(new string[0], null);
        }

        // The user opens a dossier (no document named): the starter opens the one its Torlevik.ini names, as far as
        // the engine's licence check; the program's folder is this one, without multi-dossier administration.
        internal void OpenIn(StarterMainForm form)
        {
            GlobalSettings.AppPath = App + StringTable.Lookup(753611);
            GlobalSettings.Theme = App;
            GlobalSettings.ExportFolder = null;
            GlobalSettings.LocalFolder = "";
            DocumentOpener.Open(form);
            WaitFor(() => !form.MainBar.Enabled);
        }

        internal void Run(string database, string statements)
        {
            using (SqlConnection c = new SqlConnection("Data Source=" + sql.Server + ";Initial Catalog=" + database + ";User ID=sa;Password=secret"))
            using (SqlCommand command = new SqlCommand(statements, c))
            {
                c.Open();
                command.ExecuteNonQuery();
            }
        }

        // Answers every modal window that opens from now on, as a user going ahead does (OK, Yes, the first button;
        // the forms Cancel names are cancelled), and lists what each said: a message box's text, else the window's
        // class, title and texts.
        static Timer AnswerDialogs(List<string> shown)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null)
                    return;
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                Button[] buttons = WinForms.All(dialog).OfType<Button>().Where(b => b.Enabled).ToArray();
                if (message != null)
                    shown.Add((string)message.GetValue(dialog));
                else
                    shown.Add(dialog.GetType().Name + ": " + dialog.Text + " | " + string.Join(" | ", WinForms.All(dialog).Select(Says).Where(t => t != null)));
                if (Cancel.Contains(dialog.GetType().Name))
                    dialog.DialogResult = DialogResult.Cancel;
                else if (buttons.Length == 0)
                    dialog.Close();
                else
                    ((dialog.AcceptButton as Button) ?? buttons.FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.DialogResult == DialogResult.Yes) ?? buttons.First()).PerformClick();
            };
            timer.Start();
            return timer;
        }

        static string Says(Control control)
        {
            if (control is DataGridView)
                return string.Join(" | ", ((DataGridView)control).Rows.Cast<DataGridViewRow>().Select(r => string.Join(", ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
            return control is Label || control is TextBox ? control.Text : null;
        }

        internal static void WaitFor(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            answers.Dispose();
            Run("master", "DROP DATABASE " + Database);
        }
    }
}
