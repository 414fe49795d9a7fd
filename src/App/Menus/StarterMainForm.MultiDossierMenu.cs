/*
 * Menu handlers for the starter form decide whether each action runs locally or is handed to the
 * host application. UpdateMenuState turns menu items on or off from whether a data file exists,
 * from IsConnected and from IsLicensed. It also creates a folder beside ExportFolder if that
 * folder is missing. Most handlers branch on GlobalSettings.IsInitialized: when it is false they
 * call DisableMenus and pass a looked-up message to AppInfo.RouteMessage. When it is true they
 * call SchemaUpgrader or DatabaseMaintenance directly. Handlers share IsLicensed, IsConnected,
 * errorReported and GlobalSettings with the rest of the form.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace App.Menus
{
    internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm
    {

        /// <summary>
        /// The data file checked depends on the mode, and Import is the reverse of the other file
        /// actions: it is usable only while the file is absent. Calling this also has a file-system
        /// side effect, because it may create a directory.
        /// </summary>
        private void UpdateMenuState(object sender, EventArgs e)
        {
            // Uninitialized mode drops the last three characters of ExportFolder. Initialized mode
            // drops six and appends a looked-up suffix. For a 20-character ExportFolder that gives
            // a 17-character path, or a 14-character prefix plus the suffix. A shorter
            // ExportFolder makes Substring throw ArgumentOutOfRangeException.
            bool dataFileExists = !GlobalSettings.IsInitialized ?
                File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3))
                : File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 6) + StringTable.Lookup(19365));
            menuImport.Enabled = !dataFileExists;
            menuExport.Enabled = dataFileExists;
            menuBackup.Enabled = dataFileExists;
            menuRestore.Enabled = dataFileExists;
            aboutAction.Enabled = dataFileExists;
            exitAction.Enabled = dataFileExists;
            menuLabels.Enabled = dataFileExists;
            menuLoadDbf.Enabled = dataFileExists;
            findAction.Enabled = dataFileExists;
            // Users and help follow the connection state, not the data file.
            menuUsers.Enabled = IsConnected;
            helpAction.Enabled = IsConnected;
            // Activate and Deactivate always take opposite states, so exactly one of them is
            // enabled.
            menuActivate.Enabled = !IsLicensed;
            menuDeactivate.Enabled = IsLicensed;
            // Both conditions must hold: MaxItems of at least 800 and SortOrder containing the
            // looked-up token.
            backupAction.Visible = GlobalSettings.MaxItems >= 800 && GlobalSettings.SortOrder.Contains(StringTable.Lookup(27918));
            // The same path expression is built twice, so any change must be made in both places.
            if (!Directory.Exists(TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder)) + StringTable.Lookup(738894)))
            {
                Directory.CreateDirectory(TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder)) + StringTable.Lookup(738894));
            }
            // Enabled was set from file existence above; visibility follows the mode, and the item
            // is hidden once initialized.
            findAction.Visible = !GlobalSettings.IsInitialized;
        }

        /// <summary>
        /// When uninitialized, the request goes to the host through RouteMessage after menus are
        /// disabled; when initialized, SchemaUpgrader acts in-process. OnExport, OnLabels and
        /// OnActivate use the same pattern.
        /// </summary>
        private void OnImport(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                DisableMenus();
                AppInfo.RouteMessage(StringTable.Lookup(738913));
            }
            else
            {
                SchemaUpgrader.CreateNewDatabase();
            }
        }

        private void OnExport(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                DisableMenus();
                AppInfo.RouteMessage(StringTable.Lookup(738956));
            }
            else
            {
                SchemaUpgrader.OpenVoucherForm();
            }
        }

        private void ShowAbout2(object sender, EventArgs e)
        {
            DatabaseMaintenance.UpdateDatabaseLocation();
        }

        /// <summary>
        /// OnBackup, OnRestore and OnCheckUpdate route to the host whatever IsInitialized is,
        /// always disabling menus first.
        /// </summary>
        private void OnBackup(object sender, EventArgs e)
        {
            DisableMenus();
            AppInfo.RouteMessage(StringTable.Lookup(739011));
        }

        private void OnRestore(object sender, EventArgs e)
        {
            DisableMenus();
            AppInfo.RouteMessage(StringTable.Lookup(739090));
        }

        private void OnCheckUpdate(object sender, EventArgs e)
        {
            DisableMenus();
            AppInfo.RouteMessage(StringTable.Lookup(739169));
        }

        private void LoadLicenseState(object sender, EventArgs e)
        {
            // IsLicensed takes the result unchanged; UpdateMenuState reads it to toggle Activate
            // and Deactivate.
            IsLicensed = DatabaseMaintenance.ChangeAdminPassword(this);
        }

        private void LoadOfflineState(object sender, EventArgs e)
        {
            // Inverted: a true result from RemoveUser clears IsLicensed.
            IsLicensed = !DatabaseMaintenance.RemoveUser(this);
        }

        private void OnLabels(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                DisableMenus();
                AppInfo.RouteMessage(StringTable.Lookup(739248));
            }
            else
            {
                SchemaUpgrader.ImportDatabaseArchive();
            }
        }

        private void OnActivate(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                DisableMenus();
                AppInfo.RouteMessage(StringTable.Lookup(739315));
            }
            else
            {
                SchemaUpgrader.MoveDatabase();
            }
        }

        private void OnSendReport(object sender, EventArgs e)
        {
            DatabaseMaintenance.DatabaseSelection selection = DatabaseMaintenance.SelectDatabase();
            // A cancelled selection leaves everything unchanged, including errorReported.
            if (!selection.IsConfirmed)
            {
                return;
            }
            if (!GlobalSettings.IsInitialized)
            {
                DisableMenus();
                errorReported = true;
                // Name and Path each have one looked-up string replaced by another before they
                // fill placeholders {0} and {1} of the format. errorReported is set before the
                // message is routed.
                AppInfo.RouteMessage(string.Format(StringTable.Lookup(739380), selection.Name.Replace(StringTable.Lookup(84284), StringTable.Lookup(739483)), selection.Path.Replace(StringTable.Lookup(84284), StringTable.Lookup(739483))));
            }
            else
            {
                SchemaUpgrader.CloneDatabase(selection);
            }
        }

        private void OnLicenseRequest(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                DisableMenus();
                errorReported = true;
                AppInfo.RouteMessage(StringTable.Lookup(739506));
            }
            else
            {
                SchemaUpgrader.DeleteDatabase();
            }
        }

        private void OnSetConnected(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                // Only this branch disables menus around the modal form and re-enables them
                // afterwards. If ShowMaintenanceForm throws, EnableMenus is not reached.
                DisableMenus();
                DatabaseMaintenance.ShowMaintenanceForm(IsConnected);
                EnableMenus();
            }
            else
            {
                DatabaseMaintenance.ShowMaintenanceForm(IsConnected);
            }
        }

        private void OnImportDbf(object sender, EventArgs e)
        {
            if (!GlobalSettings.IsInitialized)
            {
                // Reads a DBF file at the same three-character-trimmed path that UpdateMenuState
                // checks for.
                DataTable settingsTable = TorlevikApi.Api.DataTableFromDbf(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3));
                // A missing table or one with fewer than six rows ends the handler silently.
                if (settingsTable == null || settingsTable.Rows.Count < 6)
                {
                    return;
                }
                // Trailing padding is trimmed before the form reads the table.
                TorlevikApi.Api.TrimEndDataTable(settingsTable);
                using (ConnectionSettingsForm form = new ConnectionSettingsForm(settingsTable))
                {
                    form.ShowDialog();
                    if (form.DialogResult == DialogResult.OK)
                    {
                        string format = StringTable.Lookup(739553);
                        // Arguments follow the format's placeholder order {0} to {4}: server,
                        // database, login, language, and the integrated-security choice.
                        object[] values = new object[5];
                        values[0] = TorlevikApi.Api.UnquoteFox(form.serverTextBox.Text);
                        values[1] = TorlevikApi.Api.UnquoteFox(form.databaseTextBox.Text);
                        values[2] = TorlevikApi.Api.UnquoteFox(form.loginTextBox.Text);
                        // With no language selected, a looked-up default is used instead.
                        values[3] = form.languageComboBox.SelectedValue == null ? StringTable.Lookup(299) : form.languageComboBox.SelectedValue;
                        values[4] = form.integratedSecuritySwitch.Value ? StringTable.Lookup(18558) : StringTable.Lookup(18551);
                        string command = string.Format(format, values);
                        // The command is prefixed and sent to the host; nothing is routed unless
                        // the dialog returned OK.
                        AppInfo.RouteMessage(StringTable.Lookup(605908) + command);
                    }
                }
            }
            else
            {
                // Initialized mode opens the form without a settings table; the finally block
                // disposes it the way a using block would.
                ConnectionSettingsForm settingsForm = new ConnectionSettingsForm(null);
                try
                {
                    settingsForm.ShowDialog();
                }
                finally
                {
                    if (settingsForm != null)
                    {
                        ((IDisposable)settingsForm).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a separated list of signature enum names filtered by Footer and SortOrder,
        /// registers it, runs maintenance scripts, then shows the users form. When MaxItems is
        /// below 800, the handler routes a message and returns before any of that.
        /// </summary>
        private void OnRegisterSignatures(object sender, EventArgs e)
        {
            if (GlobalSettings.MaxItems < 800)
            {
                DisableMenus();
                AppInfo.RouteMessage(StringTable.Lookup(740077));
                return;
            }
            StringBuilder signatures = new StringBuilder();
            // Each check compares the current name with a looked-up name and skips it with
            // continue when the required setting is absent. A name that matches no check is kept.
            foreach (string name in Enum.GetNames(typeof(TorlevikUi.Sig._SigEnum)))
            {
                if (name == StringTable.Lookup(110455))
                {
                    // This name is dropped only when Footer matches one of three values and
                    // SortOrder lacks the token. With any other Footer it is kept.
                    if (GlobalSettings.Footer == StringTable.Lookup(163994) || (GlobalSettings.Footer == StringTable.Lookup(163987) || GlobalSettings.Footer == StringTable.Lookup(740132)))
                    {
                        if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(85142)))
                        {
                            continue;
                        }
                    }
                }
                if (name == StringTable.Lookup(41871))
                {
                    if (GlobalSettings.Footer == StringTable.Lookup(85131))
                    {
                        continue;
                    }
                }
                if (name == StringTable.Lookup(110462))
                {
                    // Kept when SortOrder contains the token or Footer equals the value; dropped
                    // only when both fail.
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(85142)))
                    {
                        if (!(GlobalSettings.Footer == StringTable.Lookup(85131)))
                        {
                            continue;
                        }
                    }
                }
                // These checks keep a name only when SortOrder contains that same looked-up
                // string.
                if (name == StringTable.Lookup(85151))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(85151)))
                    {
                        continue;
                    }
                }
                if (name == StringTable.Lookup(85158))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(85158)))
                    {
                        continue;
                    }
                }
                if (name == StringTable.Lookup(85165))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(85165)))
                    {
                        continue;
                    }
                }
                if (name == StringTable.Lookup(85174))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(85174)))
                    {
                        continue;
                    }
                }
                if (name == StringTable.Lookup(43578))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(43578)))
                    {
                        continue;
                    }
                }
                // These two names depend on a different token than the name itself.
                if (name == StringTable.Lookup(740143))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(27918)))
                    {
                        continue;
                    }
                }
                if (name == StringTable.Lookup(740154))
                {
                    if (!GlobalSettings.SortOrder.Contains(StringTable.Lookup(33252)))
                    {
                        continue;
                    }
                }
                // Enum values 0 and 9 are never added, whatever the filters above decide.
                if (name != ((TorlevikUi.Sig._SigEnum)0).ToString())
                {
                    if (name != ((TorlevikUi.Sig._SigEnum)9).ToString())
                    {
                        // The separator goes only before the second and later names, so names A
                        // and B give A, separator, B. If every name is filtered out, an empty
                        // string is registered.
                        signatures.Append((signatures.Length == 0 ? "" : StringTable.Lookup(170535)) + name);
                    }
                }
            }
            // Signatures are registered before the maintenance scripts run and before the users
            // form opens.
            TorlevikUi.Globals.Main.RegisterSigs(signatures.ToString());
            DatabaseMaintenance.RunMaintenanceScripts();
            using (TorlevikUi.Forms.Param.ParamUsersForm usersForm = new TorlevikUi.Forms.Param.ParamUsersForm(true))
            {
                usersForm.StartPosition = FormStartPosition.CenterScreen;
                usersForm.ShowDialog();
            }
        }

        private void OnOpenGroups(object sender, EventArgs e)
        {
            // Unlike currencies, groups open without the MaxItems check.
            TorlevikUi.Forms.Param.ParamGroupesForm groupsForm = new TorlevikUi.Forms.Param.ParamGroupesForm();
            try
            {
                groupsForm.StartPosition = FormStartPosition.CenterScreen;
                groupsForm.ShowDialog();
            }
            finally
            {
                if (groupsForm != null)
                {
                    ((IDisposable)groupsForm).Dispose();
                }
            }
        }

        private void OnOpenCurrencies(object sender, EventArgs e)
        {
            // Same 800 threshold as OnRegisterSignatures, with its own message.
            if (GlobalSettings.MaxItems < 800)
            {
                DisableMenus();
                AppInfo.RouteMessage(StringTable.Lookup(740167));
                return;
            }
            using (TorlevikUi.Forms.Param.ParamCurrenciesForm currenciesForm = new TorlevikUi.Forms.Param.ParamCurrenciesForm())
            {
                currenciesForm.StartPosition = FormStartPosition.CenterScreen;
                currenciesForm.ShowDialog();
            }
        }

        private void OnExportTable(object sender, EventArgs e)
        {
            // Uninitialized mode exports the selected users to an XML file and routes a message
            // naming the login and that file. Initialized mode renames a login in-process instead.
            if (!GlobalSettings.IsInitialized)
            {
                DatabaseMaintenance.UserSelection selection = DatabaseMaintenance.SelectUser();
                if (!selection.IsConfirmed)
                {
                    return;
                }
                // A cancel at either prompt returns before any file is written.
                if (!TorlevikUi.Dialogs.AnswerYesNo(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(740226), StringTable.Lookup(740303), StringTable.Lookup(423)), "", GlobalSettings.PrimaryText))
                {
                    return;
                }
                // The GUID gives each export a distinct file name, so earlier exports are not
                // overwritten.
                string fileName = StringTable.Lookup(737555) + TorlevikApi.Api.GetGuid() + StringTable.Lookup(602479);
                TorlevikApi.Api.DataTableToXmlFile(selection.Users, fileName);
                // Menus are disabled only after the XML file is written.
                DisableMenus();
                ExternalAppHost host = AppInfo;
                string[] parts = new string[5];
                parts[0] = StringTable.Lookup(740406);
                parts[1] = selection.Login;
                parts[2] = StringTable.Lookup(105064);
                parts[3] = fileName;
                parts[4] = StringTable.Lookup(84284);
                host.RouteMessage(string.Concat(parts));
                return;
            }
            // Each Iif_langue call receives Globals.Langue and three looked-up candidates; the
            // results form the first two arguments.
            DatabaseMaintenance.RenameUserLogin(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(740491), StringTable.Lookup(740540), StringTable.Lookup(740595)), TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(740644), StringTable.Lookup(740655), StringTable.Lookup(740644)) + StringTable.Lookup(740666), StringTable.Lookup(72417));
        }
    }
}
