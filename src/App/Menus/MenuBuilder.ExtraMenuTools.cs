/*
 * Holds menu-click handlers and two enablement checks that take a MenuElement and return a bool,
 * all private members of the partial MenuBuilder class. Each handler reads shared state from
 * Globals and GlobalSettings rather than from its event arguments; the sender is used only where a
 * handler casts it to MenuElement to read its Tag. Every user-visible string comes from
 * StringTable.Lookup, with the language variant picked by _Divers.Iif_langue, Localizer.Translate
 * or Api.Iif_langue. The database tools ask the user for input first, then run one parameterized
 * SqlCommand and report success only when execution returns true.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikController;
using TorlevikPayTerm;
using TorlevikUi;
using Wait = TorlevikUi.Wait;
using TorlevikUi._BaseClasses;
using TorlevikUi.Engine.Gescom.Billing;
using TorlevikUi.Forms.Gescom.GescomDialogs;
using TorlevikUi.Forms.Other;
using TorlevikUi.Forms.Gescom;

namespace App.Menus {
  internal static partial class MenuBuilder {
    /// <summary>
    /// The menu element's Tag carries the file path to open, so the handler casts the sender back
    /// to MenuElement to reach it.
    /// </summary>
    private static void OpenFileFromMenu(object sender, EventArgs e) {
      var menu = (MenuElement)sender;
      string appName = menu.Tag.ToString();
      // An empty path or a path with no file behind it shows a message with the path embedded
      // between two looked-up fragments, and nothing is launched.
      if (appName == "" || !File.Exists(appName)) {
        Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(19613), StringTable.Lookup(19646), StringTable.Lookup(19693)) + StringTable.Lookup(18317) + appName + StringTable.Lookup(19734));
        return;
      }
      xFunctions.xDotNetFromMai(appName);
    }

    /// <summary>
    /// The item counts as enabled only when both conditions hold: a global PayTerm exists and the
    /// terminal stored in this item's Tag has Enabled set. With Globals.PayTerm null, the result is
    /// false whatever the Tag says.
    /// </summary>
    private static bool IsPayTermEnabled(MenuElement menuElement) {
      var payTerm = (PayTerm)menuElement.Tag;
      return Globals.PayTerm != null && payTerm.Enabled;
    }

    private static void SendMailToAddress(object sender, EventArgs e) {
      // A null or empty answer ends the handler before any Smtp object is built, so cancelling
      // sends nothing.
      string mail = Dialogs.AskString(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(61337), StringTable.Lookup(61378), StringTable.Lookup(61415)), "");
      if (string.IsNullOrEmpty(mail)) {
        return;
      }

      ZallarelSmtp.Smtp smtp = new ZallarelSmtp.Smtp();
      smtp.MailServer = Globals.SmtpHost;
      smtp.ServerPort = Globals.SmtpPort;
      smtp.Recipient = mail;
      smtp.SenderEmail = Globals.SmtpFromMail;
      smtp.SenderName = Globals.SmtpFromName;
      smtp.Subject = StringTable.Lookup(61460);
      smtp.Message = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(61499),
        StringTable.Lookup(61572), StringTable.Lookup(61649));

      // Credentials are set only when both parameter keys exist and both values are non-empty. For
      // example, a username present with an empty password leaves Username and Password unset, and
      // the mail is sent without them.
      if (Globals.Params.ContainsKey(StringTable.Lookup(61718))) {
        if (Globals.Params.ContainsKey(StringTable.Lookup(61739))) {
          if (Globals.Params[StringTable.Lookup(61718)] != "") {
            if (Globals.Params[StringTable.Lookup(61739)] != "") {
              smtp.Username = Globals.Params[StringTable.Lookup(61718)];
              smtp.Password = Globals.Params[StringTable.Lookup(61739)];
            }
          }
        }
      }

      // SendMail's bool picks the message: a localized confirmation on success, or the Smtp
      // object's own Error text on failure.
      if (smtp.SendMail()) {
        Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(61760), StringTable.Lookup(61811), StringTable.Lookup(61864)));
      }
      else {
        Dialogs.Stop(smtp.Error);
      }
    }

    private static void ShowSqlDataView(object sender, EventArgs e) {
      // The current language is substituted into placeholder {0} of the stored query before it is
      // sent through Api.Zselect.
      string sqlString = string.Format(StringTable.Lookup(61937), Globals.Langue);
      DataSet ds = Api.Zselect(GlobalSettings.ServerAddress, sqlString);
      // A null DataSet ends the handler silently. An empty first table gets a message instead of
      // an empty grid.
      if (ds == null) {
        return;
      }
      if (ds.Tables[0].Rows.Count == 0) {
        Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(63403), StringTable.Lookup(63436), StringTable.Lookup(63487)));
      }
      else {
        // Captions are set by position, so the query must return at least five columns in this
        // order, or these index lookups throw.
        ds.Tables[0].Columns[0].Caption = StringTable.Lookup(63538);
        ds.Tables[0].Columns[1].Caption = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(63547), StringTable.Lookup(63570), StringTable.Lookup(63581));
        ds.Tables[0].Columns[2].Caption = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(63594), StringTable.Lookup(63615), StringTable.Lookup(63626));
        ds.Tables[0].Columns[3].Caption = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(63637), StringTable.Lookup(63650), StringTable.Lookup(63669));
        ds.Tables[0].Columns[4].Caption = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(63680), StringTable.Lookup(63703), StringTable.Lookup(63724));
        _Divers.ViewData(ds.Tables[0], true, _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(63745), StringTable.Lookup(63766), StringTable.Lookup(63791)));
      }
    }

    /// <summary>
    /// The steps run in a fixed order: a first confirmation, the CheckAccess gate, a date-range
    /// prompt bounded by 1900-01-01 and 2099-12-31, and a second confirmation that echoes the
    /// chosen dates. Refusing or cancelling at any step returns before the SQL is built.
    /// </summary>
    private static void UpdateLinesByDateRange(object sender, EventArgs e) {
      string msg = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(63814), StringTable.Lookup(64024), StringTable.Lookup(64270));
      if (!Dialogs.AnswerYesNo(msg)) {
        return;
      }
      if (!_Divers.CheckAccess()) {
        return;
      }

      msg = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(64518), StringTable.Lookup(64603), StringTable.Lookup(64720));
      DateTime[] dtMinMax = Dialogs.AskDates(msg, new DateTime(1900, 1, 1), new DateTime(2099, 12, 31));
      if (dtMinMax == null) {
        return;
      }
      msg = string.Format(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(64819), StringTable.Lookup(64934), StringTable.Lookup(65092)),
        dtMinMax[0].ToShortDateString(),
        dtMinMax[1].ToShortDateString());
      if (!Dialogs.AnswerYesNo(msg)) {
        return;
      }

      // The SQL comes from a stored template. The first Replace swaps one looked-up token for
      // another, and the second collapses a token followed by five copies of that replacement back
      // into the token alone.
      string tmpSql = StringTable.Lookup(65228).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));

      // The two individual-billing application modes append a second template part, cleaned with
      // the same pair of replacements as the first part.
      if (Globals.TorlevikAppl == TorlevikAppl._02_Torlevik_Individual_Billings ||
          Globals.TorlevikAppl == TorlevikAppl._04_Torlevik_Billing_Individuals) {
        tmpSql += StringTable.Lookup(67425).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
      }
      tmpSql += StringTable.Lookup(68563);
      // The fragment swap depends on whether the V billing engine's line field list contains the
      // looked-up field name.
      if (Globals.EngineBillingV.FieldListLignes.ContainsKey(StringTable.Lookup(68709))) {
        tmpSql = tmpSql.Replace(StringTable.Lookup(68726), StringTable.Lookup(68759));
      }

      // This second swap can only match text from the part appended for the individual-billing
      // modes, so it is guarded by the same mode test and by the A engine's field list.
      if (Globals.TorlevikAppl == TorlevikAppl._02_Torlevik_Individual_Billings ||
          Globals.TorlevikAppl == TorlevikAppl._04_Torlevik_Billing_Individuals) {
        if (Globals.EngineBillingA.FieldListLignes.ContainsKey(StringTable.Lookup(68709))) {
          tmpSql = tmpSql.Replace(StringTable.Lookup(68925), StringTable.Lookup(68958));
        }
      }

      Wait.WaitStatic.WaitWindow(Api.Iif_langue(GlobalSettings.PrimaryText, 6));
      bool Ok;
      using (TorlevikSqlConnection conn = new TorlevikSqlConnection(GlobalSettings.ServerAddress, true)) {
        if (conn.Connection == null) {
          return;
        }
        using (SqlTransaction sqlTransaction = conn.Connection.BeginTransaction()) {
          using (SqlCommand cmd = new SqlCommand(tmpSql, conn.Connection, sqlTransaction)) {
            // The two date parameters carry the range picked above: dtMinMax[0] is the start and
            // dtMinMax[1] is the end.
            cmd.Parameters.AddWithValue(StringTable.Lookup(69124), dtMinMax[0]);
            cmd.Parameters.AddWithValue(StringTable.Lookup(69137), dtMinMax[1]);
            // All statements in tmpSql run in one transaction. It is committed only when SqlExec
            // reports success and rolled back through SafeRollback otherwise, so a failure leaves
            // no partial update.
            Ok = Api.SqlExec(cmd);
            if (!Ok) {
              Api.SafeRollback(sqlTransaction);
            }
            else {
              sqlTransaction.Commit();
            }
          }
        }
      }
      // Ok is assigned on every path that reaches this point, so the success message appears only
      // after a commit.
      Wait.WaitStatic.WaitClear();
      if (Ok) {
        Dialogs.Stop(Api.Iif_langue(GlobalSettings.PrimaryText, 14));
      }
    }

    /// <summary>
    /// GescomToolsAskItemDepot collects the item, depot and serie. Any result other than OK closes
    /// the dialog through the using block and does nothing else.
    /// </summary>
    private static void UpdateStockByDepot(object sender, EventArgs e) {
      string msg = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(69150), StringTable.Lookup(69255), StringTable.Lookup(69389));
      using (GescomToolsAskItemDepot gescomToolsAskItemDepot = new GescomToolsAskItemDepot(msg, true)) {
        gescomToolsAskItemDepot.ShowDialog(Globals.iw);
        if(gescomToolsAskItemDepot.DialogResult != DialogResult.OK) {
          return;
        }

        // A localized string fills placeholder {0} of the stored statement. The user's values go
        // in as parameters, not as text in the statement.
        string tmpSql = string.Format(StringTable.Lookup(69502), Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(69958), StringTable.Lookup(70021), StringTable.Lookup(70084)));

        using (SqlCommand sqlCommand = new SqlCommand(tmpSql)) {
          // All three values are typed as Char. The command has no connection of its own;
          // Api.SqlExec receives the server address alongside it.
          sqlCommand.Parameters.AddWithValue(StringTable.Lookup(70141), gescomToolsAskItemDepot.RetArt).SqlDbType = SqlDbType.Char;
          sqlCommand.Parameters.AddWithValue(StringTable.Lookup(70156), gescomToolsAskItemDepot.RetDepot).SqlDbType = SqlDbType.Char;
          sqlCommand.Parameters.AddWithValue(StringTable.Lookup(70175), gescomToolsAskItemDepot.RetSerie).SqlDbType = SqlDbType.Char;
          if (Api.SqlExec(GlobalSettings.ServerAddress, sqlCommand)) {
            Dialogs.Stop(Api.Iif_langue(GlobalSettings.PrimaryText, 14));
          }
        }
      }
    }

    /// <summary>
    /// Uses the same dialog as UpdateStockByDepot but a different statement, and binds only the
    /// item and serie. The depot entered in the dialog is not passed to the statement.
    /// </summary>
    private static void UpdateStockBySerie(object sender, EventArgs e) {
      string msg = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(70196), StringTable.Lookup(70245), StringTable.Lookup(70302));
      using (GescomToolsAskItemDepot gescomToolsAskItemDepot = new GescomToolsAskItemDepot(msg, true)) {
        gescomToolsAskItemDepot.ShowDialog(Globals.iw);
        if (gescomToolsAskItemDepot.DialogResult != DialogResult.OK) {
          return;
        }

        string tmpSql = string.Format(StringTable.Lookup(70359), Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(70841), StringTable.Lookup(70904), StringTable.Lookup(70965)));

        using (SqlCommand sqlCommand = new SqlCommand(tmpSql)) {
          sqlCommand.Parameters.AddWithValue(StringTable.Lookup(70141), gescomToolsAskItemDepot.RetArt).SqlDbType = SqlDbType.Char;
          sqlCommand.Parameters.AddWithValue(StringTable.Lookup(70175), gescomToolsAskItemDepot.RetSerie).SqlDbType = SqlDbType.Char;
          if (Api.SqlExec(GlobalSettings.ServerAddress, sqlCommand)) {
            Dialogs.Stop(Api.Iif_langue(GlobalSettings.PrimaryText, 14));
          }
        }
      }
    }

    private static void ShowAllowances(object sender, EventArgs e) {
      // The footers form with TypeVAEnum.V opens only when TorlevikVersion is 850 or above and the
      // looked-up parameter equals the expected value. For example, version 840 always falls
      // through to GescomAllowancesForm.
      if (Globals.TorlevikVersion >= 850) {
        if (Globals.Params.ContainsKey(StringTable.Lookup(37595))) {
          if (Globals.Params[StringTable.Lookup(37595)] == StringTable.Lookup(18558)) {
            GescomAllowancesFootersForm.ShowStatic(TypeVAEnum.V);
            return;
          }
        }
      }
      GescomAllowancesForm.ShowStatic();
    }

    private static void ShowAllowancesFooters(object sender, EventArgs e) {
      GescomAllowancesFootersForm.ShowStatic(TypeVAEnum.A);
    }

    private static void ShowModalDialog(object sender, EventArgs e) {
      // The config form is shown modally and disposed by the using block once it closes.
      using (ServerConfigForm configForm = new ServerConfigForm()) {
        configForm.ShowDialog(Globals.iw);
      }
    }

    private static bool IsTopFormMovable(MenuElement menuElement) {
      // The result is true only when the top form implements IFormForMovableControls. A null top
      // form makes the is-test false.
      Form topForm = Globals.Main.WonTopForm();
      return topForm is TorlevikUi.MovableControls.Interfaces.IFormForMovableControls;
    }

    private static void CreateMainJobsId(object sender, EventArgs e) {
      Globals.MainJobs.CreateMjobsId();
    }

    private static void CreateJobsManifest(object sender, EventArgs e) {
      Globals.MainJobs.CreateManifest();
    }

    private static void ShowExternalHelpForm(object sender, EventArgs e) {
      GlobalSettings.MainForm.ShowExternalForm(GlobalSettings.LocalFolder + StringTable.Lookup(54330), StringTable.Lookup(71014), StringTable.Lookup(71077));
    }

    private static void ShowSqlFileViewer(object sender, EventArgs e) {
      // The viewer is shown modeless under Globals.iw and opens at the technical-support SQL root.
      SqlFileViewForm sqlFileForm = new SqlFileViewForm(Api.SqlFilePathRoots._05_Technical_support);
      sqlFileForm.Show(Globals.iw);
    }

    private static void ShowJobsEditor(object sender, EventArgs e) {
      Globals.MainJobs.ShowJobsEditorForm(null, false, false);
    }

    private static void OpenJobsFromFile(object sender, EventArgs e) {
      string fileFullName = null;
      // The drive choice selects the picker: a local file dialog or a file chosen under the
      // technical-support SQL root. Any other choice leaves fileFullName null, and the handler
      // returns.
      Dialogs.DrivesEnum driveType = Dialogs.AskDriveType();
      if (driveType == Dialogs.DrivesEnum.Local) {
        fileFullName = Dialogs.GetFile(StringTable.Lookup(71114), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(71211), StringTable.Lookup(71244), StringTable.Lookup(71281)).Replace(StringTable.Lookup(71318), StringTable.Lookup(71325)), StringTable.Lookup(71336), false, GlobalSettings.PrimaryText, GlobalSettings.AppVersion, GlobalSettings.ServerAddress);
      }
      else if (driveType == Dialogs.DrivesEnum.Network) {
        string msg = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(71211), StringTable.Lookup(71244), StringTable.Lookup(71281)).Replace(StringTable.Lookup(71318), StringTable.Lookup(71325));
        fileFullName = Dialogs.GetSqlFile(msg, Api.SqlFilePathRoots._05_Technical_support, new[] { StringTable.Lookup(71343) });
      }
      if (string.IsNullOrEmpty(fileFullName)) {
        return;
      }
      // The chosen path goes to the same jobs editor that ShowJobsEditor opens with null, so the
      // editor loads this file instead of starting empty.
      Globals.MainJobs.ShowJobsEditorForm(fileFullName, false, false);
    }

    private static void ShowExternalReportForm(object sender, EventArgs e) {
      GlobalSettings.MainForm.ShowExternalForm(GlobalSettings.LocalFolder + StringTable.Lookup(54330), StringTable.Lookup(71358), StringTable.Lookup(71417));
    }

    private static void RunJobsManually(object sender, EventArgs e) {
      Globals.MainJobs.RunJobsManual();
    }
  }
}
