// Stand-in for TorlevikUi.Main, the entry object of the Torlevik ERP engine (TorlevikUi.dll, not available: a whole
// application the starter hosts). Business commands open a plain window naming the command and its arguments
// (EngineWindow). What the starter reads back is done for real: OpenFromMajuro opens the dossier's database, fills
// Globals (the engine's version, 870: the newest that the starter tests; SQL Azure when the server's
// SERVERPROPERTY('EngineEdition') is 5) and reports the end of the opening (100) through the starter's worker; Login
// reads the user, takes the user's language (Langue: ENG, NED, else French) and calls the host's callbacks so that
// menus, ribbons and the user's widgets get built. CheckLicence always refuses: the licence check stays in force.
//
// The dossier database read here: table PARAMETRES (PTYPE, PKEY, PVALUE), PTYPE 'P' = Globals.Params,
// 'I' = Globals.ParamIdentif, 'POS' = Globals.ParamPos (not PARAMS: the starter's schema batch keeps Params (Cle,
// Valeur) in the same database); table UTILISA (IDUTILIS, ...) = the users (Globals.CurrentUser); the columns of the
// document tables PiedsV/LignesV and PiedsA/LignesA = the billing definitions Globals.EngineBillingV/A; table RAPPELS =
// the users' reminders (PimTimerTick). Dossier.sql beside this file makes such a database.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi.Interfaces;

namespace TorlevikUi
{
    public enum LoginModeEnum { ConnectFromRibbon, ReLogin, WithoutLoadSig }

    public class Main
    {
        internal static IStarterMainForm Host;

        public string Language;
        public string Style;
        public string MultiFooter, MultiSortOrder, MultiFolder;
        public int MultiMaxItems;
        public bool MultiInitialized;

        public Main(object owner, string sessionPassword, string language, string startupFolder, string style,
            bool animations, int left, string localFolder, int maxUsers, int flags)
        {
            ChangeLangue(language);
            Style = style;
            Globals.Main = this;
        }

        public void PassStarterMainForm(IStarterMainForm host)
        {
            Host = host;
        }

        public void PassEventHandlersForBaseForm(EventHandler shown, PaintEventHandler paint, FormClosedEventHandler closed)
        {
        }

        /// <summary>Opens the dossier's database and fills Globals from it; throws when the database cannot open.</summary>
        public bool OpenFromMajuro(string appDir, string dossierDir, string localDir, BackgroundWorker worker,
            bool suiteStandard, bool suiteExtended, bool virtualUi, string dossierCode, string referenceDossierCode,
            string prefix, string sortOrder, ref int sqlObjectsVersion, ref int calendarVersion, ref int reportQueriesVersion, ref int referenceTablesVersion,
            ref string licenceChecksum)
        {
            using (TorlevikSqlConnection connection = new TorlevikSqlConnection(dossierDir))
            {
                if (connection.Connection == null)
                    throw new InvalidOperationException(connection.LastError);
                DataSet data = Api.Zselect(connection, "SELECT PTYPE, PKEY, PVALUE FROM PARAMETRES; SELECT @@SPID, SERVERPROPERTY('EngineEdition'); "
                    + "SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME IN ('PiedsV', 'LignesV', 'PiedsA', 'LignesA') ORDER BY TABLE_NAME, ORDINAL_POSITION");
                if (data == null)
                    throw new InvalidOperationException(Api.LastError);
                Globals.Params = new Dictionary<string, string>();
                Globals.ParamIdentif = new Dictionary<string, string>();
                Globals.ParamPos = new Dictionary<string, string>();
                foreach (DataRow row in data.Tables[0].Rows)
                {
                    string type = row[0].ToString().Trim();
                    Dictionary<string, string> target = type == "I" ? Globals.ParamIdentif : type == "POS" ? Globals.ParamPos : Globals.Params;
                    target[row[1].ToString().Trim()] = row[2].ToString().TrimEnd();
                }
                Globals.CurrentSpId = Convert.ToInt32(data.Tables[1].Rows[0][0]);
                Globals.IsSqlAzure = Convert.ToInt32(data.Tables[1].Rows[0][1]) == 5;
                Globals.SqlServer = connection.Connection.DataSource;
                Globals.DatabaseName = connection.Connection.Database;
                Globals.EngineBillingV = BillingEngine(data.Tables[2], "V");
                Globals.EngineBillingA = BillingEngine(data.Tables[2], "A");
            }
            Globals.MainDir = Api.AddBS(appDir);
            Globals.RepData = dossierDir;
            Globals.PathOnC = localDir;
            Globals.IsMajuro = true;
            Globals.CurrentSessionId = Guid.NewGuid().ToString("N");
            Globals.CurrentUser = null;
            Globals.TorlevikVersion = 870;
            worker.ReportProgress(100);
            return true;
        }

        /// <summary>The description of the sales (V) or purchase (A) document tables, Pieds and Lignes: their columns
        /// (upper-case names, the database's collation) and the statement that inserts a document header.</summary>
        static Globals.BillingEngine BillingEngine(DataTable columns, string type)
        {
            Globals.BillingEngine engine = new Globals.BillingEngine();
            List<string> pieds = new List<string>();
            foreach (DataRow row in columns.Rows)
            {
                string table = row[0].ToString(), column = row[1].ToString();
                if (table == "Lignes" + type)
                    engine.FieldListLignes[column.ToUpperInvariant()] = new Globals.EngineField { Collation = "DATABASE_DEFAULT" };
                else if (table == "Pieds" + type)
                {
                    engine.FieldListPieds[column.ToUpperInvariant()] = new Globals.EngineField { Collation = "DATABASE_DEFAULT" };
                    pieds.Add(column);
                }
            }
            engine.ReqSqlInsertPieds = "INSERT INTO Pieds" + type + " (" + string.Join(", ", pieds) + ") VALUES (@" + string.Join(", @", pieds) + ")";
            return engine;
        }

        /// <summary>Logs a user of the dossier in (the one the host names, else the one asked for) and builds the host's menus.</summary>
        public bool Login(LoginModeEnum mode)
        {
            string user = Host != null ? Host.PleaseLoginAuto : null;
            if (string.IsNullOrEmpty(user))
                user = Dialogs.AskString("Utilisateur / Gebruiker / User", "");
            if (string.IsNullOrEmpty(user))
                return false;
            DataSet data = Api.Zselect(Globals.RepData, "SELECT * FROM UTILISA WHERE IDUTILIS = @IDUTILIS",
                new TorlevikSqlParam("@IDUTILIS", user, SqlDbType.Char));
            if (data == null || data.Tables[0].Rows.Count == 0)
            {
                Dialogs.Stop("Utilisateur inconnu / Onbekende gebruiker / Unknown user: " + user);
                return false;
            }
            Globals.CurrentUser = data.Tables[0].Rows[0];
            // the ribbon layouts and lock that the starter keeps for the user in its table Users (its tab editor
            // saves there), and the widgets it saves in the table cu when a session ends, are the user's
            foreach (string query in new[] { "SELECT MenuGescom, MenuCpta, MenuExt, NoRib FROM Users WHERE Usr = @IDUTILIS", "SELECT widgets FROM cu WHERE cu = @IDUTILIS" })
            {
                DataSet stored = Api.Zselect(Globals.RepData, query, new TorlevikSqlParam("@IDUTILIS", user, SqlDbType.Char));
                if (stored != null && stored.Tables[0].Rows.Count > 0)
                    Api.DataRowMerge(Globals.CurrentUser, stored.Tables[0].Rows[0]);
            }
            Globals.UserId = user;
            Globals.TorlevikNomUtil = user;
            string langue = Globals.CurrentUser["Langue"].ToString().Trim();
            Globals.Langue = langue == App.Menus.StringTable.Lookup(625382) ? ApiLangues.Neerlandais
                : langue == App.Menus.StringTable.Lookup(625353) ? ApiLangues.Anglais : ApiLangues.Francais;
            if (Host != null)
            {
                Host.MajuroUpdateGlobals(false);
                Host.MajuroCreateMenu(false);
                Host.MajuroCreateRibbons();
                Host.MajuroCreateWidgets();
                // the exercises submenu belongs to the accounting menu, which only a user with that right has
                if (Convert.ToBoolean(Globals.CurrentUser["Compta"]))
                    Host.FillMenuYears();
            }
            return true;
        }

        public void Logoff()
        {
            AfterClearEvents();
            if (Host != null)
                Host.MajuroUpdateGlobals(false);
        }

        public void AfterClearEvents()
        {
            foreach (Form form in EngineWindow.Open.ToArray())
                form.Close();
            Globals.CurrentUser = null;
        }

        /// <summary>The licence check of the engine: no licence is available here, so it always refuses.</summary>
        public bool CheckLicence(string licence)
        {
            return false;
        }

        /// <summary>The user counts the licence allows: none without a licence.</summary>
        public void get_N_USERS(string options, out int users, out int extraUsers)
        {
            users = 0;
            extraUsers = 0;
        }

        public void InitMulti(string footer, string sortOrder, int maxItems, bool initialized, string folder)
        {
            MultiFooter = footer;
            MultiSortOrder = sortOrder;
            MultiMaxItems = maxItems;
            MultiInitialized = initialized;
            MultiFolder = folder;
        }

        public void ReleaseMulti()
        {
            MultiFolder = null;
        }

        public void PlaceTouchesMajuro(eShortcut key, _BaseClasses.MenuElement item)
        {
            if (Globals.TouchesMajuro == null)
                Globals.TouchesMajuro = new Dictionary<eShortcut, _BaseClasses.MenuElement>();
            if (item == null)
                Globals.TouchesMajuro.Clear();
            else
                Globals.TouchesMajuro[key] = item;
        }

        public Form WonTopForm()
        {
            return EngineWindow.Open.Count == 0 ? null : EngineWindow.Open[EngineWindow.Open.Count - 1];
        }

        public bool WonTopIsPrintPrev() { return false; }
        public bool WonTopIsCountermark() { return false; }
        public bool WonTopIsExchangeEmit() { return false; }
        public bool WonTopIsPreviousEnabled() { return false; }
        public bool MayWeOpenASig() { return Globals.CurrentUser != null; }
        public bool IsModuleDotNet(string module) { return false; }
        public bool IsIsabelInstalled() { return false; }
        public bool IsExternalAccountingSupportedByMajuro() { return false; }

        /// <summary>The engine's language (Globals.Langue) follows the host's language code.</summary>
        public void ChangeLangue(string language)
        {
            Language = language;
            Globals.Langue = language == App.Menus.StringTable.Lookup(18200) ? ApiLangues.Neerlandais
                : language == App.Menus.StringTable.Lookup(18203) ? ApiLangues.Anglais
                : language == App.Menus.StringTable.Lookup(302) ? ApiLangues.Deutsch : ApiLangues.Francais;
        }
        public void ChangeStyle(string style, bool refreshList) { Style = style; }
        public void MomentFixedClear() { Globals.MomentFixed = DateTime.MinValue; }
        public void MomentFixedSet(DateTime moment) { Globals.MomentFixed = moment; }
        public void ReplaceLogo(string path) { }
        public void InstallStatxFiles() { }
        public void PosDisplayTimerInit() { }
        public void RegisterSigs(string signatures) { }
        public void OnMainExec(ICustomizers.ExecAction action) { }

        /// <summary>The PIM tick: the user's reminders now due (table RAPPELS of the dossier) go to the host's alerts.</summary>
        public void PimTimerTick(string folder, Form host, string user)
        {
            DataSet data = Api.Zselect(folder, "SELECT Id, MYIDENT, REPONDANT_IDENT, CR_ASK_AT, DOCNAME, INFOS_DQ, PIMID FROM RAPPELS WHERE MYIDENT = @user AND CR_ASK_AT <= GETDATE()",
                new TorlevikSqlParam("@user", user, SqlDbType.Char));
            if (data != null && Host != null)
                Host.CrmPimAlerts(data.Tables[0]);
        }

        public string GetReqSqlUpdateSequenc(string table) { return ""; }

        public void UpdateParamPos(string key, string value)
        {
            Globals.ParamPos[key] = value;
        }

        /// <summary>Creates an object of a class of a DLL; the error text when it cannot.</summary>
        public object InstanciateExternalClass(string dllPath, string className)
        {
            try
            {
                return Activator.CreateInstance(Assembly.LoadFrom(dllPath).GetType(className, true));
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        // Business commands: each opens a plain window naming it.
        public void BookingDo(string command) { EngineWindow.Show("BookingDo", command); }
        public void BillingDo(string command) { EngineWindow.Show("BillingDo", command); }
        public void GescomDo(string command) { EngineWindow.Show("GescomDo", command); }
        public void ReportingDo(string command, object args) { EngineWindow.Show("ReportingDo", command, args); }
        public void ReportingDocumGlobal() { EngineWindow.Show("ReportingDocumGlobal"); }
        public void Tiroir() { EngineWindow.Show("Tiroir"); }
        public void ShowSig(string sig, string filter) { EngineWindow.Show("ShowSig", sig, filter); }
        public void ShowSigDefault(string sig) { EngineWindow.Show("ShowSigDefault", sig); }
        public void ShowSigParam(string sig) { EngineWindow.Show("ShowSigParam", sig); }
        public void ShowSigParamAnnul(string sig) { EngineWindow.Show("ShowSigParamAnnul", sig); }
        public void DoInSigForm(Forms.Sig.SigForm form, string expression) { EngineWindow.Show("DoInSigForm", form.Text, expression); }
        public void ShowBillingNew(string kind, int type, string sequence) { EngineWindow.Show("ShowBillingNew", kind, type, sequence); }
        public void ShowBookingNew(int type, string sequence) { EngineWindow.Show("ShowBookingNew", type, sequence); }
        public void ShowTransferNew(int type) { EngineWindow.Show("ShowTransferNew", type); }
        public void ShowInventoryNew(int action) { EngineWindow.Show("ShowInventoryNew", action); }
        public void ShowHist(string kind) { EngineWindow.Show("ShowHist", kind); }
        public void ShowHistTransf() { EngineWindow.Show("ShowHistTransf"); }
        public void ShowHistInvent() { EngineWindow.Show("ShowHistInvent"); }
        public void ShowHistSerRef(string kind) { EngineWindow.Show("ShowHistSerRef", kind); }
        public void ShowHistSearchBookings() { EngineWindow.Show("ShowHistSearchBookings"); }
        public void HistDicoC(string search) { EngineWindow.Show("HistDicoC", search); }
        public void ShowReportingForm(string report) { EngineWindow.Show("ShowReportingForm", report); }
        public void ModifyLayoutReport() { EngineWindow.Show("ModifyLayoutReport"); }
        public void ShowBrowseListesForm(string list) { EngineWindow.Show("ShowBrowseListesForm", list); }
        public void ShowRis() { EngineWindow.Show("ShowRis"); }
        public void ShowActionExisting(string objectCode, string ownerCode, string clientCode) { EngineWindow.Show("ShowActionExisting", objectCode, ownerCode, clientCode); }
        public DataTable ExecInExternalAccounting(string command) { EngineWindow.Show("ExecInExternalAccounting", command); return null; }

        public void ShowExternalForm(string path, string assembly, string className, params object[] args)
        {
            EngineWindow.Show("ShowExternalForm", path, assembly, className, EngineWindow.Describe("", args));
        }

        public void ShowExternalModalForm(string path, string className, params object[] args)
        {
            EngineWindow.Show(true, "ShowExternalModalForm", path, className, EngineWindow.Describe("", args));
        }
    }
}
