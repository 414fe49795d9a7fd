/*
 * Handles callbacks from the hosting engine and events from the main form. It shows a countdown to
 * a daily time window, where a "day" runs from 07:00 to 07:00, and routes a message when the
 * window is reached. It copies engine globals into GlobalSettings and builds menus and ribbons,
 * mostly by forwarding to MenuBuilder, RibbonMenuBuilder or Localizer. It also loads the
 * background logo, opens PIM alert windows without duplicates, grays the system-menu Close
 * command, and opens dropped files. State is shared through GlobalSettings and TorlevikUi.Globals.
 */
using System;

namespace App.Menus {
    using System.Windows.Forms;
    using System.Drawing;
    using System.IO;
    using TorlevikUi;
    using DevComponents.DotNetBar;
    using TorlevikUi.Interfaces;
    using TorlevikUi.Sig;
    using System.Reflection;
    using TorlevikApi;
    using System.Linq;
    using Torlevik;
    using Torlevik.Notify;
    using TorlevikComponents;
    using System.ComponentModel;
    using TorlevikUi.AnimGif;
    using System.Data;
    using System.Globalization;

    internal partial class StarterMainForm : RibbonBaseForm, IStarterMainForm {

        /// <summary>
        /// Win32 flag telling EnableMenuItem that the item argument is a command identifier rather
        /// than a position; FormClosable ORs it with MenuGrayed to disable Close.
        /// </summary>
        private const int MF_BYCOMMAND = 0x00000000;

        /// <summary>
        /// Does nothing unless at least one bound is set and CountdownLastDoneDate differs from the
        /// current business day. Before 07:00 the business day is yesterday, so at 03:00 on the
        /// 10th it is the 9th.
        /// </summary>
        private void UpdateCountdown(object sender, EventArgs e) {
            if (GlobalSettings.CountdownStartTime != "" || GlobalSettings.CountdownEndTime != "") {
                if (GlobalSettings.CountdownLastDoneDate != DateTime.Today.AddDays(DateTime.Now.Hour<7?-1:0)) {
                    DateTime HDebut;
                    // An empty bound becomes a far-future sentinel, so the other bound alone
                    // defines the window start and the message keeps firing after it; the sentinel
                    // formats as "23:59" in the routed message.
                    if (GlobalSettings.CountdownStartTime == "") {
                        HDebut = new DateTime(2999, 12, 31, 23, 59, 0);
                    } else {
                        // Reads "HH:mm" by position, so a time shorter than five characters makes
                        // Substring throw. Hours before 7 fall on the next calendar day of the
                        // business day. At 20:00 on the 10th, "02:30" gives the 11th 02:30. At
                        // 03:00 on the 11th, -1 and +1 cancel out and give the same instant.
                        HDebut = DateTime.Today.AddDays((DateTime.Now.Hour<7?-1:0) + (Api.ValSafeInt(GlobalSettings.CountdownStartTime.Substring(0, 2))<7?1:0)).AddHours(Api.ValSafeInt(GlobalSettings.CountdownStartTime.Substring(0, 2))).AddMinutes(Api.ValSafeInt(GlobalSettings.CountdownStartTime.Substring(3, 2)));
                    }
                    DateTime HFin;
                    if (GlobalSettings.CountdownEndTime == "") {
                        HFin = new DateTime(2999, 12, 31, 23, 59, 0);
                    } else {
                        HFin = DateTime.Today.AddDays((DateTime.Now.Hour<7?-1:0) + (Api.ValSafeInt(GlobalSettings.CountdownEndTime.Substring(0, 2))<7?1:0)).AddHours(Api.ValSafeInt(GlobalSettings.CountdownEndTime.Substring(0, 2))).AddMinutes(Api.ValSafeInt(GlobalSettings.CountdownEndTime.Substring(3, 2)));
                    }

                    // Sorts the bounds so nvdebut is the earlier one, because the configured start
                    // may be later than the configured end.
                    DateTime nvdebut;
                    if (HDebut < HFin) {
                        nvdebut = HDebut;
                    } else {
                        nvdebut = HFin;
                    }
                    DateTime nvfin;
                    if (HDebut > HFin) {
                        nvfin = HDebut;
                    } else {
                        nvfin = HFin;
                    }
                    // diff is positive before the window opens; diffF becomes positive once the
                    // window has closed.
                    TimeSpan diff = nvdebut.Subtract(DateTime.Now);
                    TimeSpan diffF = DateTime.Now.Subtract(nvfin);
                    if (GlobalSettings.IsCountdownShown) {
                        if (diff.TotalSeconds > 0) {
                            // Only Hours and Minutes are shown, and seconds are truncated: a
                            // remaining 1 h 05 min 30 s displays "01:05".
                            this.SecondaryLabel.Text = diff.Hours.ToString().PadLeft(2, '0') + ":" + diff.Minutes.ToString().PadLeft(2, '0');
                            // Layout is recalculated only when the label goes from hidden to
                            // shown, not on every text update.
                            if (this.SecondaryLabel.Visible == false) {
                                this.SecondaryLabel.Visible = true;
                                CountdownBar.RecalcLayout();
                            }
                        } else {
                            this.SecondaryLabel.Text = "";
                            this.SecondaryLabel.Visible = false;
                        }
                    }
                    // Fires from 120 s before the earlier bound until 120 s after the later one:
                    // for 22:00-23:00, from 21:58:00 up to 23:02:00. A null sender only refreshes
                    // the label. The message uses the unsorted bounds in invariant HH:mm form.
                    if (DateTime.Now >= nvdebut.AddSeconds(-120) && diffF.TotalSeconds < 120 && sender != null) {
                        this.SecondaryLabel.Text = "";
                        this.SecondaryLabel.Visible = false;
                        this.SecondaryLabel.Enabled = false;
                        GlobalSettings.ItemHost.AppInfo.RouteMessage(string.Format("{0}-{1}",HDebut.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo),HFin.ToString("HH:mm", DateTimeFormatInfo.InvariantInfo)));
                    }
                }
            }
        }

        /// <summary>
        /// Shifts the content panel by the bar height minus 5 pixels (a 30 px bar gives 25). A
        /// visible bar pushes the panel down and shrinks it; a hidden one does the reverse. Two
        /// calls in the same state shift it twice.
        /// </summary>
        private void ToggleMenuBarLayout(object sender, EventArgs e) {
            int recu = MainBar.Height-5;
            if (MainBar.Visible) {
                ContentPanel.Top = ContentPanel.Top + recu;
                ContentPanel.Height = ContentPanel.Height - recu;
            } else {
                ContentPanel.Top = ContentPanel.Top - recu;
                ContentPanel.Height = ContentPanel.Height + recu;
                // The white background is set only for the "Torlevik" data source.
                if (GlobalSettings.DataSourceName == "Torlevik") {
                    MainBar.BackColor = Color.White;
                }
            }
        }

        public void ProcessKeyFromBaseForm(KeyEventArgs e) {
            MenuBuilder.HandleShortcutKey(e);
        }

        public void UpdateSigMenu(Sig sig, string sigFormTri, IntPtr sigFormHandle) {
            MenuBuilder.BuildSigMenu(sig, sigFormTri, sigFormHandle);
        }

        /// <summary>
        /// Copies engine globals into GlobalSettings, then user flags from the CurrentUser row.
        /// </summary>
        public void MajuroUpdateGlobals(bool atStartUp) {
            GlobalSettings.Notes = TorlevikUi.Globals.TorlevikAppl.ToString();
            GlobalSettings.Comment = TorlevikUi.Globals.TorlevikOptions;
            GlobalSettings.Region = TorlevikUi.Globals.Params["PAYS"];
            GlobalSettings.AppVersion = TorlevikUi.Globals.TorlevikVersion;
            GlobalSettings.PrimaryText = TorlevikUi.Globals.Langue.ToString();
            // The only write in the other direction: the stored ServerAddress goes into the engine
            // parameter "VersionSetup".
            TorlevikUi.Globals.Params["VersionSetup"] = GlobalSettings.ServerAddress;
            if (TorlevikUi.Globals.CurrentUser != null) {
                GlobalSettings.UserId = TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20582)].ToString();
                GlobalSettings.UserIdent = TorlevikUi.Globals.CurrentUser["IDENTMED"].ToString();
                // IsCptaUser comes from the ORDRE column and IsGescomUser from COMPTABLE; a DBNull
                // in either makes Convert.ToBoolean throw.
                GlobalSettings.IsCptaUser = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser["ORDRE"]);
                GlobalSettings.IsGescomUser = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser["COMPTABLE"]);
                GlobalSettings.IsExtUser = true;
            } else {
                GlobalSettings.UserId = "";
                GlobalSettings.UserIdent = "";
                GlobalSettings.IsCptaUser = false;
                GlobalSettings.IsGescomUser = false;
                GlobalSettings.IsExtUser = false;
            }
        }

        /// <summary>
        /// The language is reapplied only when the button text differs from its translation. With
        /// onlyMenu set, the method returns before ServerAddress is refreshed from RepData.
        /// </summary>
        public void MajuroCreateMenu(bool onlyMenu) {
            MenuBuilder.BuildMainMenu();
            if (LanguageButton.Text != Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(734326), StringTable.Lookup(733491), StringTable.Lookup(2776))) {
                ApplyLanguage(GlobalSettings.PrimaryText);
            }
            if (onlyMenu) {
                return;
            }
            GlobalSettings.ServerAddress = TorlevikUi.Globals.RepData;
        }
        /// <summary>
        /// An empty PathIMAGELOGO hides the logo.
        /// </summary>
        public void MajuroUpdateBackgroundLogo() {
            if (TorlevikUi.Globals.Params["PathIMAGELOGO"]!="") {
                if (TorlevikUi.Globals.TorlevikVersion >= 860) {
                    // From engine version 860, a path recognised as a SQL file view is loaded from
                    // the database. The method returns even when no bytes arrive or decoding
                    // fails, so there is no disk fallback and visibility is left as it was.
                    if (TorlevikApi.Api.IsPathForSqlFileView(TorlevikUi.Globals.Params["PathIMAGELOGO"])) {
                        byte[] fileData = TorlevikApi.Api.SqlFileToBytes(TorlevikUi.Globals.Params["PathIMAGELOGO"]);
                        if (fileData != null) {
                            try {
                                LogoPicture.Image = TorlevikApi.Api.BytesToImage(fileData);
                                LogoPicture.Visible = true;
                            } catch {
                            }
                        }
                        return;
                    }
                }
                // Tries the path relative to MainDir first, then as given. Both the main form's
                // logo and the picture box are updated. Any exception is swallowed and the method
                // returns without hiding the logo.
                if (System.IO.File.Exists(TorlevikUi.Globals.MainDir+ TorlevikUi.Globals.Params["PathIMAGELOGO"]) || System.IO.File.Exists(TorlevikUi.Globals.Params["PathIMAGELOGO"])) {
                    try {
                        if (System.IO.File.Exists(TorlevikUi.Globals.MainDir + TorlevikUi.Globals.Params["PathIMAGELOGO"])) {
                            GlobalSettings.MainForm.ReplaceLogo(TorlevikUi.Globals.MainDir + TorlevikUi.Globals.Params["PathIMAGELOGO"]);
                            LogoPicture.ImageLocation = TorlevikUi.Globals.MainDir + TorlevikUi.Globals.Params["PathIMAGELOGO"];
                            LogoPicture.Visible = true;
                        } else if (System.IO.File.Exists(TorlevikUi.Globals.Params["PathIMAGELOGO"])) {
                            GlobalSettings.MainForm.ReplaceLogo(TorlevikUi.Globals.Params["PathIMAGELOGO"]);
                            LogoPicture.ImageLocation = TorlevikUi.Globals.Params["PathIMAGELOGO"];
                            LogoPicture.Visible = true;
                        }
                    } catch {
                    }
                    return;
                }
            }
            // Reached only when the path is empty or neither file exists.
            LogoPicture.Visible = false;
        }


        /// <summary>
        /// Swaps the connect and disconnect buttons. The menu table must be loaded before the
        /// ribbon is populated from it.
        /// </summary>
        public void MajuroCreateRibbons() {
            ConnectButton.Visible = false;
            DisconnectButton.Visible = true;
            RibbonMenuBuilder.LoadMenuTable();
            RibbonMenuBuilder.PopulateRibbon(this);
        }

        /// <summary>
        /// Shows the error log only for a roaming session, while the status animation is hidden and
        /// the log file exists under the Theme path. The panel-visible check reads the file only
        /// once per showing.
        /// </summary>
        private void ShowNoticeIfAvailable(object sender, EventArgs e) {
            if (GlobalSettings.ItemHost.AppInfo != null) {
                if (GlobalSettings.ItemHost.AppInfo.IsRoaming == true) {
                    if (StatusAnimation.Visible == false) {
                        if (File.Exists(GlobalSettings.Theme + "ErrorLogs.log")) {
                            if (NoticePanel.Visible != true) {
                                NoticePanel.Text = Api.FileToStr(GlobalSettings.Theme + "ErrorLogs.log");
                                NoticePanel.Visible = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for an empty name or a missing resource. The image is copied into a new
        /// Bitmap because Image.FromStream needs its stream for the image's lifetime and both are
        /// disposed here.
        /// </summary>
        public Image MajuroMenuImageFromName(string imageName) {
            if (String.IsNullOrEmpty(imageName)) {
                return null;
            }
            using (Stream imgStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Lookup(743303) + imageName)) {
                if (imgStream == null) {
                    return null;
                }
                using (Image img = Image.FromStream(imgStream)) {
                    return new Bitmap(img);
                }
            }
        }

        public Bar Mainmenu {
            get {
                return MainBar;
            }
        }

        /// <summary>
        /// For the "Torlevik" source the visible caption label is returned; otherwise the visible
        /// status label. A hidden label yields "".
        /// </summary>
        public string NomUtilText {
            get {
                if (GlobalSettings.DataSourceName == "Torlevik") {
                    if (CaptionLabel.Visible) {
                        return CaptionLabel.Text;
                    }
                }
                if (GlobalSettings.DataSourceName !="Torlevik") {
                    if (StatusLabel.Visible) {
                        return StatusLabel.Text;
                    }
                }
                return "";
            }
        }

        public void MajuroCloseDossier() {
            CloseRunningProcess(null, null);
        }

        public bool MajuroCloseAllForms() {
            return Localizer.CloseAllForms();
        }

        /// <summary>
        /// Opens one alert per row unless an open NotifyAlertPim already matches the same dossier,
        /// owner and respondent. The reminder shows as short date plus short time in the current
        /// culture.
        /// </summary>
        public void CrmPimAlerts(DataTable dt) {
            foreach (DataRow drow in dt.Rows) {
                string sDossierId = drow[StringTable.Lookup(20582)].ToString();
                string sMyIdent = drow["MYIDENT"].ToString();
                string sRepondantIdent = drow["REPONDANT_IDENT"].ToString();
                bool formIsOpened = false;
                foreach (System.Windows.Forms.Form frm in System.Windows.Forms.Application.OpenForms) {
                    if (frm is Torlevik.Notify.NotifyAlertPim) {
                        NotifyAlertPim wfrm = ((NotifyAlertPim)frm);
                        if (wfrm.ObjectCode == sDossierId) {
                            if (wfrm.OwnerCode == sMyIdent && wfrm.ClientCode == sRepondantIdent) {
                                formIsOpened = true;
                                break;
                            }
                        }
                    }
                }
                if (formIsOpened == false) {
                    DateTime reminderDate = Convert.ToDateTime(drow["CR_ASK_AT"]);
                    NotifyAlertPim nw = new NotifyAlertPim(reminderDate.ToShortDateString() + " " + reminderDate.ToShortTimeString(), drow["DOCNAME"].ToString(), sDossierId, sMyIdent, sRepondantIdent, drow["INFOS_DQ"].ToString(), Convert.ToInt32(drow["PIMID"]));
                    nw.Show();
                }
            }
        }
        /// <summary>
        /// Read-once value: the getter clears AutoLoginUser, so a second read returns null.
        /// </summary>
        public string PleaseLoginAuto {
            get {
                string sAuto = GlobalSettings.AutoLoginUser;
                GlobalSettings.AutoLoginUser = null;
                return sAuto;
            }
        }
        public void RunCmdInDossier(string Dossier, string[] Cmds, string[] CmdsWhenBackInBaseDossier) {
                Localizer.RunCommandsInDossier(Dossier, Cmds, CmdsWhenBackInBaseDossier);
        }
        public void PassGlobalsParamsObjects(string key, object[] globalsParamsObjects) {
            Localizer.GlobalsParamsObjects.Add(key, globalsParamsObjects);
        }

        public void FillMenuYears() {
            MenuBuilder.RebuildExerciseMenu();
        }
        /// <summary>
        /// The same flag enables or disables both the classic menu bar and the ribbon.
        /// </summary>
        public void DisableEnableForExtAcc(Boolean b) {
            this.Mainmenu.Enabled = b;
            this.MainRibbon.Enabled = b;
        }

        public void FillMenuMcd() {
            MenuBuilder.PopulateHourMenu();
        }

        [DefaultValue(true)]
        public bool FormClosable {
            // Acts only on a real change. allowClose is stored before FlagDefaultOn is checked, so
            // with that flag on the getter reports the new value while the system menu stays
            // unchanged. Reading Handle creates the window handle if needed.
            set {
                if (allowClose != value) {
                    allowClose = value;
                    if (GlobalSettings.FlagDefaultOn == true) {
                        return;
                    }
                    if (value) {
                        EnableMenuItem(GetSystemMenu(this.Handle, false), MenuCloseCommand, MF_BYCOMMAND);
                    } else {
                        EnableMenuItem(GetSystemMenu(this.Handle, false), MenuCloseCommand, MF_BYCOMMAND | MenuGrayed);
                    }
                }
            }
            get {
                return allowClose;
            }
        }

        /// <summary>
        /// Accepts file drops only for a roaming session on engine version 850 or later, with a
        /// logged-in user whose IS_EXTERNE flag is false.
        /// </summary>
        private void OnDossierDragEnter(object sender, DragEventArgs e) {
            if (AppInfo==null || AppInfo.IsRoaming == false || TorlevikUi.Globals.TorlevikVersion <850 || TorlevikUi.Globals.CurrentUser==null || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser["IS_EXTERNE"])) {
                return;
            }
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false)) {
                e.Effect = DragDropEffects.All;
            }
        }
        /// <summary>
        /// Repeats the DragEnter guard, because a drop is handled here independently. Screen
        /// coordinates are converted to content-panel coordinates, and every file is opened at that
        /// same point.
        /// </summary>
        private void OnDossierDragDrop(object sender, DragEventArgs e) {
            if (AppInfo == null || AppInfo.IsRoaming == false || TorlevikUi.Globals.TorlevikVersion < 850 || TorlevikUi.Globals.CurrentUser == null || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser["IS_EXTERNE"])) {
                return;
            }
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            Point pt = ContentPanel.PointToClient(new Point(e.X, e.Y));
            foreach (string file in files) {
                OpenDroppedFile(file, pt);
            }
        }
        /// <summary>
        /// Creates a widget for the file at the drop point with a null third argument.
        /// </summary>
        private void OpenDroppedFile(string fileName, Point p) {
            CreateWidget(fileName, p, null);
        }
    }
}
