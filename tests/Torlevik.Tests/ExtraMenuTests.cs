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
        // The users (UTILISA, read by the engine at login) are the Users rows that the dossier's schema batch
        // creates (ADMIN, every right), with a cashier who lacks the Extra right; a few accounting entries.
        const string Data = @"CREATE VIEW UTILISA AS SELECT Usr AS IDUTILIS, Usr AS Id, Nom AS NOMUTIL, '' AS IDENTMED, 0 AS ORDRE, 0 AS COMPTABLE, 0 AS IS_EXTERNE, '' AS PREFERENC, * FROM Users
INSERT INTO Users (Usr, Nom, Langue, Extras) VALUES ('CAISSE', 'Caisse', 'FRA', 0)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('VEN', 1, '2026-01-05', 'C0001', 'Dupont', 121, 0)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('ACH', 2, '2026-01-06', 'F0001', 'Martin', 0, 60.5)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('', 3, '2026-01-07', 'C0002', 'Durand', 10, 0)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('VEN', 4, '2026-01-08', 'C0003', 'Leroy', NULL, 5)";

        // The engine's document tables (headers, lines) of sales and purchases, with a few documents: one old
        // enough to purge, one whose amounts are missing, a line without its document.
        internal const string Documents = @"
CREATE TABLE PiedsV (Id int, DateDoc datetime, Journal char(10), Type int, Total decimal(18,2))
CREATE TABLE LignesV (Id int, DateDoc datetime, Qte decimal(18,3), PrixUnit decimal(18,4), Montant decimal(18,2))
CREATE TABLE PiedsA (Id int, DateDoc datetime, Journal char(10), Type int, Total decimal(18,2))
CREATE TABLE LignesA (Id int, DateDoc datetime, Qte decimal(18,3), PrixUnit decimal(18,4), Montant decimal(18,2))
INSERT INTO PiedsV VALUES (1, '2026-01-05', 'VEN', 1, NULL)
INSERT INTO LignesV VALUES (1, '2026-01-05', 2, 50.5, NULL)
INSERT INTO PiedsV VALUES (2, '2010-03-01', 'VEN', 1, 10)
INSERT INTO LignesV VALUES (2, '2010-03-01', 1, 10, 10)
INSERT INTO LignesV VALUES (9, '2026-01-06', 1, 5, 5)
INSERT INTO PiedsA VALUES (1, '2026-01-06', 'ACH', 1, 60.5)
INSERT INTO LignesA VALUES (1, '2026-01-06', 1, 60.5, 60.5)";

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

                GlobalSettings.CurrentRole = "CAISSE";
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
                Assert.Contains(dossier.Shown, s => s.Contains("NOMSOCIETE, NOMSOCIETE, P, P, Dossier de test"));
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
                // over the period the dialog proposes (every date): the lines' amounts and the documents' totals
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
                // the record lists' layouts, reset on Yes
                Click(extra, "OnResetSigsClick");
                Assert.Contains(Api.Iif_langue(Globals.Langue, 14), dossier.Shown);
            }
        }

        static int Count(string tableAndFilter)
        {
            return Convert.ToInt32(TorlevikApi.Api.Zselect(Globals.RepData, "SELECT COUNT(*) FROM " + tableAndFilter).Tables[0].Rows[0][0]);
        }

        // Opens the dossier, then the user logs in (the engine takes the name the host gives: PleaseLoginAuto); the
        // Extra menu that the program built, if any.
        static MenuElement OpenAndLogIn(Dossier dossier, StarterMainForm form, string user)
        {
            dossier.OpenIn(form);
            dossier.Run(dossier.Database, Data);
            GlobalSettings.CurrentRole = user;
            Assert.True(GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon));
            return form.MainBar.Items.OfType<MenuElement>().FirstOrDefault(m => m.Name == StringTable.Lookup(36792));
        }

        // The user clicks the Extra menu's command (its Name is its handler's; the Tag tells a command's variants);
        // what it showed is in dossier.Shown.
        static void Click(MenuElement extra, string name, object tag = null)
        {
            Leaves(extra).First(i => i.Name == name && (tag == null || tag.Equals(i.Tag))).RaiseClick();
        }

        static IEnumerable<BaseItem> Leaves(BaseItem item)
        {
            if (item.SubItems.Count == 0 && item.Name != "")
                yield return item;
            foreach (BaseItem sub in item.SubItems)
                foreach (BaseItem leaf in Leaves(sub))
                    yield return leaf;
        }
    }
}
