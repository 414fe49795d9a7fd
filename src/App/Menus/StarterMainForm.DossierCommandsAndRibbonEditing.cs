/*
 * Handles the main form's ribbon and menu commands, and runs deferred actions picked by the
 * activation timer's Tag string. The import handler reads one template value from the database. It
 * reuses that value to build and run a separate transactional SQL script for each checked user.
 * DisableMenus and EnableMenus form a pair, and EnableMenus also runs a one-shot query sequence
 * when errorReported is set. The tab-editing handlers pause RefreshTimer while their modal dialog
 * is open and then restore the timer's earlier state.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;

using LogicNP.FileView;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi.Interfaces;
using Torlevik.Ribbons;
using System.Drawing;
using System.Text;

namespace App.Menus
{
    internal partial class StarterMainForm : RibbonBaseForm, IStarterMainForm
    {
        #region Methods

        /// <summary>
        /// Several guards below end the import silently with a bare return. Only some failures show
        /// a message, so a no-op run may leave no trace.
        /// </summary>
        private void RunTabImport(object sender, EventArgs e)
        {
            DatabaseMaintenance.UserSelection userSelection = DatabaseMaintenance.SelectUser();
            if (!userSelection.IsConfirmed)
                return;
            // Declining the confirmation ends the import before any connection is opened.
            if (!TorlevikUi.Dialogs.AnswerYesNo(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(740679), StringTable.Lookup(740754), StringTable.Lookup(621)), "", GlobalSettings.PrimaryText))
                return;
            // The chosen login is mapped to a database name, and an empty mapping stops the import
            // with a message.
            string sqlLogin = Localizer.GetDatabaseName(userSelection.Login);
            if (sqlLogin == "")
            {
                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(158903), StringTable.Lookup(158976), StringTable.Lookup(769)));
                return;
            }
            // These settings must all be valid, or the import returns without a message: MaxItems
            // of at least 720, a non-empty Footer and a non-null ExportFolder.
            if (GlobalSettings.MaxItems < 720 || GlobalSettings.Footer == "" || GlobalSettings.ExportFolder == null)
                return;
            if (!GlobalSettings.IsInitialized)
            {
                // When not initialized, a file must exist at ExportFolder with its last three
                // characters trimmed. For example, a 20-character path checks its first 17
                // characters, so ExportFolder must be at least three characters long.
                if (!System.IO.File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3)))
                    return;
            }
            // The connection targets the directory part of ExportFolder and is shared by every
            // user's script below.
            TorlevikApi.TorlevikSqlConnection sqlConnection = new TorlevikApi.TorlevikSqlConnection(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder), true);
            if (sqlConnection.Connection == null)
                return;

            string query = StringTable.Lookup(159061) + sqlLogin + StringTable.Lookup(740827);
            // The query concatenates sqlLogin into fixed fragments. A null result closes the
            // connection and returns without a message.
            DataSet result = TorlevikApi.Api.Zselect(sqlConnection, query);
            if (result == null)
            {
                sqlConnection.Connection.Close();
                return;
            }
            else
            {
                // The first row of the first table is read, so the result must hold at least one
                // row. A null or DBNull value in the column stops the import with a message.
                if (result.Tables[0].Rows[0][StringTable.Lookup(19311)] == null || result.Tables[0].Rows[0][StringTable.Lookup(19311)] == DBNull.Value)
                {
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(740900), StringTable.Lookup(740955), StringTable.Lookup(977)));
                    sqlConnection.Connection.Close();
                    return;
                }
                // The template is read once here and reused unchanged for every selected user.
                string template = result.Tables[0].Rows[0][StringTable.Lookup(19311)].ToString();
                // Counts only scripts that committed. This count alone decides which closing
                // message is shown.
                int processedCount = 0;
                // Only rows whose flag column converts to true are processed. The login column
                // read depends on IsInitialized.
                foreach (DataRow userRow in userSelection.Users.Rows) {
                    if (System.Convert.ToBoolean(userRow[StringTable.Lookup(159204)])) {
                        string userLogin = Localizer.GetDatabaseName(userRow[GlobalSettings.IsInitialized ? StringTable.Lookup(91664) : StringTable.Lookup(91833)].ToString());
                        // A user whose login has no mapping is reported and skipped, and the
                        // remaining users are still processed.
                        if (userLogin == "")
                        {
                            TorlevikUi.Dialogs.Stop(string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(159211), StringTable.Lookup(159288), StringTable.Lookup(1123)), userRow[StringTable.Lookup(152796)].ToString()));
                            continue;
                        }
                        // The script is rebuilt from scratch per user by joining fixed fragments
                        // around userLogin, sqlLogin and the template with one fragment removed.
                        StringBuilder script = new StringBuilder();

                        script.Append(StringTable.Lookup(159375) + userLogin + StringTable.Lookup(741018));
                        script.Append(StringTable.Lookup(167352) + userLogin + StringTable.Lookup(741041) + sqlLogin + StringTable.Lookup(741144));
                        script.Append(StringTable.Lookup(167352) + userLogin + StringTable.Lookup(741171) + template.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(170224));
                        script.Append(StringTable.Lookup(159061) + template.Replace(StringTable.Lookup(159447), "") + StringTable.Lookup(159475) + sqlLogin + StringTable.Lookup(741202));
                        script.Append(StringTable.Lookup(170266) + userLogin + StringTable.Lookup(741237) + userLogin + StringTable.Lookup(741278) + sqlLogin + StringTable.Lookup(741317));
                        script.Append(StringTable.Lookup(105071) + userLogin + StringTable.Lookup(741362));

                        // Skips the template's first four characters, then splits the rest on a
                        // separator and drops empty pieces. For example, a 10-character template
                        // leaves a 6-character string to split.
                        string templateRest = template.Substring(4, template.Length - 4);
                        string[] templateParts = templateRest.Split(new string[] { StringTable.Lookup(170483) }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string part in templateParts)
                        {
                            // Only the part is upper-cased before comparing, so the fixed value
                            // matches only if it is itself stored in upper case.
                            if (part.ToUpper() != StringTable.Lookup(170494))
                            {
                                script.Append(userLogin + StringTable.Lookup(741403) + part + StringTable.Lookup(170526) + part + StringTable.Lookup(170535));
                            }
                        }
                        // Drops the final character of the script so far. If no part was appended,
                        // this trims the end of the preceding fixed fragment instead.
                        script.Remove(script.Length - 1, 1);
                        script.AppendLine();
                        script.Append(StringTable.Lookup(170538) + sqlLogin + StringTable.Lookup(741432) + userLogin + StringTable.Lookup(741481));
                        script.Append(StringTable.Lookup(170651) + userLogin + StringTable.Lookup(741237) + userLogin + StringTable.Lookup(741538));

                        // Each user's script runs in its own transaction, so a failure undoes only
                        // that user's changes and the loop moves on.
                        using (SqlCommand command = new SqlCommand(script.ToString(), sqlConnection.Connection, sqlConnection.Connection.BeginTransaction()))
                        {
                            try
                            {
                                int affectedRows = command.ExecuteNonQuery();
                                command.Transaction.Commit();
                                processedCount++;
                            }
                            catch (SqlException sqlError)
                            {
                                // A SQL error rolls the transaction back and reports the user
                                // together with the failing command.
                                command.Transaction.Rollback();
                                TorlevikApi.Api.Zstoperror(StringTable.Lookup(159488) + userRow[StringTable.Lookup(152796)].ToString() + StringTable.Lookup(19835), command, sqlError);
                            }
                            catch (Exception ex)
                            {
                                // Any other exception only shows a message naming the user, and
                                // the loop continues.
                                TorlevikUi.Dialogs.Stop(StringTable.Lookup(159488) + userRow[StringTable.Lookup(152796)].ToString() + StringTable.Lookup(159507) + ex.Message);
                            }
                        }
                    }
                }

                // Shows the success text if at least one user committed, and the alternative text
                // otherwise.
                if (processedCount > 0)
                    TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 14));
                else
                    TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(741591), StringTable.Lookup(741628), StringTable.Lookup(741677)));

                // Closed once after every user is processed, because all scripts share this one
                // connection.
                sqlConnection.Connection.Close();
            }
        }

        /// <summary>
        /// Calls RenameUserLogin with two texts chosen by the current language and a fixed third
        /// argument.
        /// </summary>
        private void ShowAbout(object sender, EventArgs e)
        {
            DatabaseMaintenance.RenameUserLogin(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(741726), StringTable.Lookup(741753), StringTable.Lookup(741782)), TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(741805), StringTable.Lookup(741836), StringTable.Lookup(741871)), StringTable.Lookup(536752));
        }

        /// <summary>
        /// Menus are disabled before the message is routed. They stay off until EnableMenus is
        /// called again.
        /// </summary>
        private void OpenStartPage(object sender, EventArgs e)
        {
            DisableMenus();
            AppInfo.RouteMessage(StringTable.Lookup(741906));
        }

        /// <summary>
        /// When not initialized, AppInfo is kept and only the sub-items and multi state are
        /// released. Otherwise AppInfo is shut down and set to null, so any later use needs it
        /// reassigned.
        /// </summary>
        private void HandleLogout(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                AppInfo.RouteMessage(StringTable.Lookup(741959));
                ExpandableItem.ShowSubItems = false;
                GlobalSettings.MainForm.ReleaseMulti();
                return;
            }
            AppInfo.HideSubItems();
            AppInfo.EnableMenus();
            AppInfo.Shutdown();
            AppInfo = null;
        }

        /// <summary>
        /// Paired with EnableMenus, which turns these same four items back on.
        /// </summary>
        private void DisableMenus()
        {
            ExpandableItem.Enabled = false;
            ExitItem.Enabled = false;
            ExportButton.Enabled = false;
            LanguageButton.Enabled = false;
        }

        internal void EnableMenus()
        {
            ExpandableItem.Enabled = true;
            ExitItem.Enabled = true;
            // The export button is enabled only while a fixed file exists.
            ExportButton.Enabled = System.IO.File.Exists(StringTable.Lookup(737493));
            LanguageButton.Enabled = true;
            // errorReported is cleared first, so the query sequence below runs once per report and
            // not on every EnableMenus call.
            if (errorReported)
            {
                errorReported = false;
                TorlevikApi.Api.IsWeb = true;
                // Runs ten attempts. Each opens a fresh connection, runs a query carrying a new
                // Guid if the connection opened, and closes it. IsWeb stays true only for the
                // duration of the loop.
                for (int attempt = 1; attempt <= 10; attempt++)
                {
                    string databasePath = TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder);
                    TorlevikApi.TorlevikSqlConnection connection = new TorlevikApi.TorlevikSqlConnection(databasePath);
                    if (connection.Connection != null)
                    {
                        TorlevikApi.Api.Zselect(connection, StringTable.Lookup(742038) + TorlevikApi.Api.GetGuid() + StringTable.Lookup(84284));
                        connection.Connection.Close();
                    }
                }
                TorlevikApi.Api.IsWeb = false;
            }
        }

        /// <summary>
        /// The timer is disabled first, so each Tag is acted on once per tick. The Tag is checked
        /// against four exact values, then against two 12-character prefixes.
        /// </summary>
        private void OnCommandTimerTick(object sender, EventArgs e)
        {
            ActivationTimer.Enabled = false;
            if (ActivationTimer.Tag.ToString() == StringTable.Lookup(742153))
            {
                ContentPanel.BackColor = TransparencyKey;
                return;
            }
            else if (ActivationTimer.Tag.ToString() == StringTable.Lookup(735319))
            {
                ApplyTransparencyKey(System.Drawing.Color.Fuchsia);
                ContentPanel.BackColor = TransparencyKey;
                ExpandableItem.ShowSubItems = true;
                this.ExpandableItem.Expanded = true;
                return;
            }
            else if (ActivationTimer.Tag.ToString() == StringTable.Lookup(742176))
            {
                // PendingDossier is cleared after opening, so the next tick with this Tag does not
                // reopen the same dossier.
                DocumentOpener.Open(this, GlobalSettings.PendingDossier);
                GlobalSettings.PendingDossier = null;
                return;
            }
            else if (ActivationTimer.Tag.ToString() == StringTable.Lookup(737238))
            {
                DocumentOpener.Open(this);
                return;
            }
            // The length must be strictly greater than 12, so a Tag that is only the prefix does
            // nothing. For example, a 20-character Tag passes its last 8 characters on.
            if (ActivationTimer.Tag.ToString().Length > 12)
            {
                if (ActivationTimer.Tag.ToString().Substring(0, 12) == StringTable.Lookup(20548))
                {
                    AppInfo.RouteMessage(ActivationTimer.Tag.ToString().Substring(12, ActivationTimer.Tag.ToString().Length - 12));
                    return;
                }
            }

            // A matching second prefix sends the remainder to WebNavigate. A Tag that matches
            // neither prefix is ignored.
            if (ActivationTimer.Tag.ToString().Length > 12)
            {
                if (ActivationTimer.Tag.ToString().Substring(0, 12) == StringTable.Lookup(601233))
                {
                    TorlevikApi.Api.WebNavigate(ActivationTimer.Tag.ToString().Substring(12, ActivationTimer.Tag.ToString().Length - 12));
                    return;
                }
            }
        }

        /// <summary>
        /// Every ribbon customize request is refused.
        /// </summary>
        private void CancelRibbonCustomize(object sender, RibbonCustomizeEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Saves and pauses RefreshTimer so that it does not fire while the modal table editor is
        /// open.
        /// </summary>
        private void EditTabSettings(object sender, EventArgs e)
        {
            bool timerWasEnabled = RefreshTimer.Enabled;
            RefreshTimer.Enabled = false;

            string tableName = null;
            string title = "";
            RibbonBarCleaner panel = null;

            // A tab qualifies only if it is both selected and locked. Each tab supplies its own
            // table name, title and panel.
            if (MainRibbon.SelectedRibbonTabItem == HomeTab && HomeTab.IsLocked)
            {
                tableName = StringTable.Lookup(742221);
                title = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(742234), StringTable.Lookup(742293), StringTable.Lookup(1648));

                panel = homePage;
            }
            else if (MainRibbon.SelectedRibbonTabItem == ReportsTab && ReportsTab.IsLocked)
            {
                tableName = StringTable.Lookup(742360);
                title = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(742369), StringTable.Lookup(742410), StringTable.Lookup(1806));

                panel = reportTabDefinition;
            }
            else if (MainRibbon.SelectedRibbonTabItem == ToolsTab && ToolsTab.IsLocked)
            {
                tableName = StringTable.Lookup(742463);
                title = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(742470), StringTable.Lookup(742503), StringTable.Lookup(1914));

                panel = reportPage;
            }
            else
            {
                // With no qualifying tab, the timer is restored before returning, so it is not
                // left paused.
                RefreshTimer.Enabled = timerWasEnabled;
                return;
            }
            using (TableEditorForm editor = new TableEditorForm(tableName, title, panel.ItemsTable, panel.LookupTable))
            {
                // The editor is shown only if it loaded. The ribbon is rebuilt from the panel only
                // if the editor reports a save.
                if (editor.IsLoaded)
                {
                    editor.ShowDialog();
                    if (editor.IsSaved)
                    {
                        RibbonMenuBuilder.PopulateRibbon(this, panel);
                    }
                }
            }
            RefreshTimer.Enabled = timerWasEnabled;
        }

        /// <summary>
        /// Uses the same timer save, pause and restore pattern as EditTabSettings, around a dialog
        /// shown only if it initialized.
        /// </summary>
        private void ShowRibbonCustomParams(object sender, EventArgs e)
        {
            bool timerWasEnabled = RefreshTimer.Enabled;
            RefreshTimer.Enabled = false;
            using (RibbonCustomParam customParam = new RibbonCustomParam())
            {
                if (customParam.FormInitialized)
                {
                    customParam.ShowDialog();
                }
            }
            RefreshTimer.Enabled = timerWasEnabled;
        }

        #endregion Methods
    }
}
