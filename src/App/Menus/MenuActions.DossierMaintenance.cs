/*
 * Menu handlers for dossier maintenance, each bound to a menu item. They cover closing the current
 * dossier, sending version information to the data repository, running a SQL template once per
 * record on a background worker, creating a dated database copy, granting database access through
 * an administrator SQL login, and sending log-trigger definitions to a web service after a licence
 * check. Statements run through Api.SqlExec, and outcomes are shown with Dialogs.Stop. Several
 * handlers briefly change shared static state, namely Api.IsWeb and CryptorEngine.SecurityKey, and
 * then reset it.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using TorlevikTunnel.eu.torlevik.webservice;
using TorlevikTunnel.SqlDialogs;
using TorlevikApi;
using TorlevikController;
using TorlevikUi;
using TorlevikUi.Wait;
using TorlevikUi._BaseClasses;
using TorlevikCryptorEngine;

namespace App.Menus
{
    internal static partial class MenuActions
    {
        /// <summary>
        /// Closing dossier
        /// </summary>
        internal static void CloseCurrentDossier(object sender, EventArgs e)
        {
            // If any open form refuses to close, the handler stops before any dialog is shown.
            if (!_Divers.CloseAllForms())
                return;
            bool openMenuOk = false;
            // The dialog shown depends on the state: MultiDossierDialog when a log path is set and
            // the state is dirty, otherwise VoucherEntryForm. openMenuOk becomes true only when
            // that dialog returns OK and reports changes.
            if (GlobalSettings.LogPath != "" && GlobalSettings.IsDirty)
            {
                using (MultiDossierDialog f = new MultiDossierDialog())
                {
                    f.ShowDialog(Globals.iw);
                    if (f.DialogResult == DialogResult.OK)
                        openMenuOk = f.HasChanges;
                }
            }
            else
            using (VoucherEntryForm f = new VoucherEntryForm(VoucherEntryForm.VoucherFormMode.Normal))
            {
                f.ShowDialog(Globals.iw);
                if (f.DialogResult == DialogResult.OK)
                    openMenuOk = f.IsModified;
            }
            if (openMenuOk)
            {
                Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(57606), StringTable.Lookup(57669), StringTable.Lookup(57760)));
                // An empty multi-dossier id ends the whole application. Otherwise only this
                // dossier is closed through the item host.
                if (Globals.MultiDossiersID == "")
                    Application.Exit();
                else
                    GlobalSettings.ItemHost.MajuroCloseDossier();
                return;
            }
        }

        /// <summary>
        /// Version
        /// </summary>
        internal static void SendVersionsInfo(object sender, EventArgs e)
        {
            // A null table means there is no version information, so no dialog is shown.
            DataTable table = _Divers.MajuroVersionsInfo();
            if (table == null)
                return;
            StringBuilder sb = new StringBuilder();
            // The message is a localized header followed by one formatted line per row, built from
            // two columns of the table.
            sb.Append(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(616690), StringTable.Lookup(616769), StringTable.Lookup(616866)));
            foreach (DataRow row in table.Rows)
                sb.AppendFormat(StringTable.Lookup(616975), row[StringTable.Lookup(205031)], row[StringTable.Lookup(157594)]);
            // Answer3Buttons returns 1, 2 or 3, and 3 cancels. The boolean argument is true when
            // the looked-up value, with trailing spaces trimmed, is empty.
            int res = Dialogs.Answer3Buttons(sb.ToString(), "", Api.Iif_langue(Globals.Langue, 2), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(48314), StringTable.Lookup(617006), StringTable.Lookup(12369)), Api.Iif_langue(Globals.Langue, 3), false, xFunctions.xLookUpString(StringTable.Lookup(617029), StringTable.Lookup(54289), StringTable.Lookup(617050), StringTable.Lookup(54289)).TrimEnd() == "", false);
            if (res == 3)
                return;
            using (SqlCommand sqlCommand = new SqlCommand())
            {
                // Choice 1 sends the version table as an XML VarChar parameter. Choice 2 runs a
                // different command that has no parameter.
                if (res == 1)
                {
                    sqlCommand.CommandText = StringTable.Lookup(617069);
                    sqlCommand.Parameters.AddWithValue(StringTable.Lookup(56536), Api.DataTableToXmlString(table)).SqlDbType = SqlDbType.VarChar;
                }
                else
                    sqlCommand.CommandText = StringTable.Lookup(617477);
                // The confirmation appears only when the command succeeds.
                if (Api.SqlExec(Globals.RepData, sqlCommand))
                    Dialogs.Stop(Api.Iif_langue(Globals.Langue, 50));
            }
        }
        
        internal static void ConfirmAndRunFirstScript(object sender, EventArgs e)
        {
            if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(617568), StringTable.Lookup(617653), StringTable.Lookup(617742))))
                return;
            // The SQL text is a format template whose {0} is replaced by each record's trimmed key
            // in RunCommandsWork.
            RunCommandForEachRecord(StringTable.Lookup(617833));
        }

        internal static void ConfirmAndRunSecondScript(object sender, EventArgs e)
        {
            if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(617930), StringTable.Lookup(617991), StringTable.Lookup(618052))))
                return;
            // This works like ConfirmAndRunFirstScript, but with a different prompt and template.
            RunCommandForEachRecord(StringTable.Lookup(618127));
        }

        private static void RunCommandForEachRecord(string sql)
        {
            // Fetches the records to process. Null means the query failed, and no progress bar or
            // worker is created.
            DataSet _cZtabledelfields = Api.Zselect(GlobalSettings.ServerAddress, StringTable.Lookup(618200));
            if (_cZtabledelfields == null)
                return;
            // The progress bar is sized to the row count, because RunCommandsWork reports one step
            // per row.
            Progress.ProgressCreate(_cZtabledelfields.Tables[0].Rows.Count);
            // The argument array order (SQL template, then dataset) must match the unpacking in
            // RunCommandsWork.
            new ExclusiveBackgroundWorker(new object[] { sql, _cZtabledelfields }, RunCommandsWork, ExclusiveBackgroundWorker.StandardProgressChangedEnum.Max, ExclusiveBackgroundWorker.StandardRunWorkerCompletedEnum.Min17);
        }

        /// <summary>
        /// Runs as the worker's DoWork handler and unpacks the arguments set in
        /// RunCommandForEachRecord.
        /// </summary>
        private static void RunCommandsWork(object sender, DoWorkEventArgs e)
        {
            ExclusiveBackgroundWorker worker = (ExclusiveBackgroundWorker)sender;
            object[] args = (object[])e.Argument;
            string sqlquery = args[0].ToString();
            DataSet _cZtabledelfields = (DataSet)args[1];
            // A single command is reused, and only its text is replaced for each row.
            using (SqlCommand sqlCommand = new SqlCommand())
            {
                foreach (DataRow row in _cZtabledelfields.Tables[0].Rows)
                {
                    // Reports one progress step per row, with the row's trimmed key plus a suffix
                    // as the status text.
                    worker.ReportProgress(1, row[StringTable.Lookup(110403)].ToString().TrimEnd() + StringTable.Lookup(618644));
                    sqlCommand.CommandText = string.Format(sqlquery, row[StringTable.Lookup(110403)].ToString().TrimEnd());
                    // This is set before execution, so after a failure it still holds the key of
                    // the row that failed, because the loop stops there.
                    Api.ZstoperrorString1 = row[StringTable.Lookup(110403)].ToString().TrimEnd();
                    // The first failed statement stops the loop. Earlier rows stay applied and
                    // later rows are skipped.
                    if (!Api.SqlExec(GlobalSettings.ServerAddress, sqlCommand))
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the progress bar created in RunCommandForEachRecord and shows the completion
        /// message.
        /// </summary>
        private static void OnCommandsCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Progress.ProgressDestroy();
            Dialogs.Stop(Api.Iif_langue(GlobalSettings.PrimaryText, 14));
        }

        internal static void CreateNewDatabase(object sender, EventArgs e)
        {
            using (DirectoryPromptDialog f = new DirectoryPromptDialog())
            {
                bool cst = false;
                f.ShowDialog(Globals.iw);
                if (f.DialogResult == DialogResult.OK)
                {
                    // An empty date field cancels silently, before the wait window appears.
                    if (f.DateTextBox.Text.Trim() == "")
                        return;
                    string s1 = f.DirectoryTextBox.Text.Trim();
                    // A blank directory falls back to the directory stored in Globals.Params.
                    if (s1 == "")
                        s1 = Globals.Params[StringTable.Lookup(205859)];
                    // Builds the target path: the directory with a trailing backslash ensured by
                    // AddBS, then the date text, then a fixed suffix. For example, "D:\Bak" with
                    // date text "Q1" gives "D:\Bak\Q1" plus the suffix.
                    string s = Api.AddBS(s1) + f.DateTextBox.Text.Trim() + StringTable.Lookup(618651);
                    // The new database name is the current database name, a fixed separator and
                    // the date text.
                    string DBName = Globals.DatabaseName + StringTable.Lookup(18102) + f.DateTextBox.Text.Trim();
                    WaitStatic.WaitWindow(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(618660), StringTable.Lookup(618715), StringTable.Lookup(618762)));
                    using (SqlCommand sqlCommand = new SqlCommand(StringTable.Lookup(618827) + DBName))
                    {
                        // The first statement runs with IsWeb forced true and its result ignored,
                        // so its failure does not stop the next steps. The previous IsWeb value is
                        // restored afterwards.
                        bool w = Api.IsWeb;
                        Api.IsWeb = true;
                        Api.SqlExec(GlobalSettings.ServerAddress, sqlCommand);
                        Api.IsWeb = w;
                        sqlCommand.CommandText = string.Format(StringTable.Lookup(618866), Api.UnquoteSql(DBName), Api.UnquoteSql(s));
                        // The third statement runs only if the second succeeds. cst is true only
                        // when both succeed.
                        if (Api.SqlExec(GlobalSettings.ServerAddress, sqlCommand))
                        {
                            sqlCommand.CommandText = string.Format(StringTable.Lookup(618945), Api.UnquoteSql(Globals.DatabaseName), Api.UnquoteSql(DBName));
                            cst = Api.SqlExec(GlobalSettings.ServerAddress, sqlCommand);
                        }
                    }
                    // The wait window is cleared whatever the outcome, and the success message
                    // needs cst.
                    WaitStatic.WaitClear();
                    if (cst)
                        Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(618998), StringTable.Lookup(619051), StringTable.Lookup(619094)) + StringTable.Lookup(19838) + s);
                }
            }
        }

        internal static void GrantDatabaseAccess(object sender, EventArgs e)
        {
            string errors;
            // Resolves the server name for the SA context. Null means resolution failed, and
            // errors holds the message shown.
            string nameSqlServer = TorlevikSqlConnection.GetDynamicSqlServer(TorlevikSqlConnection.DynamicSqlServerContext.SA, GlobalSettings.ServerAddress, out errors);
            if (nameSqlServer == null)
            {
                Dialogs.Stop(errors);
                return;
            }
            SqlConnection saConnection = null;
            // The admin login dialog supplies an open connection, which is captured before the
            // dialog is disposed.
            using (AskSqlLoginAsAdmin asks = new AskSqlLoginAsAdmin(nameSqlServer))
            {
                asks.ShowDialog(Globals.iw);
                if (asks.DialogResult != DialogResult.OK)
                    return;
                saConnection = asks.Connection;
            }
            if (saConnection == null)
                return;
            using (SqlCommand comm = new SqlCommand(StringTable.Lookup(619127), saConnection))
            {
                // The current database name is passed as a Char parameter to the lookup query.
                comm.Parameters.AddWithValue(StringTable.Lookup(619487), Globals.DatabaseName).SqlDbType = SqlDbType.Char;
                DataSet dt = Api.Zselect(saConnection, comm);
                // The connection is not in a using block, so every exit path closes and disposes
                // it explicitly.
                if (dt == null)
                {
                    saConnection.Close();
                    saConnection.Dispose();
                    return;
                }
                // Clears the parameters so the statements run later on the same command do not
                // carry them.
                comm.Parameters.Clear();
                // The user picks one row from the result. Its Id feeds the first statement and the
                // final message.
                TorlevikUi._Dialogs.DialogAskComboRet dr = Dialogs.AskCombo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(619510), StringTable.Lookup(619611), StringTable.Lookup(619712)), dt.Tables[0], StringTable.Lookup(619815), StringTable.Lookup(20582));
                if (dr == null)
                {
                    saConnection.Close();
                    saConnection.Dispose();
                    return;
                }
                // The four statements run in this order on the admin connection, three of them
                // combined with the current database name.
                string[] asqlexec = new string[]
                {
                    StringTable.Lookup(59067) + dr.Id,
                    StringTable.Lookup(105144) + Globals.DatabaseName,
                    StringTable.Lookup(105423) + Globals.DatabaseName + StringTable.Lookup(105478) + Globals.DatabaseName,
                    StringTable.Lookup(105505) + Globals.DatabaseName
                };
                foreach (string sqlexec in asqlexec)
                {
                    comm.CommandText = sqlexec;
                    // A statement that starts with the checked prefix runs with IsWeb true and its
                    // result is ignored. IsWeb is then set to false, not restored to its earlier
                    // value. Any other statement stops the sequence if it fails.
                    if (sqlexec.StartsWith(StringTable.Lookup(120142)))
                    {
                        Api.IsWeb = true;
                        Api.SqlExec(comm);
                        Api.IsWeb = false;
                    }
                    else if (!Api.SqlExec(comm))
                    {
                        saConnection.Close();
                        saConnection.Dispose();
                        return;
                    }
                }
                saConnection.Close();
                saConnection.Dispose();
                // Confirms with the database name and the chosen Id.
                Dialogs.Stop(string.Format(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(619838), StringTable.Lookup(619961), StringTable.Lookup(620088)), Globals.DatabaseName, dr.Id));
            }
        }

        internal static void SynchronizeLogTriggers(object sender, EventArgs e)
        {
            if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(620230), StringTable.Lookup(620273), StringTable.Lookup(620344))))
                return;
            // TagBool and TagString are read right after construction and are expected to hold the
            // values set by SendLogTriggers.
            ExclusiveBackgroundWorker worker = new ExclusiveBackgroundWorker(SendLogTriggers);
            // true shows success. false with a non-empty TagString shows that error. false with no
            // text, as when the query fails, shows nothing.
            if (worker.TagBool)
            {
                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(620411), StringTable.Lookup(620500), StringTable.Lookup(620585)));
                return;
            }
            else if (!string.IsNullOrEmpty(worker.TagString))
            {
                Dialogs.Stop(worker.TagString);
            }
        }

        private static void SendLogTriggers(object sender, DoWorkEventArgs e)
        {
            ExclusiveBackgroundWorker worker = (ExclusiveBackgroundWorker)sender;
            // The query text is built by token replacements on a looked-up string before it is
            // sent to the repository.
            string sql = StringTable.Lookup(620658).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 4), StringTable.Lookup(19838));
            DataSet dataset = Api.Zselect(Globals.RepData, sql);
            // A query failure leaves TagString empty, so the caller shows no message.
            if (dataset == null)
            {
                worker.TagBool = false;
                return;
            }
            // Trailing spaces are trimmed so the key values match in the Select filter below.
            Api.TrimEndDataSet(dataset);
            foreach (DataRow rowp in dataset.Tables[0].Rows)
            {
                StringBuilder sb = new StringBuilder();
                // Concatenates one column from the rows of the second table that match this parent
                // row's key, and stores the result in a column of the parent row.
                foreach (DataRow rowt in dataset.Tables[1].Select(string.Format(StringTable.Lookup(621940), rowp[StringTable.Lookup(621975)])))
                    sb.Append(rowt[StringTable.Lookup(621998)]);
                rowp[StringTable.Lookup(622007)] = sb.ToString();
            }
            // The second table is dropped once its content has been merged. The first table is
            // renamed before it is serialized to XML.
            dataset.Tables.RemoveAt(1);
            dataset.Tables[0].TableName = StringTable.Lookup(622030);
            string plain = Api.DataTableToXmlString(dataset.Tables[0]);
            // The key is set only around this Encrypt call and cleared afterwards, because
            // CryptorEngine.SecurityKey is shared static state.
            CryptorEngine.SecurityKey = StringTable.Lookup(622051);
            string crypt64 = CryptorEngine.Encrypt(plain, true);
            CryptorEngine.SecurityKey = "";
            ServiceTorlevik sm;
            string versionkey;
            try
            {
                sm = new ServiceTorlevik();
                //Host get licence information
                string checksum = Api.Xsha1(string.Concat(StringTable.Lookup(201540), Globals.TorlevikNomUtil, StringTable.Lookup(36576), Globals.TorlevikNomSite, StringTable.Lookup(201543)));
                string strret = sm.TestLicence(Globals.TorlevikNomUtil, Globals.TorlevikNomSite, Globals.TorlevikAppl.ToString(), checksum);
                // A reply without the expected prefix is itself the error text passed back to the
                // caller.
                if (!strret.StartsWith(StringTable.Lookup(170494)))
                { worker.TagBool = false; worker.TagString = strret; return; }
                // versionkey is the 10 characters starting at index 3, so a reply must be at least
                // 13 characters long. It is used to sign the send below.
                versionkey = strret.Substring(3, 10);
            }
            catch (Exception ex)
            { worker.TagBool = false; worker.TagString = StringTable.Lookup(622100) + ex.Message + (ex.InnerException != null ? StringTable.Lookup(19838) + ex.InnerException.Message : ""); return; }
            // A separate try lets the error prefix distinguish a licence failure from a send
            // failure.
            try
            {
                //Send
                string strret2 = sm.LogTriggers(versionkey, crypt64, Api.Xsha1(StringTable.Lookup(19569) + versionkey + StringTable.Lookup(622129)));
                // Any reply other than the exact expected value is treated as an error and
                // returned as TagString.
                if (strret2 != StringTable.Lookup(84376))
                { worker.TagBool = false; worker.TagString = strret2; return; }
            }
            catch (Exception ex)
            { worker.TagBool = false; worker.TagString = StringTable.Lookup(622134) + ex.Message + (ex.InnerException != null ? StringTable.Lookup(19838) + ex.InnerException.Message : ""); return; }
            // Reached only when both the licence check and the send succeed.
            worker.TagBool = true;
        }
    }
}
