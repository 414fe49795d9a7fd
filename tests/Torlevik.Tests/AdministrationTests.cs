using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Menus;
using Xunit;

namespace Torlevik.Tests
{
    // The administration ("Multi") menu of the main window, in SQL mode, against the SQL Server stand-in: each test
    // runs a handler of StarterMainForm.MultiDossierMenu.cs and answers the dialogs it opens as a user would.
    public class AdministrationTests : IClassFixture<SqlServerFixture>
    {
        static Server shared;
        readonly Server server;

        public AdministrationTests(SqlServerFixture sql)
        {
            if (shared == null || shared.Fixture != sql)
                shared = new Server(sql);
            server = shared;
        }

        [Fact]
        public void TheCentralDatabaseIsCreatedFromTheMenu()
        {
            using (StarterMainForm form = server.MainWindow())
            {
                server.CreateCentral(form);
                Assert.True(File.Exists(server.Root + "TorlevikConnect.ini"));
                Assert.Equal("9.0", server.Central("SELECT Valeur FROM Params WHERE Cle = 'VER'"));
                Assert.Contains(server.Shown, s => s.Contains("Torlevik_MASTER1"));
            }
        }

        [Fact]
        public void TheSessionThatCreatesTheCentralDatabaseReadsItsSessions()
        {
            // a session begun without a central database (on a server of its own) creates it, then opens a dossier, which
            // first reads the central database's sessions: up to the user limit that the licence sets
            using (SqlServerFixture sql = new SqlServerFixture())
            {
                Server fresh = new Server(sql);
                using (StarterMainForm form = fresh.MainWindow())
                {
                    GlobalSettings.Header = "";
                    fresh.CreateCentral(form);
                    fresh.Answer(() => DatabaseMaintenance.CheckUserLimit(), Ok);
                    Assert.Contains(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(158547), StringTable.Lookup(158602), StringTable.Lookup(158659)), fresh.Shown.Last());
                }
            }
        }

        [Fact]
        public void TheAdminPasswordIsSetAskedAndRemoved()
        {
            using (StarterMainForm form = server.MainWindow())
            {
                server.CreateCentral(form);
                server.Run(form, "LoadLicenseState", Type("secret"), Type("secret"), Ok);
                Assert.True(Flag(form, "IsLicensed"));
                // the password now guards the opening of the multi-dossier mode
                Assert.False(Verify(Type("wrong"), Ok));
                Assert.True(Verify(Type("secret")));
                server.Run(form, "LoadOfflineState", Type("wrong"), Ok);
                Assert.True(Flag(form, "IsLicensed"));
                server.Run(form, "LoadOfflineState", Type("secret"), Ok);
                Assert.False(Flag(form, "IsLicensed"));
                Assert.True(Verify()); // no password: nothing is asked
            }
        }

        bool Verify(params Action<Form>[] steps)
        {
            bool passed = false;
            server.Answer(() => passed = SchemaUpgrader.VerifyAdminPassword(), steps);
            return passed;
        }

        [Fact]
        public void ADossierIsRegisteredChosenAsReferenceClonedDerivedAndDeleted()
        {
            using (StarterMainForm form = server.MainWindow())
            {
                server.CreateCentral(form);
                string folder = server.MakeDossier("SOURCE");
                server.Run(form, "OnLabels", Choose(folder + "multidossier.ini"), Type("SOURCE"), Ok);
                Assert.Equal("1", server.Central("SELECT COUNT(*) FROM Dossiers WHERE Id = 'SOURCE'"));

                server.Run(form, "ShowAbout2", Type("SOURCE"), Ok);
                Assert.Equal("SOURCE", server.Central("SELECT RTRIM(Valeur) FROM Params WHERE Cle = 'DOSSIERREF'"));
                Assert.Contains("SOURCE", server.Shown.Last()); // the message that names the new reference dossier

                // clone and derive stay off until the licence check of the multi-dossier mode passes; the test begins behind it
                server.Run(form, "UpdateMenuState");
                Assert.False(((DevComponents.DotNetBar.BaseItem)Field(form, "helpAction")).Enabled);
                Assert.False(((DevComponents.DotNetBar.BaseItem)Field(form, "menuUsers")).Enabled);
                SetField(form, "IsConnected", true);
                server.Run(form, "OnSendReport", Pick("SOURCE"), Fill(("codeBox", "COPY"), ("valueBox", "CUST"), ("confirmBox", "COPY")), Yes, Ok);
                Assert.Equal("1", server.Central("SELECT COUNT(*) FROM Dossiers WHERE Id = 'COPY'"));
                Assert.True(File.Exists(server.Root + "Data/COPY/TorlevikConnect.ini"));
                Assert.Equal("CUST", server.Dossier("TorlevikCOPY", "SELECT RTRIM(Customer) FROM _Dossier"));

                // a new dossier derived from it, with its own identity and the modules ticked
                server.Run(form, "OnActivate", Pick("SOURCE"), Fill(("CodeBox", "NEW"), ("DescriptionBox", "NEW")), Yes,
                    Fill(("codeTextBox", "CUSTN"), ("titleTextBox", "Holder"), ("noteTextBox", "Note")), f => { ((CheckBox)Field(f, "RightCheckBox1")).Checked = true; Click(f, "OK"); }, Ok);
                Assert.Equal("1", server.Central("SELECT COUNT(*) FROM Dossiers WHERE Id = 'NEW'"));
                Assert.Equal("CUSTN Holder 1", server.Dossier("TorlevikNEW", "SELECT RTRIM(Customer) + ' ' + RTRIM(Titulaire) + ' ' + CONVERT(varchar(1), Actif) FROM _Dossier, _Modules WHERE Module = 'GES'"));

                server.Run(form, "OnLicenseRequest", Type("COPY"), Yes, Yes, Yes, Yes, Yes, Ok);
                Assert.Equal("0", server.Central("SELECT COUNT(*) FROM Dossiers WHERE Id = 'COPY'"));
                Assert.Equal("0", server.Central("SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE name = 'TorlevikCOPY'"));
                Assert.False(File.Exists(server.Root + "Data/COPY/TorlevikConnect.ini"));
            }
        }

        [Fact]
        public void TheMaintenanceGridShowsTheSuppliers()
        {
            using (StarterMainForm form = server.MainWindow())
            {
                server.CreateCentral(form);
                server.Central("DELETE FROM Tfournis INSERT INTO Tfournis (Fcode, Fdesignation) VALUES ('F1', 'Supplier one')");
                string shown = null;
                server.Run(form, "OnSetConnected", f => { shown = Find<DataGridView>(f).First().Rows[0].Cells["Fdesignation"].Value.ToString(); Close(f); });
                Assert.Equal("Supplier one", shown);
            }
        }

        [Fact]
        public void ATableIsCopiedFromTheChosenDossierToTheTickedOnes()
        {
            using (StarterMainForm form = server.MainWindow())
            {
                server.CreateCentral(form);
                foreach (string name in new[] { "MODEL", "TARGET" })
                {
                    server.Run(form, "OnLabels", Choose(server.MakeDossier(name) + "multidossier.ini"), Type(name), Ok);
                    server.Dossier("Torlevik" + name, "CREATE TABLE COPY (Id int, Code char(10))");
                }
                server.Dossier("TorlevikMODEL", "INSERT INTO COPY VALUES (1, 'A')");
                // the ERP's function of a dossier that lists a table's columns
                server.Dossier("TorlevikMODEL", "CREATE FUNCTION dbo.ColumnList(@Table varchar(128)) RETURNS varchar(4000) AS BEGIN RETURN (SELECT STRING_AGG(COLUMN_NAME, ', ') FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @Table) END");
                // behind the licence check, which gives the central database its edition
                string footer = GlobalSettings.Footer;
                GlobalSettings.Footer = "MLT";
                try
                {
                    server.Run(form, "OnExportTable", Pick("MODEL"), f => { Find<DataGridView>(f).First().Rows.Cast<DataGridViewRow>().Select(r => (DataRowView)r.DataBoundItem).Single(r => r["Id"].ToString().Trim() == "TARGET")["Sel"] = true; Click(f, "OK"); }, Yes, Ok);
                }
                finally
                {
                    GlobalSettings.Footer = footer;
                }
                Assert.Equal("A", server.Dossier("TorlevikTARGET", "SELECT RTRIM(Code) FROM COPY"));
            }
        }

        // --- answering the dialogs

        static Action<Form> Ok = f => Click(f, "OK");
        static Action<Form> Yes = f => Click(f, "Yes", "Oui", "Ja");

        static Action<Form> Type(string text)
        {
            return f =>
            {
                foreach (TextBox box in Find<TextBox>(f).Where(b => b.Visible))
                    box.Text = text;
                Click(f, "OK");
            };
        }

        static Action<Form> Choose(string file)
        {
            return f =>
            {
                // Mono's file dialog: the file name box, then its Open button
                Find<ComboBox>(f).First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Click(f, "Open", "&Open", "Ouvrir", "&Ouvrir");
            };
        }

        static Action<Form> Pick(string id)
        {
            return f =>
            {
                DataGridView grid = Find<DataGridView>(f).First();
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["Id"].Value.ToString().Trim() == id).Cells[0];
                Click(f, "OK");
            };
        }

        // Types into the named fields of a dialog, then clicks OK.
        static Action<Form> Fill(params (string Field, string Text)[] fields)
        {
            return f =>
            {
                foreach (var field in fields)
                    ((Control)Field(f, field.Field)).Text = field.Text;
                Click(f, "OK");
            };
        }

        static void Close(Form f)
        {
            f.DialogResult = DialogResult.Cancel;
        }

        static void Click(Form f, params string[] texts)
        {
            Button button = Find<Button>(f).FirstOrDefault(b => texts.Contains(b.Text.Trim())) ?? f.AcceptButton as Button;
            if (button == null)
                throw new InvalidOperationException("No button " + string.Join("/", texts) + " in " + Describe(f));
            button.PerformClick();
        }

        static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T grandChild in Find<T>(child))
                    yield return grandChild;
            }
        }

        static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return field.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        static bool Flag(StarterMainForm form, string name)
        {
            return (bool)Field(form, name);
        }

        static void SetField(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
        }

        // What a window says: its title, its controls' texts and (Mono's message box draws it) its text fields.
        static string Describe(Form f)
        {
            IEnumerable<string> texts = new[] { f.Text }.Concat(Find<Control>(f).Select(c => c.Text));
            for (Type t = f.GetType(); t != typeof(Form); t = t.BaseType)
                texts = texts.Concat(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f)));
            return string.Join(" | ", texts.Where(s => !string.IsNullOrEmpty(s)));
        }

        // The main window in SQL mode over the fixture's program folder (as when TorlevikWeb.ini and Torlevik.ini say so),
        // the central database created once from its menu, dossiers made as the ERP leaves them, and a runner of the
        // window's handlers that answers the dialogs they open.
        public sealed class Server
        {
            readonly SqlServerFixture sql;
            internal SqlServerFixture Fixture { get { return sql; } }
            internal readonly string Root;
            internal readonly List<string> Shown = new List<string>();
            bool centralCreated;

            public Server(SqlServerFixture sql)
            {
                this.sql = sql;
                Root = sql.Theme;
            }

            internal StarterMainForm MainWindow()
            {
                StarterMainForm form = new StarterMainForm(new string[0], null);
                TorlevikUi.Globals.iw = null; // the dialogs' owner, left by other tests
                TorlevikUi.Dialogs.StopBufferMessages = false;
                TorlevikApi.Api.IsWeb = false;
                GlobalSettings.IsInitialized = true;
                GlobalSettings.Theme = Root;
                GlobalSettings.ExportFolder = Root + "Ws.app";
                return form;
            }

            internal void CreateCentral(StarterMainForm form)
            {
                if (centralCreated)
                    return;
                centralCreated = true;
                Run(form, "OnImport", f => { ((Control)Field(f, "serverBox")).Text = sql.Server; Click(f, "OK"); },
                    f => { ((Control)Field(f, "CodeTextBox")).Text = "MASTER1"; Click(f, "OK"); }, Yes, Ok);
            }

            // A dossier folder Root/DATA/<name>/ with its SQL database Torlevik<name>, as the ERP leaves one, and the
            // pointer file that "register a dossier" reads.
            internal string MakeDossier(string name)
            {
                string folder = Root + "DATA/" + name + "/";
                Directory.CreateDirectory(folder);
                File.WriteAllText(folder + "TorlevikConnect.ini", "[Torlevik]\r\nSqlServer = " + sql.Server + "\r\nDatabase = Torlevik" + name + "\r\n");
                File.WriteAllText(folder + "TorlevikDossier.ini", "[Torlevik]\r\n");
                File.WriteAllText(folder + "multidossier.ini", "[Torlevik]\r\nDossier = " + folder + "\r\n");
                Execute("master", "CREATE DATABASE Torlevik" + name);
                Execute("Torlevik" + name, "CREATE TABLE _Dossier (Customer char(10), Appl char(5), Titulaire varchar(60), Remarque varchar(60), Licences varchar(254), Percent varchar(10), Modules varchar(254), Synchro int)\r\n"
                    + "INSERT INTO _Dossier (Customer, Appl, Licences, Synchro) VALUES ('CUST0', 'GES', 'MLT', 1)\r\n"
                    + "CREATE TABLE _Modules (Module varchar(10), Actif bit)\r\nINSERT INTO _Modules VALUES ('GES', 0)\r\n"
                    + "CREATE TABLE _Params (Cle varchar(30), Valeur varchar(254))\r\nINSERT INTO _Params VALUES ('NOMDOSSIER', '" + name + "')");
                return folder;
            }

            internal string Central(string sql)
            {
                return Execute("Torlevik_MASTER1", sql);
            }

            internal string Dossier(string database, string sql)
            {
                return Execute(database, sql);
            }

            string Execute(string database, string statement)
            {
                using (SqlConnection connection = new SqlConnection("Data Source=" + sql.Server + ";Initial Catalog=" + database + ";User ID=sa;Password=x;Pooling=false"))
                using (SqlCommand command = new SqlCommand(statement, connection))
                {
                    connection.Open();
                    object value = command.ExecuteScalar();
                    return value == null ? null : value.ToString();
                }
            }

            // Runs a handler of the main window; the steps answer, in turn, the modal windows it opens. A window that
            // no step expects is recorded and closed; every window's text is kept in Shown.
            internal void Run(StarterMainForm form, string handler, params Action<Form>[] steps)
            {
                MethodInfo method = typeof(StarterMainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic);
                Answer(() => method.Invoke(form, new object[] { null, EventArgs.Empty }), steps);
            }

            internal void Answer(Action run, params Action<Form>[] steps)
            {
                Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
                HashSet<Form> answered = new HashSet<Form>();
                List<string> unexpected = new List<string>();
                Exception failed = null;
                DateTime answeredAt = DateTime.Now;
                Timer timer = new Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (dialog == null)
                        return;
                    if (answered.Contains(dialog))
                    {
                        // a window that stays open long after its answer: the answer did not take
                        if (DateTime.Now - answeredAt > TimeSpan.FromSeconds(15))
                        {
                            unexpected.Add("still open: " + Describe(dialog));
                            Close(dialog);
                        }
                        return;
                    }
                    answered.Add(dialog);
                    answeredAt = DateTime.Now;
                    string text = Describe(dialog);
                    Shown.Add(text);
                    if (queue.Count == 0 || failed != null)
                    {
                        unexpected.Add(text);
                        Close(dialog);
                        return;
                    }
                    try
                    {
                        queue.Dequeue()(dialog);
                    }
                    catch (Exception e)
                    {
                        failed = e;
                        Close(dialog);
                    }
                };
                timer.Start();
                try
                {
                    run();
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                finally
                {
                    timer.Dispose();
                }
                if (failed != null)
                    throw failed;
                Assert.True(unexpected.Count == 0, "Unexpected windows: " + string.Join(" || ", unexpected) + "; all: " + string.Join(" || ", Shown));
                Assert.True(queue.Count == 0, queue.Count + " steps left; windows: " + string.Join(" || ", Shown));
            }
        }
    }
}
