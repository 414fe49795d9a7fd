/*
 * Routes each string passed to ProcessTorlevikMessage to one branch, chosen by exact match, by
 * prefix, or by fixed-length leading text compared with StringTable lookups; most branches return
 * as soon as they have acted. The branches update static state in GlobalSettings, AppInfo,
 * LicenseGuard and Labels, and switch controls and timers on the form. Many payloads are read at
 * fixed character offsets and others as delimited fields through Api.StrExtract, so senders must
 * keep those layouts exactly. The user branch rebuilds the ribbon only after a startup or
 * startup-data message has set AppInfo.IsStarted.
 */
#pragma warning disable 1591, 0108, 0168
namespace App.Menus {
    using System;
    using System.IO;
    
    
    internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm {
        /// <summary>
        /// Branch order matters: the 13-character status prefix is tested first, then two exact
        /// messages, then the 8-character startup-data prefix, then the remaining messages in
        /// sequence. A string that matches nothing falls through without effect.
        /// </summary>
        public void ProcessTorlevikMessage(string s) {
            // A length of at least 15 is required because the two flag characters sit at indexes
            // 13 and 14.
            if ((s.Length > 14)) {
                if ((s.Substring(0, 13) == StringTable.Lookup("FXOC_VwTtg"))) {
                    // IsStarted is captured before it is set, so only the first such message
                    // brings the window to the front and arms ActivationTimer. Later ones only
                    // refresh the connection and licence flags.
                    bool bSkipMsgStarting = AppInfo.IsStarted;
                    // Each flag is true only when its single character equals the looked-up value;
                    // any other character gives false.
                    IsConnected = (s.Substring(13, 1) == StringTable.Lookup("MmFRVB09yTXMaspM0w"));
                    IsLicensed = (s.Substring(14, 1) == StringTable.Lookup("MmFRVB09yTXMaspM0w"));
                    AppInfo.IsStarted = true;
                    MainRibbon.Refresh();
                    if (bSkipMsgStarting) {
                        return;
                    }
                    else {
                        TorlevikWM.WMdll.SetForegroundWindow(this.Handle);
                        // The Tag tells the ActivationTimer handler which action to take when it
                        // fires.
                        ActivationTimer.Tag = StringTable.Lookup("fUzCm8KksK4");
                        ActivationTimer.Enabled = true;
                        return;
                    }
                }
            }
            if ((s == StringTable.Lookup("mGbBlsOYZQ"))) {
                EnableMenus();
                return;
            }
            else if ((s == StringTable.Lookup("r8LAi2J5qg"))) {
                // The panel takes the transparency key colour, so the content area is drawn
                // see-through.
                ApplyTransparencyKey(System.Drawing.Color.Fuchsia);
                ContentPanel.BackColor = this.TransparencyKey;
                return;
            }
            if ((s.Length > 8)) {
                if ((s.Substring(0, 8) == StringTable.Lookup("qmfBncWOZKY"))) {
                    AppInfo.IsStarted = true;
                    // From here on s holds only the payload after the 8-character prefix. Every
                    // StrExtract call below reads field N from it, using the same two delimiters.
                    s = s.Substring(8, (s.Length - 8));
                    // Field 1 is the server address. Field 2 is the status-bar text.
                    GlobalSettings.ServerAddress = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 1);
                    StatusLabel.Text = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 2);
                    // The settings file is taken from the server address folder when it exists
                    // there. Otherwise a differently named file in the application's startup
                    // folder is used.
                    string strDbIni = TorlevikApi.Api.Iif(System.IO.File.Exists((TorlevikApi.Api.AddBS(GlobalSettings.ServerAddress) + StringTable.Lookup("wcauw4TDkw0"))), (TorlevikApi.Api.AddBS(GlobalSettings.ServerAddress) + StringTable.Lookup("wcauw4TDkw0")), (TorlevikApi.Api.AddBS(System.Windows.Forms.Application.StartupPath) + StringTable.Lookup("lcahwqg")));
                    GlobalSettings.Comment = TorlevikApi.Api.MemFileReadString(strDbIni, StringTable.Lookup("m8KmacOSn53Clg"));
                    GlobalSettings.Notes = TorlevikApi.Api.MemFileReadString(strDbIni, StringTable.Lookup("pceUwZqIdMOw"));
                    // A looked-up sequence in the stored version is swapped for the current
                    // culture's decimal separator, so Single.TryParse reads it under that culture.
                    string sVersion = TorlevikApi.Api.MemFileReadString(strDbIni, StringTable.Lookup("t8KFlcWUr49Gw6w")).Replace(StringTable.Lookup("fsK8f8KaLQ"), System.Convert.ToString(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                    float fVersion = 0;
                    // On a parse failure fVersion stays 0, which makes AppVersion 0.
                    System.Single.TryParse(sVersion, out fVersion);
                    // The version is scaled by 100 and truncated. For example, 7.5 becomes 750,
                    // which passes the 730 test below and shows DisconnectButton.
                    GlobalSettings.AppVersion = ((int)((fVersion * 100)));
                    string strAppTitle = TorlevikApi.Api.MemFileReadString(strDbIni, StringTable.Lookup("m8KFlcNLw6lSYBEawotDIQ"));
                    // An empty title leaves the form's existing caption in place.
                    if ((strAppTitle != "")) {
                        this.Text = strAppTitle;
                    }
                    // Field 3 must name a TypeDbEnum member. Enum.Parse throws for any other text.
                    GlobalSettings.DatabaseType = ((Torlevik.TypeDbEnum)(Enum.Parse(typeof(Torlevik.TypeDbEnum), TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 3))));
                    // An Mdb database in a 64-bit process, or an SQL database marked Supports64Bit
                    // in a 32-bit process, shows a stop dialog. Processing of the message
                    // continues after either dialog.
                    if ((GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.Mdb) 
                                && (GlobalSettings.Is64BitProcess)) {
                        TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup("mKjToqTBtrSzrZeto6bXs4Oc0pzcpJXi7b7cveOsuMW0b7Tgv6XKtr6zpQ"), StringTable.Lookup("mKPUpM4"), StringTable.Lookup("ewgIeQ")));
                    }
                    else if (((GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL) 
                                && (GlobalSettings.Supports64Bit 
                                && (GlobalSettings.Is64BitProcess == false)))) {
                        TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup("mKjToqTBtrSzrZeto6bXs4Oc0pzcpJXi7b7cveOsuMW0b7Tgv6XKtr6zpQ"), StringTable.Lookup("mKPUpM8"), StringTable.Lookup("ewg")));
                    }
                    // Fields 4, 5 and 6 give the licence server address, the region, and the flag
                    // that says whether ribbons come from the central database.
                    LicenseGuard.serverAddress = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 4);
                    GlobalSettings.Region = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 5);
                    GlobalSettings.RibbonsInCentralDatabase = (TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 6) == StringTable.Lookup("f8K3"));
                    int i;
                    // For SQL databases, IsWeb is set to true only around this block. The block
                    // opens ten connections one after another, runs a query on each one that has a
                    // Connection, and closes it.
                    if ((GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL)) {
                        TorlevikApi.Api.IsWeb = true;
                        for (i = 1; (i <= 10); i++) {
                            TorlevikApi.TorlevikSqlConnection conn = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.ServerAddress);
                            if ((conn.Connection != null)) {
                                TorlevikApi.Api.Zselect(conn, StringTable.Lookup("uMKowqvDqMK1"));
                                conn.Connection.Close();
                            }
                        }
                        TorlevikApi.Api.IsWeb = false;
                    }
                    // The ribbon is built after the database type, version and central-ribbon flag
                    // are set, since these are read from GlobalSettings.
                    RibbonMenuBuilder.PopulateRibbon(this);
                    // Versions below 7.30 show ConnectButton. From 7.30 on, DisconnectButton is
                    // shown instead.
                    if ((GlobalSettings.AppVersion < 730)) {
                        ConnectButton.Visible = true;
                        DisconnectButton.Visible = false;
                    }
                    else {
                        ConnectButton.Visible = false;
                        DisconnectButton.Visible = true;
                    }
                    ToolButtonB.Enabled = (GlobalSettings.ExportFolder != null);
                    // The licence connection check runs only when field 4 gave a non-empty
                    // address.
                    if ((LicenseGuard.serverAddress != "")) {
                        bool connected = LicenseGuard.CheckConnection(false);
                    }
                    // Field 7 is optional. When it is present it must be an integer, or
                    // Convert.ToInt32 throws before StartServer is called.
                    string sSeq = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 7);
                    if ((sSeq != "")) {
                        ServerConnection.StartServer(System.Convert.ToInt32(sSeq));
                    }
                    return;
                }
            }
            if ((s == StringTable.Lookup("mmXDmsWRwbCNrcKY"))) {
                // The true argument goes to FinishStartup. What it selects is decided there.
                FinishStartup(true);
                return;
            }
            else if ((s == StringTable.Lookup("mmXDmMKNw4l4w7rDug"))) {
                ContentPanel.BackColor = System.Drawing.Color.White;
                SyncTimer.Enabled = false;
                SecondaryLabel.Text = "";
                SecondaryLabel.Visible = false;
                return;
            }
            else if ((s == StringTable.Lookup("w5BSwqjCt3rCj8OgZg"))) {
                // isRefreshing is set before Application.Exit, so code that runs during shutdown
                // can tell this exit apart from a normal close.
                SyncTimer.Enabled = false;
                SecondaryLabel.Text = "";
                SecondaryLabel.Visible = false;
                ContentPanel.BackColor = System.Drawing.Color.White;
                isRefreshing = true;
                System.Windows.Forms.Application.Exit();
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w4VSwqjCtxPCusKMYQ"))) {
                // The digits start at index 15. With the trailing looked-up marker present, the
                // last character is dropped. For example, a 19-character message with the marker
                // yields digits from indexes 15 to 17.
                if (s.EndsWith(StringTable.Lookup("dcOr"))) {
                    progressBar.Maximum = System.Convert.ToInt32(s.Substring(15, (s.Length - 16)));
                }
                else {
                    progressBar.Maximum = System.Convert.ToInt32(s.Substring(15, (s.Length - 15)));
                }
                progressBar.Visible = true;
                CountdownBar.RecalcLayout();
                // Only messages with the trailing marker pump the message loop at once, so the bar
                // repaints while the sender keeps working.
                if (s.EndsWith(StringTable.Lookup("dcOr"))) {
                    System.Windows.Forms.Application.DoEvents();
                }
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w5VSwqjCtxPCu8KYZSw"))) {
                if (s.EndsWith(StringTable.Lookup("dcOr"))) {
                    // The payload after index 18 is added to the current value, not assigned.
                    // Senders must keep the running total within Maximum.
                    progressBar.Value = (progressBar.Value + System.Convert.ToInt32(s.Substring(18, (s.Length - 19))));
                }
                else {
                    progressBar.Value = (progressBar.Value + System.Convert.ToInt32(s.Substring(18, (s.Length - 18))));
                }
                // An explicit refresh is done only after GlobalSettings reports initialisation.
                if (GlobalSettings.IsInitialized) {
                    progressBar.Refresh();
                }
                if (s.EndsWith(StringTable.Lookup("dcOr"))) {
                    System.Windows.Forms.Application.DoEvents();
                }
                return;
            }
            else if ((s == StringTable.Lookup("w4VSwqjCtxPClMOQcw"))) {
                // The value is reset before hiding, so the next maximum starts from zero.
                if ((progressBar.Value > 0)) {
                    progressBar.Value = 0;
                }
                progressBar.Visible = false;
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w5hSwqjCtxPCisK1Zw"))) {
                // A single character at index 14 enables or disables the home page, the report
                // tab, the report page and Guard together.
                bool blnBottoniBlocco = (s.Substring(14, 1) == StringTable.Lookup("f8K3"));
                homePage.Enabled = blnBottoniBlocco;
                reportTabDefinition.Enabled = blnBottoniBlocco;
                reportPage.Enabled = blnBottoniBlocco;
                Guard.Enabled = blnBottoniBlocco;
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w5hSw4bCkRzCiMOKcw"))) {
                TorlevikWM.WMdll.SetForegroundWindow(this.Handle);
                // Everything after the first 12 characters is handed to WebNavigate, after the
                // window is brought forward.
                TorlevikApi.Api.WebNavigate(s.Substring(12, (s.Length - 12)));
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w5hSw4bCkRzCicO0bQ"))) {
                // The layout is fixed: user id at indexes 10 to 19, one language character at 20,
                // and three role flags at 21, 22 and 23. The message must be at least 24
                // characters long.
                GlobalSettings.UserId = s.Substring(10, 10);
                GlobalSettings.PrimaryText = s.Substring(20, 1);
                GlobalSettings.IsGescomUser = (s.Substring(21, 1) == StringTable.Lookup("MmFRVB09yTXMaspM0w"));
                GlobalSettings.IsCptaUser = (s.Substring(22, 1) == StringTable.Lookup("MmFRVB09yTXMaspM0w"));
                GlobalSettings.IsExtUser = (s.Substring(23, 1) == StringTable.Lookup("MmFRVB09yTXMaspM0w"));
                GlobalSettings.ServerAddress = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 1);
                // Field 2 selects which menu table is loaded from file before the ribbon can be
                // rebuilt.
                string strTipoAzioneCategoria = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("l4nFo8aSbdcw"), StringTable.Lookup("fsKvw6DDrB8"), 2);
                RibbonMenuBuilder.LoadMenuTableFromFile(strTipoAzioneCategoria);
                // The user ident and workstation name use their own start and end markers instead
                // of the shared delimiters.
                GlobalSettings.UserIdent = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w5hSw7HDgCrCtsK1Yhg"), StringTable.Lookup("w5hSw7HDgCrCtsK1Yg4"));
                GlobalSettings.WorkstationName = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("wqJVw6XCvT3Chw"), StringTable.Lookup("wqpVw6XCvTc"));
                ApplyLanguage(GlobalSettings.PrimaryText);
                // The ribbon is rebuilt only when startup has already happened. Otherwise the
                // startup-data branch builds it later.
                if (AppInfo.IsStarted) {
                    RibbonMenuBuilder.PopulateRibbon(this);
                }
                return;
            }
            else if ((s == StringTable.Lookup("w799fETCncOsScKbYhnDuw"))) {
                // Logging out stops the CRM engine timer when one exists, removes custom ribbon
                // content, and clears the user identity and cached menu table.
                if (TorlevikUi.Globals.EngineCrm != null) {
                    TorlevikUi.Globals.EngineCrm.EnableTimer(false);
                }
                Torlevik.RibbonCustomContainer.RibbonCustomRemove();
                GlobalSettings.UserId = "";
                GlobalSettings.UserIdent = "";
                RibbonMenuBuilder.CachedMenuTable = null;
                GlobalSettings.CanCustomizeRibbon = false;
                foreach (string strModuleID in RibbonMenuBuilder.ModuleCodes) {
                    // Each module code needs a ribbon control named with the looked-up prefix plus
                    // that code, and that control must be a RibbonBarCleaner.
                    RibbonBarCleaner StarterChildForm = ((RibbonBarCleaner)(MainRibbon.Controls[(StringTable.Lookup("okPDqs64wqI") + strModuleID)]));
                    StarterChildForm.DisposeRibbonBars();
                }
                // The application menu is rebuilt only when item-host app info exists and
                // initialisation has finished.
                if (((GlobalSettings.ItemHost.AppInfo != null) 
                            && GlobalSettings.IsInitialized)) {
                    MenuBuilder2.BuildAppMenu();
                }
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("y4XDpcWResK3wrDCnw"))) {
                // The layout is: selection at indexes 11 to 20, active flag at 21, override label
                // at 22 to 31, and the fallback label from 32 to the end. The branch acts only
                // when no selection is stored yet or the stored one matches.
                string strSelezione = s.Substring(11, 10);
                if (((Labels.ExtraLabel == null) 
                            || (Labels.ExtraLabel == strSelezione))) {
                    // If the menu is already showing and the override label changes, a one-shot
                    // timer runs OnSessionGuardTick.
                    bool menuActive = (confirmButton.Enabled && ModuleMenu.Visible);
                    if (menuActive) {
                        System.EventHandler euTimerTick = new System.EventHandler(OnSessionGuardTick);
                        if ((Labels.OverrideLabel != s.Substring(22, 10))) {
                            new TorlevikUi._BaseClasses.TimerOneShot(euTimerTick);
                        }
                    }
                    bool boAttiva = (s.Substring(21, 1) == StringTable.Lookup("MmFRVB09yTXMaspM0w"));
                    Labels.OverrideLabel = s.Substring(22, 10);
                    Labels.FallbackLabel = s.Substring(32, (s.Length - 32));
                    Labels.DefaultLabel = GlobalSettings.ServerAddress;
                    Labels.ExtraLabel = strSelezione;
                    if (boAttiva) {
                        // An active flag with a non-blank override label shows ModuleMenu with
                        // text in the current language. Any language other than the first two
                        // looked-up codes falls back to the French text.
                        if ((Labels.OverrideLabel.Trim() != "")) {
                            if ((GlobalSettings.PrimaryText == StringTable.Lookup("wpk"))) {
                                ModuleMenu.Text = ModuleMenu.DutchText;
                            }
                            else if ((GlobalSettings.PrimaryText == StringTable.Lookup("wps"))) {
                                ModuleMenu.Text = ModuleMenu.EnglishText;
                            }
                            else {
                                ModuleMenu.Text = ModuleMenu.FrenchText;
                            }
                            ModuleMenu.Visible = true;
                            confirmButton.Enabled = true;
                            return;
                        }
                    }
                    // In every other case the confirm button is disabled and the menu is left as
                    // it is.
                    if (((boAttiva == false) 
                                || (Labels.OverrideLabel.Trim() == ""))) {
                        confirmButton.Enabled = false;
                    }
                }
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("wJhVw4g"))) {
                string strSelezione = s.Substring(12, 10);
                // Only a message whose selection at indexes 12 to 21 matches the stored one
                // disables confirmation and validates Guard's child items.
                if ((strSelezione == Labels.ExtraLabel)) {
                    confirmButton.Enabled = false;
                    if (ModuleMenu.Visible) {
                        bool executed = Guard.ValidateChildItems();
                    }
                }
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("OmEqVHEACEg"))) {
                // Each ribbon tab's Tag must hold a RibbonCustomContainer. Each one receives the
                // message without its first 13 characters.
                foreach (DevComponents.DotNetBar.RibbonTabItem rtiClick in GlobalSettings.RibbonTabs) {
                    Torlevik.RibbonCustomContainer rccParamValue = ((Torlevik.RibbonCustomContainer)(rtiClick.Tag));
                    rccParamValue.PassMessage(s.Substring(13, (s.Length - 13)));
                }
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("y4XDmsO2fMK5wrrCng"))) {
                // The child window handle is parsed as a 32-bit integer from index 28 to the end.
                AppInfo.ChildWindow = ((System.IntPtr)(System.Convert.ToInt32(s.Substring(28, (s.Length - 28)))));
                return;
            }
            else if ((s == StringTable.Lookup("f8Oow5zDscOiwozDoQ"))) {
                AppInfo.ChildWindow = System.IntPtr.Zero;
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("wqbDm8K3w6HCs8O2w4Q"))) {
                // The licence response starts at index 19. A looked-up marker in the message
                // bypasses both the failure and the success handling.
                string strTest = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("wo7DicOnLcK8wr8"), StringTable.Lookup("w7vDo8Oox6JHN8OPw4w"));
                bool boG2 = s.Contains(StringTable.Lookup("w7rDiMOu"));
                if (((LicenseGuard.ReadLicenseResponse(s.Substring(19, (s.Length - 19))) == false) 
                            && (boG2 == false))) {
                    // On failure the fade timer runs and the counter rises, unless the test field
                    // equals the looked-up value. The counter goes back to 0 when it reaches 10.
                    // For example, the tenth failure leaves it at 0.
                    fadeTimer.Enabled = true;
                    if ((strTest != StringTable.Lookup("f8K3"))) {
                        LicenseGuard.attemptCount++;
                    }
                    if ((LicenseGuard.attemptCount >= 10)) {
                        LicenseGuard.attemptCount = 0;
                    }
                }
                else {
                    if ((boG2 == false)) {
                        // On success the counter is reset, fading stops and the version text is
                        // hidden. An alert appears only when the test field matches.
                        LicenseGuard.attemptCount = 0;
                        fadeTimer.Enabled = false;
                        versionText.Visible = false;
                        if ((strTest == StringTable.Lookup("f8K3"))) {
                            LicenseGuard.ShowAlert(StringTable.Lookup("wrFMw47CpSfCi8O_w53DqMO-w5/CncO8e8Ouw7TDk8OAd8K9Kw"));
                        }
                    }
                }
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w5LDm8K1w7fCt8OowpNbx47DkQ"))) {
                string strMsg = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w7bDg8OyCcOvwrQ"), StringTable.Lookup("wpchTFUmecO-woc"));
                string strTitle = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("wqccZ8O7IUBfw6fDnA"), StringTable.Lookup("w4pgMcO8PknCisOIwqA"));
                string strTime = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w4pQb8K_x48dwqI"), StringTable.Lookup("wqlrZw8Pwo3CgA"));
                // If the time field is missing or not an integer, intTime stays 0 and is passed to
                // the notification as 0.
                int intTime = 0;
                if ((strTime != "")) {
                    bool parsed = int.TryParse(strTime, out intTime);
                }
                Torlevik.Notify.NotifyAlertInfo cNotify = new Torlevik.Notify.NotifyAlertInfo(strTitle, strMsg, intTime);
                cNotify.Show();
                return;
            }
            else if (s.StartsWith(StringTable.Lookup("w7LDv8O6w5jCpsKicg0"))) {
                // When IsModuleAruba returns true for the looked-up module, all countdown messages
                // are ignored.
                if (TorlevikUi._Divers.IsModuleAruba(StringTable.Lookup("wr7Cj8Ojw5zCsGXCk8Kc"))) {
                }
                else {
                    // The shown flag and the start and end times are taken from marker-delimited
                    // fields. The last-done date is read with another end marker.
                    GlobalSettings.IsCountdownShown = (TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w4PDncO_Lw"), StringTable.Lookup("wqvDh8OaBQ")) == StringTable.Lookup("TUDDnQ"));
                    GlobalSettings.CountdownStartTime = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w43Dj8OzNw"), StringTable.Lookup("w5HDhsOTWMOTwpw"));
                    GlobalSettings.CountdownEndTime = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w43Dj8OzNw"), StringTable.Lookup("w5HDhsOTOwFAw7jCpw"));
                    string strDate = TorlevikApi.Api.StrExtract(s, StringTable.Lookup("w43Dj8OzNw"), StringTable.Lookup(737027));
                    // The date must be exactly 10 characters with the same separator at indexes 2
                    // and 5, in day, month, year order. For example, 31, 12 and 2024 give 31
                    // December 2024. An impossible date throws inside the try and leaves the
                    // previous date unchanged.
                    if (((strDate.Length == 10) 
                                && ((strDate.Substring(2, 1) == StringTable.Lookup(19572)) 
                                && (strDate.Substring(5, 1) == StringTable.Lookup(19572))))) {
                        try {
                            GlobalSettings.CountdownLastDoneDate = new System.DateTime(TorlevikApi.Api.ValSafeInt(TorlevikApi.Api.Right(strDate, 4)), TorlevikApi.Api.ValSafeInt(strDate.Substring(3, 2)), TorlevikApi.Api.ValSafeInt(strDate.Substring(0, 2)));
                        }
                        catch {
                        }
                    }
                    // The sync timer restarts unless the message contains a looked-up marker.
                    // UpdateCountdown is then called directly to refresh the display at once.
                    if ((s.Contains(StringTable.Lookup("w5XDlsOYOn8Lw47DpAk")) == false)) {
                        SyncTimer.Enabled = true;
                    }
                    this.UpdateCountdown(null, null);
                    return;
                }
            }
            else if ((s == StringTable.Lookup("py/DhsKRNXM3"))) {
                if (TorlevikUi._Divers.IsModuleAruba(StringTable.Lookup("wr7Cj8Ojw5zCsGXCk8Kc"))) {
                }
                else {
                    SyncTimer.Enabled = false;
                    SecondaryLabel.Text = "";
                    SecondaryLabel.Visible = false;
                    return;
                }
            }
            else if ((s == StringTable.Lookup("w7nDksKIOXzCvMOhw74d"))) {
                if (TorlevikUi._Divers.IsModuleAruba(StringTable.Lookup("wr7Cj8Ojw5zCsGXCk8Kc"))) {
                }
                else {
                    SyncTimer.Enabled = true;
                    this.UpdateCountdown(null, null);
                    return;
                }
            }
            else if (s.StartsWith(StringTable.Lookup("w7LDq8OgPnwNw7DDqQs"))) {
                if (TorlevikUi._Divers.IsModuleAruba(StringTable.Lookup("wr7Cj8Ojw5zCsGXCk8Kc"))) {
                }
                else {
                    // The text after the first 15 characters has to match the same 10-character
                    // day, month, year layout as above.
                    string s15 = s.Substring(15);
                    if (((s15.Length == 10) 
                                && ((s15.Substring(2, 1) == StringTable.Lookup(19572)) 
                                && (s15.Substring(5, 1) == StringTable.Lookup(19572))))) {
                        try {
                            GlobalSettings.CountdownLastDoneDate = new System.DateTime(TorlevikApi.Api.ValSafeInt(TorlevikApi.Api.Right(s15, 4)), TorlevikApi.Api.ValSafeInt(s15.Substring(3, 2)), TorlevikApi.Api.ValSafeInt(s15.Substring(0, 2)));
                        }
                        catch {
                        }
                    }
                }
            }
            else if ((s == StringTable.Lookup("y4XCpQ"))) {
                // StatusAnimation is hidden.
                StatusAnimation.Visible = false;
                return;
            }
            else if ((s == StringTable.Lookup("y4XCosOuVw"))) {
                // Main-form timer work is delegated to PimTimerTick with the current server
                // address, this form and the user id.
                GlobalSettings.MainForm.PimTimerTick(GlobalSettings.ServerAddress, this, GlobalSettings.UserId);
                return;
            }
        }
    }
}
#pragma warning restore 1591, 0108, 0168
