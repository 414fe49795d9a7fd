/*
 * Provides the static maintenance actions behind a menu: licence and concurrent-user checks,
 * copying a login's rights into other databases, setting or removing an admin password, changing
 * the reference dossier code, upgrading a database, and rebuilding user permissions from long
 * generated SQL scripts. Most methods read shared state from GlobalSettings and run SQL through
 * TorlevikApi.Api (Zselect, SqlExec) or an explicit TorlevikSqlConnection. SQL texts and user
 * messages are fetched by number from StringTable, and each message is picked per language from
 * three variants. Problems are shown with TorlevikUi.Dialogs.Stop, and the method then returns
 * false or returns early. RenameUserLogin depends on SelectUser, and UpgradeDatabase calls
 * RunMaintenanceScripts between its two attempts. Many methods branch on
 * GlobalSettings.IsInitialized to choose between two location columns and two ways of checking
 * that files exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace App.Menus
{
    /// <summary>
    /// Has no instance state: every operation is a static method, and the two nested structs carry
    /// dialog results back to callers.
    /// </summary>
    [DesignerCategory("")]
    internal class DatabaseMaintenance
    {
        /// <summary>
        /// Takes the base licence query and applies two Replace passes in order. The first swaps
        /// entry 20381 for entry 67422. The second collapses entry 19838 followed by four copies of
        /// entry 67422 back to 19838 alone. Because the second pass matches text that the first
        /// pass can produce, swapping the two passes would change the resulting query.
        /// </summary>
        static string GetLicenceQuery()
        {
            return StringTable.Lookup(154956)
                .Replace(StringTable.Lookup(20381), StringTable.Lookup(67422))
                .Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 4), StringTable.Lookup(19838));
        }
        /// <summary>
        /// Returns true only when TorlevikUi's CheckLicence accepts the licence string built here.
        /// The string is made from the first row of result table 0: fixed fragments are interleaved
        /// with column values, then a SHA-1 digest (Xsha1) over a subset of those columns is
        /// appended. A failed query or an empty table 0 returns false without calling CheckLicence.
        /// </summary>
        internal static bool ValidateLicence(bool extended)
        {
            string query = GetLicenceQuery() + StringTable.Lookup(155432);

            DataSet licenceData = TorlevikApi.Api.Zselect(GlobalSettings.Theme, query);
            // IsLicensed is updated from the first row of table 1 whenever the query returns a
            // dataset, even when table 0 is empty and the method then returns false. The code
            // expects table 1 to have at least one row.
            if (licenceData != null)
                GlobalSettings.ItemHost.IsLicensed = Convert.ToBoolean(licenceData.Tables[1].Rows[0][StringTable.Lookup(157468)]);
            // Short-circuit order matters: Rows.Count is only read once the dataset is known to
            // exist.
            if (licenceData != null && licenceData.Tables[0].Rows.Count != 0)
            {
                // Trimming happens before any field is read, so the plain values and the values
                // fed into the digest come from the same trimmed row.
                TorlevikApi.Api.TrimEndDataTable(licenceData.Tables[0]);
                // The digest reuses some of the columns in a different order, with its own
                // separators. Changing any fragment, column or order here changes the text that
                // CheckLicence sees.
                string licence = StringTable.Lookup(157495) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(89207)] +
                               StringTable.Lookup(157506) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(89224)] +
                               StringTable.Lookup(157531) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(157556)] + StringTable.Lookup(157563) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(157594)] +
                               StringTable.Lookup(157609) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(89233)] +
                               StringTable.Lookup(157644) + licenceData.Tables[0].Rows[0][StringTable.Lookup(89252)] +
                               StringTable.Lookup(157673) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(89269)] +
                               StringTable.Lookup(157706) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(157745)] + StringTable.Lookup(157760)
                               + TorlevikApi.Api.Xsha1(licenceData.Tables[0].Rows[0][StringTable.Lookup(89207)] + StringTable.Lookup(157793) + licenceData.Tables[0].Rows[0][StringTable.Lookup(157556)] + StringTable.Lookup(157798) +
                               licenceData.Tables[0].Rows[0][StringTable.Lookup(89269)] + licenceData.Tables[0].Rows[0][StringTable.Lookup(89252)] + licenceData.Tables[0].Rows[0][StringTable.Lookup(89233)] + StringTable.Lookup(157803)) +
                               StringTable.Lookup(157812);
                // The extended flag only appends one extra fragment to the end of the licence
                // string; everything before it is the same in both cases.
                if (extended)
                    licence += StringTable.Lookup(157879);
                return TorlevikUi.Globals.Main.CheckLicence(licence);
            }
            return false;
        }
        /// <summary>
        /// Returns false when the server query fails, when no licence row is returned, or when the
        /// number of session rows has reached the larger of the two user limits. Each of these
        /// cases shows a Stop dialog first. In the last case the dialog lists every session row
        /// found.
        /// </summary>
        internal static bool CheckUserLimit()
        {
            int previousTimeout = TorlevikApi.Api.TimeOutSqlCommands;

            // The session query gets ten times the normal SQL timeout. For example, a timeout of
            // 30 becomes 300 for this one call. The previous value is put back right after the
            // call, so later commands keep their usual limit.
            TorlevikApi.Api.TimeOutSqlCommands *= 10;
            DataSet sessions = TorlevikApi.Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(157964) + GlobalSettings.Header +
                StringTable.Lookup(157975));
            TorlevikApi.Api.TimeOutSqlCommands = previousTimeout;
            if (sessions == null)
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(158096),
                    StringTable.Lookup(158149), StringTable.Lookup(158200)));
                return false;
            }
            // Table 1 carries the value that get_N_USERS decodes into limits. Without a row there,
            // no limit can be computed, so the check fails closed.
            if (sessions.Tables[1].Rows.Count == 0)
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(158253),
                    StringTable.Lookup(158322), StringTable.Lookup(158399)));
                return false;
            }
            // Trims the whole dataset, so the column value passed to get_N_USERS and the text
            // shown in the session list are both trimmed.
            TorlevikApi.Api.TrimEndDataSet(sessions);
            int userLimit;
            int extraUserLimit;

            // get_N_USERS fills two separate limits from one stored value, and the check below
            // uses whichever of the two is larger.
            GlobalSettings.MainForm.get_N_USERS(sessions.Tables[1].Rows[0][StringTable.Lookup(89269)].ToString(), out userLimit, out extraUserLimit);
            int count = 0;
            StringBuilder userList = new StringBuilder();
            // Every row in table 0 counts as one session. Each row adds one formatted line with
            // four values, one of which is the date and time column rendered as a short date, a
            // separator and a short time.
            foreach (DataRow row in sessions.Tables[0].Rows)
            {
                count++;
                userList.AppendLine();
                userList.AppendFormat(StringTable.Lookup(158470), row[StringTable.Lookup(20573)],
                    Convert.ToDateTime(row[StringTable.Lookup(158519)]).ToShortDateString() + StringTable.Lookup(18317) + Convert.ToDateTime(row[StringTable.Lookup(158519)]).ToShortTimeString(),
                    row[StringTable.Lookup(152796)], row[StringTable.Lookup(158532)]);
            }
            // The test uses >= so that reaching the limit already blocks. With limits of 5 and 8,
            // eight sessions are refused and seven are allowed.
            if (count >= TorlevikApi.Api.Max(userLimit, extraUserLimit))
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(158547), StringTable.Lookup(158602),
                                                        StringTable.Lookup(158659)) + TorlevikApi.Api.Max(userLimit, extraUserLimit) + StringTable.Lookup(76612) + TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(158724),
                        StringTable.Lookup(158757), StringTable.Lookup(158780)) + userList);

                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies one login's setup to every database the operator ticks. First the operator picks
        /// a user and items through SelectUser and confirms with userName in the prompt. Then a
        /// file value is looked up for newLogin in the selected login's database, and a script
        /// using that value is run once per ticked row. oldLogin only appears in the error message
        /// shown when no file value is found.
        /// </summary>
        internal static void RenameUserLogin(string userName, string oldLogin, string newLogin)
        {
            UserSelection selection = SelectUser();
            // A cancelled or incomplete selection ends the method before any prompt or connection.
            if (selection.IsConfirmed == false)
                return;
            if (!TorlevikUi.Dialogs.AnswerYesNo(
                string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(158805),
                        StringTable.Lookup(158848), StringTable.Lookup(1307)), userName)
                , "", GlobalSettings.PrimaryText))
            {
                return;
            }
            string databaseName;

            // An empty database name means the selected login could not be mapped to a database,
            // so the method stops before opening any connection.
            databaseName = Localizer.GetDatabaseName(selection.Login);
            if (databaseName == "")
            {
                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(158903),
                    StringTable.Lookup(158976), StringTable.Lookup(769)));
                return;
            }
            // Because | binds tighter than ||, Footer and ExportFolder are both tested whenever
            // MaxItems is at least 720. A null ExportFolder therefore returns here, before the
            // Substring call below can use it.
            if (GlobalSettings.MaxItems < 720 || GlobalSettings.Footer == "" | GlobalSettings.ExportFolder == null)
                return;
            // In the non-initialized mode, a file named by ExportFolder minus its last three
            // characters must exist. For example, a 12-character ExportFolder is checked as its
            // first 9 characters.
            if (!GlobalSettings.IsInitialized)
                if (File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3)) == false)
                    return;
            TorlevikApi.TorlevikSqlConnection connection;

            // The connection is built from the directory part of ExportFolder, not from the full
            // value.
            connection = new TorlevikApi.TorlevikSqlConnection(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder), true);
            if (connection.Connection == null)
                return;
            string query;
            DataSet result;
            string sourceFile;
            bool success;

            query = StringTable.Lookup(159061) + databaseName + StringTable.Lookup(159076) + newLogin +
                StringTable.Lookup(159115);

            // Every exit after this point closes the connection explicitly, because this
            // connection object is not wrapped in a using block.
            result = TorlevikApi.Api.Zselect(connection, query);
            if (result == null)
            {
                connection.Connection.Close();
                return;
            }
            if (result.Tables[0].Rows[0][StringTable.Lookup(19311)] == null)
            {
                TorlevikUi.Dialogs.Stop(string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(159134), StringTable.Lookup(159165), StringTable.Lookup(1413))
                    , oldLogin));
                connection.Connection.Close();
                return;
            }
            // The file value is spliced into each target's script twice, each time with entry
            // 159447 removed from it.
            sourceFile = result.Tables[0].Rows[0][StringTable.Lookup(19311)].ToString();
            success = true;
            // Only rows whose flag column (entry 159204) is true are processed. Unticked rows are
            // skipped without any message.
            foreach (DataRow row in selection.Users.Rows)
            {
                if (Convert.ToBoolean(row[StringTable.Lookup(159204)]))
                {
                    string targetDatabase;

                    // Which column holds the database location depends on IsInitialized. The same
                    // choice between entries 91664 and 91833 is made in UpgradeDatabase,
                    // UpdateUserPermissions and SelectDatabase.
                    targetDatabase = Localizer.GetDatabaseName(row[GlobalSettings.IsInitialized ? StringTable.Lookup(91664) : StringTable.Lookup(91833)].ToString());
                    // A target whose name cannot be resolved only shows a message and moves on to
                    // the next row. It does not clear success.
                    if (targetDatabase == "")
                        TorlevikUi.Dialogs.Stop(string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(159211),
                                StringTable.Lookup(159288), StringTable.Lookup(1123))
                            , row[StringTable.Lookup(152796)].ToString()));
                    else
                    {
                        // The target database name and newLogin appear twice, the cleaned file
                        // value appears twice, and the source database name closes the script. All
                        // values are concatenated directly into the SQL text.
                        query = StringTable.Lookup(159375) + targetDatabase + StringTable.Lookup(159400) + newLogin +
                            StringTable.Lookup(159411) + targetDatabase + StringTable.Lookup(159400) + newLogin +
                            StringTable.Lookup(159442) + sourceFile.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159456) + sourceFile.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159475) +
                            databaseName + StringTable.Lookup(159400) + newLogin;

                        // Each target gets its own transaction on the shared connection. A failure
                        // rolls back only that target, and targets already committed stay
                        // committed.
                        using (SqlCommand command = new SqlCommand(query, connection.Connection, connection.Connection.BeginTransaction()))
                        {
                            try
                            {
                                command.ExecuteNonQuery();
                                command.Transaction.Commit();
                            }
                            catch (SqlException ex)
                            {
                                // The rollback runs before the error dialog so the connection has
                                // no open transaction when the next target starts.
                                command.Transaction.Rollback();
                                TorlevikApi.Api.Zstoperror(StringTable.Lookup(159488) + row[StringTable.Lookup(152796)].ToString() + StringTable.Lookup(19835), command, ex);
                                success = false;
                            }
                            catch (Exception ex)
                            {
                                TorlevikUi.Dialogs.Stop(StringTable.Lookup(159488) + row[StringTable.Lookup(152796)].ToString() +
                                   StringTable.Lookup(159507) + ex.Message);
                                success = false;
                            }
                        }
                    }
                }
            }
            // The final message, Iif_langue entry 14, appears only when no target failed. Targets
            // that were skipped for an unresolved name do not count as failures.
            connection.Connection.Close();
            if (success)
                TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 14));
        }
        /// <summary>
        /// Asks twice for a masked password of at most 20 characters. An empty answer at either
        /// prompt cancels with false, and a mismatch shows a Stop dialog. The password is encrypted
        /// with CryptStr and sent as a Char parameter to the update command run on the Theme
        /// connection. The method returns true only when SqlExec reports success, which is also the
        /// only case that shows the confirmation.
        /// </summary>
        internal static bool ChangeAdminPassword(StarterMainForm mainForm)
        {
            string path, password;

            path = TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder);
            password = TorlevikUi.Dialogs.AskString(
                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(90911),
                StringTable.Lookup(90932), StringTable.Lookup(4472))
                , "", GlobalSettings.PrimaryText, "", false, 20, false, '●');
            if (password == "")
                return false;
            string confirmation = TorlevikUi.Dialogs.AskString(
                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(159516),
                StringTable.Lookup(159555), StringTable.Lookup(4536)), "", GlobalSettings.PrimaryText, "", false, 20, false, '●');
            if (confirmation == "")
                return false;
            // The two entries are compared exactly, so a difference in case or spacing counts as a
            // mismatch.
            if (password != confirmation)
            {
                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(159598), StringTable.Lookup(159645), StringTable.Lookup(4642)));
                return false;
            }
            using (SqlCommand sqlCommand = new SqlCommand(StringTable.Lookup(159704)))
            {
                // The key is four repetitions of entry 90953. RemoveUser builds the same key, so
                // both methods work with the same encrypted form of a password.
                sqlCommand.Parameters.AddWithValue(StringTable.Lookup(56536), TorlevikApi.Api.CryptStr(password,
                    TorlevikApi.Api.Replicate(StringTable.Lookup(90953), 4))).SqlDbType = SqlDbType.Char;
                if (TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand))
                {
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(159823)
                            , StringTable.Lookup(159882), StringTable.Lookup(4768)));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Asks for a password, encrypts it with the same CryptStr key as ChangeAdminPassword, and
        /// runs one parameterised non-query command on a connection built from the ExportFolder
        /// directory. It returns true only when the command succeeds and reports at least one
        /// affected row. The connection is closed in finally whether or not the command throws.
        /// </summary>
        internal static bool RemoveUser(StarterMainForm mainForm)
        {
            string path = TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder),
                   password = TorlevikUi.Dialogs.AskString(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(90911),
                           StringTable.Lookup(90932), StringTable.Lookup(4472)), "", GlobalSettings.PrimaryText, "", false, 20, false, '●');

            // An empty answer cancels before any connection is opened.
            if (password == "")
                return false;
            TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(path, true);
            if (torlevikSqlConnection.Connection == null)
                return false;

            using (SqlCommand sqlCommand = new SqlCommand(StringTable.Lookup(159937), torlevikSqlConnection.Connection))
            {
                sqlCommand.Parameters.AddWithValue(StringTable.Lookup(56536), TorlevikApi.Api.CryptStr(password,
                    TorlevikApi.Api.Replicate(StringTable.Lookup(90953), 4))).SqlDbType = SqlDbType.Char;
                bool success = true;
                int rowsAffected = 0;
                try
                {
                    rowsAffected = sqlCommand.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    TorlevikApi.Api.Zstoperror("", sqlCommand, ex);
                    success = false;
                }
                finally
                {
                    torlevikSqlConnection.Connection.Close();
                }
                // rowsAffected is still 0 after an exception, so the success test keeps the
                // 'nothing affected' message from following an error that was already reported.
                if (success == true && rowsAffected == 0)
                {
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(160064)
                        , StringTable.Lookup(160107), StringTable.Lookup(160160)));
                    success = false;
                }

                if (success == true)
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(160209)
                        , StringTable.Lookup(160264), StringTable.Lookup(160311)));
                return success;
            }
        }
        /// <summary>
        /// Lets the operator replace the reference dossier code. The method reads the current code,
        /// asks for a new one, and finds the matching database row. It then checks that the files
        /// for that database exist in the form the current mode expects, writes the code with a
        /// Char(10) parameter, and stores it in GlobalSettings. Any failed lookup or check shows a
        /// message and returns, and the using block then disposes the connection.
        /// </summary>
        internal static void UpdateDatabaseLocation()
        {
            string path = TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder);
            using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(path, true))
            {
                if (torlevikSqlConnection.Connection == null)
                    return;
                string query = StringTable.Lookup(160372);
                DataSet dataSet = TorlevikApi.Api.Zselect(torlevikSqlConnection, query);
                if (dataSet == null)
                    return;
                // The current code is padded to 10 characters, the same width as the dialog's
                // limit, the Char(10) parameter and the value stored in GlobalSettings.
                string currentCode = dataSet.Tables[0].Rows[0][StringTable.Lookup(18759)].ToString().PadRight(10);
                string newCode = TorlevikUi.Dialogs.AskString(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(160716),
                    StringTable.Lookup(160751), StringTable.Lookup(4896)), "", GlobalSettings.PrimaryText, currentCode, true, 10, false);
                // A blank answer, even one made only of spaces, cancels with no message.
                if (newCode.Trim() == "")
                    return;
                bool confirmed = false;
                // There are three cases. When no code is set yet, the change needs no
                // confirmation. When the new code differs, two yes/no prompts must both be
                // accepted, and the second is skipped once the first is declined. When the codes
                // are equal, confirmed stays false and the 'not changed' message below is shown.
                if (currentCode.Trim() == "")
                {
                    confirmed = true;
                }
                else if (currentCode != newCode)
                {
                    confirmed = TorlevikUi.Dialogs.AnswerYesNo(
                        string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(160788), StringTable.Lookup(160897),
                        StringTable.Lookup(4986)), newCode.Trim(),
                        currentCode.Trim()), "", GlobalSettings.PrimaryText) && TorlevikUi.Dialogs.AnswerYesNo(
                        Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161002), StringTable.Lookup(161085),
                        StringTable.Lookup(5241)), "", GlobalSettings.PrimaryText);
                }
                if (confirmed)
                {
                    // The database lookup for the new code uses a query whose column and extra
                    // clause depend on IsInitialized. newCode is passed as a Char parameter rather
                    // than spliced into the text.
                    dataSet = TorlevikApi.Api.Zselect(torlevikSqlConnection, StringTable.Lookup(161204) +
                        (GlobalSettings.IsInitialized ? StringTable.Lookup(161276) : StringTable.Lookup(161231)) +
                        StringTable.Lookup(161309) + (GlobalSettings.IsInitialized ? StringTable.Lookup(161386) : ""),
                        new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(90176), newCode, SqlDbType.Char));
                    if (dataSet == null)
                        return;
                    // No row means no database is registered under the new code, so nothing is
                    // written.
                    if (dataSet.Tables[0].Rows.Count == 0)
                    {
                        TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(161439),
                            StringTable.Lookup(161488), StringTable.Lookup(161547)));
                        return;
                    }
                    // In the non-initialized mode, four checks must pass in order. The database
                    // path must exist, an index file in the same directory must exist, that file
                    // must contain marker entry 27918, and the data folder read from the
                    // database's parameters must hold file entry 19335.
                    if (!GlobalSettings.IsInitialized)
                    {
                        string databasePath = dataSet.Tables[0].Rows[0][StringTable.Lookup(91833)].ToString().Trim();
                        if (!File.Exists(databasePath))
                        {
                            TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(161604),
                                StringTable.Lookup(161629), StringTable.Lookup(161656)) + StringTable.Lookup(84277) +
                                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161687), StringTable.Lookup(161732),
                                StringTable.Lookup(5485)));
                            return;
                        }
                        // The index file name is joined onto the directory of databasePath, with
                        // AddBS applied between them.
                        string indexFile = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(databasePath)) + StringTable.Lookup(161785);
                        if (!File.Exists(indexFile))
                        {
                            TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(161604),
                                StringTable.Lookup(161629), StringTable.Lookup(161656)) + StringTable.Lookup(84277) +
                                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161810), StringTable.Lookup(161859),
                                StringTable.Lookup(5675)));
                            return;
                        }
                        // The file is read into a string with the encoding or mode named by entry
                        // 161916, and the marker check then runs on that string.
                        string content = TorlevikApi.Api.MemFileReadString(indexFile, StringTable.Lookup(161916));
                        if (!content.Contains(StringTable.Lookup(27918)))
                        {
                            TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(161604),
                                StringTable.Lookup(161629), StringTable.Lookup(161656)) + StringTable.Lookup(84277) +
                                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161935), StringTable.Lookup(161980),
                                StringTable.Lookup(5785)));
                            return;
                        }
                        // ParamsReadValue takes the folder from a setting stored for databasePath,
                        // so the last check looks in a location that can differ from the
                        // database's own directory.
                        string dataFolder = TorlevikApi.Api.ParamsReadValue(databasePath, StringTable.Lookup(19318));
                        if (!File.Exists(TorlevikApi.Api.AddBS(dataFolder) + StringTable.Lookup(19335)))
                        {
                            TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(162031), StringTable.Lookup(162118),
                                StringTable.Lookup(5889)));
                            return;
                        }
                    }
                    else
                    {
                        // In the initialized mode, the path plus suffix entry 19365 must exist.
                        // That database is then queried directly, and its first row must contain
                        // the same marker entry 27918 that the other mode looks for in the index
                        // file.
                        string databasePath = dataSet.Tables[0].Rows[0][StringTable.Lookup(91664)].ToString().Trim();
                        if (!File.Exists(databasePath + StringTable.Lookup(19365)))
                        {
                            TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(161604),
                                StringTable.Lookup(161629), StringTable.Lookup(161656)) + StringTable.Lookup(84277) + databasePath +
                                StringTable.Lookup(19365) +
                                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(162215), StringTable.Lookup(162240),
                                StringTable.Lookup(162273)));
                            return;
                        }
                        // This Zselect overload is given the database path instead of a connection
                        // or theme.
                        dataSet = TorlevikApi.Api.Zselect(databasePath, StringTable.Lookup(162300));
                        if (dataSet == null)
                            return;
                        // An empty result shows a plain message and stops before anything is
                        // written.
                        if (dataSet.Tables[0].Rows.Count == 0)
                        {
                            TorlevikUi.Dialogs.Stop(StringTable.Lookup(96647));
                            return;
                        }
                        if (!dataSet.Tables[0].Rows[0][StringTable.Lookup(89269)].ToString().Contains(StringTable.Lookup(27918)))
                        {
                            TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(161604),
                                StringTable.Lookup(161629), StringTable.Lookup(161656)) + StringTable.Lookup(84277) +
                                Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161935), StringTable.Lookup(161980),
                                StringTable.Lookup(5785)));
                            return;
                        }
                    }
                    // The update runs on the open connection without a transaction. A SqlException
                    // is passed to Zstoperror, and execution then continues to the lines below.
                    using (SqlCommand sqlCommand = new SqlCommand(StringTable.Lookup(162373), torlevikSqlConnection.Connection))
                    {
                        sqlCommand.Parameters.Add(StringTable.Lookup(162571), SqlDbType.Char, 10);
                        sqlCommand.Parameters[0].Value = newCode;
                        try
                        {
                            sqlCommand.ExecuteNonQuery();
                        }
                        catch (SqlException ex)
                        {
                            TorlevikApi.Api.Zstoperror("", sqlCommand, ex);
                        }
                    }
                    // The global copy is padded to 10 characters to match how the current code is
                    // read at the top of this method.
                    GlobalSettings.ReferenceDossierCode = newCode.PadRight(10);
                    TorlevikUi.Dialogs.Stop(string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(162584),
                        StringTable.Lookup(162685), StringTable.Lookup(6146)), newCode.Trim()));
                }
                else
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(162762), StringTable.Lookup(162815),
                        StringTable.Lookup(6373)));
                // This explicit Close only runs on paths that reach the end of the method. Early
                // returns rely on the using block to dispose the connection.
                torlevikSqlConnection.Connection.Close();
            }
        }
        /// <summary>
        /// The form is shown only when it reports IsLoaded. In either case the using block disposes
        /// it.
        /// </summary>
        internal static void ShowMaintenanceForm(bool isConnected)
        {
            using (EditGridForm form = new EditGridForm(isConnected))
            {
                if (form.IsLoaded)
                    form.ShowDialog();
            }
        }
        /// <summary>
        /// Upgrades the user's database after a chain of checks. The checks cover global settings,
        /// an enabling flag, the user's row and count, and a role match between the required role
        /// and GlobalSettings.Footer. The method then collects the current file names, builds one
        /// script and runs it in a transaction. If the first attempt fails with a SqlException,
        /// RunMaintenanceScripts runs and the script is tried once more. It returns true only if no
        /// attempt ended in a reported SQL failure.
        /// </summary>
        internal static bool UpgradeDatabase()
        {
            // This is the same guard used in UpdateUserPermissions and RenameUserLogin, with the
            // addition that LogPath must not be empty, since LogPath is the parameter of the user
            // query below.
            if (GlobalSettings.LogPath == "" || GlobalSettings.MaxItems < 720 || (GlobalSettings.Footer == "" || GlobalSettings.ExportFolder == null))
                return false;
            // The || short-circuit only evaluates the Substring check when not initialized, and
            // ExportFolder is already known to be non-null here.
            if (!GlobalSettings.IsInitialized && !File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3)))
                return false;
            using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.Theme, true))
            {
                if (torlevikSqlConnection.Connection == null)
                    return false;
                string query = StringTable.Lookup(162876);
                DataSet settings = TorlevikApi.Api.Zselect(torlevikSqlConnection, query);
                // Each condition guards the next: the first row is read only when the dataset
                // exists and has rows. A false flag in column 19311 turns the whole upgrade off.
                if (settings == null || settings.Tables[0].Rows.Count == 0 || !Convert.ToBoolean(settings.Tables[0].Rows[0][StringTable.Lookup(19311)]))
                {
                    torlevikSqlConnection.Connection.Close();
                    return false;
                }
                // hasExtension decides whether the file query result and the script include a
                // second file part, here and at every ternary below.
                bool hasExtension = Convert.ToBoolean(settings.Tables[0].Rows[0][StringTable.Lookup(98031)]);
                string userQuery = StringTable.Lookup(163522) + (GlobalSettings.IsInitialized ? StringTable.Lookup(161276) : "") + StringTable.Lookup(163549);
                DataSet dataSet = TorlevikApi.Api.Zselect(torlevikSqlConnection, userQuery, new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(163751), GlobalSettings.LogPath, SqlDbType.Char));
                // This requires at least one row in each of the two result tables and a true value
                // in the row's column 163758. Otherwise the connection is closed and false
                // returned with no message.
                if (dataSet == null || dataSet.Tables[0].Rows.Count == 0 || (dataSet.Tables[1].Rows.Count == 0 || !Convert.ToBoolean(dataSet.Tables[0].Rows[0][StringTable.Lookup(163758)])))
                {
                    torlevikSqlConnection.Connection.Close();
                    return false;
                }
                // A count of zero in table 1 is reported to the operator, unlike the silent
                // returns above.
                if (Convert.ToInt32(dataSet.Tables[1].Rows[0][StringTable.Lookup(163777)]) == 0)
                {
                    torlevikSqlConnection.Connection.Close();
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(163786)
                        , StringTable.Lookup(163861), StringTable.Lookup(6489)));
                    return false;
                }
                string requiredRole = dataSet.Tables[0].Rows[0][StringTable.Lookup(163974)].ToString();

                bool allowed = true;

                // Role rules, traced: required 163987 accepts Footer 163987 or 85124, and required
                // 163994 accepts 163994 or 85113. Required 85131, 85124 or 85113 each accept only
                // the same value. Any other required value passes. For example, required 163987
                // with Footer 85124 passes, while required 85124 with Footer 163987 is refused.
                if (requiredRole == StringTable.Lookup(163987) &&
                    (GlobalSettings.Footer != StringTable.Lookup(163987) &&
                    GlobalSettings.Footer != StringTable.Lookup(85124)))
                    allowed = false;

                if (requiredRole == StringTable.Lookup(163994) &&
                    (GlobalSettings.Footer != StringTable.Lookup(163994) &&
                    GlobalSettings.Footer != StringTable.Lookup(85113)))
                    allowed = false;

                if (requiredRole == StringTable.Lookup(85131) &&
                    GlobalSettings.Footer != StringTable.Lookup(85131))
                    allowed = false;

                if (requiredRole == StringTable.Lookup(85124) &&
                    GlobalSettings.Footer != StringTable.Lookup(85124))
                    allowed = false;
                else if (requiredRole == StringTable.Lookup(85113) &&
                         GlobalSettings.Footer != StringTable.Lookup(85113))
                    allowed = false;

                // The refusal message shows both the required role and the current Footer so the
                // mismatch is visible.
                if (!allowed)
                {
                    torlevikSqlConnection.Connection.Close();
                    TorlevikUi.Dialogs.Stop(
                        Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(164005),
                        StringTable.Lookup(164100), StringTable.Lookup(6693)) + StringTable.Lookup(19838)
                            + requiredRole + StringTable.Lookup(36613) + GlobalSettings.Footer);
                    return false;
                }
                // This overload of GetDatabaseName also receives IsInitialized along with the
                // location column value.
                string databaseName = Localizer.GetDatabaseName(dataSet.Tables[0].Rows[0][GlobalSettings.IsInitialized ? StringTable.Lookup(91664) : StringTable.Lookup(91833)].ToString(),
                    GlobalSettings.IsInitialized);

                if (databaseName == "")
                {
                    torlevikSqlConnection.Connection.Close();
                    TorlevikUi.Dialogs.Stop(StringTable.Lookup(164230));
                    return false;
                }
                // databaseName is concatenated into the SQL text many times, so any change to how
                // the name is produced affects every part of this query.
                string fileQuery = StringTable.Lookup(164321) + databaseName + StringTable.Lookup(164597) + databaseName +
                           StringTable.Lookup(164650) + databaseName + StringTable.Lookup(164723) + databaseName +
                           StringTable.Lookup(164782) + databaseName + StringTable.Lookup(164821) + databaseName +
                           StringTable.Lookup(164876) + databaseName + StringTable.Lookup(164947) + databaseName +
                           StringTable.Lookup(165014) + databaseName + StringTable.Lookup(165117) + databaseName +
                           StringTable.Lookup(164597) + databaseName + StringTable.Lookup(164650) + databaseName +
                           StringTable.Lookup(164723) + databaseName + StringTable.Lookup(164782) + databaseName +
                           StringTable.Lookup(164821) + databaseName + StringTable.Lookup(165349) + databaseName +
                           StringTable.Lookup(165430) + databaseName + StringTable.Lookup(165495) + databaseName +
                           StringTable.Lookup(165014) + databaseName + StringTable.Lookup(165576);

                dataSet = TorlevikApi.Api.Zselect(torlevikSqlConnection, fileQuery);
                if (dataSet == null || dataSet.Tables[0].Rows.Count == 0 || dataSet.Tables[0].Rows[0][StringTable.Lookup(19311)] == null)
                {
                    torlevikSqlConnection.Connection.Close();
                    return false;
                }
                string sourceFile = dataSet.Tables[0].Rows[0][StringTable.Lookup(19311)].ToString();
                // extensionFile stays null when hasExtension is false. Every later use of it sits
                // inside a hasExtension ternary, so it is never dereferenced in that case.
                string extensionFile = null;
                if (hasExtension)
                    extensionFile = dataSet.Tables[0].Rows[0][StringTable.Lookup(98031)].ToString();
                // The script is assembled in a fixed order: optional extension parts,
                // database-name sections, the main file part with entry 159447 removed from the
                // file name and Header appended, then the optional extension-file part, then
                // closing sections. Reordering fragments changes the SQL batch that is sent.
                string script = (hasExtension ? StringTable.Lookup(165689) : "") + StringTable.Lookup(165939) +
                    (hasExtension ? StringTable.Lookup(166251) : "") +
                               StringTable.Lookup(166585) + databaseName + StringTable.Lookup(166642) + databaseName +
                               StringTable.Lookup(166778) + databaseName + StringTable.Lookup(167034) + databaseName +
                               StringTable.Lookup(167244) + (hasExtension ? StringTable.Lookup(159375) + databaseName +
                               StringTable.Lookup(167271) : "") + StringTable.Lookup(167352) + databaseName + StringTable.Lookup(167377) +
                               sourceFile.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159456) +
                               sourceFile.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159475) + GlobalSettings.Header +
                               StringTable.Lookup(167402) + (hasExtension ? StringTable.Lookup(167352) + databaseName +
                               StringTable.Lookup(167447) + extensionFile.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159456) +
                               extensionFile.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159475) + GlobalSettings.Header +
                               StringTable.Lookup(167482) : "") + StringTable.Lookup(105071) + databaseName + StringTable.Lookup(167581) +
                               databaseName + StringTable.Lookup(167656);

                using (SqlCommand sqlCommand = new SqlCommand(script, torlevikSqlConnection.Connection))
                {
                    bool success = true;
                    // The script gets at most two attempts. A commit breaks out with success true.
                    // A SqlException on attempt 1 rolls back, runs RunMaintenanceScripts, and
                    // retries. A SqlException on attempt 2 is reported and sets success false. A
                    // non-SQL exception only shows a message, leaves success unchanged, and lets
                    // the loop go on to the next attempt.
                    for (int attempt = 1; attempt <= 2; ++attempt)
                    {
                        using (SqlTransaction sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                        {
                            try
                            {
                                // The same command is reused on every attempt, so it is bound to
                                // each new transaction here and unbound at the end of the
                                // iteration.
                                sqlCommand.Transaction = sqlTransaction;
                                sqlCommand.ExecuteNonQuery();
                                sqlTransaction.Commit();
                                break;
                            }
                            catch (SqlException ex)
                            {
                                sqlTransaction.Rollback();
                                if (attempt == 1)
                                {
                                    // RunMaintenanceScripts runs through SqlExec on the Theme
                                    // connection, separately from this connection. It runs after
                                    // the rollback, so no transaction is open while it works.
                                    RunMaintenanceScripts();
                                    continue;
                                }
                                TorlevikApi.Api.Zstoperror("", sqlCommand, ex);
                                success = false;
                            }
                            catch (Exception ex)
                            {
                                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(167777),
                                    StringTable.Lookup(167882), StringTable.Lookup(6923)) + StringTable.Lookup(19838) +
                                    ex.Message);
                            }
                            // Clearing the transaction before the using block disposes it means
                            // the next attempt starts from an unbound command.
                            sqlCommand.Transaction = null;
                        }
                    }
                    // Reached after a break or after both attempts. The connection is closed
                    // before the result is returned.
                    torlevikSqlConnection.Connection.Close();
                    return success;
                }
            }
        }
        /// <summary>
        /// Regenerates permission objects for the user's database. It applies the same setting,
        /// user and count checks as UpgradeDatabase, without the role check. It then builds one
        /// script covering two named parts, plus six fixed blocks when IsInitialized (three
        /// otherwise), and runs it in a single transaction. It returns false on any failed check or
        /// on a SQL error.
        /// </summary>
        internal static bool UpdateUserPermissions()
        {
            if (GlobalSettings.LogPath == "" || GlobalSettings.MaxItems < 720 || (GlobalSettings.Footer == "" || GlobalSettings.ExportFolder == null))
                return false;
            if (!GlobalSettings.IsInitialized && !File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3)))
                return false;
            using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.Theme, true))
            {
                if (torlevikSqlConnection.Connection == null)
                    return false;
                string query = StringTable.Lookup(168018);
                DataSet settings = TorlevikApi.Api.Zselect(torlevikSqlConnection, query);
                if (settings == null || settings.Tables[0].Rows.Count == 0 || !Convert.ToBoolean(settings.Tables[0].Rows[0][StringTable.Lookup(19311)]))
                {
                    torlevikSqlConnection.Connection.Close();
                    return false;
                }
                string userQuery = StringTable.Lookup(161204) + (GlobalSettings.IsInitialized ? StringTable.Lookup(161276) : "") + StringTable.Lookup(168532);
                DataSet dataSet = TorlevikApi.Api.Zselect(torlevikSqlConnection, userQuery, new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(163751), GlobalSettings.LogPath, SqlDbType.Char));
                // Column 168722 plays the same gate role here that 163758 plays in
                // UpgradeDatabase, with the same silent false when it is not true.
                if (dataSet == null || dataSet.Tables[0].Rows.Count == 0 || (dataSet.Tables[1].Rows.Count == 0 || !Convert.ToBoolean(dataSet.Tables[0].Rows[0][StringTable.Lookup(168722)])))
                {
                    torlevikSqlConnection.Connection.Close();
                    return false;
                }
                if (Convert.ToInt32(dataSet.Tables[1].Rows[0][StringTable.Lookup(163777)]) == 0)
                {
                    torlevikSqlConnection.Connection.Close();
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(168737)
                        , StringTable.Lookup(168820), StringTable.Lookup(7178)));
                    return false;
                }
                string databaseName = Localizer.GetDatabaseName(dataSet.Tables[0].Rows[0][GlobalSettings.IsInitialized ? StringTable.Lookup(91664) : StringTable.Lookup(91833)].ToString(),
                    GlobalSettings.IsInitialized);
                if (databaseName == "")
                {
                    torlevikSqlConnection.Connection.Close();
                    TorlevikUi.Dialogs.Stop(StringTable.Lookup(168927));
                    return false;
                }
                bool success = true;
                // names, suffixes and files are parallel arrays: position 0 describes the first
                // part and position 1 the second. files is filled from the per-part queries inside
                // the loop.
                string[] names = new string[2]
                {
                    StringTable.Lookup(169028),
                    StringTable.Lookup(169043)
                };
                string[] suffixes = new string[2]
                {
                    StringTable.Lookup(169060),
                    StringTable.Lookup(169081)
                };
                string[] files = new string[2]
                {
                    "",
                    ""
                };
                StringBuilder stringBuilder = new StringBuilder(StringTable.Lookup(169102));
                // index starts at -1 and is increased at the top of each pass, so it is 0 and then
                // 1 alongside the foreach over names.
                int index = -1;
                foreach (string name in names)
                {
                    ++index;
                    string fileQuery = StringTable.Lookup(169242) + databaseName + StringTable.Lookup(164597) + databaseName +
                       StringTable.Lookup(164650) + databaseName + StringTable.Lookup(164723) + databaseName +
                       StringTable.Lookup(164782) + databaseName + StringTable.Lookup(164821) + databaseName +
                       StringTable.Lookup(169478) + name + StringTable.Lookup(169523) + databaseName +
                       StringTable.Lookup(165430) + databaseName + StringTable.Lookup(165014) + databaseName +
                       StringTable.Lookup(169540);

                    // If either part's file query fails, the method returns before any part of the
                    // script has been executed.
                    dataSet = TorlevikApi.Api.Zselect(torlevikSqlConnection, fileQuery);
                    if (dataSet == null || dataSet.Tables[0].Rows.Count == 0 || dataSet.Tables[0].Rows[0][StringTable.Lookup(19311)] == null)
                    {
                        torlevikSqlConnection.Connection.Close();
                        return false;
                    }
                    files[index] = dataSet.Tables[0].Rows[0][StringTable.Lookup(19311)].ToString();
                    // Every part starts with the same header sections, which take its name and
                    // suffix.
                    stringBuilder.Append(StringTable.Lookup(169625) + names[index] + StringTable.Lookup(169803)).Append(StringTable.Lookup(166585) + databaseName +
                       StringTable.Lookup(169810) + suffixes[index] + StringTable.Lookup(169885));
                    stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(169929) + suffixes[index] +
                       StringTable.Lookup(170008));
                    stringBuilder.Append(StringTable.Lookup(170027) + databaseName + StringTable.Lookup(169810) + suffixes[index] +
                       StringTable.Lookup(170100));
                    stringBuilder.Append(StringTable.Lookup(170109));
                    stringBuilder.Append(StringTable.Lookup(170170));
                    // Only the first part derives a column list from its file value. The second
                    // part instead appends a single file-based section built from its cleaned file
                    // value.
                    if (index == 0)
                    {
                        stringBuilder.Append(StringTable.Lookup(167352) + databaseName + StringTable.Lookup(170195) + files[0].Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(170224))
                        .Append(StringTable.Lookup(159061) + files[0].Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159475) +
                           GlobalSettings.Header + StringTable.Lookup(170233)).Append(StringTable.Lookup(170266) +
                           databaseName + StringTable.Lookup(170329) + databaseName + StringTable.Lookup(170368) + GlobalSettings.Header +
                           StringTable.Lookup(170401));
                        stringBuilder.Append(StringTable.Lookup(105071) + databaseName + StringTable.Lookup(170444));
                        // The first four characters of files[0] are dropped before splitting. For
                        // example, a 10-character value keeps its last 6, and a value shorter than
                        // 4 characters would make Substring throw. Empty pieces are removed by the
                        // split.
                        files[0] = files[0].Substring(4, files[0].Length - 4);
                        string[] columns = files[0].Split(new string[1]
                        {
                            StringTable.Lookup(170483)
                        }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string column in columns)
                        {
                            // Each piece is upper-cased before being compared with entry 170494,
                            // so the excluded entry matches whatever its case in the data. Every
                            // other piece adds one databaseName-qualified fragment that contains
                            // the piece twice.
                            if (column.ToUpper() != StringTable.Lookup(170494))
                                stringBuilder.Append(databaseName + StringTable.Lookup(170499) + column + StringTable.Lookup(170526) + column +
                                    StringTable.Lookup(170535));
                        }
                        // This drops the final character of everything built so far and puts entry
                        // 19838 in its place. It runs even when no column fragment was appended,
                        // in which case it cuts the last character of the earlier text.
                        stringBuilder = new StringBuilder(stringBuilder.ToString().Substring(0, stringBuilder.Length - 1) + StringTable.Lookup(19838));
                        stringBuilder.Append(StringTable.Lookup(170538) + GlobalSettings.Header + StringTable.Lookup(170549) +
                           databaseName + StringTable.Lookup(170596));
                        stringBuilder.Append(StringTable.Lookup(170651) + databaseName + StringTable.Lookup(170329) +
                           databaseName + StringTable.Lookup(170702));
                    }
                    else
                    {
                        stringBuilder.Append(StringTable.Lookup(170753) + databaseName + StringTable.Lookup(170794));
                        stringBuilder.Append(StringTable.Lookup(170827) + databaseName + StringTable.Lookup(170868) + files[index].Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159456) +
                           files[index].Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159475) + GlobalSettings.Header +
                           StringTable.Lookup(170899));
                    }
                    // Both parts end with the same closing sections, using their own suffix.
                    stringBuilder.Append(StringTable.Lookup(170944) + databaseName + StringTable.Lookup(170975) + suffixes[index] + StringTable.Lookup(84284));
                    stringBuilder.Append(StringTable.Lookup(171076));
                }
                // After the per-part loop, fixed sections follow. Each of the three blocks after
                // that uses the same seven-append pattern, with databaseName in four of the seven
                // appends.
                stringBuilder.Append(StringTable.Lookup(171101));
                stringBuilder.Append(StringTable.Lookup(171158));
                stringBuilder.Append(StringTable.Lookup(171304));
                stringBuilder.Append(StringTable.Lookup(171361));
                stringBuilder.Append(StringTable.Lookup(171507));
                stringBuilder.Append(StringTable.Lookup(171568));
                stringBuilder.Append(StringTable.Lookup(171718) + databaseName + StringTable.Lookup(171767));
                stringBuilder.Append(StringTable.Lookup(170170));
                stringBuilder.Append(StringTable.Lookup(171864) + databaseName + StringTable.Lookup(171937));
                stringBuilder.Append(StringTable.Lookup(172083) + databaseName + StringTable.Lookup(172122));
                stringBuilder.Append(StringTable.Lookup(172239));
                stringBuilder.Append(StringTable.Lookup(172260));
                stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(172275));
                stringBuilder.Append(StringTable.Lookup(171718) + databaseName + StringTable.Lookup(172392));
                stringBuilder.Append(StringTable.Lookup(170170));
                stringBuilder.Append(StringTable.Lookup(171864) + databaseName + StringTable.Lookup(172489));
                stringBuilder.Append(StringTable.Lookup(172083) + databaseName + StringTable.Lookup(172635));
                stringBuilder.Append(StringTable.Lookup(172239));
                stringBuilder.Append(StringTable.Lookup(172260));
                stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(172752));
                stringBuilder.Append(StringTable.Lookup(171718) + databaseName + StringTable.Lookup(172869));
                stringBuilder.Append(StringTable.Lookup(170170));
                stringBuilder.Append(StringTable.Lookup(171864) + databaseName + StringTable.Lookup(172966));
                stringBuilder.Append(StringTable.Lookup(172083) + databaseName + StringTable.Lookup(173116));
                stringBuilder.Append(StringTable.Lookup(172239));
                stringBuilder.Append(StringTable.Lookup(172260));
                stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(173237));
                // Three more blocks with the same seven-append pattern are added only in the
                // initialized mode.
                if (GlobalSettings.IsInitialized)
                {
                    stringBuilder.Append(StringTable.Lookup(171718) + databaseName + StringTable.Lookup(173362));
                    stringBuilder.Append(StringTable.Lookup(170170));
                    stringBuilder.Append(StringTable.Lookup(171864) + databaseName + StringTable.Lookup(173461));
                    stringBuilder.Append(StringTable.Lookup(172083) + databaseName + StringTable.Lookup(173609));
                    stringBuilder.Append(StringTable.Lookup(172239));
                    stringBuilder.Append(StringTable.Lookup(172260));
                    stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(173728));
                    stringBuilder.Append(StringTable.Lookup(171718) + databaseName + StringTable.Lookup(173847));
                    stringBuilder.Append(StringTable.Lookup(170170));
                    stringBuilder.Append(StringTable.Lookup(171864) + databaseName + StringTable.Lookup(173946));
                    stringBuilder.Append(StringTable.Lookup(172083) + databaseName + StringTable.Lookup(174094));
                    stringBuilder.Append(StringTable.Lookup(172239));
                    stringBuilder.Append(StringTable.Lookup(172260));
                    stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(174213));
                    stringBuilder.Append(StringTable.Lookup(171718) + databaseName + StringTable.Lookup(174332));
                    stringBuilder.Append(StringTable.Lookup(170170));
                    stringBuilder.Append(StringTable.Lookup(171864) + databaseName + StringTable.Lookup(174431));
                    stringBuilder.Append(StringTable.Lookup(172083) + databaseName + StringTable.Lookup(174583));
                    stringBuilder.Append(StringTable.Lookup(172239));
                    stringBuilder.Append(StringTable.Lookup(172260));
                    stringBuilder.Append(StringTable.Lookup(169896) + databaseName + StringTable.Lookup(174706));
                }
                // The whole generated script runs as one batch in one transaction, so a
                // SqlException rolls back every part together. A non-SQL exception shows a message
                // and leaves success true.
                using (SqlCommand sqlCommand = new SqlCommand(stringBuilder.ToString(), torlevikSqlConnection.Connection, torlevikSqlConnection.Connection.BeginTransaction()))
                {
                    try
                    {
                        sqlCommand.ExecuteNonQuery();
                        sqlCommand.Transaction.Commit();
                    }
                    catch (SqlException ex)
                    {
                        sqlCommand.Transaction.Rollback();
                        TorlevikApi.Api.Zstoperror("", sqlCommand, ex);
                        success = false;
                    }
                    catch (Exception ex)
                    {
                        TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(174833),
                            StringTable.Lookup(174948), StringTable.Lookup(7370)) + StringTable.Lookup(19838) + ex.Message);
                    }
                    torlevikSqlConnection.Connection.Close();
                    return success;
                }
            }
        }
        /// <summary>
        /// Runs two dialogs in sequence: a user list, then an item list for the chosen name. It
        /// returns IsConfirmed true only after the second dialog closes with OK. Users is then the
        /// item dialog's first table, which includes the tick column RenameUserLogin reads, and
        /// Login is the chosen code.
        /// </summary>
        internal static UserSelection SelectUser()
        {
            UserSelection selection;

            // All three fields are set first so the struct local is definitely assigned and can be
            // returned from any of the early exits.
            selection.IsConfirmed = false;
            selection.Users = null;
            selection.Login = "";
            // The query text changes with IsInitialized.
            UserListForm userListForm = new UserListForm(StringTable.Lookup(175078) + (GlobalSettings.IsInitialized ? StringTable.Lookup(175151) : "") +
                StringTable.Lookup(175204));
            // A null data table means the list query failed. The dialog is not shown and the
            // unconfirmed selection is returned.
            if (userListForm.data == null)
                return selection;

            userListForm.messagePanel.Text = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(175229), StringTable.Lookup(175288),
                StringTable.Lookup(7612));
            userListForm.ShowDialog();
            // An empty selectedName means the operator closed the list without choosing.
            if (userListForm.selectedName == "")
                return selection;
            ItemSelectionForm itemSelectionForm = new ItemSelectionForm(userListForm.selectedName);
            if (itemSelectionForm.data == null)
                return selection;

            itemSelectionForm.messagePanel.Text = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(175349), StringTable.Lookup(175406),
                StringTable.Lookup(7752));
            itemSelectionForm.ShowDialog();
            // Only DialogResult.OK counts as confirmation. Any other close keeps IsConfirmed
            // false.
            if (itemSelectionForm.DialogResult != DialogResult.OK)
                return selection;
            selection.IsConfirmed = true;
            selection.Users = itemSelectionForm.data.Tables[0];
            selection.Login = itemSelectionForm.selectedCode;
            return selection;
        }
        /// <summary>
        /// Uses the default translated title and otherwise behaves exactly like the overload below.
        /// </summary>
        internal static DatabaseSelection SelectDatabase()
        {
            return SelectDatabase(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(105620), StringTable.Lookup(105699),
                            StringTable.Lookup(16853)));
        }
        /// <summary>
        /// Lets the operator pick a database after checking that the server version's leading
        /// number is at least 9. Path is validated differently per IsInitialized mode, as in
        /// UpdateDatabaseLocation. IsConfirmed, Name and Path are set together only when the chosen
        /// row is found and its file exists. A failed check shows a message and returns the
        /// unconfirmed selection.
        /// </summary>
        internal static DatabaseSelection SelectDatabase(string title)
        {
            DatabaseSelection selection = new DatabaseSelection();
            selection.IsConfirmed = false;
            selection.Path = "";
            selection.Name = "";
            DataSet versionData = TorlevikApi.Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(175473));
            if (versionData == null || versionData.Tables[0].Rows[0][StringTable.Lookup(175574)] == null)
            {
                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(175589),
                    StringTable.Lookup(175656), StringTable.Lookup(17631)));
                return selection;
            }
            string version = versionData.Tables[0].Rows[0][StringTable.Lookup(175574)].ToString();
            int majorVersion;
            // Prepending the delimiter makes StrExtract return the text of version before its
            // first delimiter. For a version shaped like 12d0d5, where d is the delimiter, that
            // gives 12. Text that does not parse becomes 0 and is refused by the check below.
            if (!int.TryParse(TorlevikApi.Api.StrExtract(StringTable.Lookup(19308) + version, StringTable.Lookup(19308), StringTable.Lookup(19308)), out majorVersion))
                majorVersion = 0;
            if (majorVersion < 9)
            {
                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(175589),
                    StringTable.Lookup(175656), StringTable.Lookup(17631)));
                return selection;
            }
            string query = "";

            // The location column and an extra clause depend on IsInitialized, and the query ends
            // with the same closing fragment as SelectUser's.
            query = query + StringTable.Lookup(175739) +
                    (GlobalSettings.IsInitialized ? StringTable.Lookup(91664) : StringTable.Lookup(91833)) +
                    StringTable.Lookup(176231) + (GlobalSettings.IsInitialized ? StringTable.Lookup(161386) : "") +
                    StringTable.Lookup(175204);

            UserListForm listForm =
                new UserListForm(query);
            if (listForm.data == null)
                return selection;

            listForm.messagePanel.Text = title;
            listForm.ShowDialog();
            if (listForm.selectedName == "")
                return selection;

            // Version is copied as soon as a name is chosen, even when a later check returns the
            // selection unconfirmed.
            selection.Version = listForm.selectedVersion;
            DataRow row = null;
            // The loop does not stop at the first match, so if several rows share the chosen name,
            // the last one is used.
            foreach (DataRow dataRow in listForm.data.Tables[0].Rows)
            {
                if (dataRow[StringTable.Lookup(20582)].ToString() == listForm.selectedName)
                    row = dataRow;
            }
            if (row == null)
                return selection;
            // Both branches put the checked path into the message by replacing placeholder entry
            // 176334. The initialized mode checks the path plus suffix 19365 but stores the path
            // without it.
            if (!GlobalSettings.IsInitialized)
            {
                string path = row[StringTable.Lookup(91833)].ToString().Trim();
                if (!File.Exists(path))
                {
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161687), StringTable.Lookup(161732),
                        StringTable.Lookup(5485)).Replace(StringTable.Lookup(176334), path));
                    return selection;
                }
                selection.Path = path;
            }
            else
            {
                string path = row[StringTable.Lookup(91664)].ToString().Trim();
                if (!File.Exists(path + StringTable.Lookup(19365)))
                {
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(161687), StringTable.Lookup(161732),
                        StringTable.Lookup(5485)).Replace(StringTable.Lookup(176334), path + StringTable.Lookup(19365)));
                    return selection;
                }
                selection.Path = path;
            }

            selection.IsConfirmed = true;
            // Name comes from the same column that was matched against selectedName.
            selection.Name = row[StringTable.Lookup(20582)].ToString();
            return selection;
        }
        /// <summary>
        /// Sends a fixed sequence of 26 commands to the Theme connection through one reused
        /// SqlCommand. Entries 179105, 179647 and 180189 run a second time, in the same order,
        /// after 184559. SqlExec's results are not checked, so the sequence goes on whatever each
        /// call reports.
        /// </summary>
        internal static void RunMaintenanceScripts()
        {
            using (SqlCommand sqlCommand = new SqlCommand())
            {
                sqlCommand.CommandText = StringTable.Lookup(176355);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(176905);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(177455);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(178005);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(178555);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(179105);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(179647);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(180189);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(180739);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(181285);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(181827);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(182369);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(182911);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(183453);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(184003);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(184559);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(179105);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(179647);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(180189);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(185119);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(185661);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(186203);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(186745);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(187301);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(187863);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
                sqlCommand.CommandText = StringTable.Lookup(188595);
                TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand);
            }
        }
        /// <summary>
        /// Rebuilds the recent-file entries in themeGallery. All existing RecentFileMenuItem
        /// entries are removed first. Then up to five stored entries are added, each enabled or
        /// disabled to match ToolButtonA.
        /// </summary>
        internal static void RebuildRecentMenu(StarterMainForm mainForm)
        {
            // The loop walks backwards so that removing an item does not shift the indexes still
            // to be visited.
            for (int index = mainForm.themeGallery.SubItems.Count - 1; index >= 0; --index)
            {
                DevComponents.DotNetBar.BaseItem baseItem = mainForm.themeGallery.SubItems[index];
                if (baseItem is RecentFileMenuItem)
                    mainForm.themeGallery.SubItems.Remove(baseItem);
            }
            // With no ExportFolder the gallery is left without recent entries, because the removal
            // above has already run.
            if (GlobalSettings.ExportFolder == null)
                return;
            for (int index = 0; index < 5; ++index)
            {
                // The setting keys are entry 189133 followed by 0 to 4.
                string recentFile = Localizer.GetSetting(StringTable.Lookup(189133) + index.ToString().Trim());
                // Values of 10 characters or fewer, including empty ones, are skipped. A value of
                // 11 characters is added.
                if (recentFile.Length > 10)
                    mainForm.themeGallery.SubItems.Add(new RecentFileMenuItem(mainForm, recentFile)
                    {
                        Enabled = mainForm.ToolButtonA.Enabled
                    });
            }
        }
        /// <summary>
        /// Changes only the recent-file items, so other gallery entries keep their own enabled
        /// state. Nothing is added or removed while enumerating.
        /// </summary>
        internal static void SetRecentMenuEnabled(StarterMainForm mainForm, bool enabled)
        {
            foreach (DevComponents.DotNetBar.BaseItem baseItem in mainForm.themeGallery.SubItems)
            {
                if (baseItem is RecentFileMenuItem)
                    baseItem.Enabled = enabled;
            }
        }
        /// <summary>
        /// Result of SelectUser. Users and Login are only meaningful when IsConfirmed is true.
        /// </summary>
        internal struct UserSelection
        {
            internal bool IsConfirmed;
            /// <summary>
            /// The item dialog's first table. RenameUserLogin walks its rows, reading the tick
            /// column and the location column.
            /// </summary>
            internal DataTable Users;
            /// <summary>
            /// The code chosen in the item dialog, which RenameUserLogin resolves to the source
            /// database name.
            /// </summary>
            internal string Login;
        }
        /// <summary>
        /// Result of SelectDatabase. Name and Path are set only when IsConfirmed is true.
        /// </summary>
        internal struct DatabaseSelection
        {
            internal bool IsConfirmed;
            internal string Name;
            /// <summary>
            /// Holds the location without the suffix 19365 that the initialized-mode existence
            /// check adds.
            /// </summary>
            internal string Path;
            /// <summary>
            /// Not set at the start, so it keeps the struct's default of null until a name is
            /// chosen in the list dialog.
            /// </summary>
            internal string Version;
        }
    }
}
