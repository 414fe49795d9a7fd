/*
 * Manages the application's registered databases: it checks the admin password and the user limit,
 * imports an archive, clones or moves a database folder together with its SQL Server database
 * under a new schema name, creates a new SQL database from built-in and embedded scripts, and
 * deletes a database's files and SQL database. Most entry points follow one path: gate checks such
 * as CheckUserLimit, dialogs that collect names, queries against the main location
 * GlobalSettings.Theme, folder copy, ProvisionDatabase for the SQL side, a registration insert,
 * then ApplyScripts to rebuild one combined script over every registered database. Problems are
 * mostly shown with Dialogs.Stop followed by an early return; ApplyScripts instead throws
 * ApplicationException when a database name cannot be resolved.
 */
#region Imports

using System;
using System.Data;
using System.Data.SqlClient;
using TorlevikApi;
using System.IO;
using TorlevikIni;
using System.Text;
using System.Windows.Forms;
using TorlevikUi;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using TorlevikTunnel.SqlDialogs;

#endregion

namespace App.Menus
{
    /// <summary>
    /// Static and stateless apart from CryptKey; every method works through GlobalSettings, the Api
    /// helpers and the StringTable lookups, so callers must have those set up before calling in.
    /// </summary>
    internal static class SchemaUpgrader
    {
        /// <summary>
        /// Encryption key given to Api.CryptStr when ProvisionDatabase and CreateNewDatabase derive
        /// the key text that goes into their login statements.
        /// </summary>
        private const string CryptKey = "CRYPT_KEY_PLACEHOLDER";

        #region Methods

        /// <summary>
        /// Returns true without prompting when neither marker file exists in Theme, or when the
        /// stored query returns no rows. Otherwise it prompts for a masked password and compares
        /// its encrypted form with the stored value. False means a query failure, a cancelled or
        /// empty entry, or a mismatch; only the mismatch shows a message.
        /// </summary>
        internal static bool VerifyAdminPassword()
        {
            // The check passes at once only when both files are absent; if either one exists, the
            // stored password is consulted.
            if (!File.Exists(GlobalSettings.Theme + StringTable.Lookup(18320)) & !File.Exists(GlobalSettings.Theme + StringTable.Lookup(90777)))
                return true;


            // A null DataSet is how Zselect reports failure here, so a failed query denies access
            // instead of letting the user in.
            DataSet ds = TorlevikApi.Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(90816));
            if (ds == null)
                return false;
            // No stored row means no password has been set, and access is granted.
            if (ds.Tables[0].Rows.Count == 0)
                return true;

            // Input is masked with '●'; cancelling and entering nothing both give an empty string,
            // which is treated as a refusal below.
            string password = TorlevikUi.Dialogs.AskString(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(90911), StringTable.Lookup(90932), StringTable.Lookup(4472)), "", GlobalSettings.PrimaryText, "", false, 20, false, '●');
            // When the settings are not yet initialized, the content panel is set back to white
            // once the prompt closes.
            if (!GlobalSettings.IsInitialized)
                GlobalSettings.ItemHost.ContentPanel.BackColor = Color.White;
            if (password == "") return false;

            // The typed password is encrypted with the 90953 entry repeated four times as the key,
            // and the result is compared as an exact, case-sensitive string with the stored
            // column; the stored value is never decrypted.
            if (Api.CryptStr(password, Api.Replicate(StringTable.Lookup(90953), 4)) != ds.Tables[0].Rows[0][StringTable.Lookup(18759)].ToString())
            {
                TorlevikUi.Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(90964), StringTable.Lookup(91001), StringTable.Lookup(91048)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the count returned by the 91089 query with the licence limit found in
        /// GlobalSettings.SortOrder. No limit text means no limit. Example: a limit of 5 with a
        /// count of 4 passes, and a count of 5 stops with a message, because the test is
        /// greater-or-equal.
        /// </summary>
        internal static bool CheckUserLimit()
        {
            DataSet ds = TorlevikApi.Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(91089));
            if (ds == null)
                return false;

            // The end delimiter is also appended to SortOrder, so a value at the very end of that
            // text still has a closing delimiter to stop at.
            string licences = Api.StrExtract(GlobalSettings.SortOrder + StringTable.Lookup(19572), StringTable.Lookup(91210), StringTable.Lookup(19572));
            if (licences != "")
            {
                int maxLicences = 1;
                // Int32.TryParse sets maxLicences to 0 when the text is not a number, which
                // overwrites the initial 1; with a limit of 0, any count stops the operation.
                Int32.TryParse(licences, out maxLicences);

                // Only the first row of the first table is read; the query is expected to return
                // exactly one count row.
                if (Convert.ToInt32(ds.Tables[0].Rows[0][StringTable.Lookup(19311)]) >= maxLicences)
                {
                    TorlevikUi.Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(91229), StringTable.Lookup(91304), StringTable.Lookup(91381)) + maxLicences.ToString() + StringTable.Lookup(91456));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens its own connection to Theme and hands it to the overload; nothing happens when no
        /// connection can be made, and the connection is disposed when the block ends.
        /// </summary>
        internal static void ApplyScripts()
        {
            using (TorlevikApi.TorlevikSqlConnection cx = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.Theme, true))
            {
                if (cx.Connection == null)
                    return;

                ApplyScripts(cx.Connection);
            }
        }

        /// <summary>
        /// Reads the registered databases matching GlobalSettings.FilterText and runs one statement
        /// for each of them, building two text fragments on the way. It then runs the combined
        /// header, updates, conditions and footer script in one transaction on the given
        /// connection, which must already be open for BeginTransaction. The per-database statements
        /// run outside that transaction and stay applied even when the combined script is rolled
        /// back.
        /// </summary>
        internal static void ApplyScripts(SqlConnection connection)
        {
            DataSet ds;
            // FilterText is sent as a Char parameter, not concatenated, so its value cannot change
            // the statement text.
            using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(91463)))
            {
                cmd.Parameters.AddWithValue(StringTable.Lookup(91645), GlobalSettings.FilterText).SqlDbType = SqlDbType.Char;
                ds = TorlevikApi.Api.Zselect(connection, cmd);
            }
            if (ds == null)
                return;

            // A 1-based counter passed to both condition formats; the first row uses 1 and the
            // second uses 2, so each database gets its own number in the combined script.
            int index = 1;
            StringBuilder conditions = new StringBuilder();
            StringBuilder updates = new StringBuilder();

            // Each row names a database either by a SQL path or, when that is blank, by a DBF
            // path; GetDatabaseName gets true for the SQL path and false for the DBF path.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                string sqlPath = dr[StringTable.Lookup(91664)].ToString().TrimEnd();
                string databaseName;
                if (sqlPath != "")
                {
                    databaseName = Localizer.GetDatabaseName(sqlPath, true);
                    // An unresolved name throws and stops the loop. Statements already run for
                    // earlier rows stay applied, but the combined script is never started.
                    if (databaseName == "")
                        throw new System.ApplicationException(String.Format(StringTable.Lookup(91695), sqlPath, dr[StringTable.Lookup(20582)]));
                }
                else
                {
                    databaseName = Localizer.GetDatabaseName(dr[StringTable.Lookup(91833)].ToString().TrimEnd(), false);
                    if (databaseName == "")
                        throw new System.ApplicationException(String.Format(StringTable.Lookup(91846), dr[StringTable.Lookup(91833)].ToString().TrimEnd(), dr[StringTable.Lookup(20582)]));
                }

                // Before formatting, every 20381 entry in the template becomes the 67422 entry,
                // then the 19838 entry followed by five copies of 67422 shrinks back to 19838
                // alone; String.Format then fills {0} with the database name. Formatting comes
                // last, so any literal braces in the template must be doubled.
                string sql = String.Format(StringTable.Lookup(91996).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838)), databaseName);
                using (SqlCommand cmd = new SqlCommand(sql, connection))
                {
                    TorlevikApi.Api.SqlExec(cmd);
                }

                // Only the first fragment gets the 67422 prefix; every later one is preceded by
                // the 94096 separator. With three rows the result is prefix, fragment 1,
                // separator, fragment 2, separator, fragment 3.
                if (conditions.Length > 0)
                    conditions.Append(StringTable.Lookup(94096));
                else
                    conditions.Append(StringTable.Lookup(67422));

                // Single quotes in the row's name column go through Api.UnquoteSql before being
                // placed in the condition text with the database name and the counter.
                conditions.AppendFormat(StringTable.Lookup(94115)
                    , TorlevikApi.Api.UnquoteSql(dr[StringTable.Lookup(20582)].ToString()), databaseName, index);
                conditions.AppendFormat(StringTable.Lookup(94249), index);

                index++;
                // Each database's update fragments start on a new line; the second format also
                // gets the name's length, so a name such as SALES gives 5.
                updates.AppendLine();

                updates.AppendFormat(StringTable.Lookup(94379), databaseName);
                updates.AppendFormat(StringTable.Lookup(94535), databaseName, databaseName.Length);
            }

            // With no registered rows, a fallback fragment stands in for the conditions so the
            // combined script still has that section.
            if (conditions.Length == 0) conditions.Append(StringTable.Lookup(94853));

            // The header template gets the same two substitutions as the per-database statement,
            // but no String.Format, so braces in it are left as they are.
            string header = StringTable.Lookup(95021).Replace(StringTable.Lookup(20381)
                , StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838)
                + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
            string footer = StringTable.Lookup(95765);

            // The preliminary statement and the combined script share this transaction; if the
            // combined script fails, the preliminary statement is rolled back with it.
            using (SqlTransaction transaction = connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(95907), connection, transaction))
                {
                    // The preliminary statement runs with IsWeb set to true and its result is not
                    // checked, so its failure alone does not stop the combined script.
                    TorlevikApi.Api.IsWeb = true;
                    TorlevikApi.Api.SqlExec(cmd);
                    TorlevikApi.Api.IsWeb = false;

                    cmd.CommandText = header + StringTable.Lookup(76612) + updates.ToString() + StringTable.Lookup(19838) + conditions.ToString() + StringTable.Lookup(19838) + footer;

                    // Commit only follows a successful combined script; on failure
                    // Api.SafeRollback undoes everything done in the transaction.
                    if (!TorlevikApi.Api.SqlExec(cmd))
                        TorlevikApi.Api.SafeRollback(transaction);
                    else
                        transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Lets the user pick an archive file, reads its base folder, proposes a short unique name,
        /// and registers that folder in Theme with two values read from the archive database. After
        /// a successful insert it renames the chosen file with a timestamp suffix and, when the
        /// file sat directly in Theme, writes a new file in its place.
        /// </summary>
        internal static void ImportDatabaseArchive()
        {
            string newrootPath = Dialogs.GetFile(StringTable.Lookup(95974), StringTable.Lookup(96085), StringTable.Lookup(71336), false, GlobalSettings.PrimaryText, 1000, GlobalSettings.ServerAddress);
            // A blank choice or a file without the expected extension (checked case-insensitively)
            // ends the import with no message.
            if ((newrootPath == "") || (!newrootPath.ToLower().EndsWith(StringTable.Lookup(96120))))
                return;

            IniFile myiniFile = new IniFile(newrootPath);
            // Api.AddBS puts a trailing separator on the folder so later names can be joined to it
            // directly.
            string BaseFolder = Api.AddBS(myiniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(96153)).Trim());

            // The base folder must hold the same 90777 file that VerifyAdminPassword looks for in
            // Theme; otherwise the import stops with a message.
            if (!File.Exists(BaseFolder + StringTable.Lookup(90777)))
            {
                TorlevikUi.Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(96170), StringTable.Lookup(96219), StringTable.Lookup(96264)));
                return;
            }

            string uniqueName = "";
            // A default name is taken from the folder path only when the 96331 marker occurs and
            // the path does not end with it.
            if (BaseFolder.ToUpper().Contains(StringTable.Lookup(96331)))
            {
                if (!BaseFolder.ToUpper().EndsWith(StringTable.Lookup(96331)))
                {
                    // Text is taken from six characters after the start of the marker's last
                    // occurrence, cut to at most 10 characters, and cleared of 18099 entries; the
                    // path is upper-cased first, so the proposed name is upper case.
                    uniqueName = Api.Left(BaseFolder.ToUpper().Substring(BaseFolder.ToUpper().LastIndexOf(StringTable.Lookup(96331)) + 6), 10).Replace(StringTable.Lookup(18099), "");
                }
            }
            if (uniqueName == "")
                uniqueName = StringTable.Lookup(96344);
            // The user can edit the proposed name; three entries are then removed from the answer,
            // and if nothing is left the import is cancelled.
            uniqueName = TorlevikUi.Dialogs.AskString(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84770), StringTable.Lookup(84833), StringTable.Lookup(84898)), uniqueName, true, 10).Trim();
            uniqueName = uniqueName.Replace(StringTable.Lookup(84284), "").Replace(StringTable.Lookup(18317), "").Replace(StringTable.Lookup(19835), "");
            if (uniqueName == "")
                return;

            string sql = StringTable.Lookup(96365);
            // The archive's own database is queried at BaseFolder; a failed query returns quietly,
            // while an empty result gets a message.
            DataSet ds = Api.Zselect(BaseFolder, sql);
            if (ds == null)
                return;
            if (ds.Tables[0].Rows.Count == 0)
            {
                Dialogs.Stop(StringTable.Lookup(96647));
                return;
            }

            // The registration insert runs against Theme with all four values as Char parameters;
            // the last two come from the first row of the archive query.
            using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(96684)))
            {
                cmd.Parameters.AddWithValue(StringTable.Lookup(90176), uniqueName).SqlDbType = SqlDbType.Char;
                cmd.Parameters.AddWithValue(StringTable.Lookup(96868), BaseFolder).SqlDbType = SqlDbType.Char;
                cmd.Parameters.AddWithValue(StringTable.Lookup(90072), ds.Tables[0].Rows[0][StringTable.Lookup(89207)].ToString().TrimEnd()).SqlDbType = SqlDbType.Char;
                cmd.Parameters.AddWithValue(StringTable.Lookup(90131), ds.Tables[0].Rows[0][StringTable.Lookup(89224)].ToString().TrimEnd()).SqlDbType = SqlDbType.Char;
                // Everything after this point runs only when the registration succeeded; the
                // closing message is shown even when the rename below fails.
                if (TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                {
                    try
                    {
                        // Failure to create the subfolder is ignored, so the import goes on
                        // without it.
                        Directory.CreateDirectory(BaseFolder + StringTable.Lookup(96887));
                    }
                    catch
                    {
                    }

                    // The invariant culture keeps the timestamp suffix the same whatever the
                    // user's regional settings are.
                    string newFile = newrootPath + StringTable.Lookup(19308) + DateTime.Now.ToString(StringTable.Lookup(96908), DateTimeFormatInfo.InvariantInfo);
                    bool isok = true;
                    try
                    {
                        // A failed move shows the source, target and error, and no new file is
                        // written in place of the old one.
                        File.Move(newrootPath, newFile);
                    }
                    catch (Exception er)
                    {
                        Dialogs.Stop(string.Format(StringTable.Lookup(96937), newrootPath, newFile, er.Message));
                        isok = false;
                    }

                    if (isok)
                    {
                        // Paths are compared upper-cased with a trailing separator, so the file's
                        // folder matches Theme regardless of case or of how Theme ends.
                        if (Api.AddBS(Api.JustPath(newrootPath)).ToUpper() == GlobalSettings.Theme.ToUpper())
                        {
                            StringBuilder fileComplement = new StringBuilder();
                            fileComplement.AppendLine(StringTable.Lookup(96970));
                            fileComplement.AppendLine(StringTable.Lookup(96991));
                            fileComplement.AppendLine(StringTable.Lookup(97024) + GlobalSettings.PrimaryText);
                            fileComplement.AppendLine(StringTable.Lookup(97051));

                            Api.StrToFile(fileComplement.ToString(), newrootPath);
                        }
                    }

                    // Closing message, looked up by number 14 for GlobalSettings.PrimaryText;
                    // every database operation in this class ends with it.
                    Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 14));
                }
            }
        }

        /// <summary>
        /// Copies the selected database folder to a new folder under Theme, writes the new schema
        /// name into the copy's settings file, provisions a SQL database under that name, registers
        /// the folder, rebuilds the combined script, and runs one statement in the new database
        /// with the entered code. The copied files stay in place if provisioning or registration
        /// fails, because both come after the copy.
        /// </summary>
        internal static void CloneDatabase(DatabaseMaintenance.DatabaseSelection selection)
        {
            if (!CheckUserLimit())
                return;
            string sourcePath = selection.Path;

            // The source folder's settings file gives the database type and the licence key; that
            // key later becomes the suffix of the login key in ProvisionDatabase.
            IniFile myiniFile = new IniFile(sourcePath + StringTable.Lookup(19365));
            string databaseType = myiniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(19404));
            string licenceKey = myiniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(97082));

            // Only types starting with the 97109 prefix have a SQL database that can be cloned;
            // any other type stops with the source path in the message.
            if (!databaseType.StartsWith(StringTable.Lookup(97109)))
            {
                TorlevikUi.Dialogs.Stop(selection.Path + StringTable.Lookup(97126));
                return;
            }

            // Only the text from the ninth character on is kept; this is the source name that
            // ProvisionDatabase prefixes again and that the usage query below is formatted with.
            databaseType = databaseType.Substring(8);

            string folderName = null;
            string code = null;
            string schemaName = null;
            // The dialog's three boxes supply the new folder name, the code and the new schema
            // name; the dialog gets the selection's version.
            using (EntryDialog dialog = new EntryDialog(selection.Version))
            {
                if (dialog.ShowDialog(Globals.iw) != DialogResult.OK)
                    return;
                folderName = dialog.codeBox.Text;
                code = dialog.valueBox.Text;
                schemaName = dialog.confirmBox.Text;
            }


            // The first row carries two flags checked below, each of which stops the clone with
            // its own message; the second message names the prefixed schema.
            string sql = StringTable.Lookup(97191);
            DataSet ds2 = Api.Zselect(GlobalSettings.Theme, sql,
                new TorlevikSqlParam(StringTable.Lookup(90176), folderName, SqlDbType.Char),
                new TorlevikSqlParam(StringTable.Lookup(97827), code, SqlDbType.Char),
                new TorlevikSqlParam(StringTable.Lookup(97856), schemaName, SqlDbType.Char),
                new TorlevikSqlParam(StringTable.Lookup(90131), GlobalSettings.Footer, SqlDbType.Char)
                );
            if (ds2 == null)
                return;

            if (Convert.ToBoolean(ds2.Tables[0].Rows[0][StringTable.Lookup(97879)]))
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(97888), StringTable.Lookup(97937), StringTable.Lookup(97984)));
                return;
            }
            if (Convert.ToBoolean(ds2.Tables[0].Rows[0][StringTable.Lookup(98031)]))
            {
                TorlevikUi.Dialogs.Stop(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(98040), StringTable.Lookup(98107), StringTable.Lookup(98172)), StringTable.Lookup(97109) + schemaName));
                return;
            }

            // This query returns two tables: the second holds a count, and the first holds a
            // number that is compared with 1.0.
            sql = string.Format(StringTable.Lookup(98245), databaseType);
            ds2 = Api.Zselect(GlobalSettings.Theme, sql);
            if (ds2 == null)
                return;

            // A count above 1 in the second table stops the clone outright.
            if (Convert.ToInt32(ds2.Tables[1].Rows[0][StringTable.Lookup(19311)]) > 1)
            {
                TorlevikUi.Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(98791), StringTable.Lookup(98941), StringTable.Lookup(99089)));
                return;
            }

            // A value above 1.0 only asks for confirmation, showing the value formatted with the
            // 99633 mask; the user can still go on.
            if (Convert.ToDouble(ds2.Tables[0].Rows[0][StringTable.Lookup(19311)]) > 1.0)
            {
                if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99249), StringTable.Lookup(99352), StringTable.Lookup(99479)), Api.Transform(Convert.ToDouble(ds2.Tables[0].Rows[0][StringTable.Lookup(19311)]), StringTable.Lookup(99633)))))
                    return;
            }

            // Last confirmation before anything is written to disk; the folder name follows the
            // message on its own line.
            if (!TorlevikUi.Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99662), StringTable.Lookup(99719), StringTable.Lookup(99774)) + StringTable.Lookup(19838) + folderName))
                return;

            // The new folder is Theme followed by the 99833 entry, the folder name and the 18099
            // entry.
            string newDBpath = GlobalSettings.Theme + StringTable.Lookup(99833) + folderName + StringTable.Lookup(18099);
            try
            {
                if (!Directory.Exists(newDBpath))
                {
                    Directory.CreateDirectory(newDBpath);
                }
                if (!Directory.Exists(newDBpath + StringTable.Lookup(28508)))
                {
                    Directory.CreateDirectory(newDBpath + StringTable.Lookup(28508));
                }
            }
            catch (Exception er)
            {
                TorlevikUi.Dialogs.Stop(er.Message);
                return;
            }

            // The 28508 subfolder of the target must be empty, so an existing database is never
            // copied over; a non-empty one stops with its path in the message.
            string[] myFiles = Directory.GetFiles(newDBpath + StringTable.Lookup(28508));
            if (myFiles.Length != 0)
            {
                TorlevikUi.Dialogs.Stop(StringTable.Lookup(19835) + newDBpath + StringTable.Lookup(28508) + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99844), StringTable.Lookup(99877), StringTable.Lookup(99910)));
                return;
            }

            // Api.CopyFolder reports its own failure; the clone only stops here.
            if (!TorlevikApi.Api.CopyFolder(sourcePath, newDBpath))
            {
                return;
            }

            // The settings file in the copy, not in the source, gets the prefixed new schema name,
            // and this happens before the SQL database exists.
            myiniFile = new IniFile(newDBpath + StringTable.Lookup(19365));
            myiniFile.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(19404), StringTable.Lookup(97109) + schemaName);

            // The wait window is cleared on both outcomes of ProvisionDatabase, so a failure does
            // not leave it open.
            TorlevikUi.Wait.WaitStatic.WaitWindow(TorlevikUi._Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99935), StringTable.Lookup(99982), StringTable.Lookup(100031)));
            if (!ProvisionDatabase(databaseType, schemaName, licenceKey))
            {
                TorlevikUi.Wait.WaitStatic.WaitClear();
                return;
            }
            TorlevikUi.Wait.WaitStatic.WaitClear();

            // Registration runs only after provisioning succeeded, so a failed provisioning leaves
            // no registration row.
            using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(100100)))
            {
                cmd.Parameters.AddWithValue(StringTable.Lookup(90176), folderName).SqlDbType = SqlDbType.Char;
                cmd.Parameters.AddWithValue(StringTable.Lookup(97827), code).SqlDbType = SqlDbType.Char;
                cmd.Parameters.AddWithValue(StringTable.Lookup(100320), newDBpath).SqlDbType = SqlDbType.Char;
                cmd.Parameters.AddWithValue(StringTable.Lookup(90131), GlobalSettings.Footer).SqlDbType = SqlDbType.Char;
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                    return;
            }

            // The combined script is rebuilt so that it includes the newly registered database; it
            // throws if the new database name cannot be resolved.
            ApplyScripts();


            // This statement runs against the new folder's database, not Theme, with the code as a
            // Char parameter; its result is not checked.
            using (SqlCommand cmd2 = new SqlCommand())
            {
                cmd2.CommandText = StringTable.Lookup(100349);
                cmd2.Parameters.AddWithValue(StringTable.Lookup(90072), code).SqlDbType = SqlDbType.Char;
                Api.SqlExec(newDBpath, cmd2);
            }

            TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 14));
        }

        /// <summary>
        /// Creates the SQL side of a clone: reads the two file locations of the source database,
        /// runs four preparation statements on Theme, copies both files next to the originals under
        /// the new name, and attaches the new database. It then runs a fixed sequence of login
        /// statements. It returns true only when both copies and the attach succeeded, but the
        /// statements on the source database and the login sequence run whatever the copy result
        /// is.
        /// </summary>
        internal static bool ProvisionDatabase(string sourceName, string targetName, string keySuffix)
        {
            string old2 = StringTable.Lookup(97109) + sourceName;
            string new2 = StringTable.Lookup(97109) + targetName;
            // old2 is formatted into the query text; both of its tables must return a row, and
            // each empty one gives a message naming old2.
            string sql = string.Format(StringTable.Lookup(100623), old2);
            DataSet ds = TorlevikApi.Api.Zselect(GlobalSettings.Theme, sql);
            if (ds == null)
            {
                return false;
            }
            if (ds.Tables[0].Rows.Count == 0)
            {
                Dialogs.Stop(string.Format(StringTable.Lookup(100827), old2));
                return false;
            }
            if (ds.Tables[1].Rows.Count == 0)
            {
                Dialogs.Stop(string.Format(StringTable.Lookup(100975), old2));
                return false;
            }

            // Column 101123 of each table's first row gives a file path with every 101150 entry
            // removed; field1 comes from the first table and field2 from the second.
            string field1 = ds.Tables[0].Rows[0][StringTable.Lookup(101123)].ToString().Replace(StringTable.Lookup(101150), "");
            string field2 = ds.Tables[1].Rows[0][StringTable.Lookup(101123)].ToString().Replace(StringTable.Lookup(101150), "");

            // Each of the four statements must succeed before the next one runs; the first failure
            // returns false.
            using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(101153)))
            {
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                    return false;

                cmd.CommandText = StringTable.Lookup(101242);
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                    return false;

                cmd.CommandText = StringTable.Lookup(101277);
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                    return false;

                cmd.CommandText = StringTable.Lookup(101346);
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                    return false;
            }

            // Emptying every connection pool makes the following connection a new physical one,
            // not one reused from the pool.
            SqlConnection.ClearAllPools();

            using (TorlevikApi.TorlevikSqlConnection cx = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.Theme, true))
            {
                if (cx.Connection == null)
                    return false;

                using (SqlCommand cmd = new SqlCommand("", cx.Connection))
                {
                    cmd.CommandText = StringTable.Lookup(101381);
                    if (!TorlevikApi.Api.SqlExec(cmd))
                        return false;

                    // Both this statement and the one before it must succeed before any file is
                    // copied.
                    cmd.CommandText = StringTable.Lookup(101977) + old2 + StringTable.Lookup(102058);
                    if (!TorlevikApi.Api.SqlExec(cmd))
                        return false;

                    // Each copy goes into the same folder as its original, named after new2 plus
                    // its own suffix; with field1 under D:\Data\, new4 is D:\Data\ followed by
                    // new2 and the 102127 suffix.
                    string new4 = Api.AddBS(Api.JustPath(field1)) + new2 + StringTable.Lookup(102127);

                    string new6 = Api.AddBS(Api.JustPath(field2)) + new2 + StringTable.Lookup(102136);
                    // The copy template gets the usual substitutions (seven copies of 67422 here)
                    // and then its two placeholders are replaced by the target and source paths.
                    // The result has two tables: a non-zero 103473 value in the second means
                    // failure, and the first cell of the first table is shown with it.
                    cmd.CommandText = StringTable.Lookup(102153).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 7), StringTable.Lookup(19838)).Replace(StringTable.Lookup(103421), new4).Replace(StringTable.Lookup(103448), field1).Replace(StringTable.Lookup(36576), StringTable.Lookup(19835));
                    ds = Api.Zselect(cx.Connection, cmd);
                    bool isok = ds != null;
                    if (isok)
                    {
                        if (Convert.ToInt32(ds.Tables[1].Rows[0][StringTable.Lookup(103473)]) != 0)
                        {
                            isok = false;
                            Dialogs.Stop(StringTable.Lookup(103494) + field1 + StringTable.Lookup(103545) + new4 + StringTable.Lookup(103558) + ds.Tables[1].Rows[0][StringTable.Lookup(103473)].ToString() + StringTable.Lookup(19838) + ds.Tables[0].Rows[0][0].ToString());
                        }
                    }
                    // The second file is only copied when the first copy succeeded, with the same
                    // template pattern using eight copies of 67422.
                    if (isok)
                    {
                        cmd.CommandText = StringTable.Lookup(103617).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 8), StringTable.Lookup(19838)).Replace(StringTable.Lookup(104973), new6).Replace(StringTable.Lookup(105000), field2).Replace(StringTable.Lookup(36576), StringTable.Lookup(19835));
                        ds = Api.Zselect(cx.Connection, cmd);
                        isok = ds != null;
                        if (isok)
                        {
                            if (Convert.ToInt32(ds.Tables[1].Rows[0][StringTable.Lookup(103473)]) != 0)
                            {
                                isok = false;
                                Dialogs.Stop(StringTable.Lookup(103494) + field2 + StringTable.Lookup(103545) + new6 + StringTable.Lookup(103558) + ds.Tables[1].Rows[0][StringTable.Lookup(103473)].ToString() + StringTable.Lookup(19838) + ds.Tables[0].Rows[0][0].ToString());
                            }
                        }
                    }
                    // The new database is attached from new4 and new6 only when both copies
                    // succeeded; isok then holds the result of this statement.
                    if (isok)
                    {
                        cmd.CommandText = StringTable.Lookup(105025) + new2 + StringTable.Lookup(105064) + new4 + StringTable.Lookup(105064) + new6 + StringTable.Lookup(84284);
                        isok = TorlevikApi.Api.SqlExec(cmd);
                    }

                    // The statement on old2 with its original paths runs even when the copies
                    // failed, and only its own failure returns false at once.
                    cmd.CommandText = StringTable.Lookup(105025) + old2 + StringTable.Lookup(105064) + field1 + StringTable.Lookup(105064) + field2 + StringTable.Lookup(84284);
                    if (!TorlevikApi.Api.SqlExec(cmd))
                        return false;

                    cmd.CommandText = StringTable.Lookup(105071) + new2 + StringTable.Lookup(105086);
                    if (!TorlevikApi.Api.SqlExec(cmd))
                        return false;

                    // The login key is new2 encrypted with CryptKey, with two entries removed,
                    // followed by the licence key from the source settings file.
                    string key = Api.CryptStr(new2, CryptKey);
                    key = key.Replace(StringTable.Lookup(84284), "").Replace(StringTable.Lookup(105141), "") + keySuffix;

                    // Fourteen statements run in order, some of them twice; CreateNewDatabase's
                    // login list uses most of the same lookups, so a change here usually has a
                    // counterpart there.
                    string[] statements = new string[] {
                        StringTable.Lookup(59216),
                        StringTable.Lookup(105144) + new2,
                        StringTable.Lookup(59067) + new2,
                        StringTable.Lookup(105144) + new2,
                        StringTable.Lookup(105181) + new2,
                        StringTable.Lookup(59216),
                        StringTable.Lookup(105228) + new2 + StringTable.Lookup(105273) + key + StringTable.Lookup(105294) + new2,
                        StringTable.Lookup(105313) + new2 + StringTable.Lookup(105354),
                        StringTable.Lookup(105375) + key + StringTable.Lookup(105414) + new2 + StringTable.Lookup(84284),
                        StringTable.Lookup(105423) + new2 + StringTable.Lookup(105478) + new2,
                        StringTable.Lookup(105505) + new2,
                        StringTable.Lookup(105313) + new2 + StringTable.Lookup(105558),
                        StringTable.Lookup(59067) + new2,
                        StringTable.Lookup(105585) + new2 };
                    // Every statement runs with IsWeb set to true and its result is ignored, so
                    // this sequence never changes the return value.
                    foreach (string statement in statements)
                    {
                        cmd.CommandText = statement;
                        TorlevikApi.Api.IsWeb = true;
                        TorlevikApi.Api.SqlExec(cmd);
                        TorlevikApi.Api.IsWeb = false;
                    }
                    return isok;
                }
            }
        }

        /// <summary>
        /// Like CloneDatabase, but the user picks the source database, fills in code, note, title,
        /// module keys and a percentage, and then chooses module rights. After provisioning and
        /// registration it updates the new database's settings, blanks every value in its stored
        /// XML settings, and runs a script or a statement for each module according to the rights
        /// dialog.
        /// </summary>
        internal static void MoveDatabase()
        {
            if (!CheckUserLimit())
                return;

            // An unconfirmed selection ends the move with no message.
            DatabaseMaintenance.DatabaseSelection selection = DatabaseMaintenance.SelectDatabase(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(105620), StringTable.Lookup(105699), StringTable.Lookup(16853)));

            if (!selection.IsConfirmed)
            {
                return;
            }
            string source = selection.Path;


            IniFile myiniFile = new IniFile(source + StringTable.Lookup(19365));
            string databaseType = myiniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(19404));
            string licenceKey = myiniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(97082));

            if (!databaseType.StartsWith(StringTable.Lookup(97109)))
            {
                TorlevikUi.Dialogs.Stop(selection.Path + StringTable.Lookup(97126));
                return;
            }

            databaseType = databaseType.Substring(8);


            // The same usage checks as in CloneDatabase, but here they run before any dialog is
            // shown.
            string sql = string.Format(StringTable.Lookup(98245), databaseType);
            DataSet ds2 = Api.Zselect(GlobalSettings.Theme, sql);
            if (ds2 == null)
                return;

            if (Convert.ToInt32(ds2.Tables[1].Rows[0][StringTable.Lookup(19311)]) > 1)
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(98791), StringTable.Lookup(98941), StringTable.Lookup(99089)));
                return;
            }

            if (Convert.ToDouble(ds2.Tables[0].Rows[0][StringTable.Lookup(19311)]) > 1.0)
            {
                if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99249), StringTable.Lookup(99352), StringTable.Lookup(99479)), Api.Transform(Convert.ToDouble(ds2.Tables[0].Rows[0][StringTable.Lookup(19311)]), StringTable.Lookup(99633)))))
                    return;
            }

            // CodeBox gives the new folder name and DescriptionBox the new schema name.
            string folderName = null;
            string newSchema = null;
            using (EntryDialog2 entryDialog = new EntryDialog2())
            {
                if (entryDialog.ShowDialog(Globals.iw) != DialogResult.OK)
                    return;

                folderName = entryDialog.CodeBox.Text;
                newSchema = entryDialog.DescriptionBox.Text;
            }

            // The first table's flag stops the move; the first row of the second table supplies
            // the two values that start the dossier dialog.
            sql = StringTable.Lookup(105790);
            ds2 = Api.Zselect(GlobalSettings.Theme, sql,
                    new TorlevikSqlParam(StringTable.Lookup(90176), folderName, SqlDbType.Char),
                    new TorlevikSqlParam(StringTable.Lookup(90131), GlobalSettings.Footer, SqlDbType.Char)
                    );
            if (ds2 == null)
                return;

            if (Convert.ToBoolean(ds2.Tables[0].Rows[0][StringTable.Lookup(19311)]))
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(97888), StringTable.Lookup(97937), StringTable.Lookup(97984)));
                return;
            }

            if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(99662), StringTable.Lookup(99719), StringTable.Lookup(99774)) + StringTable.Lookup(19838) + folderName))
                return;

            string code = null;
            string note = null;
            string title = null;
            string checkedKeys = null;
            string percent = null;
            // These five values are kept after the dialog closes; checkedKeys also sets the
            // initial state of the rights dialog.
            using (MultiDossierDialog dossierDialog = new MultiDossierDialog(ds2.Tables[1].Rows[0][StringTable.Lookup(89252)].ToString(), ds2.Tables[1].Rows[0][StringTable.Lookup(89233)].ToString()))
            {
                if (dossierDialog.ShowDialog(Globals.iw) != DialogResult.OK)
                    return;

                code = dossierDialog.codeTextBox.Text;
                note = dossierDialog.noteTextBox.Text;
                title = dossierDialog.titleTextBox.Text;
                checkedKeys = dossierDialog.CheckedKeys;
                percent = dossierDialog.percentTextBox.Text;
            }

            // All remaining work stays inside this using block because the module loop reads the
            // rights dialog's checkboxes; the dialog must not be disposed before that loop ends.
            using (RightsDialog rightsDialog = new RightsDialog(checkedKeys))
            {
                rightsDialog.ShowDialog(Globals.iw);
                if (rightsDialog.DialogResult != DialogResult.OK)
                    return;

                string newDBpath = GlobalSettings.Theme + StringTable.Lookup(99833) + folderName + StringTable.Lookup(18099);
                try
                {
                    if (!Directory.Exists(newDBpath))
                    {
                        Directory.CreateDirectory(newDBpath);
                    }
                    if (!Directory.Exists(newDBpath + StringTable.Lookup(28508)))
                    {
                        Directory.CreateDirectory(newDBpath + StringTable.Lookup(28508));
                    }
                }
                catch (Exception er)
                {
                    TorlevikUi.Dialogs.Stop(er.Message);
                    return;
                }

                // As in CloneDatabase, the 28508 subfolder must be empty before the copy.
                string[] myFiles = Directory.GetFiles(newDBpath + StringTable.Lookup(28508));
                if (myFiles.Length != 0)
                {
                    TorlevikUi.Dialogs.Stop(StringTable.Lookup(19835) + newDBpath + StringTable.Lookup(28508) + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99844), StringTable.Lookup(99877), StringTable.Lookup(99910)));
                    return;
                }

                if (!TorlevikApi.Api.CopyFolder(source, newDBpath))
                    return;

                // The copied settings file gets the new schema name before ProvisionDatabase runs,
                // with the same wait window handling.
                myiniFile = new IniFile(newDBpath + StringTable.Lookup(19365));
                myiniFile.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(19404), StringTable.Lookup(97109) + newSchema);

                TorlevikUi.Wait.WaitStatic.WaitWindow(TorlevikUi._Divers.Iif_langue(Globals.Langue, StringTable.Lookup(99935), StringTable.Lookup(99982), StringTable.Lookup(100031)));
                if (!ProvisionDatabase(databaseType, newSchema, licenceKey))
                {
                    TorlevikUi.Wait.WaitStatic.WaitClear();
                    return;
                }
                TorlevikUi.Wait.WaitStatic.WaitClear();

                // Registration with the entered code and the new path runs only after provisioning
                // succeeded.
                using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(100100)))
                {
                    cmd.Parameters.AddWithValue(StringTable.Lookup(90176), folderName).SqlDbType = SqlDbType.Char;
                    cmd.Parameters.AddWithValue(StringTable.Lookup(97827), code).SqlDbType = SqlDbType.Char;
                    cmd.Parameters.AddWithValue(StringTable.Lookup(100320), newDBpath).SqlDbType = SqlDbType.Char;
                    cmd.Parameters.AddWithValue(StringTable.Lookup(90131), GlobalSettings.Footer).SqlDbType = SqlDbType.Char;
                    if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                        return;
                }

                ApplyScripts();

                // The rest of the work uses a connection to the new folder's database; when none
                // can be made, this part is skipped and the closing message still appears.
                using (TorlevikApi.TorlevikSqlConnection cx = new TorlevikApi.TorlevikSqlConnection(newDBpath, true))
                {
                    if (cx.Connection != null)
                    {
                        // The five dialog values are written with one parameterised statement; its
                        // result is not checked.
                        sql = StringTable.Lookup(106558);
                        using (SqlCommand cmd = new SqlCommand(sql, cx.Connection))
                        {
                            cmd.Parameters.AddWithValue(StringTable.Lookup(90142), percent).SqlDbType = SqlDbType.Char;
                            cmd.Parameters.AddWithValue(StringTable.Lookup(90159), checkedKeys).SqlDbType = SqlDbType.Char;
                            cmd.Parameters.AddWithValue(StringTable.Lookup(90072), code).SqlDbType = SqlDbType.Char;
                            cmd.Parameters.AddWithValue(StringTable.Lookup(90112), note).SqlDbType = SqlDbType.Char;
                            cmd.Parameters.AddWithValue(StringTable.Lookup(90091), title).SqlDbType = SqlDbType.Char;
                            TorlevikApi.Api.SqlExec(cmd);
                        }

                        // The first table lists the modules; the second holds an XML settings
                        // dataset in its first cell, or has no rows.
                        sql = StringTable.Lookup(107132).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 7), StringTable.Lookup(19838));
                        DataSet modules = TorlevikApi.Api.Zselect(cx, sql);
                        if (modules == null)
                            return;

                        if (modules.Tables[1].Rows.Count != 0)
                        {
                            // Each column of each row is set to an empty string, keeping the rows
                            // and the structure; the blanked dataset is written back as XML
                            // through a parameter.
                            DataSet settings = TorlevikApi.Api.DataSetFromXmlString(modules.Tables[1].Rows[0][0].ToString());
                            if (settings != null && settings.Tables[0].Rows.Count != 0)
                            {
                                foreach (DataRow dr in settings.Tables[0].Rows)
                                {
                                    foreach (DataColumn column in settings.Tables[0].Columns)
                                    {
                                        dr[column.ColumnName] = "";
                                    }
                                }

                                string xml = TorlevikApi.Api.DataSetToXmlString(settings);
                                using (SqlCommand cmd = new SqlCommand("", cx.Connection))
                                {
                                    cmd.CommandText = string.Format(StringTable.Lookup(109934));
                                    cmd.Parameters.AddWithValue(StringTable.Lookup(110059), xml);
                                    TorlevikApi.Api.SqlExec(cmd);
                                }
                            }
                        }

                        using (SqlCommand cmd = new SqlCommand("", cx.Connection))
                        {
                            TorlevikUi.Progress.ProgressCreate(5 * ds2.Tables[0].Rows.Count);

                            // The extra statement runs only when exactly two module rows match the
                            // 110076 filter.
                            if (modules.Tables[0].Select(StringTable.Lookup(110076)).Length == 2)
                            {
                                cmd.CommandText = StringTable.Lookup(110175);
                                TorlevikApi.Api.SqlExec(cmd);
                            }
                            cmd.Parameters.Clear();
                            // The shared command timeout is multiplied by 100 for the passes
                            // below, so a value of 30 becomes 3000.
                            TorlevikApi.Api.TimeOutSqlCommands *= 100;

                            // All modules are processed five times. An enabled module's script
                            // runs on every pass; a disabled module's statement gets five
                            // attempts, and only the fifth runs with IsWeb left false.
                            for (int pass = 1; pass <= 5; pass++)
                            {
                                foreach (DataRow dr in modules.Tables[0].Rows)
                                {
                                    TorlevikUi.Progress.ProgressIncrement(1);

                                    // Module names are trimmed and upper-cased; when a name starts
                                    // with the 110422 prefix, its first four characters are
                                    // dropped to find the checkbox.
                                    string module = dr[StringTable.Lookup(110403)].ToString().TrimEnd().ToUpper();
                                    string shortName;
                                    if (module.StartsWith(StringTable.Lookup(110422)))
                                        shortName = module.Substring(4);
                                    else
                                        shortName = module;

                                    bool enabled = false;
                                    // The checkbox is looked up by name among the dialog's own
                                    // controls; a module without a checkbox counts as disabled.
                                    if (rightsDialog.Controls[StringTable.Lookup(110431) + shortName] != null)
                                    {
                                        TorlevikUi._BaseClasses.BindableCheckBox checkBox = (TorlevikUi._BaseClasses.BindableCheckBox)rightsDialog.Controls[StringTable.Lookup(110431) + shortName];
                                        enabled = checkBox.Enabled && checkBox.Checked;
                                    }

                                    // A checkbox counts only when it is both enabled and checked.
                                    if (enabled)
                                    {
                                        string script = "";
                                        // Only four module names have a script; an enabled module
                                        // with any other name runs nothing.
                                        if (module == StringTable.Lookup(110448))
                                        {
                                            script = StringTable.Lookup(110469);
                                        }
                                        else if (module == StringTable.Lookup(110455))
                                        {
                                            script = StringTable.Lookup(111123);
                                        }
                                        else if (module == StringTable.Lookup(110462))
                                        {
                                            script = StringTable.Lookup(111777);
                                        }
                                        else if (module == StringTable.Lookup(85151))
                                        {
                                            script = StringTable.Lookup(113043);
                                        }

                                        if (script != "")
                                        {
                                            cmd.CommandText = script;
                                            TorlevikApi.Api.SqlExec(cmd);
                                        }
                                    }
                                    else
                                    {
                                        if (pass < 5)
                                            TorlevikApi.Api.IsWeb = true;
                                        cmd.CommandText = StringTable.Lookup(113697) + module;
                                        TorlevikApi.Api.SqlExec(cmd);
                                        if (pass < 5)
                                            TorlevikApi.Api.IsWeb = false;
                                    }
                                }
                            }
                            TorlevikUi.Progress.ProgressDestroy();
                        }
                    }
                }
            }
            TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 14));
        }

        /// <summary>
        /// Uses an admin login to create a new SQL database in a chosen folder, then runs a long
        /// list of setup statements in order. On success it writes a new settings file in Theme,
        /// reloads the stored settings, and rebuilds the combined script on the admin connection.
        /// This method owns the connection from the login dialog and closes and disposes it on
        /// every return path.
        /// </summary>
        internal static void CreateNewDatabase()
        {
            string sqlServer = null;
            SqlConnection oConnection = null;

            using (AskSqlLoginAsAdmin loginDialog = new AskSqlLoginAsAdmin())
            {
                loginDialog.ShowDialog(Globals.iw);
                if (loginDialog.DialogResult != DialogResult.OK)
                    return;

                oConnection = loginDialog.Connection;
                sqlServer = loginDialog.SqlServer;
            }
            // The dialog can return OK without a connection, in which case the method ends here.
            if (oConnection == null)
                return;

            string defaultFolder;
            // The default data folder is the first row's data path cut at its last backslash;
            // D:\SQL\DATA\master.mdf gives D:\SQL\DATA, because LastIndexOf returns 11 and Left
            // keeps 11 characters.
            using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(114319)))
            {
                DataSet ds = Api.Zselect(oConnection, cmd);
                if (ds == null)
                {
                    oConnection.Close();
                    oConnection.Dispose();
                    return;
                }
                string dataPath = ds.Tables[0].Rows[0][StringTable.Lookup(114469)].ToString();
                defaultFolder = Api.Left(dataPath, dataPath.LastIndexOf('\\'));
            }

            using (DirectoryPromptForm prompt = new DirectoryPromptForm())
            {
                if (prompt.ShowDialog(Globals.iw) != DialogResult.OK)
                {
                    oConnection.Close();
                    oConnection.Dispose();
                    return;
                }

                // A blank directory box means the default folder; the same choice is made again
                // when the creation statement is built.
                if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(114486), StringTable.Lookup(114577), StringTable.Lookup(114658)) + (prompt.DirectoryTextBox.Text == "" ? defaultFolder : prompt.DirectoryTextBox.Text) + _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(114775), StringTable.Lookup(114810), StringTable.Lookup(114861))))
                {
                    oConnection.Close();
                    oConnection.Dispose();
                    return;
                }

                using (SqlCommand cmd = new SqlCommand("", oConnection))
                {
                    // The code and the folder are formatted into the creation statement text, and
                    // the folder gets a trailing separator.
                    string insertSql = string.Format(StringTable.Lookup(114890), prompt.CodeTextBox.Text, Api.AddBS(prompt.DirectoryTextBox.Text == "" ? defaultFolder : prompt.DirectoryTextBox.Text));

                    cmd.CommandText = insertSql;
                    // The first attempt runs with IsWeb set to true; its failure is handled below
                    // through Api.LastError.
                    TorlevikApi.Api.IsWeb = true;
                    bool isok = TorlevikApi.Api.SqlExec(cmd);
                    TorlevikApi.Api.IsWeb = false;

                    if (!isok)
                    {
                        // Only an error containing the 115212 text offers a retry: after
                        // confirmation, the 115595 statement runs for the code and then the
                        // creation statement again, and either failing ends the method.
                        if (TorlevikApi.Api.LastError.ToUpper().Contains(StringTable.Lookup(115212)))
                        {
                            if (Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(115223), StringTable.Lookup(115340), StringTable.Lookup(115453)), prompt.CodeTextBox.Text)))
                            {
                                cmd.CommandText = StringTable.Lookup(115595) + prompt.CodeTextBox.Text;
                                if (!TorlevikApi.Api.SqlExec(cmd))
                                {
                                    oConnection.Close();
                                    oConnection.Dispose();
                                    return;
                                }

                                cmd.CommandText = insertSql;
                                if (!TorlevikApi.Api.SqlExec(cmd))
                                {
                                    oConnection.Close();
                                    oConnection.Dispose();
                                    return;
                                }
                                isok = true;
                            }
                        }
                    }
                    // Any other failure, or a declined retry, shows the last error and ends.
                    if (!isok)
                    {
                        Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(115642), StringTable.Lookup(115679), StringTable.Lookup(115720)) + TorlevikApi.Api.LastError);
                        oConnection.Close();
                        oConnection.Dispose();
                        return;
                    }

                    // The login is the 115761 prefix followed by the code; its key is derived from
                    // CryptKey as in ProvisionDatabase, but with no suffix.
                    string login = StringTable.Lookup(115761) + prompt.CodeTextBox.Text;
                    string key = Api.CryptStr(login, CryptKey).Replace(StringTable.Lookup(84284), "").Replace(StringTable.Lookup(105141), "");

                    // The embedded XML resource holds named scripts that GetScriptFromResource
                    // picks out by key while the list below is built.
                    DataSet scripts = new DataSet();
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Lookup(115780)))
                    {
                        scripts.ReadXml(stream);
                    }

                    // Statements run in the listed order: login setup, fixed statements, nine
                    // resource scripts, the schema script for the login, and the four built setup
                    // scripts mixed with fixed statements.
                    string[] array = new string[] {
                        StringTable.Lookup(115851) + login + StringTable.Lookup(115882),
                        StringTable.Lookup(59216),
                        StringTable.Lookup(105144) + login,
                        StringTable.Lookup(59067) + login,
                        StringTable.Lookup(105144) + login,
                        StringTable.Lookup(105181) + login,
                        StringTable.Lookup(59216),
                        StringTable.Lookup(105228) + login + StringTable.Lookup(105273) + key + StringTable.Lookup(105294) + login,
                        StringTable.Lookup(105313) + login + StringTable.Lookup(115957),
                        StringTable.Lookup(105423) + login + StringTable.Lookup(105478) + login,
                        StringTable.Lookup(105505) + login,
                        StringTable.Lookup(105313) + login + StringTable.Lookup(105558),
                        StringTable.Lookup(59067) + login,
                        StringTable.Lookup(105585) + login,
                        StringTable.Lookup(115976),
                        StringTable.Lookup(116906),
                        StringTable.Lookup(117044),
                        StringTable.Lookup(117246),
                        StringTable.Lookup(117323),
                        StringTable.Lookup(117416),
                        GetScriptFromResource(StringTable.Lookup(117535), scripts),
                        GetScriptFromResource(StringTable.Lookup(117556), scripts),
                        GetScriptFromResource(StringTable.Lookup(117581), scripts),
                        GetScriptFromResource(StringTable.Lookup(117606), scripts),
                        GetScriptFromResource(StringTable.Lookup(117631), scripts),
                        GetScriptFromResource(StringTable.Lookup(117652), scripts),
                        GetScriptFromResource(StringTable.Lookup(117677), scripts),
                        GetScriptFromResource(StringTable.Lookup(117730), scripts),
                        GetScriptFromResource(StringTable.Lookup(117783), scripts),
                        BuildSchemaScript(login),
                        BuildFirstSetupScript(),
                        StringTable.Lookup(117808),
                        StringTable.Lookup(117933),
                        BuildSecondSetupScript(),
                        StringTable.Lookup(118137),
                        BuildThirdSetupScript(),
                        StringTable.Lookup(118271),
                        StringTable.Lookup(118405),
                        StringTable.Lookup(118629),
                        BuildFourthSetupScript(),
                        StringTable.Lookup(118929),
                        StringTable.Lookup(119073),
                        StringTable.Lookup(119349),
                        StringTable.Lookup(119575),
                        StringTable.Lookup(119773),
                        StringTable.Lookup(119896),
                        StringTable.Lookup(120019) };
                    foreach (string ns in array)
                    {
                        cmd.CommandText = ns;
                        // Statements starting with any of the three prefixes run with IsWeb set to
                        // true and their failure is ignored.
                        if (ns.StartsWith(StringTable.Lookup(120142)) || ns.StartsWith(StringTable.Lookup(120161)) || ns.StartsWith(StringTable.Lookup(120184)))
                        {
                            TorlevikApi.Api.IsWeb = true;
                            TorlevikApi.Api.SqlExec(cmd);
                            TorlevikApi.Api.IsWeb = false;
                        }
                        else if (!TorlevikApi.Api.SqlExec(cmd))
                        {
                            // Any other failure runs the 120199 cleanup statement for the code,
                            // closes the connection and ends, so later statements never run.
                            cmd.CommandText = StringTable.Lookup(120199) + prompt.CodeTextBox.Text;
                            TorlevikApi.Api.IsWeb = true;
                            TorlevikApi.Api.SqlExec(cmd);
                            TorlevikApi.Api.IsWeb = false;
                            oConnection.Close();
                            oConnection.Dispose();
                            return;
                        }
                    }
                }

                // The message shows the created login.
                Dialogs.Stop(string.Format(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(120270), StringTable.Lookup(120319), StringTable.Lookup(120374)), StringTable.Lookup(115761) + prompt.CodeTextBox.Text));

                // The settings file written in Theme holds the server name and the code;
                // ApplyStoredSettings then loads it, before the combined script is rebuilt.
                StringBuilder fileContent = new StringBuilder();
                fileContent.AppendLine(StringTable.Lookup(96970));
                fileContent.AppendLine(StringTable.Lookup(120459) + sqlServer);
                fileContent.AppendLine(StringTable.Lookup(120484) + prompt.CodeTextBox.Text);
                fileContent.AppendLine(StringTable.Lookup(120525));
                Api.StrToFile(fileContent.ToString(), GlobalSettings.Theme + StringTable.Lookup(19365));
                Localizer.ApplyStoredSettings();
            }
            ApplyScripts(oConnection);
            oConnection.Close();
            oConnection.Dispose();
        }

        /// <summary>
        /// Returns the script column of the first resource row whose key matches; an unknown key
        /// gives an empty array, and rows[0] throws IndexOutOfRangeException.
        /// </summary>
        private static string GetScriptFromResource(string key, DataSet scripts)
        {
            DataRow[] rows = scripts.Tables[0].Select(string.Format(StringTable.Lookup(120548), key));
            return rows[0][StringTable.Lookup(120567)].ToString();
        }

        /// <summary>
        /// Same normalisation as the other templates (five copies of 67422), then every 122904
        /// placeholder is replaced with the login.
        /// </summary>
        private static string BuildSchemaScript(string login)
        {
            return StringTable.Lookup(120576).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838)).Replace(StringTable.Lookup(122904), login);
        }

        /// <summary>
        /// The four setup builders differ only in the template entry; none of them takes parameters
        /// or formats anything.
        /// </summary>
        private static string BuildFirstSetupScript()
        {
            return StringTable.Lookup(122933).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
        }

        private static string BuildSecondSetupScript()
        {
            return StringTable.Lookup(149951).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
        }

        private static string BuildThirdSetupScript()
        {
            return StringTable.Lookup(150325).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
        }

        private static string BuildFourthSetupScript()
        {
            return StringTable.Lookup(151481).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
        }

        /// <summary>
        /// Deletes a registered database in stages, each behind its own confirmation: the
        /// registration row first (followed by ApplyScripts), then the files of its folder and two
        /// subfolders, and last the SQL database. Declining at any stage keeps everything already
        /// done.
        /// </summary>
        internal static void DeleteDatabase()
        {
            string name = TorlevikUi.Dialogs.AskString(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(152269), StringTable.Lookup(152314), StringTable.Lookup(152359)), "", true, 10);
            if (name == "")
                return;
            // The name is sent as a Char parameter; no matching row gives a message, and the first
            // row's 152796 column is shown in the confirmation.
            DataSet ds = Api.Zselect(GlobalSettings.Theme, StringTable.Lookup(152404), new TorlevikSqlParam(StringTable.Lookup(90176), name, SqlDbType.Char));
            if (ds == null)
                return;

            if (ds.Tables[0].Rows.Count == 0)
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(152525), StringTable.Lookup(152564), StringTable.Lookup(5587)));
                return;
            }
            if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(152611), StringTable.Lookup(152668), StringTable.Lookup(152733)) + StringTable.Lookup(19838) + ds.Tables[0].Rows[0][StringTable.Lookup(152796)].ToString().TrimEnd()))
                return;

            using (SqlCommand cmd = new SqlCommand(StringTable.Lookup(152803)))
            {
                cmd.Parameters.AddWithValue(StringTable.Lookup(90176), name).SqlDbType = SqlDbType.Char;
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd))
                    return;
            }

            // The combined script is rebuilt right after the registration row is removed, before
            // any files are touched.
            ApplyScripts();
            if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(152870), StringTable.Lookup(152907), StringTable.Lookup(152972))))
                return;

            // Both paths come from the registration read before the delete; the SQL path decides
            // which branch finds the display name, database name and folder.
            string dbfPath = ds.Tables[0].Rows[0][StringTable.Lookup(91833)].ToString().TrimEnd();
            string sqlPath = ds.Tables[0].Rows[0][StringTable.Lookup(91664)].ToString().TrimEnd();
            string displayName;
            string databaseName;
            string folder;

            // For a DBF-only database, the DBF table must hold rows matching both filters: the
            // first gives the display name and the second the folder.
            if (sqlPath == "")
            {
                if (!File.Exists(dbfPath))
                {
                    TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(153021), StringTable.Lookup(153054), StringTable.Lookup(4386)) + StringTable.Lookup(19838) + dbfPath);
                    return;
                }

                System.Data.DataTable dt2 = TorlevikApi.Api.DataTableFromDbf(dbfPath);
                if (dt2 == null)
                    return;

                DataRow[] drA = dt2.Select(StringTable.Lookup(153101));
                if (drA.Length == 0)
                    return;

                displayName = drA[0][StringTable.Lookup(18759)].ToString().TrimEnd();
                databaseName = Localizer.GetDatabaseName(dbfPath, false);

                drA = dt2.Select(StringTable.Lookup(153136));
                if (drA.Length == 0)
                    return;

                folder = TorlevikApi.Api.AddBS(drA[0][StringTable.Lookup(18759)].ToString().TrimEnd());
            }
            else
            {
                // For a SQL database, the display name comes from the database itself, and the SQL
                // path is used as the folder unchanged.
                ds = Api.Zselect(sqlPath, StringTable.Lookup(153171));
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    return;

                displayName = ds.Tables[0].Rows[0][StringTable.Lookup(18759)].ToString().TrimEnd();
                databaseName = Localizer.GetDatabaseName(sqlPath, true);
                folder = sqlPath;
            }

            if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(153286), StringTable.Lookup(153379), StringTable.Lookup(153482)), displayName)))
                return;

            // Only the top-level files of the folder and of the two subfolders are collected;
            // nested folders are not searched.
            string[] fileListA = Directory.GetFiles(folder);
            if (Directory.Exists(folder + StringTable.Lookup(96887)))
            {
                string[] fileListB = Directory.GetFiles(folder + StringTable.Lookup(96887));
                if (fileListB.Length > 0)
                {
                    // The array is grown and the subfolder's files are copied to its end; with 3
                    // files and 2 more, it grows to 5 and the new files go into indexes 3 and 4.
                    Array.Resize(ref fileListA, fileListA.Length + fileListB.Length);
                    Array.Copy(fileListB, 0, fileListA, fileListA.Length - fileListB.Length, fileListB.Length);
                }
            }
            if (Directory.Exists(folder + StringTable.Lookup(153597)))
            {
                string[] fileListB = Directory.GetFiles(folder + StringTable.Lookup(153597));
                if (fileListB.Length > 0)
                {
                    Array.Resize(ref fileListA, fileListA.Length + fileListB.Length);
                    Array.Copy(fileListB, 0, fileListA, fileListA.Length - fileListB.Length, fileListB.Length);
                }
            }

            // One progress step for each file plus one for each of the two subfolder removals.
            TorlevikUi.Progress.ProgressCreate(fileListA.Length + 2);
            // Files that cannot be deleted are skipped and the loop continues.
            foreach (string fileA in fileListA)
            {
                TorlevikUi.Progress.ProgressIncrement(1);
                try
                {
                    File.Delete(fileA);
                }
                catch
                {
                }
            }

            TorlevikUi.Progress.ProgressIncrement(1);
            // Directory.Delete without recursion only removes an empty folder, so a subfolder that
            // still holds anything stays; the main folder itself is not removed.
            if (Directory.Exists(folder + StringTable.Lookup(96887)))
            {
                try
                {
                    Directory.Delete(folder + StringTable.Lookup(96887));
                }
                catch
                {
                }
            }

            TorlevikUi.Progress.ProgressIncrement(1);
            if (Directory.Exists(folder + StringTable.Lookup(153597)))
            {
                try
                {
                    Directory.Delete(folder + StringTable.Lookup(153597));
                }
                catch
                {
                }
            }

            TorlevikUi.Progress.ProgressDestroy();

            //Supprime la base SQL
            if (databaseName != "")
            {
                // Two more confirmations are needed before the SQL database is dropped; the second
                // one names the database.
                if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(153612), StringTable.Lookup(153663), StringTable.Lookup(153736))))
                    return;

                if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(153805), StringTable.Lookup(153874), StringTable.Lookup(153963)), databaseName)))
                    return;

                // Pools are cleared first so that no pooled connection still uses the database
                // when the statement runs; the statement's result is not checked.
                SqlConnection.ClearAllPools();
                string sql1 = string.Format(StringTable.Lookup(154058).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838)), databaseName);
                using (SqlCommand cmd = new SqlCommand(sql1))
                {
                    TorlevikApi.Api.SqlExec(GlobalSettings.Theme, cmd);
                }
            }

            TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 14));
        }

        /// <summary>
        /// Opens the voucher form in Multi mode; only an OK result marks the host for refresh and
        /// redraws the ribbon.
        /// </summary>
        internal static void OpenVoucherForm()
        {
            using (VoucherEntryForm voucherForm = new VoucherEntryForm(VoucherEntryForm.VoucherFormMode.Multi))
            {
                if (voucherForm.ShowDialog(Globals.iw) == DialogResult.OK)
                {
                    GlobalSettings.ItemHost.RefreshRequired = true;
                    GlobalSettings.ItemHost.MainRibbon.Refresh();
                }
            }
        }

        #endregion
    }
}
