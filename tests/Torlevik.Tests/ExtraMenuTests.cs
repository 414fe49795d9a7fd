using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Menus;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using Xunit;

namespace Torlevik.Tests
{
    public class ExtraMenuTests : IClassFixture<SqlServerFixture>
    {
        // Beside the dossier's administrator (ADMIN, every right) and entries, a cashier who lacks the Extra right and
        // two faulty entries.
        const string Data = @"INSERT INTO UTILISA (IDUTILIS, Id, cu, NOMUTIL, Langue, Extras) VALUES ('CAISSE', 'CAISSE', 'CAISSE', 'Caisse', 'FRA', 0)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('', 3, '2026-01-07', 'C0002', 'Durand', 10, 0)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('VEN', 4, '2026-01-08', 'C0003', 'Leroy', NULL, 5)";

        // Beside the dossier's documents: one old enough to purge, one whose amounts are missing, a line without its
        // document.
        internal const string Documents = @"
INSERT INTO PiedsV VALUES (1, '2026-01-05', 'VEN', 1, NULL)
INSERT INTO LignesV VALUES (1, '2026-01-05', 2, 50.5, NULL)
INSERT INTO PiedsV VALUES (2, '2010-03-01', 'VEN', 1, 10)
INSERT INTO LignesV VALUES (2, '2010-03-01', 1, 10, 10)
INSERT INTO LignesV VALUES (9, '2026-01-06', 1, 5, 5)";

        readonly SqlServerFixture sql;

        public ExtraMenuTests(SqlServerFixture sql)
        {
            this.sql = sql;
        }

        [Fact]
        public void TheExtraMenuListsItsCommandsForAUserWithTheExtraRightOnly()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA1"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                Assert.NotNull(extra);
                string[] names = Leaves(extra).Select(i => i.Name).ToArray();
                foreach (string command in new[] { "ShowSqlDataView", "OpenTaggedListing", "ShowReportDialog", "ShowQueryListing",
                    "ReviewAndApplyUpdate", "CreateNewDatabase", "OnCheckActionClick", "RunDataPurge", "OnAddParamClick" })
                    Assert.Contains(command, names);
                Assert.DoesNotContain(Leaves(extra), i => i.Text.Contains(StringTable.Lookup(49626))); // the listing of all tags has a caption

                GlobalSettings.AutoLoginUser = "CAISSE";
                Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ReLogin));
                Assert.DoesNotContain(form.MainBar.Items.OfType<MenuElement>(), m => m.Name == StringTable.Lookup(36792));
            }
        }

        [Fact]
        public void TheDiagnosticListingsShowTheDossiersRows()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA2"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                // the balances of the customers, of the suppliers, of all
                Click(extra, "OpenTaggedListing", "CLI");
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("C0001\tDupont\t121") && !s.Contains("F0001"));
                Click(extra, "OpenTaggedListing", "FOU");
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("F0001\tMartin\t-60.5") && !s.Contains("C0001"));
                Click(extra, "OpenTaggedListing", StringTable.Lookup(49626));
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("C0002\tDurand") && s.Contains("F0001"));
                // the open entries, the totals per journal, the dossier's parameters
                Click(extra, "ShowQueryListing");
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("C0001\tDupont\t121"));
                Click(extra, "ShowReportDialog");
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("VEN\t2"));
                Click(extra, "ShowSqlDataView");
                Assert.Contains(dossier.Shown, s => s.Contains("NOMSOCIETE, NOMSOCIETE, P, P, Exemple SA"));
                // the customisation report: nothing, then the user's own index and setting, sent to the prompt editor
                Click(extra, "OnGenerateReportClick");
                Assert.Equal(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(720990), StringTable.Lookup(721069), StringTable.Lookup(721142)), dossier.Shown.Last());
                dossier.Run(dossier.Database, "CREATE INDEX USR_Libelle ON Ecritures (Libelle) INSERT INTO _Params (Cle, Valeur) VALUES ('USR_TEST', '1')");
                Click(extra, "OnGenerateReportClick");
                Assert.StartsWith(typeof(OptionsDialog).Name, dossier.Shown.Last());
                Form editor = Application.OpenForms.Cast<Form>().Single(f => f.Text.StartsWith("ShowExternalForm(") && f.Text.Contains(StringTable.Lookup(54406)));
                editor.Close();
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(TorlevikUi._Dialogs.DialogSqlError).Name));
            }
        }

        [Fact]
        public void TheBackupCommandWritesTheDossiersBakThroughTheStandIn()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA3"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                // the dialog proposes the dossier's backup folder (destinationDir) and a dated name; OK
                Click(extra, "CreateNewDatabase");
                string[] bak = Directory.GetFiles(dossier.Folder, "*.bak");
                Assert.Single(bak);
                Assert.True(new FileInfo(bak[0]).Length > 0);
                Assert.Contains(dossier.Shown, s => s.EndsWith(bak[0]));
            }
        }

        [Fact]
        public void TheRepairCommandsListTheFaultsThenFixThem()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA4", Documents))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                // the entries without a journal, then those with an amount missing, each fixed on Yes
                Click(extra, "ReviewAndApplyUpdate");
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("3\t") && s.Contains("Durand"));
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("4\tVEN"));
                Assert.Equal(0, Count("Ecritures WHERE Journal IS NULL OR Journal = '' OR Debit IS NULL OR Credit IS NULL"));
                // the purge of the old documents, then the lines without their document, deleted on Yes
                Click(extra, "RunDataPurge");
                Assert.Contains(dossier.Shown, s => s.StartsWith("RowTextForm") && s.Contains("9\tLines without document"));
                Assert.Equal(0, Count("PiedsV WHERE Id = 2"));
                Assert.Equal(0, Count("LignesV WHERE Id NOT IN (SELECT Id FROM PiedsV)"));
                // the restructuring of the sales lines, refused once done (done, it restarts the program: not run here)
                dossier.Run(dossier.Database, "CREATE INDEX IX_LignesV ON LignesV (Id) CREATE TABLE LignesV_New (Id int)");
                Click(extra, "PostBillingLines", StringTable.Lookup(31718));
                Assert.Contains(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(622413), StringTable.Lookup(622468), StringTable.Lookup(622515)), dossier.Shown);
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(TorlevikUi._Dialogs.DialogSqlError).Name));
            }
        }

        [Fact]
        public void ThePeriodCommandsRecomputeThenDeleteTheDocumentsOfThePeriod()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA5", Documents))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                // over the period the dialog proposes (every date): the lines' amounts, then with the documents' totals
                Click(extra, "UpdateLinesByDateRange");
                Assert.Equal(101m, Convert.ToDecimal(TorlevikApi.Api.Zselect(Globals.RepData, "SELECT Montant FROM LignesV WHERE Id = 1").Tables[0].Rows[0][0]));
                Click(extra, "HandleUpdateRange");
                Assert.Equal(101m, Convert.ToDecimal(TorlevikApi.Api.Zselect(Globals.RepData, "SELECT Total FROM PiedsV WHERE Id = 1").Tables[0].Rows[0][0]));
                Click(extra, "HandleDeleteRange");
                Assert.Equal(0, Count("PiedsV") + Count("PiedsA") + Count("LignesA") + Count("LignesV WHERE Id <> 9"));
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(TorlevikUi._Dialogs.DialogSqlError).Name));
            }
        }

        [Fact]
        public void TheMaintenanceScriptsRunOnTheDossier()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA6", Documents))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                TorlevikApi.Api.LastError = "";
                Click(extra, "ExecuteUpdateScript");
                Assert.Equal(0, Count("PiedsV WHERE Total IS NULL") + Count("LignesV WHERE Montant IS NULL"));
                // a statement on every table of the dossier, in the background
                Click(extra, "ConfirmAndRunFirstScript");
                Click(extra, "ConfirmAndRunSecondScript");
                Dossier.WaitFor(() => false, 3);
                Assert.Equal("", TorlevikApi.Api.LastError);
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(TorlevikUi._Dialogs.DialogSqlError).Name));
            }
        }

        [Fact]
        public void TheObjectCommandsRegenerateTheDossiersObjectsAndKeepTheVersions()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA7"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                dossier.Run(dossier.Database, "DROP PROCEDURE ObjVersion DELETE FROM _Params WHERE Cle = 'GEN'");
                // the procedures, views and triggers of Torlevik.emergencygenvarsql.xml, then the final script
                Click(extra, "OnCheckActionClick");
                Assert.Equal("9.0", TorlevikApi.Api.Zselect(Globals.RepData, "EXEC ObjVersion").Tables[0].Rows[0][0].ToString().Trim());
                Assert.Equal(1, Count("_Params WHERE Cle = 'GEN'"));
                // the components' versions, kept in the dossier on the first button
                Click(extra, "SendVersionsInfo");
                Assert.Contains(dossier.Shown, s => s.Contains("TorlevikUi"));
                Assert.Equal(1, Count("_Params WHERE Cle = 'VERSIONS'"));
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(TorlevikUi._Dialogs.DialogSqlError).Name));
            }
        }

        [Fact]
        public void TheToolCommandsOpenTheEnginesScreens()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA8"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                foreach (string command in new[] { "OnReportingClick", "OnModifyLayoutClick", "OnExternalLinkClick", "ShowExternalHelpForm",
                    "ShowExternalReportForm", "OnRisClick" })
                    Click(extra, command);
                string[] open = Application.OpenForms.Cast<Form>().Select(f => f.Text).ToArray();
                foreach (string screen in new[] { "ShowReportingForm(", "ModifyLayoutReport(", "ShowExternalForm(", "ShowRis(" })
                    Assert.Contains(open, t => t.StartsWith(screen));
                Assert.Equal(3, open.Count(t => t.StartsWith("ShowExternalForm(")));
                // the tunnel definition lists the dossier's tiles but the tunnels' (cancelled here: it sends a file)
                dossier.Run(dossier.Database, @"CREATE TABLE Tuiles (TUnom varchar(60)) INSERT INTO Tuiles VALUES ('NORTH') INSERT INTO Tuiles VALUES ('\\tntld2\tunnels\ext')");
                string[] tiles = null;
                Answer(dossier, extra, "ShowModalDialog", "ServerConfigForm", config =>
                {
                    ComboBox combo = WinForms.All(config).OfType<ComboBox>().First();
                    tiles = combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();
                    config.DialogResult = DialogResult.Cancel;
                });
                Assert.Equal(new[] { "NORTH" }, tiles);
                // the record lists' layouts, reset on Yes
                Click(extra, "OnResetSigsClick");
                Assert.Contains(Api.Iif_langue(Globals.Langue, 14), dossier.Shown);
            }
        }

        [Fact]
        public void TheStockCommandsRecomputeAnItemsStockFromItsMovements()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA9", @"
CREATE TABLE Mouvements (Article varchar(20), Depot varchar(10), Serie varchar(20), Quantite decimal(18,3))
CREATE TABLE Stock (Article varchar(20), Depot varchar(10), Quantite decimal(18,3))
CREATE TABLE Series (Article varchar(20), Serie varchar(20), Quantite decimal(18,3))
INSERT INTO Mouvements VALUES ('A1', 'D1', 'S1', 5) INSERT INTO Mouvements VALUES ('A1', 'D1', 'S2', -2) INSERT INTO Mouvements VALUES ('A1', 'D2', 'S1', 7)
INSERT INTO Stock VALUES ('A1', 'D1', 0) INSERT INTO Series VALUES ('A1', 'S1', 0)"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                // the item, the depot and the series entered, then OK
                Enter(dossier, extra, "UpdateStockByDepot", "A1", "D1", "S1");
                Assert.Equal(3m, Convert.ToDecimal(TorlevikApi.Api.Zselect(Globals.RepData, "SELECT Quantite FROM Stock").Tables[0].Rows[0][0]));
                Enter(dossier, extra, "UpdateStockBySerie", "A1", "", "S1");
                Assert.Equal(12m, Convert.ToDecimal(TorlevikApi.Api.Zselect(Globals.RepData, "SELECT Quantite FROM Series").Tables[0].Rows[0][0]));
                Assert.Equal(2, dossier.Shown.Count(s => s == Api.Iif_langue(Globals.Langue, 14)));
            }
        }

        [Fact]
        public void TheAccessCommandGivesTheDossiersLoginAnotherDatabase()
        {
            using (Dossier dossier = Dossier.Create(sql, "EXTRA10"))
            using (StarterMainForm form = Dossier.MainWindow())
            {
                dossier.Run("master", "CREATE DATABASE TorlevikEXTRA10B");
                MenuElement extra = OpenAndLogIn(dossier, form, "ADMIN");
                // as administrator (sa), the first other dossier's database proposed, OK
                Click(extra, "GrantDatabaseAccess");
                Assert.DoesNotContain(dossier.Shown, s => s.StartsWith(typeof(TorlevikUi._Dialogs.DialogSqlError).Name));
                string done = dossier.Shown.Last();
                string said = string.Format(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(619838), StringTable.Lookup(619961), StringTable.Lookup(620088)), dossier.Database, "|");
                Assert.StartsWith(said.Substring(0, said.IndexOf('|')), done);
                string granted = done.Substring(done.LastIndexOf(' ') + 1).TrimEnd('.');
                Assert.Equal(dossier.Database, TorlevikApi.Api.Zselect(Globals.RepData, "SELECT login FROM " + granted + ".dbo.__users WHERE name = '" + dossier.Database + "'").Tables[0].Rows[0][0].ToString());
                dossier.Run("master", "DROP DATABASE TorlevikEXTRA10B");
            }
        }

        // Clicks a command whose dialog asks an item, a depot and a series: they are entered, then OK.
        static void Enter(Dossier dossier, MenuElement extra, string name, params string[] entries)
        {
            Answer(dossier, extra, name, "GescomToolsAskItemDepot", ask =>
            {
                TextBox[] boxes = WinForms.All(ask).OfType<TextBox>().ToArray();
                for (int i = 0; i < entries.Length; i++)
                    boxes[i].Text = entries[i];
                ((Button)ask.AcceptButton).PerformClick();
            });
        }

        // Clicks a command and answers its dialog (by its class) as given; the dossier's answers wait meanwhile, then
        // answer the rest.
        static void Answer(Dossier dossier, MenuElement extra, string name, string dialog, Action<Form> answer)
        {
            Answer(dossier, () => Click(extra, name), dialog, answer);
        }

        internal static void Answer(Dossier dossier, Action click, string dialog, Action<Form> answer)
        {
            Timer answers = (Timer)typeof(Dossier).GetField("answers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dossier);
            answers.Enabled = false;
            using (Timer mine = new Timer { Interval = 10, Enabled = true })
            {
                mine.Tick += delegate
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == dialog && f.Visible);
                    if (form == null)
                        return;
                    answers.Enabled = true;
                    mine.Enabled = false;
                    answer(form);
                };
                click();
            }
            answers.Enabled = true;
        }

        static int Count(string tableAndFilter)
        {
            return Convert.ToInt32(TorlevikApi.Api.Zselect(Globals.RepData, "SELECT COUNT(*) FROM " + tableAndFilter).Tables[0].Rows[0][0]);
        }

        // Opens the dossier, then the user logs in (the engine takes the name the host gives: PleaseLoginAuto); the
        // Extra menu that the program built, if any.
        internal static MenuElement OpenAndLogIn(Dossier dossier, StarterMainForm form, string user)
        {
            dossier.OpenIn(form);
            dossier.Run(dossier.Database, Data);
            GlobalSettings.AutoLoginUser = user;
            Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));
            return form.MainBar.Items.OfType<MenuElement>().FirstOrDefault(m => m.Name == StringTable.Lookup(36792));
        }

        // The user clicks the Extra menu's command (its Name is its handler's; the Tag tells a command's variants);
        // what it showed is in dossier.Shown.
        internal static void Click(MenuElement extra, string name, object tag = null)
        {
            Leaves(extra).First(i => i.Name == name && (tag == null || tag.Equals(i.Tag))).RaiseClick();
        }

        internal static IEnumerable<BaseItem> Leaves(BaseItem item)
        {
            if (item.SubItems.Count == 0 && item.Name != "")
                yield return item;
            foreach (BaseItem sub in item.SubItems)
                foreach (BaseItem leaf in Leaves(sub))
                    yield return leaf;
        }
    }
}
