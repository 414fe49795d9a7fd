/*
 * Opens a document, or a multi-document session, by starting an external application through an
 * ExternalAppHost stored on the main form. Open picks the reference from the form's pending
 * statusText, the argument or a FolderBrowserForm choice. It resets and refills shared
 * GlobalSettings fields, checks the reference with database queries, then disables menu items and
 * starts the app. OpenMultiDocument skips the lookup and starts the app in multi mode. Both return
 * early while an existing AppInfo reports a CurrentKind other than 0.
 */
namespace App.Menus
{
	using System;
	using System.Data;
	using System.Windows.Forms;

	internal static class DocumentOpener
	{
		internal static void Open(StarterMainForm mainForm)
		{
			// A null reference lets Open show the folder browser when ExportFolder is set.
			Open(mainForm, (string)null);
		}
		internal static void Open(StarterMainForm mainForm, string documentReference)
		{
			bool _more7 = CryptorHelper.IsAvailable();
			// If the user answers no to the prompt, nothing is opened.
			if (_more7 == false)
			{
				if (TorlevikUi.Dialogs.AnswerYesNo(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(770045), StringTable.Lookup(770140), StringTable.Lookup(770257)), GlobalSettings.DataSourceName, TorlevikUi.Globals.Langue) == false) return;
			}

			bool convertPDM = false;
			// A pending statusText overrides the argument and is cleared, so a later call won't
			// reuse it; convertPDM marks this path.
			if (string.IsNullOrEmpty(mainForm.statusText) == false)
			{
				documentReference = mainForm.statusText;
				mainForm.statusText = null;
				convertPDM = true;
			}

			if (mainForm.AppInfo != null)
			{if ((int)mainForm.AppInfo.CurrentKind != 0)
				{return;}}

			// These globals are reset on every attempt, so values from an earlier open don't carry
			// over into this one.
			GlobalSettings.LogPath = "";
			GlobalSettings.IsDirty = false;
			GlobalSettings.HasDossierSqlPath = false;
			GlobalSettings.DossierSqlPath = null;
			if (GlobalSettings.ExportFolder != null && documentReference == null)
			{
				mainForm.Cursor = System.Windows.Forms.Cursors.Default;
				FolderBrowserForm PDMDialog1 = new FolderBrowserForm(mainForm);
				if (PDMDialog1.Loaded)
				{
					PDMDialog1.ShowDialog();
					GlobalSettings.LogPath = PDMDialog1.SelectedName;
					GlobalSettings.IsDirty = PDMDialog1.IsLocked;
				}
				PDMDialog1.Dispose();
				// An empty LogPath here means no name was selected or the dialog wasn't loaded, so
				// opening stops.
				if (GlobalSettings.LogPath == "") {return;}
			}
			if (documentReference != null)
			{
				// E.g. "AB12" becomes "AB12" plus six spaces; the query below is given the
				// unpadded reference, and the later query the padded LogPath.
				GlobalSettings.LogPath = documentReference.PadRight(10);
				object PdmMapper = null;
				if (convertPDM)
				{
					// Only on the statusText path; if the object implements IStringUpdater it may
					// rewrite the query text.
					PdmMapper = TorlevikUi._Divers.InstanciateObjectWithReflection(TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder)) + StringTable.Lookup(730252), StringTable.Lookup(730275));
				}

				string strsqlsel = StringTable.Lookup(770358);
				if (PdmMapper != null && PdmMapper is TorlevikUi.ICustomizers.IStringUpdater)
				{
					TorlevikUi.ICustomizers.IStringUpdater _strUpdater = (TorlevikUi.ICustomizers.IStringUpdater)PdmMapper;
					strsqlsel = _strUpdater.StringUpdate(strsqlsel);
				}
				DataSet dsJcr = TorlevikApi.Api.Zselect(GlobalSettings.Theme, strsqlsel, new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(90176), documentReference, System.Data.SqlDbType.Char));
				// A null dataset stops without a message.
				if (dsJcr == null) return;
				if (dsJcr.Tables[0].Rows.Count == 0)
				{
					if (convertPDM)
					{
						// On the statusText path, startup is finished and the cursor restored
						// before the message is shown.
						mainForm.FinishStartup(true);
						mainForm.Cursor = System.Windows.Forms.Cursors.Default;
					}
					GlobalSettings.PendingCommands = null;
					GlobalSettings.CommandsOnReturn = null;
					TorlevikUi.Dialogs.Stop(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(152525), StringTable.Lookup(152564), StringTable.Lookup(5587)).Replace(StringTable.Lookup(770463), StringTable.Lookup(770466)), documentReference));
					return;
				}
				// IsDirty is true when the first row's flag column is true or its other column,
				// trimmed, equals FilterText.
				GlobalSettings.IsDirty = Convert.ToBoolean(dsJcr.Tables[0].Rows[0][StringTable.Lookup(729869)]) || dsJcr.Tables[0].Rows[0][StringTable.Lookup(152796)].ToString().TrimEnd() == GlobalSettings.FilterText;

				if (GlobalSettings.IsDirty == true && DatabaseMaintenance.CheckUserLimit() == false) return;
			}
			if (GlobalSettings.IsInitialized == true && GlobalSettings.LogPath != "")
			{
				DataSet dsProduct = TorlevikApi.Api.Zselect(TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder)), StringTable.Lookup(770487), new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(90176), GlobalSettings.LogPath, System.Data.SqlDbType.Char));
				if (dsProduct != null)
				{
					if (dsProduct.Tables[0].Rows.Count > 0)
					{
						string sqlPath = dsProduct.Tables[0].Rows[0][StringTable.Lookup(91664)].ToString().TrimEnd();
						// DossierSqlPath still gets AddBS applied when the path is empty;
						// HasDossierSqlPath records that case.
						GlobalSettings.HasDossierSqlPath = sqlPath != "";
						GlobalSettings.DossierSqlPath = TorlevikApi.Api.AddBS(sqlPath);
					}
				}
			}
			// Controls are disabled before the new host is created and started.
			DisableExpandableItem(mainForm);
			mainForm.ToolButtonA.Enabled = false;
			DatabaseMaintenance.SetRecentMenuEnabled(mainForm, false);
			mainForm.AppInfo = new ExternalAppHost(mainForm);
			mainForm.AppInfo.StartApp(GlobalSettings.AppPath, ExternalAppHost.ZallarelApplEnum.Torlevik);
		}

		internal static void OpenMultiDocument(StarterMainForm mainForm)
		{
			if (GlobalSettings.ExportFolder == null)

			{return;}
			if (mainForm.AppInfo != null)
			{if ((int)mainForm.AppInfo.CurrentKind != 0)
				{return;}}
			// The admin password is only asked for when ExportFolder lacks the looked-up ending; a
			// failed check stops.
			if (GlobalSettings.ExportFolder.EndsWith(StringTable.Lookup(753611)) == false && SchemaUpgrader.VerifyAdminPassword() == false) return;
			DisableToolButtonA(mainForm);
			mainForm.AppInfo = new ExternalAppHost(mainForm);
			mainForm.AppInfo.StartApp(GlobalSettings.ExportFolder, ExternalAppHost.ZallarelApplEnum.Multi);
			// InitMulti runs on GlobalSettings.MainForm, not on the mainForm argument.
			GlobalSettings.MainForm.InitMulti(GlobalSettings.Footer, GlobalSettings.SortOrder, GlobalSettings.MaxItems, GlobalSettings.IsInitialized, GlobalSettings.Theme);
		}
		private static void DisableExpandableItem(StarterMainForm mainForm)
		{
			mainForm.ExpandableItem.Enabled = false;
			DatabaseMaintenance.SetRecentMenuEnabled(mainForm, false);
		}
		private static void DisableToolButtonA(StarterMainForm mainForm)
		{
			mainForm.ToolButtonA.Enabled = false;
			DatabaseMaintenance.SetRecentMenuEnabled(mainForm, false);
		}
	}
}
