/*
 * Hosts an external program inside the ribbon host form and drives the startup that follows.
 * StartApp checks the launch path and may refresh local program files, then takes one of three
 * routes: a web-service startup on a BackgroundWorker, a synchronous multi setup, or a started
 * process whose window is embedded over ContentPanel. On the worker route, OnWorkerDoWork opens
 * the dossier off the UI thread and OnWorkerCompleted runs the later steps on the UI thread:
 * schema updates, licence and session checks, payment terminals, devices, login and jobs.
 * RouteMessage sends incoming messages either to roaming handlers or to the hosted window.
 * OnProcessExited tears the session down through HandleExitOnUi and Shutdown. CurrentKind,
 * AppProcess, AppWindow and CaptionWindow are the state these paths share.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using TorlevikApi;
using TorlevikUi;
using TorlevikWM;
using TorlevikPayTerm;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using TorlevikController;
using DevComponents.DotNetBar;
using TorlevikIni;

namespace App.Menus
{
	class ExternalAppHost
	{
		/// <summary>
		/// Kind of session in progress. StartApp, the worker or the multi route sets it.
		/// HandleExitOnUi reads it to choose its cleanup and then resets it to Idle.
		/// </summary>
		internal enum ZallarelApplEnum
		{
			Idle,
			Torlevik,
			Multi,
			Virtual
		}

		/// <summary>
		/// Index of the window user-data slot. StartApp clears this slot on the host form before a
		/// launch, then polls it and takes the first nonzero value as the hosted application's
		/// window handle.
		/// </summary>
		private const int GWL_USERDATA = -21;
		/// <summary>
		/// System metric for the height of a menu bar. BuildFrameArgument adds it to the frame's
		/// top offset.
		/// </summary>
		private const int SM_CYMENU = 15;
		private const int SW_SHOWMINIMIZED = 2;
		/// <summary>
		/// Win32 SetWindowPos flags, combined in PositionAppWindow and RaiseAppWindow.
		/// </summary>
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;
		private const uint SWP_SHOWWINDOW = 0x0040;

		/// <summary>
		/// Set to the launch kind on the process route, to Multi on the multi route, and to
		/// Torlevik by OnWorkerDoWork when the dossier opens. PositionAppWindow and HandleExitOnUi
		/// branch on it.
		/// </summary>
		internal ZallarelApplEnum CurrentKind;
		/// <summary>
		/// StartApp sets this back to false before each process launch.
		/// </summary>
		internal bool IsFrameHidden = false;
		internal bool IsStarted, HasSecondaryDatabase, KeyPresent;
		internal int KeyStatus;
		/// <summary>
		/// A new instance is created for each process launch in StartApp. RouteMessage and
		/// PositionAppWindow send through the current one.
		/// </summary>
		private TorlevikWMsender messageSender;
		/// <summary>
		/// Handle read from the host form's user-data slot. Zero means there is no hosted window,
		/// and RouteMessage checks for that before it forwards anything.
		/// </summary>
		internal IntPtr AppWindow = IntPtr.Zero;
		/// <summary>
		/// Top-level window whose caption equals the launch guid. This is the window that is moved,
		/// reparented and raised.
		/// </summary>
		internal IntPtr CaptionWindow = IntPtr.Zero;
		//Flag indiquant que l'application demarrée est une application webservice
		internal bool IsRoaming = false;
		/// <summary>
		/// Results of UpgradeDatabase and UpdateUserPermissions. They are passed to OpenFromMajuro
		/// and, when LogPath is set, appended as two flag tokens to the process command line.
		/// </summary>
		internal bool IsSuiteStandard = false;
		internal bool IsSuiteExtended = false;

		/// <summary>
		/// Records that PositionAppWindow minimized ChildWindow. Its next call with a tall enough
		/// form then sends a restore message instead of resizing.
		/// </summary>
		internal bool WasMinimized = false;

		/// <summary>
		/// Owning form. Every UI change, timer and window handle used here comes from it.
		/// </summary>
		private StarterMainForm hostForm;

		/// <summary>
		/// Hosted process. Shutdown sets it to null, and that is what ends StartApp's polling loops
		/// if the process exits before its windows appear.
		/// </summary>
		internal Process AppProcess = null;

		/// <summary>
		/// When nonzero, PositionAppWindow minimizes, restores or centres this window inside
		/// AppWindow.
		/// </summary>
		internal IntPtr ChildWindowHandle = IntPtr.Zero;

		/// <summary>
		/// Only stores the form. messageSender stays null until StartApp launches a process.
		/// </summary>
		internal ExternalAppHost(StarterMainForm form)
		{
			hostForm = form;
		}

		internal IntPtr ChildWindow
		{
			get 
			{
				return ChildWindowHandle;
			}
			set 
			{
				ChildWindowHandle = value;
			}
		}

		/// <summary>
		/// Tears down the process session. It cancels the export worker in transparency mode, stops
		/// RefreshTimer, detaches the Exited handler before disposing the process so this instance
		/// gets no further exit callback, and clears the paint binding. Calling it again only
		/// repeats the timer and paint resets, because AppProcess is checked for null.
		/// </summary>
		internal void Shutdown()
		{
			// CancelAsync only requests a stop; the worker's own loop has to notice
			// CancellationPending.
			if (hostForm.ApplMode == RibbonBaseForm.ApplModeEnum.WithTransparency) hostForm.exportWorker.CancelAsync();
           
			hostForm.RefreshTimer.Enabled = false;
			if (AppProcess != null)
			{
				// Removing the handler with a newly created delegate works because delegates
				// compare equal on target and method.
				AppProcess.Exited -= new System.EventHandler(this.OnProcessExited);
				AppProcess.Dispose();
				AppProcess = null;
			}
         
            //La form est réinitialisée
			TorlevikApi.BindEvent.BindEventPaint = null;
		}

		/// <summary>
		/// Entry point for a launch. For Torlevik with the web-service suffix it prepares the
		/// dossier folder and hands off to a BackgroundWorker, then returns at once. For Multi with
		/// the suffix it does licence and script setup synchronously. Any other launch starts a
		/// process and embeds its window. Most failure paths restore the cursor, call
		/// FinishStartup, show a stop message and call DisableMenus before returning, so no
		/// exception reaches the caller.
		/// </summary>
		internal void StartApp(string path, ZallarelApplEnum kind)
		{
			string m;
			string l;
			string r;
			string s;
			ProcessStartInfo t;

			// Cleared first so that a previous roaming launch does not leave the flag set when
			// this launch takes the process route.
			IsRoaming = false;

			//Spécifique lancement d'une procédure VFP - Recherche le chemin de l'exe
			if (kind == ZallarelApplEnum.Torlevik) if (path.EndsWith(StringTable.Lookup(753611)))
				{
					// The executable is looked for next to the procedure only when a log path is
					// set and no dossier SQL path is known. When it is found, path is replaced by
					// a file in that folder.
					if (GlobalSettings.LogPath != "" && !GlobalSettings.HasDossierSqlPath)
					{
						m = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(path));		//Recherche l'exe relativement au chemin de la procédure appelée
						// A missing executable abandons the launch, and the message names the
						// folder that was searched.
						if (!File.Exists(m + StringTable.Lookup(758745)))
						{
							hostForm.Cursor = Cursors.Default;
							hostForm.FinishStartup(true, false);
							Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(758758), StringTable.Lookup(758793), StringTable.Lookup(11352)) + m + StringTable.Lookup(758842));
							DisableMenus();
							return;
						}
						else
						{
							path = m + StringTable.Lookup(758859);
						}
					}
				}
         
			// Paths with the web-service suffix are not treated as files here. Any other path must
			// exist on disk or the launch stops.
			if (!path.EndsWith(StringTable.Lookup(753611)))
			{
				if (!File.Exists(path))
				{
					hostForm.Cursor = Cursors.Default;
					hostForm.FinishStartup(true, false);
					Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(758758), StringTable.Lookup(758793), StringTable.Lookup(11352)) + path + StringTable.Lookup(19734));
					DisableMenus();
					return;
				}
			}

			if (kind == ZallarelApplEnum.Torlevik)
			{
				//Update du répertoire local ?
				if (GlobalSettings.LocalFolder != "")
				{
					// UpdateLocalFiles returns false when a copy failed or the user declined one.
					// It has already shown its messages and called FinishStartup, so StartApp
					// simply returns.
					if (!UpdateLocalFiles(TorlevikApi.Api.AddBS(Application.StartupPath), path.EndsWith(StringTable.Lookup(753611)))) return;
				}
			}
         
			if (kind == ZallarelApplEnum.Torlevik) if (path.EndsWith(StringTable.Lookup(753611)))
				{
					// Lancement en mode webservice
					IsRoaming = true;

					hostForm.MainBar.Visible = true;

					TorlevikUi.Globals.PassHandleToIw(GlobalSettings.ItemHost.Handle);
					// The workstation name is the machine name followed by an environment variable
					// value, wrapped in two table strings.
					GlobalSettings.WorkstationName = Environment.MachineName + StringTable.Lookup(159442) + TorlevikApi.Api.GetEnv(StringTable.Lookup(758896)) + StringTable.Lookup(19773);

					// Without both a log path and a dossier SQL path, the dossier folder comes
					// from an ini file under Theme, so that file must exist first.
					if (GlobalSettings.LogPath == "" || !GlobalSettings.HasDossierSqlPath)
					{
						// Vérification de la présence de l'EXE
						if (!File.Exists(GlobalSettings.Theme + StringTable.Lookup(18206)))
						{
							hostForm.Cursor = Cursors.Default;
							hostForm.FinishStartup(true, false);
							Dialogs.Stop(StringTable.Lookup(758758) + GlobalSettings.Theme + StringTable.Lookup(758919));
							DisableMenus();
							return;
						}
					}

					// Recherche du path du répertoire de lancement
					IniFile iniPath = null;

                    // With both settings present, the dossier folder is the folder of
                    // DossierSqlPath and iniPath stays null. iniPath being null later decides
                    // where a folder chosen by the user is saved.
                    if (GlobalSettings.LogPath != "" && GlobalSettings.HasDossierSqlPath)
                    {
                        l = TorlevikApi.Api.JustPath(GlobalSettings.DossierSqlPath);
                    }
                    else
                    {
                        iniPath = new IniFile(GlobalSettings.Theme + StringTable.Lookup(18206));
                        l = iniPath.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(19318)).Trim();

                        // An empty ini value stops the launch, because no dossier folder can be
                        // resolved.
                        if (String.IsNullOrEmpty(l))
                        {
                            hostForm.Cursor = Cursors.Default;
                            hostForm.FinishStartup(true, false);
                            Dialogs.Stop(StringTable.Lookup(758954) + GlobalSettings.Theme + StringTable.Lookup(758919));
                            DisableMenus();
                            return;
                        }
                    }

					// AddBS gives the folder a trailing separator so that file names can be
					// appended directly.
					l = TorlevikApi.Api.AddBS(l);

					// Mettre à jour le dossier
					bool langq = true;
					// If the marker file is missing from the folder, the user is asked for folders
					// until one that contains it is chosen. An empty answer cancels and stops the
					// launch. langq is only the loop flag.
					if (!File.Exists(l + StringTable.Lookup(90777)))
					{
						hostForm.Cursor = Cursors.Default;
						hostForm.FinishStartup(true, false);
						do
						{
							string folder;

							// Browsing starts in a sub-folder of Theme when that sub-folder
							// exists, otherwise in Theme itself.
							if (Directory.Exists(GlobalSettings.Theme + StringTable.Lookup(758999))) folder = GlobalSettings.Theme + StringTable.Lookup(758999);
							else folder = GlobalSettings.Theme;

							l = Dialogs.GetDir(folder, Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(759008), StringTable.Lookup(759041), StringTable.Lookup(759062)));
							if (String.IsNullOrEmpty(l))
							{
								Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(96170), StringTable.Lookup(759109), StringTable.Lookup(96264)));
								DisableMenus();
								return;
							}
							l = TorlevikApi.Api.AddBS(l);

							if (File.Exists(l + StringTable.Lookup(90777)))
							{
								GlobalSettings.ServerAddress = l;

								// The chosen folder is written back to the ini when one was read.
								// Otherwise it is stored through an SQL command with the folder
								// and LogPath as char parameters.
								if (iniPath != null) iniPath.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(19318), StringTable.Lookup(18317) + l);
                                // sinon on écrit dans la connexion webservice
                                else
                                {
                                    using (SqlCommand com = new SqlCommand(StringTable.Lookup(759158)))
                                    {
                                        com.Parameters.AddWithValue(StringTable.Lookup(96868), l).SqlDbType = SqlDbType.Char;
                                        com.Parameters.AddWithValue(StringTable.Lookup(90176), GlobalSettings.LogPath).SqlDbType = SqlDbType.Char;
                                        bool x = Api.SqlExec(GlobalSettings.Theme, com);
                                    }
                                }

								langq = false;
								// The wait cursor comes back because the cursor was set to default
								// before the dialogs were shown.
								hostForm.Cursor = Cursors.WaitCursor;
							}

						} while (langq);
					}

					// Assigned after the block so that both a folder found at once and a folder
					// chosen in the loop become the server address.
					GlobalSettings.ServerAddress = l;

                    // Both database steps run before the general query. Their results travel to
                    // OnWorkerDoWork through the two fields.
                    IsSuiteStandard = DatabaseMaintenance.UpgradeDatabase();
                    IsSuiteExtended = DatabaseMaintenance.UpdateUserPermissions();

					hostForm.StatusAnimation.Visible = true;
					hostForm.StatusAnimation.change(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(759275), StringTable.Lookup(759338), StringTable.Lookup(759383)));

					DataSet GeneralInfos = TorlevikApi.Api.Zselect(GlobalSettings.ServerAddress, StringTable.Lookup(759438));

					// A null DataSet means the query failed. Menus are disabled without a message
					// of its own.
					if (GeneralInfos == null)
					{
						DisableMenus();
						return;
					}

					// The first row's value in this column must be at least 9. For example, 8
					// stops the launch with a message and 9 lets it continue.
					if (Convert.ToInt32(GeneralInfos.Tables[0].Rows[0][StringTable.Lookup(759918)]) < 9)
					{
						Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(759941), StringTable.Lookup(760054), StringTable.Lookup(760167)));
						DisableMenus();
						return;
					}
					// The worker is created on the UI thread, so its progress and completion
					// handlers run on that thread while OnWorkerDoWork runs on a pool thread.
					BackgroundWorker eb = new BackgroundWorker();
					eb.DoWork += new DoWorkEventHandler(this.OnWorkerDoWork);
					eb.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWorkerCompleted);
					eb.WorkerReportsProgress = true;
					eb.ProgressChanged += new ProgressChangedEventHandler(this.OnWorkerProgress);

					// The argument array holds the launch path, the dossier folder, and a column
					// value that OnWorkerDoWork searches for a marker in upper case.
					eb.RunWorkerAsync(new string[3] {path, l, GeneralInfos.Tables[0].Rows[0][StringTable.Lookup(760286)].ToString()});
					return;
				}

			if (kind == ZallarelApplEnum.Multi) if (path.EndsWith(StringTable.Lookup(753611)))
				{
					// Lancement en mode webservice
					IsRoaming = true;

					hostForm.Cursor = Cursors.Default;

					// If a particular file exists under Theme, the admin password must be verified
					// first; a failed check stops here.
					if (File.Exists(GlobalSettings.Theme + StringTable.Lookup(19365))) if (!SchemaUpgrader.VerifyAdminPassword()) return;

					// IsConnected needs both that file and a valid licence. Scripts are applied
					// only when both hold.
					hostForm.IsConnected = File.Exists(GlobalSettings.Theme + StringTable.Lookup(19365)) && DatabaseMaintenance.ValidateLicence(false);
					if (hostForm.IsConnected) SchemaUpgrader.ApplyScripts();

					GlobalSettings.ItemHost.ExpandableItem.ShowSubItems = true;
					GlobalSettings.ItemHost.ExpandableItem.Expanded = true;

					CurrentKind = ZallarelApplEnum.Multi;
					return;
				}

			// One particular data-source name blocks every process launch and shows a message.
			if (GlobalSettings.DataSourceName == StringTable.Lookup(20598))
			{
				Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(760309), StringTable.Lookup(760489), StringTable.Lookup(760689)));
				return;
			}

			IsRoaming = false;

			// The transparency key is cleared before a new window is embedded.
			if (hostForm.TransparencyKey != Color.Empty) hostForm.ApplyTransparencyKey(Color.Empty);
         
			// Variable qui signale la fin du programme
			IsFrameHidden = false;

			// The user-data slot is cleared so that the polling loop below cannot pick up a handle
			// left by an earlier launch.
			IntPtr previousValue = WMdll.SetWindowLongPtr(hostForm.Handle, GWL_USERDATA, 0);

			// A leftover process from an earlier launch is detached and disposed before the new
			// one is created.
			if (AppProcess != null)
			{
				AppProcess.Exited -= new System.EventHandler(this.OnProcessExited);
				AppProcess.Dispose();
				AppProcess = null;
			}

			// Mémorisation de l'application lancée
			CurrentKind = kind;

			// Both handles are reset to zero because the polling loops below run until they become
			// nonzero.
			AppWindow = IntPtr.Zero;
			CaptionWindow = IntPtr.Zero;
			messageSender = new TorlevikWMsender();
			// Préparation des paramètres passés à l'application
			string guid = (r = TorlevikApi.Api.GetGuid());

			// Only the Torlevik process branch recomputes these flags. Other kinds launch with
			// them false.
			IsSuiteStandard = false;
			IsSuiteExtended = false;

			// Exécution d'un programme
			if (kind == ZallarelApplEnum.Torlevik)
			{
				IsSuiteStandard = DatabaseMaintenance.UpgradeDatabase();
				IsSuiteExtended = DatabaseMaintenance.UpdateUserPermissions();

				// The command line carries the host form handle, the guid and the frame geometry.
				// Separator tokens are stripped from the frame text so it cannot add extra fields.
				// Then come the form's background RGB, the data source name, the colour theme for
				// two data-source names, and an animation flag token.
				s   = StringTable.Lookup(760887) +
					hostForm.Handle.ToString() +
					StringTable.Lookup(18317) + guid +
					StringTable.Lookup(18317) + BuildFrameArgument().Replace(StringTable.Lookup(18317), "") +
					StringTable.Lookup(760892) + hostForm.BackColor.R + StringTable.Lookup(170535) + //Couleur de fond du form
					hostForm.BackColor.G + StringTable.Lookup(170535) +
					hostForm.BackColor.B +
					StringTable.Lookup(760903) + GlobalSettings.DataSourceName
					+ ((GlobalSettings.DataSourceName == StringTable.Lookup(20587) || GlobalSettings.DataSourceName == StringTable.Lookup(20598)) ? StringTable.Lookup(738761) + GlobalSettings.MetroColorTheme.Replace(StringTable.Lookup(18317), StringTable.Lookup(18102)) : "")
					+ TorlevikApi.Api.Iif(GlobalSettings.AnimationsEnabled, StringTable.Lookup(76100), StringTable.Lookup(50523));

				if (GlobalSettings.LogPath != "")
				{
					// With a log path, a SHA-1 of the log path and the two suite flag tokens are
					// appended.
					s = s + StringTable.Lookup(18317) +
						TorlevikApi.Api.Xsha1(GlobalSettings.LogPath) +
						TorlevikApi.Api.Iif(IsSuiteStandard, StringTable.Lookup(76100), StringTable.Lookup(50523)) +
						TorlevikApi.Api.Iif(IsSuiteExtended, StringTable.Lookup(76100), StringTable.Lookup(50523));
				}

				t = new ProcessStartInfo(path, s);
			}
			else
			{    // Application multirepreneurs
				// Other kinds get the same fields except the background colour and the suite
				// flags. Here the data source name is joined with the same separator as the other
				// fields.
				t = new ProcessStartInfo(path, hostForm.Handle.ToString() +
					StringTable.Lookup(18317) + guid +
					StringTable.Lookup(18317) + BuildFrameArgument().Replace(StringTable.Lookup(18317), "") +
					StringTable.Lookup(18317) + GlobalSettings.DataSourceName
					+ ((GlobalSettings.DataSourceName == StringTable.Lookup(20587) || GlobalSettings.DataSourceName == StringTable.Lookup(20598)) ? StringTable.Lookup(738761) + GlobalSettings.MetroColorTheme.Replace(StringTable.Lookup(18317), StringTable.Lookup(18102)) : "")
					+ TorlevikApi.Api.Iif(GlobalSettings.AnimationsEnabled, StringTable.Lookup(76100), StringTable.Lookup(50523))
					);
			}

			// The working directory is the executable's folder. For a Torlevik launch with a local
			// folder configured, the application's startup directory is used instead.
			t.WorkingDirectory = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(path));
			//Update du répertoire local ?
			if (kind == ZallarelApplEnum.Torlevik && GlobalSettings.LocalFolder != "") t.WorkingDirectory = TorlevikApi.Api.AddBS(Application.StartupPath);

			// The file is run directly as an executable rather than through the shell.
			t.UseShellExecute = false;

			AppProcess = new System.Diagnostics.Process();
			AppProcess.StartInfo = t;
			// EnableRaisingEvents must be true for Exited to fire; OnProcessExited depends on it.
			AppProcess.EnableRaisingEvents = true;
			AppProcess.Exited += new System.EventHandler(this.OnProcessExited);
			AppProcess.Start();

			// Attente de la création de la fenetre VFP et lecture du handle
			while (CaptionWindow == (IntPtr)0 && AppProcess != null)
			{
				CaptionWindow = WMdll.FindWindowByCaption(0, guid);
				Application.DoEvents();
			}
			while (AppWindow == (IntPtr)0 && AppProcess != null)
			{
				// The handle is taken from the host form's own user-data slot, which was zeroed
				// before the launch.
				AppWindow = WMdll.GetWindowLongPtr(hostForm.Handle, GWL_USERDATA);
				Application.DoEvents();
			}
			// A null AppProcess means the process exited during the wait and the exit path has
			// already cleaned up.
			if (AppProcess == null) return;

			// The handle is published globally; HandleExitOnUi resets it to zero.
			TorlevikApi.Api.vfp_screen = AppWindow;

			// Redimensionne la fenetre VFP dans le cadre
			PositionAppWindow();

			if (kind == ZallarelApplEnum.Torlevik)
			{
				// Torlevik launches start ActivationTimer with this tag value. HandleExitOnUi
				// starts the same timer with a different tag.
				hostForm.ActivationTimer.Tag = StringTable.Lookup(742153);
				hostForm.ActivationTimer.Enabled = true;
			}

			// In transparency mode the caption window stays top-level and the export worker gets
			// the host handle. Otherwise it becomes a child of the form, which is why
			// PositionAppWindow uses screen coordinates in one mode and client coordinates in the
			// other.
			if (hostForm.ApplMode == RibbonBaseForm.ApplModeEnum.WithTransparency)
			{
				hostForm.exportWorker.RunWorkerAsync(hostForm.Handle);
			}
			else
			{
				WMdll.SetParent(CaptionWindow, hostForm.Handle);
			}
			// RefreshTimer is started only while the ribbon is collapsed.
			if (!hostForm.MainRibbon.Expanded) hostForm.RefreshTimer.Enabled = true;

			AppProcess.PriorityBoostEnabled = true;
		}

		/// <summary>
		/// Progress percentages act as codes: 100 hides the status animation, 90 restores the
		/// default cursor, and any other value shows UserState as status text. Any other value must
		/// therefore carry a non-null UserState.
		/// </summary>
		private void OnWorkerProgress(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage == 100)
				GlobalSettings.ItemHost.StatusAnimation.Visible = false;
			else if (e.ProgressPercentage == 90)
				hostForm.Cursor = Cursors.Default;
			else
				hostForm.StatusAnimation.change(e.UserState.ToString());
		}

		/// <summary>
		/// Runs on the UI thread after OnWorkerDoWork, whose Result is either the success token or
		/// an error message. It then takes the dossier through labels, schema updates, licence,
		/// session and update checks, payment terminals, devices, login and jobs in a fixed order.
		/// Each early return skips all the steps after it.
		/// </summary>
		private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			hostForm.FinishStartup(true, false);
			hostForm.Cursor = Cursors.Default;
			Dialogs.StopBufferMessages = false;

			// Any result other than the success token is shown as the error and ends the startup.
			if (e.Result.ToString() != StringTable.Lookup(84376))
			{
				GlobalSettings.ItemHost.StatusAnimation.Visible = false;
				Dialogs.Stop(e.Result.ToString());
				return;
			}
			// A non-empty title parameter replaces the item host text, and the virtual UI's
			// property when a virtual UI exists.
			if (Globals.Params[StringTable.Lookup(735500)] != "")
			{
				GlobalSettings.ItemHost.Text = Globals.Params[StringTable.Lookup(735500)];
				if (Globals.VirtualUI != null) ((TorlevikVirtualUI.IJSValue)(Globals.VirtualUI.TorlevikJsRo.Properties[StringTable.Lookup(760908)])).AsString = Globals.Params[StringTable.Lookup(735500)];
			}
			// Three cases for the status label: an empty identity appends a suffix to the name, a
			// valid identity shows the name alone, and any other identity is appended between two
			// table strings.
			if (Globals.ParamIdentif[StringTable.Lookup(760935)] == "")
				GlobalSettings.ItemHost.StatusLabel.Text = Globals.Params[StringTable.Lookup(743252)] + StringTable.Lookup(760950);
			else if (Localizer.IsValidName(Globals.Params[StringTable.Lookup(743252)], Globals.ParamIdentif[StringTable.Lookup(760935)]))
				GlobalSettings.ItemHost.StatusLabel.Text = Globals.Params[StringTable.Lookup(743252)];
			else
				GlobalSettings.ItemHost.StatusLabel.Text = Globals.Params[StringTable.Lookup(743252)] + StringTable.Lookup(159442) + Globals.ParamIdentif[StringTable.Lookup(760935)] + StringTable.Lookup(19773);

			// The label text is kept as startupText after the three cases are resolved.
			GlobalSettings.ItemHost.startupText = GlobalSettings.ItemHost.StatusLabel.Text;
			//On met à jour les paramètres d'image / logo 
			hostForm.MajuroUpdateBackgroundLogo();

			GlobalSettings.ItemHost.MajuroUpdateGlobals(true);
			// flag gathers schema results with &=, so one failing step is enough to skip the
			// connection query block below.
			bool flag = DatabaseSetup.RunSchemaUpdate();

			// Six parts are concatenated and hashed with SHA-1. Parts 2 to 5 are empty when their
			// keys or engines are missing. The hash is compared with StatusText, filled by
			// OnWorkerDoWork, and is later sent as a query parameter.
			string[] licenceParts = new string[6];
			licenceParts[0] = Globals.TorlevikOptions;
			licenceParts[1] = Globals.Params[StringTable.Lookup(23053)];
			licenceParts[2] = Globals.Params.ContainsKey(StringTable.Lookup(206630)) ? Globals.Params[StringTable.Lookup(206630)] : "";
			licenceParts[3] = Globals.Params.ContainsKey(StringTable.Lookup(588919)) ? Globals.Params[StringTable.Lookup(588919)] : "";
			licenceParts[4] = (Globals.TorlevikComptaAvailable && Globals.EngineCpta.FieldListPieds.ContainsKey(StringTable.Lookup(589258))) ? StringTable.Lookup(589258) : "";
			licenceParts[5] = (Globals.EngineBillingV != null && Globals.EngineBillingV.FieldListPieds.ContainsKey(StringTable.Lookup(585016))) ? StringTable.Lookup(761011) : "";
			string licChecksumHex = TorlevikApi.Api.Xsha1(String.Concat(licenceParts));

			// Initial data loads only when the dossier's calendar version is positive and older
			// than the current one.
			if (TorlevikUi.Globals.TorlevikComptaAvailable && GlobalSettings.DossierCalendarVersion > 0 && GlobalSettings.DossierCalendarVersion < GlobalSettings.CalendarVersion)
			{
				flag &= DatabaseSetup.LoadInitialData();
			}
            // && binds tighter than ||. A forced update runs when the SQL objects version is
            // older, when the calendar version is older with compta available, or when the licence
            // hash differs. For example, a change in options changes the hash and forces
            // RunSchemaUpdate(true).
            if (GlobalSettings.DossierSqlObjectsVersion > 0 && GlobalSettings.DossierSqlObjectsVersion < GlobalSettings.SqlObjectsVersion ||
					(Globals.TorlevikComptaAvailable && GlobalSettings.DossierCalendarVersion > 0 && GlobalSettings.DossierCalendarVersion < GlobalSettings.CalendarVersion ||
					GlobalSettings.StatusText != licChecksumHex)
                )
			{
				flag &= DatabaseSetup.RunSchemaUpdate(true);
			}

            if (Globals.TorlevikComptaAvailable)
            {
                // Reference data is merged when the option is present and the report query
                // versions differ, in either direction.
                if (Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)) && GlobalSettings.ReportQueriesVersion != GlobalSettings.DossierReportQueriesVersion)
                {
                    bool merged = DatabaseSetup.MergeReferenceData();
                }
            }

			// The schema is built when this option is present and the reference table versions
			// differ.
			if (Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)) && GlobalSettings.ReferenceTablesVersion != GlobalSettings.DossierReferenceTablesVersion)
            {
                bool built = DatabaseSetup.BuildSchema();
            }

			if (flag)
			{
				string query = StringTable.Lookup(761028);
				// Extra query text is appended for one site name or two options. Part of it is
				// replaced again when the first of those options is absent.
				if (Globals.TorlevikNomSite == StringTable.Lookup(31724) || Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)) || Globals.TorlevikOptions.Contains(StringTable.Lookup(34303)))
				{
					query += StringTable.Lookup(76612) + String.Format(StringTable.Lookup(761830), Api.UnquoteSql(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(762792), StringTable.Lookup(762853), StringTable.Lookup(762904))), Globals.DatabaseName);
					if (!Globals.TorlevikOptions.Contains(StringTable.Lookup(31735))) query = query.Replace(StringTable.Lookup(762965), StringTable.Lookup(763020));
				}
				List<TorlevikApi.TorlevikSqlParam> listP = new List<TorlevikApi.TorlevikSqlParam>();

				// Every query gets the licence hash and one parameter. The site or option case
				// adds a user code, that user code encrypted against a table string with both
				// padded, and one more parameter.
				listP.Add(new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(56536), licChecksumHex, System.Data.SqlDbType.Char));
				listP.Add(new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(763214), Globals.Params[StringTable.Lookup(625881)], System.Data.SqlDbType.Char));
				if (Globals.TorlevikNomSite == StringTable.Lookup(31724) || Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)))
				{
					string codeUs = Api.Ident();
					listP.Add(new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(90176), codeUs, System.Data.SqlDbType.Char));
					listP.Add(new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(731664), Api.CryptStr(StringTable.Lookup(31724).PadRight(Globals.LenUserCode), codeUs.PadRight(10)).TrimEnd(), System.Data.SqlDbType.Char));
					listP.Add(new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(763231), Globals.Params[StringTable.Lookup(18296)], System.Data.SqlDbType.Char));
				}
				DataSet infosConnect = TorlevikApi.Api.Zselect(GlobalSettings.ServerAddress, query, listP);
				// A failed query only disables the main bar; the remaining startup steps still
				// run.
				if (infosConnect == null) GlobalSettings.ItemHost.MainBar.Enabled = false;
				else
				{
					// The first row's value is rounded to 5 decimals and must equal 1. For
					// example, 0.9999999 rounds to 1 and passes, while 0.99 shows the stop
					// message. An empty first table fails too.
					if (infosConnect.Tables[0].Rows.Count == 0 || Math.Round(Convert.ToDouble(infosConnect.Tables[0].Rows[0][StringTable.Lookup(763254)]), 5) != 1)
					{
						Dialogs.Stop(StringTable.Lookup(763265));
					}
					// When the second table has rows, its first row's value is handed to the
					// update check.
					if (infosConnect.Tables[1].Rows.Count > 0) _Divers.CheckIfUpdateNeeded(infosConnect.Tables[1].Rows[0][StringTable.Lookup(18759)].ToString());
				}

				// The command text is built by putting DatabaseName between two table strings. It
				// runs with IsWeb switched on, and the finally block disposes it.
				SqlCommand sqlcommandLaunchvfpExit = new SqlCommand(StringTable.Lookup(157964) + Globals.DatabaseName + StringTable.Lookup(763306));
                try
                {
                    TorlevikApi.Api.IsWeb = true;
                    bool flag2 = TorlevikApi.Api.SqlExec(GlobalSettings.ServerAddress, sqlcommandLaunchvfpExit);
                    TorlevikApi.Api.IsWeb = false;
                    if (!flag2)
                    {
                        // On failure the last error text, with one token replaced by translated
                        // text, is shown together with a hint.
                        Dialogs.Stop(TorlevikApi.Api.LastError.Replace(StringTable.Lookup(162215), _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(763337), StringTable.Lookup(763360), StringTable.Lookup(162273))) + StringTable.Lookup(19838) + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(763391), StringTable.Lookup(763571), StringTable.Lookup(763775)));
                    }
                }finally
                {
                    if (sqlcommandLaunchvfpExit != null) sqlcommandLaunchvfpExit.Dispose();
                }
			}
			if (!(GlobalSettings.IsDirty))
			{
				string value = "";
				bool flag3 = true;
				// Without IsDirty the licence is checked starting from an empty value. The first
				// failure shows a message once, then a voucher dialog loops until CheckLicence
				// accepts the checksum. Cancelling the dialog disables the main bar and stops.
				while (!Globals.Main.CheckLicence(value))
				{
					if (flag3)
					{
						flag3 = false;
						Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(763999), StringTable.Lookup(764052), StringTable.Lookup(764109)));
					}
					VoucherEntryForm voucherForm = new VoucherEntryForm(VoucherEntryForm.VoucherFormMode.Normal);
					try
					{
						if (voucherForm.ShowDialog(Globals.iw) != DialogResult.OK)
						{
							GlobalSettings.ItemHost.MainBar.Enabled = false;
							return;
						}
						value = voucherForm.ComputeChecksum();
					}finally
					{
						if (voucherForm != null) ((IDisposable)voucherForm).Dispose();
					}
				}
			}
			else
			{
				// With IsDirty the licence is validated directly; failure closes the dossier.
				if (!DatabaseMaintenance.ValidateLicence(true))
				{
					Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(764174), StringTable.Lookup(764295), StringTable.Lookup(764414)));
					hostForm.MajuroCloseDossier();
					return;
				}
			}

			// A virtual UI requires TorlevikVersion 870 or higher; lower versions close the
			// dossier.
			if (Globals.VirtualUI != null && Globals.TorlevikVersion < 870)
			{
				Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(764544), StringTable.Lookup(764682), StringTable.Lookup(764826)));
				hostForm.MajuroCloseDossier();
				return;
			}

			// The key is the first 20 characters of a SHA-1 of a table prefix plus the user name.
			// Together with the session id it selects the open connections.
			string text5 = Api.Left(Api.Xsha1(StringTable.Lookup(765016) + Globals.TorlevikNomUtil), 20);

			DataSet connStat = TorlevikApi.Api.Zselect(GlobalSettings.ServerAddress, StringTable.Lookup(765037),
				new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(765337), Globals.CurrentSessionId, System.Data.SqlDbType.Char),
				new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(765352), text5, System.Data.SqlDbType.Char)
				);
			if (connStat == null) return;
			TorlevikApi.Api.TrimEndDataSet(connStat);

			int cx;
			int cy;
            // get_N_USERS yields two limits, and a second value of 9999 is replaced by the first.
            // For example, 5 and 9999 become 5 and 5.
            GlobalSettings.MainForm.get_N_USERS(Globals.TorlevikOptions, out cx, out cy);
			if (cy == 9999)
				cy = cx;

			int num = 0;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (DataRow dataRow in connStat.Tables[0].Rows)
			{
				++num;
				sb.AppendLine();
				sb.AppendFormat(StringTable.Lookup(765363), Convert.ToDateTime(dataRow[StringTable.Lookup(158519)]).ToShortDateString() + StringTable.Lookup(18317) + Convert.ToDateTime(dataRow[StringTable.Lookup(158519)]).ToShortTimeString(), dataRow[StringTable.Lookup(152796)], dataRow[StringTable.Lookup(158532)]);
			}
			// The number of open connections must stay below the larger limit. With limits 3 and
			// 5, five rows block the startup and list them, while four rows pass. The dossier is
			// closed only when LogPath is set.
			if (num >= Api.Max(cx, cy))
			{
				Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(158547), StringTable.Lookup(158602), StringTable.Lookup(158659)) + Api.Max(cx, cy) + StringTable.Lookup(76612) + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(158724), StringTable.Lookup(158757), StringTable.Lookup(158780)) + sb.ToString());
				if (GlobalSettings.LogPath != "") hostForm.MajuroCloseDossier();
				return;
			}

			// A dossier that is being updated stops the startup with a message.
			if (GlobalSettings.IsDossierBeingUpdated)
			{
				Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(765400), StringTable.Lookup(765461), StringTable.Lookup(765520)) + StringTable.Lookup(19838) + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(765595), StringTable.Lookup(765656), StringTable.Lookup(57760)));
				if (GlobalSettings.LogPath != "") hostForm.MajuroCloseDossier();
				return;
			}
			DataTable czamTable = Globals.ParamCzamForMajuro;
			// The Czam terminal is set up only without a virtual UI, with its table present and
			// its ParamPos key present.
			if (Globals.VirtualUI == null)
			{
				if (czamTable != null)
				{
					if (Globals.ParamPos.ContainsKey(StringTable.Lookup(546825)))
					{
						Api.TrimEndDataTable(czamTable);

						// correctif de clé
						int azrd1 = TorlevikController.xFunctions.xLookupLocalInt(czamTable, StringTable.Lookup(765745), StringTable.Lookup(18759));
						int azrd2 = TorlevikController.xFunctions.xLookupLocalInt(czamTable, StringTable.Lookup(765780), StringTable.Lookup(18759));
						int azrd3 = TorlevikController.xFunctions.xLookupLocalInt(czamTable, StringTable.Lookup(765815), StringTable.Lookup(18759));
						int azrd4 = TorlevikController.xFunctions.xLookupLocalInt(czamTable, StringTable.Lookup(765848), StringTable.Lookup(18759));
						int azrd5 = TorlevikController.xFunctions.xLookupLocalInt(czamTable, StringTable.Lookup(765883), StringTable.Lookup(18759));
						int azrd6 = TorlevikController.xFunctions.xLookupLocalInt(czamTable, StringTable.Lookup(765918), StringTable.Lookup(18759));
						string azrd7 = TorlevikController.xFunctions.xLookupLocalString(czamTable, StringTable.Lookup(765953), StringTable.Lookup(18759));
						// Only the last two characters of the looked-up text are parsed. For
						// example, text ending in 12 gives 12, and the value is passed on as an
						// int.
						int azrd8 = Api.ValSafeInt(Api.Right(TorlevikController.xFunctions.xLookupLocalString(czamTable, StringTable.Lookup(765988), StringTable.Lookup(18759)), 2));

						Globals.CZAM_STOP = TorlevikController.xFunctions.xLookupLocalString(czamTable, StringTable.Lookup(766019), StringTable.Lookup(18759));
						Globals.CZAM_TPORT = TorlevikController.xFunctions.xLookupLocalString(czamTable, StringTable.Lookup(766052), StringTable.Lookup(18759));

                        string tt2czam = Globals.ParamPos[StringTable.Lookup(546825)];
						int abcd1 = azrd1;
						int abcd2 = azrd2;
						int abcd3 = azrd3;
						int abcd4 = azrd4;
						int abcd5 = azrd5;
						int abcd6 = azrd6;
						// The ticket mode is 0 when the looked-up string equals a table string and
						// 1 otherwise; the value is cast to CzamTicketEnum.
						int abcd7 = (azrd7 == StringTable.Lookup(766087)) ? 0 : 1;
						int abcd8 = azrd8;
						// Worked example: with azrd1=2, azrd3=3, azrd4=4, azrd5=5 and azrd6=6, the
						// result is 2*3+4+2*5+3*6=38.
						int abcd9 = azrd1 * azrd3 + azrd4 + 2 * azrd5 + 3 * azrd6;
						// The hash input contains today's date in an invariant format, so the
						// value passed to PayTermCzam changes each day.
						string zrf21 = azrd7.ToString() + StringTable.Lookup(766094) + abcd9 +
							StringTable.Lookup(36576) +
							DateTime.Today.ToString(StringTable.Lookup(766105), DateTimeFormatInfo.InvariantInfo);

						Globals.PayTerm = new
							PayTermCzam(tt2czam, abcd1, abcd2, abcd3, abcd4, abcd5, abcd6, (PayTermCzam.CzamTicketEnum)abcd7, abcd8, TorlevikApi.Api.Xsha1(zrf21));
					}
				}
			}

			//TABLE QLIK => cetrel part
			DataTable qlikCetrelTable = Globals.ParamCetrelForMajuro;
			if (Globals.VirtualUI == null)
			{
				if (qlikCetrelTable != null)
				{
					// Cetrel also needs two ParamPos keys and no virtual UI.
					if (Globals.ParamPos.ContainsKey(StringTable.Lookup(546886)))
					{
						if (Globals.ParamPos.ContainsKey(StringTable.Lookup(546905)))
						{
						//Copie le fichier qlik s'il manque dans la terminaison 
						string dossierSrc;
						if (!String.IsNullOrEmpty(GlobalSettings.LocalFolder)) { dossierSrc = GlobalSettings.LocalFolder; }
						else { dossierSrc = GlobalSettings.Theme; }
						// A missing resource file is written to the local folder, or to Theme when
						// there is none. A write error is shown but the setup continues.
						if (!File.Exists(dossierSrc + StringTable.Lookup(766122)))
						{
							Exception fileCopyResult;
							fileCopyResult = Globals.MainResources.CreateBinaryFile(StringTable.Lookup(766122), dossierSrc + StringTable.Lookup(766122));
							if (fileCopyResult != null) { Dialogs.ShowException(dossierSrc + StringTable.Lookup(766122), fileCopyResult); }
						}

						Api.TrimEndDataTable(qlikCetrelTable);

						// correctif de clé
						Globals.CTREL_STOP = TorlevikController.xFunctions.xLookupLocalString(qlikCetrelTable, StringTable.Lookup(766143), StringTable.Lookup(18759));

						string name = Globals.ParamPos[StringTable.Lookup(546886)];
						string description = Globals.ParamPos[StringTable.Lookup(546905)];

						// The hash seed is the two ParamPos values joined by a table string,
						// followed by today's date, so it changes daily.
						string seed = Globals.ParamPos[StringTable.Lookup(546886)] + StringTable.Lookup(766178) + Globals.ParamPos[StringTable.Lookup(546905)] +
							StringTable.Lookup(36576) + DateTime.Today.ToString(StringTable.Lookup(766105), DateTimeFormatInfo.InvariantInfo);

						PayTerm payTerm = new
							PayTermCetrel(name, description, TorlevikApi.Api.Xsha1(seed));

                            _Divers.AddNewPayTermToGlobals(payTerm);
						}
					}
				}
			}

			//TABLE QLIK => seqr part

			DataTable qlikSeqrTable = Globals.ParamSeqrForMajuro;
			// Unlike the two terminals above, Seqr does not check for a virtual UI.
			if (qlikSeqrTable != null)
			{
				if (Globals.ParamPos.ContainsKey(StringTable.Lookup(546844)))
				{
					if (Globals.ParamPos.ContainsKey(StringTable.Lookup(546865)))
					{
						Api.TrimEndDataTable(qlikSeqrTable);
						// correctif de clé
						string cll = TorlevikController.xFunctions.xLookupLocalString(qlikSeqrTable, StringTable.Lookup(766193), StringTable.Lookup(18759));
						string clb = TorlevikController.xFunctions.xLookupLocalString(qlikSeqrTable, StringTable.Lookup(766228), StringTable.Lookup(18759));
						string clt = TorlevikController.xFunctions.xLookupLocalString(qlikSeqrTable, StringTable.Lookup(766263), StringTable.Lookup(18759));

						Globals.SEQR_STOP = TorlevikController.xFunctions.xLookupLocalString(qlikSeqrTable, StringTable.Lookup(766296), StringTable.Lookup(18759));
						string qlikElCode = cll;
						string qlikElLib = clb;
						string qlikElType = clt;

						string tt2czrf = Globals.ParamPos[StringTable.Lookup(546844)];
						string tt2czrf2 = Globals.ParamPos[StringTable.Lookup(546865)];

						// The seed joins the first looked-up code, the second ParamPos value and
						// today's date, and is hashed into the terminal.
						string zrf21 = cll + StringTable.Lookup(766329) + Globals.ParamPos[StringTable.Lookup(546865)] +
							StringTable.Lookup(36576) + DateTime.Today.ToString(StringTable.Lookup(766105), DateTimeFormatInfo.InvariantInfo);

						_Divers.AddNewPayTermToGlobals(new PayTermSeqr(qlikElCode, qlikElLib, qlikElType, tt2czrf, tt2czrf2, TorlevikApi.Api.Xsha1(zrf21)));
					}
				}
			}

            // The scale is tested only without a virtual UI.
            if (Globals.VirtualUI == null)
            {
                if (Globals.Balance != null)
                {
                    bool balanceOk = Globals.Balance.Test();
                }
            }
            
			// The licence server address comes from Params when the key exists and is non-empty;
			// otherwise a default table string is used.
			if (Globals.Params.ContainsKey(StringTable.Lookup(51628)))
			{
				if (Globals.Params[StringTable.Lookup(51628)] != "") LicenseGuard.serverAddress = Globals.Params[StringTable.Lookup(51628)];
				else LicenseGuard.serverAddress = StringTable.Lookup(607329);
			}
			else LicenseGuard.serverAddress = StringTable.Lookup(607329);

			// If the licence server connection check fails, the main bar is disabled and the
			// remaining steps are skipped.
			if (!(LicenseGuard.CheckConnection(false)))
			{
				GlobalSettings.ItemHost.MainBar.Enabled = false;
				return;
			}

			if (Globals.Params.ContainsKey(StringTable.Lookup(766340)))
				if (Globals.Params[StringTable.Lookup(766340)] != "")
				{
					int szrd5 = 0;
					// The parsed value is offset by CurrentSpId. For example, 5000 with session 52
					// starts the server with 5052. Text that cannot be parsed starts nothing.
					if (Int32.TryParse(Globals.Params[StringTable.Lookup(766340)], out szrd5))
                    {
                        ServerConnection.StartServer(Convert.ToInt32(szrd5 + Globals.CurrentSpId));
                    }
				}

            if (Globals.VirtualUI == null)
            {
                // Device keys are a prefix plus numbers 1 to 99. Each non-empty value initialises
                // one device, and a failure shows a message and moves on to the next.
                for (int azrd = 1; azrd <= 99; azrd++)
                {
                    string azrd1 = StringTable.Lookup(766361) + azrd.ToString();
                    if (Globals.ParamPos.ContainsKey(StringTable.Lookup(766368) + azrd1))
                        if (Globals.ParamPos[StringTable.Lookup(766368) + azrd1] != "")
						{
							if (!TorlevikPos.Pos.Init(azrd1, Globals.ParamPos[StringTable.Lookup(766368) + azrd1]))
								Dialogs.Stop(String.Format(StringTable.Lookup(766379), azrd1, Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(766402), StringTable.Lookup(766413), StringTable.Lookup(766422))));
						}
                }
            }

            GlobalSettings.ItemHost.ToolButtonB.Enabled = (GlobalSettings.ExportFolder != null);
			
			// Errors collected during startup are shown one by one only after all the steps above.
			if (TorlevikUi.Globals.ErrorsDuringStartup.Count > 0)
			{
				foreach (string str in TorlevikUi.Globals.ErrorsDuringStartup)
				{
					TorlevikUi.Dialogs.Stop(str);
				}
			}

			//Suppression du fichier multi si nécessaire
			if (File.Exists(GlobalSettings.Theme + StringTable.Lookup(766435)))
			{
				// supprimer le fichier s'il existe
				try
				{
					File.Delete(GlobalSettings.Theme + StringTable.Lookup(766435));
				}
				catch
				{
				}
			}

			//J'affecte le temps d'attente pour le timer qui gère la montée des alertes
			int temp = Globals.Params.ContainsKey(StringTable.Lookup(766454)) ? TorlevikApi.Api.ValSafeInt(Globals.Params[StringTable.Lookup(766454)]) : 0;
			if (temp > 0)
			{
				GlobalSettings.ItemHost.MailTimer.Interval = Api.Max(temp, 120) * 1000;		//Interval en x milisecondes - min 2 minutes
			}
			else GlobalSettings.ItemHost.MailTimer.Interval = 100;

			// After a successful login, pending commands are raised once and then cleared so they
			// do not repeat. The status animation is hidden on both outcomes.
			if (GlobalSettings.MainForm.Login(LoginModeEnum.ConnectFromRibbon))
			{
				GlobalSettings.ItemHost.StatusAnimation.Visible = false;

				if (GlobalSettings.PendingCommands != null)
				{
					Localizer.RaiseStartupAction(GlobalSettings.PendingCommands);
					GlobalSettings.PendingCommands = null;
				}
				Globals.Main.BookingDo(StringTable.Lookup(766473));
			}
			else
			{
				GlobalSettings.ItemHost.StatusAnimation.Visible = false;
			}

			Globals.Main.InstallStatxFiles();

			// Lancement des Jobs automatiques
			if (Globals.CurrentUser != null && Globals.MainJobs != null)
				if (!string.IsNullOrEmpty(Globals.JobsId))
				{
					Globals.MainJobs.RunJobsAuto();

                    if(Globals.Params.ContainsKey(StringTable.Lookup(540057)))
                    {
                        int verJob = Api.ValSafeInt(Globals.Params[StringTable.Lookup(540057)]);
                        if (verJob > 0)
                        {
                            GlobalSettings.ItemHost.JobsTimer.Interval = 1000 * verJob;
                            GlobalSettings.ItemHost.JobsTimer.Enabled = true;
                        }
                    }
				}

			if (Globals.VirtualUI == null) Globals.Main.PosDisplayTimerInit();

			// Loads an external connector class from a DLL. A null result or a string result is
			// shown as an error. A version mismatch releases the connector and shows a message,
			// and a failed connection releases it silently. Every branch clears the wait window.
			if (Globals.Params.ContainsKey(StringTable.Lookup(539288))) if (Globals.Params[StringTable.Lookup(539288)] != "")
				{
					TorlevikUi.Wait.WaitStatic.WaitWindow(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(766530), StringTable.Lookup(766603), StringTable.Lookup(766678)));
					string dllPath = Globals.MainDir + StringTable.Lookup(766747);
					object result = Globals.Main.InstanciateExternalClass(dllPath, StringTable.Lookup(766794));
					if (result == null)
					{
						TorlevikUi.Wait.WaitStatic.WaitClear();
						TorlevikUi.Dialogs.Stop(StringTable.Lookup(766863));
					}
					else if (result is string)
					{
						TorlevikUi.Wait.WaitStatic.WaitClear();
						TorlevikUi.Dialogs.Stop(result.ToString());
					}
					else if (Globals.FidelConnector.GetClientVersion() != StringTable.Lookup(766986))
					{
						Globals.FidelConnector.ReleaseFidelConnector();
						TorlevikUi.Wait.WaitStatic.WaitClear();
						TorlevikUi.Dialogs.Stop(StringTable.Lookup(766993) + _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(767046), StringTable.Lookup(767085), StringTable.Lookup(767122)));
					}
					else if (!(Globals.FidelConnector.ConnectToServer(Globals.Params[StringTable.Lookup(539288)], GlobalSettings.PrimaryText)))
					{
						Globals.FidelConnector.ReleaseFidelConnector();
						TorlevikUi.Wait.WaitStatic.WaitClear();
					}
					else
					{
						TorlevikUi.Wait.WaitStatic.WaitClear();
					}
				}

			// Device selection and the devices menu are set up only on a developer machine and
			// from version 870.
			if (GlobalSettings.IsDeveloperMachine)
			{
				if (TorlevikUi.Globals.TorlevikVersion >= 870)
				{
					hostForm.SelectDeviceId();
					hostForm.UpdateDevicesMenu();
				}
			}
		}

		/// <summary>
		/// Runs on a pool thread. It opens the dossier through OpenFromMajuro with the worker for
		/// progress reports, and five ref settings are updated in place for OnWorkerCompleted to
		/// compare. Any exception becomes the Result message, with the inner message added.
		/// Otherwise Result is the success token, even when the call returns false, in which case
		/// CurrentKind is left unchanged.
		/// </summary>
		private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
			string[] strArray = (string[])e.Argument;
			try
			{
                if(GlobalSettings.MainForm.OpenFromMajuro(
																					TorlevikApi.Api.JustPath(strArray[0]),
																					strArray[1],
																					GlobalSettings.LocalFolder,
																					backgroundWorker,
																					IsSuiteStandard,
																					IsSuiteExtended,
																					strArray[2].ToUpper().Contains(StringTable.Lookup(767163)),
																					GlobalSettings.LogPath.TrimEnd(),
																					GlobalSettings.ReferenceDossierCode.TrimEnd(),
																					GlobalSettings.IsDirty ? GlobalSettings.Prefix : "",
																					GlobalSettings.SortOrder,
																					ref GlobalSettings.DossierSqlObjectsVersion,
																					ref GlobalSettings.DossierCalendarVersion,
																					ref GlobalSettings.DossierReportQueriesVersion,
																					ref GlobalSettings.DossierReferenceTablesVersion,
																					ref GlobalSettings.StatusText)
																					)
				{
					CurrentKind = ZallarelApplEnum.Torlevik;
				}
			}
			catch (Exception ex)
			{
				e.Result = ex.Message + (ex.InnerException != null ? StringTable.Lookup(19838) + ex.InnerException.Message : "");
				return;
			}
			// Valeur de retour : 
			e.Result = StringTable.Lookup(84376);
		}

		/// <summary>
		/// Once initialised, messages with known prefixes go to roaming handlers, and the first
		/// matching prefix returns. Fields are taken between delimiter occurrences 1 and 3. Some
		/// handlers also get the 25 characters before the last one: Right(message, 26) drops all
		/// but the last 26, and Substring keeps the first 25 of those. Any other message goes to
		/// AppWindow when one exists.
		/// </summary>
		internal void RouteMessage(string message)
		{
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(767174))))
			{
				TorlevikUi.Roaming.suite_roaming_getopendocbyident(
					TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 1),
					TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 3));
				return;
			}
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(767301)))) { TorlevikUi.Roaming.suite_roaming_getopenactionbyident(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284))); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(767441)))) { TorlevikUi.Roaming.server_getopendocbyident(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 1), TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 3), TorlevikApi.Api.Right(message, 26).Substring(0, 25)); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(767589)))) { TorlevikUi.Roaming.server_getopenactionbyident(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 1), TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 3)); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(767749)))) { TorlevikUi.Roaming.server_confiscatecpta(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 1), TorlevikApi.Api.Right(message, 26).Substring(0, 25)); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(767885)))) { TorlevikUi.Roaming.server_confiscatedoc(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 1), TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 3)); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(768017)))) { TorlevikUi.Roaming.server_confiscateaction(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284), 1), TorlevikApi.Api.Right(message, 26).Substring(0, 25)); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(768161)))) { TorlevikUi.Roaming.suite_roaming_confiscatecpta(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284))); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(768276)))) { TorlevikUi.Roaming.suite_roaming_confiscatedoc(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284))); return; }
         
			if ((GlobalSettings.IsInitialized && message.StartsWith(StringTable.Lookup(768387)))) { TorlevikUi.Roaming.suite_roaming_confiscateaction(TorlevikApi.Api.StrExtract(message, StringTable.Lookup(84284), StringTable.Lookup(84284))); return; }

			if ((AppWindow != (IntPtr)0)) 
			{
				messageSender.Send(AppWindow, message, hostForm.Handle);
				// The hosted window is brought to the foreground unless the message contains a
				// particular token.
				if (message.IndexOf(StringTable.Lookup(768510)) == -1)
				{
					WMdll.SetForegroundWindow(AppWindow);
				}
			}

		}
		private void ForwardMessage(string message)
		{
			GlobalSettings.ItemHost.ProcessTorlevikMessage(message);
		}
		/// <summary>
		/// Fits CaptionWindow to ContentPanel and notifies the hosted application, ignoring send
		/// errors. For a Torlevik session with a ChildWindow, the first matching case applies.
		/// After a minimize, a form taller than 50 sends a restore message. A minimized form
		/// minimizes the child. Otherwise the form gets a minimum size and the child is centred in
		/// AppWindow.
		/// </summary>
		internal void PositionAppWindow()
		{
			int width, height;
			width  = hostForm.ContentPanel.Width;
			height = hostForm.ContentPanel.Height;

			System.Drawing.Point p = hostForm.PointToScreen(hostForm.ContentPanel.Location);
			//The point where the VFP canevas should be positionned
			if (hostForm.ApplMode == RibbonBaseForm.ApplModeEnum.WithTransparency)
			{
				// In transparency mode the window is top-level, so screen coordinates are needed.
				WMdll.SetWindowPos(CaptionWindow, (IntPtr)0, p.X, p.Y, width, height, SWP_NOZORDER | SWP_NOACTIVATE);
			}
			else
			{
				// Otherwise the window is a child of the form, so the panel's client coordinates
				// apply.
				WMdll.SetWindowPos(CaptionWindow, (IntPtr)0, hostForm.ContentPanel.Left, hostForm.ContentPanel.Top, width, height, SWP_NOZORDER | SWP_NOACTIVATE);
			}


			try
			{
				messageSender.Send(AppWindow, StringTable.Lookup(768547), hostForm.Handle);
			}
			catch
			{
			}

			if (CurrentKind == ZallarelApplEnum.Torlevik)
			{
				if (ChildWindow != System.IntPtr.Zero)
				{
					if (WasMinimized)
					{
						if (hostForm.Height > 50)
						{
							try
							{
								messageSender.SendUnicode(ChildWindow, StringTable.Lookup(768580), hostForm.Handle);
							}
							catch
							{
							}
							WasMinimized = false;
							return;
						}
					}

					if (hostForm.WindowState == FormWindowState.Minimized)
					{
						WMdll.ShowWindowAsync(ChildWindow, SW_SHOWMINIMIZED);
						WasMinimized = true;
						return;
					}

					if (hostForm.Height > 50)
					{
                        hostForm.MinimumSize = new Size (910, 780);
						System.Drawing.Rectangle rc = WMdll.GetWindowRectangle(AppWindow);
						System.Drawing.Rectangle vfpRc = WMdll.GetWindowRectangle(ChildWindow);
						int iCas = vfpRc.Width;
						// The size is clamped to the app window less 20 pixels. For example, a
						// 1200-wide child in a 1000-wide window becomes 980 wide.
						if (vfpRc.Width > (rc.Width -20)) iCas = rc.Width - 20;
						int iCay = vfpRc.Height;
						if (vfpRc.Height > (rc.Height - 20)) iCay = rc.Height - 20;

						// Centring uses the child's original size. For example, an 800x500 child
						// in a 1000x700 window goes to left+100 and top+100.
						int x1 = rc.Left + (rc.Width - vfpRc.Width) / 2;
						int y1 = rc.Top + (rc.Height - vfpRc.Height) / 2;
						WMdll.SetWindowPos(ChildWindow, IntPtr.Zero, x1, y1, iCas, iCay, SWP_NOZORDER | SWP_NOACTIVATE);
					}
				}
			}
		}

		/// <summary>
		/// Describes the frame below a menu-bar-high strip. For example, a 20-pixel menu gives an
		/// offset of 22, and an 800x600 panel at screen point (100,150) yields width 800, height
		/// 578, top 172 and left 100 between table separators.
		/// </summary>
		private string BuildFrameArgument()
		{
			int titreTop = WMdll.GetSystemMetrics(SM_CYMENU) + 2;
			int divVfpWidth = hostForm.ContentPanel.Width;
			int divVfpHeight = hostForm.ContentPanel.Height - titreTop;
			System.Drawing.Point topLeft = hostForm.PointToScreen(hostForm.ContentPanel.Location);
			int divVfpTop = topLeft.Y + titreTop;
			int divVfpLeft = topLeft.X;
			
			return "" + StringTable.Lookup(768607) + divVfpWidth + StringTable.Lookup(170535) + divVfpHeight + StringTable.Lookup(170535) + divVfpTop + StringTable.Lookup(170535) + divVfpLeft + StringTable.Lookup(19773);
		}

		/// <summary>
		/// The host form's handle is the insert-after window, so the caption window is placed just
		/// behind the form in z-order and shown without moving, resizing or activating it.
		/// </summary>
		public void RaiseAppWindow()
		{
			WMdll.SetWindowPos(CaptionWindow, hostForm.Handle, 0, 0, 0, 0, SWP_SHOWWINDOW | SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE);
		}

		/// <summary>
		/// Copies changed program files into the local folder. It checks fixed executables, where
		/// the first is skipped for web-service launches, then fixed and ini-listed library names
		/// whose source exists, then for non-web-service launches every file matching a pattern.
		/// Because of the || short-circuit, no file is processed after the first failure. Returns
		/// true when every checked file succeeded.
		/// </summary>
		private bool UpdateLocalFiles(string localDir, bool isWebService)
		{
			bool flag = false;
			bool flag2 = false;
			IniFile serverIni = null;

			// Récupération du fichier ini du répertoire local
			if (GlobalSettings.LocalFolder != "")
			{
				if (File.Exists(localDir + StringTable.Lookup(768636)))
				{
					serverIni = new IniFile(localDir + StringTable.Lookup(768636));
					// A matching ini value makes every update silent, with no confirmation asked.
					flag2 = (serverIni.IniReadValue(StringTable.Lookup(755446), StringTable.Lookup(755459)).ToLower() == StringTable.Lookup(755476));
				}
			}

			// Les exe
			if (!(isWebService)) flag = flag || (!(UpdateLocalFile(localDir + StringTable.Lookup(768663), flag2)));
			flag = flag || (!(UpdateLocalFile(localDir + StringTable.Lookup(768700), flag2)));
			flag = flag || (!(UpdateLocalFile(localDir + StringTable.Lookup(768729), flag2)));
			flag = flag || (!(UpdateLocalFile(localDir + StringTable.Lookup(768766), flag2)));

			// les dll
			List<string> list = new List<string>();
			list.AddRange(new string[]
			{
			 StringTable.Lookup(768811),
			 StringTable.Lookup(768838),
			 StringTable.Lookup(768871),
			 StringTable.Lookup(768896),
			 StringTable.Lookup(768925),
			 StringTable.Lookup(768950),
			 StringTable.Lookup(768977),
			 StringTable.Lookup(769012),
			 StringTable.Lookup(769047)
			});
			list.AddRange(new string[]
			{
			 StringTable.Lookup(769078),
			 StringTable.Lookup(769091),
			 StringTable.Lookup(769104),
			 StringTable.Lookup(769121),
			 StringTable.Lookup(769134),
			 StringTable.Lookup(769147),
			 StringTable.Lookup(769160),
			 StringTable.Lookup(769175),
			 StringTable.Lookup(769190),
			 StringTable.Lookup(769203),
			 StringTable.Lookup(769218),
			 StringTable.Lookup(769235)
			});
			list.AddRange(new string[]
			{
			 StringTable.Lookup(769254),
			 StringTable.Lookup(769275),
			 StringTable.Lookup(769296),
			 StringTable.Lookup(769321),
			 StringTable.Lookup(769342),
			 StringTable.Lookup(769363),
			 StringTable.Lookup(769384),
			 StringTable.Lookup(769407),
			 StringTable.Lookup(769430),
			 StringTable.Lookup(769451),
			 StringTable.Lookup(769474),
			 StringTable.Lookup(769499)
			});
			list.AddRange(new string[]
			{
			 StringTable.Lookup(769526),
			 StringTable.Lookup(769541),
			 StringTable.Lookup(769556),
			 StringTable.Lookup(769573),
			 StringTable.Lookup(769590),
			 StringTable.Lookup(769605),
			 StringTable.Lookup(769620)
			});
			list.AddRange(new string[]
			{
			 StringTable.Lookup(730252)
			});

			// Lecture dans le fichier ini
			if (serverIni != null)
			{
				string chaine = serverIni.IniReadValue(StringTable.Lookup(755446), StringTable.Lookup(769641));
				// Names are split on commas, trimmed, and empty entries are dropped. For example,
				// "a, b,,c" adds a, b and c.
				string[] splitInfos = chaine.Split(new char[] {','});
				foreach (string nom in splitInfos)
				{
					if (nom.Trim() != "") list.Add(nom.Trim());
				}
			}

			// Comparaison des versions pour les exe et dll
			foreach (string exeUpdate in list)
			{
				if (File.Exists(localDir + exeUpdate + StringTable.Lookup(754873)))
				{
					flag = flag || (!(UpdateLocalFile(localDir + exeUpdate + StringTable.Lookup(754873), flag2)));
				}
			}
			if (!(isWebService))
			{ // toutes les autres libs si ce n'est pas un lancement web service.
				string[] listDll = Directory.GetFiles(localDir, StringTable.Lookup(769662));
				foreach (string chemin in listDll)
				{
					flag = flag || (!(UpdateLocalFile(chemin, flag2)));
				}
			}

			return (!flag);
		}

		/// <summary>
		/// Compares a source file with its copy in LocalFolder and copies it when they differ.
		/// Files with one particular extension are compared by their last-write time text, all
		/// others by FileVersion. A missing copy compares as empty. A missing source, a declined
		/// prompt or a failed copy returns false after a message.
		/// </summary>
		private bool UpdateLocalFile(string sourceFile, bool silent)
		{
			if (!File.Exists(sourceFile))
			{
				hostForm.Cursor = Cursors.Default;
				hostForm.FinishStartup(true, false);
				DialogResult dr = MessageBox.Show(String.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(769673), StringTable.Lookup(769718), StringTable.Lookup(13055)), sourceFile));
				return false;
			}
			string text2;
			string text3;
			if (TorlevikApi.Api.JustExt(sourceFile).ToLower() == StringTable.Lookup(769777))
			{
				FileInfo f = new FileInfo(sourceFile);
				text2 = f.LastWriteTime.ToString();
				text3 = GlobalSettings.LocalFolder + TorlevikApi.Api.JustStem(sourceFile) + StringTable.Lookup(769786);

				string text6;
				if (!File.Exists(text3))
				{
					text6 = "";
				}
				else
				{
					FileInfo fileInfo = new FileInfo(text3);
					text6 = fileInfo.LastWriteTime.ToString();
				}
				// Both timestamps use the same culture formatting, so equal write times compare
				// equal as text.
				if (text2 == text6)
				{
					return true;
				}
			}
			else
			{
				System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(sourceFile);

				text2 = versionInfo.FileVersion;

				// The destination extension depends on whether the source has a particular
				// extension.
				string path2 = TorlevikApi.Api.Iif(TorlevikApi.Api.JustExt(sourceFile).ToLower() == StringTable.Lookup(754873), StringTable.Lookup(769795), StringTable.Lookup(205374));
				text3 = GlobalSettings.LocalFolder + TorlevikApi.Api.JustStem(sourceFile) + StringTable.Lookup(19308) + path2;

				string text7;
				if (!File.Exists(text3))
				{
					text7 = "";
				}
				else
				{
					System.Diagnostics.FileVersionInfo versionInfo2 = System.Diagnostics.FileVersionInfo.GetVersionInfo(text3);
					text7 = versionInfo2.FileVersion;
				}
				if (text2 == text7)
				{
					return true;
				}
			}

			hostForm.Cursor = Cursors.Default;
			hostForm.FinishStartup(true, false);
			if (!(silent))
			{
				// Unless silent, the user confirms each copy. Answering No stops the whole update.
				if (!(AskYesNo(String.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(754917), StringTable.Lookup(755029), StringTable.Lookup(12829)), text3) + StringTable.Lookup(19838) + Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(769802), StringTable.Lookup(769835), StringTable.Lookup(12993)), "", GlobalSettings.PrimaryText)))
				{
					return false;
				}
			}
			bool flag = false;
			try
			{
				// The copy overwrites the existing destination file.
				File.Copy(sourceFile, text3, true);
			}
			catch (IOException exc)
			{
                MessageBox.Show(exc.Message + StringTable.Lookup(19838) + String.Format(StringTable.Lookup(769872), sourceFile, text3));
				flag = true;
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
				flag = true;
			}
			if (flag)
			{
				//ne peut ouvrir l'exe local à update
				MessageBox.Show(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(769901), StringTable.Lookup(769964), StringTable.Lookup(13157)));
			}
			return !(flag);
		}

		/// <summary>
		/// Runs on a pool thread when the process exits. Invoke runs HandleExitOnUi on the UI
		/// thread and waits for it, and any exception from that call is ignored. Shutdown then runs
		/// on this thread.
		/// </summary>
		private void OnProcessExited(object sender, System.EventArgs e)
		{
			hostForm.ApplyTransparencyKey(Color.Empty);

			try 
			{ 
				hostForm.Invoke(new ExitDelegate(this.HandleExitOnUi)); 
			}
			catch
			{
			}
			
			Shutdown();
		}

		/// <summary>
		/// Restores the form after the process exits. Torlevik resets panels and Multi hides
		/// sub-items. The menu rules give Torlevik only EnableMenus, Multi only DisableMenus, and
		/// any other kind both calls in that order. The kind is saved before CurrentKind is reset
		/// to Idle.
		/// </summary>
		internal void HandleExitOnUi()
		{
			TorlevikApi.Api.vfp_screen = IntPtr.Zero;
			hostForm.ContentPanel.BackColor = Color.White;

			if (CurrentKind == ZallarelApplEnum.Torlevik) ResetPanels();
			if (CurrentKind == ZallarelApplEnum.Multi) HideSubItems();

			if (CurrentKind != ZallarelApplEnum.Torlevik) DisableMenus();
			if (CurrentKind != ZallarelApplEnum.Multi) EnableMenus();

			ZallarelApplEnum kind = CurrentKind;
			CurrentKind = ZallarelApplEnum.Idle;

			// A Torlevik exit with an export folder restarts ActivationTimer with a tag when the
			// startup item is checked.
			if ((kind == ZallarelApplEnum.Torlevik) && (GlobalSettings.ExportFolder != null))
			{
				if (hostForm.StartupItem.Checked)
				{
					hostForm.ActivationTimer.Tag = StringTable.Lookup(737238);
					hostForm.ActivationTimer.Enabled = true;
				}
			}

			// Si un lancement de programme échoue, on referme l'application : ce n'est pas l'appel à ce programme qui pose problème
			if ((kind == ZallarelApplEnum.Torlevik) && (GlobalSettings.ExportFolder == null)) Application.Exit();
		}

		/// <summary>
		/// Clears the Torlevik ribbon state. It stops the CRM timer, removes custom containers,
		/// clears the user id, disposes the ribbon bars of each module and blanks the labels and
		/// logo. Every module code must have a matching control, because the cast of a missing one
		/// gives null. It also resets the licence attempt count.
		/// </summary>
		internal void ResetPanels()
		{
			// Arrêt du timer de rappel de gestion des connexions
			if (TorlevikUi.Globals.EngineCrm != null) 
				TorlevikUi.Globals.EngineCrm.EnableTimer(false);

			Torlevik.RibbonCustomContainer.RibbonCustomRemove();
         
			// Désactivation du menu principal
			GlobalSettings.UserId = "";
			foreach (string text in RibbonMenuBuilder.ModuleCodes)
			{
				RibbonBarCleaner ribbonBar = (RibbonBarCleaner)(hostForm.MainRibbon.Controls[StringTable.Lookup(736574) + text]);
				ribbonBar.DisposeRibbonBars();
			}

			hostForm.StatusLabel.Text = "";
			hostForm.Text = StringTable.Lookup(18237);
			hostForm.logoBox.Visible = false;
			hostForm.fadeTimer.Enabled = false;
			hostForm.versionText.Visible = false;
			LicenseGuard.attemptCount = 0;
		}

		internal void HideSubItems()
		{
			hostForm.ExpandableItem.ShowSubItems = false;
			hostForm.MainRibbon.Refresh();
		}

		/// <summary>
		/// Unlike EnableMenus, this leaves ExpandableItem unchanged. Both keep ToolButtonB disabled
		/// and the recent menu enabled.
		/// </summary>
		internal void DisableMenus()
		{
			hostForm.ToolButtonA.Enabled = (GlobalSettings.ExportFolder != null);
			hostForm.ToolButtonB.Enabled = false;
			DatabaseMaintenance.SetRecentMenuEnabled(hostForm, true);
		}

		internal void EnableMenus()
		{
            hostForm.ExpandableItem.Enabled = (GlobalSettings.ExportFolder != null);
			hostForm.ToolButtonA.Enabled = (GlobalSettings.ExportFolder != null);
			hostForm.ToolButtonB.Enabled = false;			
			DatabaseMaintenance.SetRecentMenuEnabled(hostForm, true);
		}

		/// <summary>
		/// Shows a Yes/No box with an empty title and returns true only for Yes.
		/// </summary>
		private static bool AskYesNo(string message, string caption, string language)
		{
			DialogResult res = MessageBox.Show(message, "", MessageBoxButtons.YesNo);
            if (res == DialogResult.Yes) return true;
            return false;
		}
		/// <summary>
		/// Signature used to marshal HandleExitOnUi onto the UI thread in OnProcessExited.
		/// </summary>
		public delegate void ExitDelegate();
	}
}
