using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Menus;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi;
using Xunit;

namespace Torlevik.Tests
{
    // A ribbon plug-in as RibbonCustomParam lists them: a class derived from TorlevikTunnel.BarCustom.
    public class SlipRibbonBar : TorlevikTunnel.BarCustom
    {
    }

    // Slips that each broke a job of the program, tested through that job, on the central database of the SQL Server stand-in.
    public class SlipTests : IClassFixture<SqlServerFixture>, IDisposable
    {
        readonly SqlServerFixture sql;
        // the program's state that the tests change, put back after each
        readonly ApiLangues langue = Globals.Langue;
        readonly string repData = Globals.RepData, serverAddress = GlobalSettings.ServerAddress, exportFolder = GlobalSettings.ExportFolder, userId = GlobalSettings.UserId;
        readonly int maxItems = GlobalSettings.MaxItems, reportQueriesVersion = GlobalSettings.ReportQueriesVersion;
        readonly bool isInitialized = GlobalSettings.IsInitialized;

        public SlipTests(SqlServerFixture sql)
        {
            this.sql = sql;
            sql.CreateCentralDatabase();
            GlobalSettings.ServerAddress = sql.Theme;
            Api.IsWeb = true;
            Dialogs.StopBufferMessages = true;
        }

        public void Dispose()
        {
            Api.IsWeb = false;
            Dialogs.StopBufferMessages = false;
            Globals.Langue = langue;
            Globals.RepData = repData;
            GlobalSettings.ServerAddress = serverAddress;
            GlobalSettings.ExportFolder = exportFolder;
            GlobalSettings.UserId = userId;
            GlobalSettings.MaxItems = maxItems;
            GlobalSettings.ReportQueriesVersion = reportQueriesVersion;
            GlobalSettings.IsInitialized = isInitialized;
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Close();
                form.Dispose();
            }
        }

        void Exec(string text)
        {
            using (TorlevikSqlConnection connection = new TorlevikSqlConnection(sql.Theme))
            {
                Assert.True(connection.Connection != null, connection.LastError);
                using (SqlCommand command = new SqlCommand(text, connection.Connection))
                    command.ExecuteNonQuery();
            }
        }

        // A table of the job, made afresh (the central database's scripts may already hold one of that name).
        void Table(string name, string columns)
        {
            Exec("IF object_id('" + name + "') IS NOT NULL DROP TABLE " + name);
            Exec("CREATE TABLE " + name + " (" + columns + ")");
        }

        DataTable Select(string text)
        {
            return Api.Zselect(sql.Theme, text).Tables[0];
        }

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        static void Call(object owner, string name, params object[] arguments)
        {
            owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == arguments.Length).Invoke(owner, arguments);
        }

        // Answers the modal windows as they open, one step each (the step gets the window and closes it).
        static Timer AnswerLater(params Action<Form>[] steps)
        {
            int next = 0;
            Form last = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null || dialog == last || next == steps.Length)
                    return;
                last = dialog;
                steps[next++](dialog);
            };
            timer.Start();
            return timer;
        }

        static void Click(Form dialog, int button)
        {
            WinForms.All(dialog).OfType<Button>().ElementAt(button).PerformClick();
        }

        [Fact]
        public void TheSqlErrorDialogShowsTheServersErrorAndItsDetailsTheStatementAndClose()
        {
            // an SQL error as the program reports it (Api.Zstoperror), shown by the main window (OnApiError): one main
            // window answers it, as in the program; Escape, then Return, close the details
            FieldInfo handlers = typeof(Api).GetField("ZstoperrorEvent", BindingFlags.Static | BindingFlags.NonPublic);
            object others = handlers.GetValue(null);
            handlers.SetValue(null, null);
            string said = null, details = null;
            bool closes = false;
            Func<Form, Keys, bool> press = (d, key) => { d.DialogResult = DialogResult.None; typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d, new object[] { key }); return d.DialogResult != DialogResult.None; };
            try
            {
                using (StarterMainForm form = new StarterMainForm(new string[0], null))
                using (AnswerLater(d => { said = string.Join(" ", WinForms.All(d).Select(c => c.Text)); Click(d, 0); },
                    d => { details = string.Join(" ", WinForms.All(d).Select(c => c.Text)); closes = press(d, Keys.Escape) && press(d, Keys.Return); d.Close(); }))
                {
                    Api.IsWeb = false;
                    Globals.iw = null;
                    Assert.False(Api.SqlExec(sql.Theme, new SqlCommand("SELECT * FROM NoSuchTable")));
                }
            }
            finally
            {
                handlers.SetValue(null, others);
            }
            Assert.Contains(Api.LastError, said);
            Assert.DoesNotContain("SELECT", said);
            Assert.Contains("SELECT * FROM NoSuchTable", details);
            Assert.True(closes);
        }

        [Fact]
        public void ANotificationShowsItsTitleAsTitleAndItsMessageAsMessage()
        {
            // StarterMainForm.HostedAppMessages.cs: the notification server's <TL_NOTIFY> message becomes a toast.
            StarterMainForm host = WinForms.Host(new RibbonControl());
            host.ProcessTorlevikMessage("<TL_NOTIFY><MSG>Backup done</MSG><TITLE>Server</TITLE><SECONDS>30</SECONDS>");
            Form toast = Application.OpenForms.OfType<Torlevik.Notify.NotifyAlertInfo>().Last();
            Assert.Equal("Server", ((Control)Field(toast, "titleLabel")).Text);
            Assert.Equal("Backup done", ((Control)Field(toast, "messageLabel")).Text);
        }

        [Fact]
        public void TheRibbonPluginsSavedByTheCustomisationDialogAreLoadedIntoTheRibbon()
        {
            // RibbonCustomParam.save_Click keeps the user's plug-ins (table BARRES) in UTILISA.PREFERENC; RibbonCustomAdd
            // then builds their tabs from what was saved. (The dialog itself does not open here: the ExplorerBar
            // stand-in refuses its transparent BackColor.)
            DataTable bars = new DataTable("BARRES");
            bars.Columns.Add("ASSEMBLY");
            bars.Columns.Add("NAMESPACE");
            bars.Rows.Add(typeof(SlipRibbonBar).Assembly.Location, typeof(SlipRibbonBar).FullName);
            Table("UTILISA", "IDUTILIS char(10), PREFERENC text");
            Exec("INSERT INTO UTILISA (IDUTILIS, PREFERENC) VALUES ('SLIP', '" + Api.DataTableToXmlString(bars).Replace("'", "''") + "')");
            GlobalSettings.UserId = "SLIP";
            GlobalSettings.DatabaseType = Torlevik.TypeDbEnum.SQL;
            GlobalSettings.ItemHost = WinForms.Host(new RibbonControl());
            GlobalSettings.RibbonTabs.Clear();
            try
            {
                RibbonCustomContainer.RibbonCustomAdd();
                Assert.IsType<SlipRibbonBar>(Assert.Single(GlobalSettings.RibbonTabs).Tag);
            }
            finally
            {
                GlobalSettings.RibbonTabs.Clear();
                GlobalSettings.ItemHost = null;
            }
        }

        [Fact]
        public void TheSupplierGridShowsItsColumnsAndSavesTheEditedOnes()
        {
            // EditGridForm (DatabaseMaintenance.ShowMaintenanceForm): the suppliers' site, e-mail and market flags.
            Table("Tfournis", "Fcode char(10), Fdesignation varchar(60), Fidentifiant varchar(20), Fmail bit, Ftelephone varchar(20), Fsite varchar(200), FmajFermee bit, FmajOuverte bit, Fmarche bit");
            Exec("INSERT INTO Tfournis VALUES ('F1', 'Nordfisk', 'NF', 0, '555', 'old.example', 0, 0, 0)");
            GlobalSettings.ExportFolder = sql.Theme + "Torlevik.ini";
            GlobalSettings.IsInitialized = true;
            GlobalSettings.MaxItems = 730;
            using (EditGridForm form = new EditGridForm(true))
            {
                Assert.True(form.IsLoaded);
                DataTable table = (DataTable)Field(form, "dataTable");
                table.Rows[0]["Fsite"] = "new.example";
                table.Rows[0]["Fmail"] = true;
                table.Rows[0]["Fmarche"] = true;
                using (WinForms.ClickLater(b => b.Text == "Oui" || b.Text == "Yes"))
                    Call(form, "buttonValidation_Click", null, EventArgs.Empty);
            }
            DataRow row = Select("SELECT Fdesignation, Fsite, Fmail, Fmarche FROM Tfournis").Rows[0];
            Assert.Equal("Nordfisk", row["Fdesignation"].ToString().Trim());
            Assert.Equal("new.example", row["Fsite"].ToString().Trim());
            Assert.True(Convert.ToBoolean(row["Fmail"]));
            Assert.True(Convert.ToBoolean(row["Fmarche"]));
            // before the initialisation the query leaves the e-mail column out: the grid still opens and saves
            GlobalSettings.IsInitialized = false;
            using (EditGridForm form = new EditGridForm(true))
            {
                ((DataTable)Field(form, "dataTable")).Rows[0]["Fsite"] = "other.example";
                using (WinForms.ClickLater(b => b.Text == "Oui" || b.Text == "Yes"))
                    Call(form, "buttonValidation_Click", null, EventArgs.Empty);
            }
            Assert.Equal("other.example", Select("SELECT Fsite FROM Tfournis").Rows[0][0].ToString().Trim());
        }

        [Fact]
        public void TheTunnelDialogListsTheTunnelsAndWritesTheTunnelFile()
        {
            // AeroSysCrypt (ServerConfigForm): pick a tunnel and an .aer file (the picker's extension), OK writes the tunnel into the .AER file.
            Table("Tuiles", "TUnom varchar(60)");
            Exec("INSERT INTO Tuiles VALUES ('NORTH'); INSERT INTO Tuiles VALUES ('SOUTH'); INSERT INTO Tuiles VALUES ('Airspace 1')");
            string folder = Path.Combine(Path.GetTempPath(), "slip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string picked = Path.Combine(folder, "zone.aer");
            File.WriteAllText(picked, "");
            try
            {
                using (ServerConfigForm form = new ServerConfigForm())
                {
                    form.Show();
                    Assert.Equal(new[] { "NORTH", "SOUTH" }, form.DatabaseCombo.Items.Cast<object>().Select(i => form.DatabaseCombo.GetItemText(i)).ToArray());
                    form.DatabaseCombo.SelectedIndex = 1;
                    form.FilePathBox.Text = picked;
                    ((Control)Field(form, "IpAddressInput1")).Text = "10.0.0.5";
                    form.OkBtn.PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                string[] lines = File.ReadAllLines(Path.Combine(folder, "zone.AER"));
                Assert.Equal("10.0.0.5", lines[3]);
                Assert.Equal("SOUTH", lines[5]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheReportQueriesAreMergedIntoTheDatabase()
        {
            // DatabaseSetup.MergeReferenceData, run when a dossier with the accounting module opens.
            Table("rqt_select", "rqt_nom varchar(60)");
            Table("rqt_parametres_requete", "rqt_nom varchar(60), prm_nom varchar(60)");
            Table("notices", "usr char(10)");
            Exec("CREATE PROCEDURE dbNotice @user char(10) AS INSERT INTO notices (usr) VALUES (@user)");
            GlobalSettings.ReportQueriesVersion = 7;
            Assert.True(DatabaseSetup.MergeReferenceData(), Api.LastError);
            Assert.Equal("DOSSIERS", Select("SELECT rqt_nom FROM rqt_select").Rows[0][0].ToString().Trim());
            Assert.Equal("7", Select("SELECT usr FROM notices").Rows[0][0].ToString().Trim());
        }
        [Fact]
        public void TheRibbonButtonOffersToExpandTheCollapsedRibbonInFrench()
        {
            // ApplyLanguage (StarterMainForm.Language.cs) relabels the ribbon's collapse/expand button for the ribbon's state.
            using (StarterMainForm form = new StarterMainForm(new string[0], null))
            {
                form.MainRibbon.Expanded = false;
                Call(form, "ApplyLanguage", StringTable.Lookup(299));
                Assert.Equal(Localizer.Translate(StringTable.Lookup(299), StringTable.Lookup(2040)), form.helpButton.Text);
            }
        }

        [Fact]
        public void TheVersionsAreListedInTheUsersLanguage()
        {
            // Extra menu > maintenance > Versions (MenuActions.SendVersionsInfo), for an English user of a dossier.
            Globals.Langue = ApiLangues.Anglais;
            Globals.RepData = sql.Theme;
            string shown = null;
            using (AnswerLater(d => { shown = string.Join(" ", WinForms.All(d).OfType<Label>().Select(l => l.Text)); Click(d, 2); }))
                MenuActions.SendVersionsInfo(null, EventArgs.Empty);
            Assert.StartsWith(StringTable.Lookup(616690), shown);
        }

        [Fact]
        public void TheDetailListingIsTitledAsDetails()
        {
            // Extra menu > Listing (MenuActions.ShowReportDialog): the second answer lists the entries one by one.
            Table("Ecritures", "Journal char(3), Numero int, DateDoc datetime, Compte char(10), Libelle varchar(60), Debit money, Credit money, Montant money");
            Exec("INSERT INTO Ecritures VALUES ('VTE', 1, '2026-01-05', '411000', 'Invoice', 100, 0, 100)");
            Globals.Langue = ApiLangues.Anglais;
            Globals.RepData = sql.Theme;
            string title = null;
            using (AnswerLater(d => Click(d, 1), d => { title = d.Text; d.Close(); }))
                MenuActions.ShowReportDialog(null, EventArgs.Empty);
            Assert.EndsWith(StringTable.Lookup(627251), title);
        }
        [Fact]
        public void AUserWithoutTheDeliveryInvoicingRightCannotInvoiceDeliveries()
        {
            // The sales menu (MenuBuilder.Build) with the cash module, outside EXPERT/PRO: a seller without the right NoFactL.
            DataTable rights = new DataTable();
            foreach (int id in new[] { 20708, 20935, 27890, 27903, 28664, 28769, 28883, 28976, 29918, 30077, 30192, 30717, 31422, 31662, 31993, 32116, 32379, 32676, 32841, 32856, 33237, 33384, 33534, 34043, 34216, 34252, 34269, 34286, 34541, 34561, 34578, 35109, 35619, 35636, 35745 })
                rights.Columns.Add(StringTable.Lookup(id), typeof(bool)).DefaultValue = false;
            DataRow user = rights.NewRow();
            user[StringTable.Lookup(20708)] = true;
            user[StringTable.Lookup(32841)] = true;
            user[StringTable.Lookup(33534)] = true;
            DataRow previous = Globals.CurrentUser;
            string options = Globals.TorlevikOptions;
            Globals.CurrentUser = user;
            Globals.TorlevikOptions = StringTable.Lookup(29829);
            Globals.TorlevikComptaAvailable = true;
            try
            {
                BaseItem menu = (BaseItem)typeof(MenuBuilder).GetMethod("Build", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                string text = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(33405), StringTable.Lookup(33446), StringTable.Lookup(33489));
                BaseItem item = menu.SubItems.Cast<BaseItem>().Single(i => i.Text == text);
                Assert.False(item.Enabled);
            }
            finally
            {
                Globals.CurrentUser = previous;
                Globals.TorlevikOptions = options;
                Globals.TorlevikComptaAvailable = false;
            }
        }
        [Fact]
        public void ADialogOverAnEmbeddedProgramTakesItsBackdropFromUnderTheContentPanel()
        {
            // TransparentBackdropForm.CaptureBackdrop (an external program shown through the transparent content panel):
            // the picture of the screen under the panel becomes the panel's backdrop while the dialog is open.
            using (StarterMainForm host = new StarterMainForm(new string[0], null))
            {
                host.StartPosition = FormStartPosition.Manual;
                host.Location = new System.Drawing.Point(0, 300);
                host.ApplMode = RibbonBaseForm.ApplModeEnum.WithTransparency;
                host.ContentPanel.BackColor = System.Drawing.Color.Red;
                GlobalSettings.IsInitialized = false;
                host.Show();
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                StarterMainForm previous = GlobalSettings.ItemHost;
                GlobalSettings.ItemHost = host;
                host.AppInfo = (ExternalAppHost)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ExternalAppHost));
                try
                {
                    System.Drawing.Bitmap backdrop;
                    using (TransparentBackdropForm dialog = new TransparentBackdropForm())
                    {
                        dialog.Show();
                        backdrop = (System.Drawing.Bitmap)host.ContentPanel.BackgroundImage;
                        Assert.Equal(System.Drawing.Color.Red.ToArgb(), backdrop.GetPixel(backdrop.Width / 2, backdrop.Height / 2).ToArgb());
                    }
                }
                finally
                {
                    host.AppInfo = null;
                    GlobalSettings.ItemHost = previous;
                }
            }
        }
    }
}
