/*
 * Handles the main form's theme and accent-colour menu clicks, mirrors the status-bar progress bar
 * onto the Windows taskbar button, and turns events raised by the API layer into dialogs and wait
 * windows. The theme and colour handlers save a setting, apply the style, then clear the check
 * marks of sibling menu items so that only the clicked item stays checked. The two progress
 * handlers share progressBar: the visibility handler sets the taskbar state and resets its value,
 * and the value handler forwards each later change.
 */
namespace App.Menus {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm {
		/// <summary>
		/// Hublot, MemoTextPanel, Args and VirtualUI expose private members through
		/// IStarterMainForm; they return the same instances, so callers can change the panels or
		/// the argument array.
		/// </summary>
		public System.Windows.Forms.Panel Hublot {
			get {
				return ContentPanel;
			}
		}

		public DevComponents.DotNetBar.PanelEx MemoTextPanel {
			get {
				return NoticePanel;
			}
		}

		public string[] Args {
			get {
				return commandArgs;
			}
		}

		public TorlevikVirtualUI.VirtualUI VirtualUI {
			get {
				return virtualUi;
			}
		}

		/// <summary>
		/// Saves the chosen theme key (prefix plus item name), applies it, then leaves
		/// defaultStyleItem and the clicked item as the only checked entries.
		/// </summary>
		private void OnThemeItemClick(object sender, System.EventArgs e) {
			DevComponents.DotNetBar.ButtonItem item = (DevComponents.DotNetBar.ButtonItem)sender;
			Localizer.SaveSetting(StringTable.Lookup(732804), StringTable.Lookup(732815) + item.Name);
			OpenWithErrorDialog(StringTable.Lookup(732815) + item.Name, checkItem.Checked);
			foreach (DevComponents.DotNetBar.ButtonItem subItem in ReportsMenuItem.SubItems) {
				subItem.Checked = false;
			}
			defaultStyleItem.Checked = true;
			foreach (DevComponents.DotNetBar.ButtonItem subItem in defaultStyleItem.SubItems) {
				subItem.Checked = false;
			}
			item.Checked = true;
			// The global renderer must be an Office2007Renderer, since its ColorTable is read
			// without a null check.
			DevComponents.DotNetBar.Rendering.Office2007Renderer renderer = DevComponents.DotNetBar.Rendering.GlobalManager.Renderer as DevComponents.DotNetBar.Rendering.Office2007Renderer;
			DevComponents.DotNetBar.Rendering.Office2007ColorTable colorTable = renderer.ColorTable;
			DevComponents.DotNetBar.Metro.ColorTables.MetroColorTable metroColors = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
			new DevComponents.DotNetBar.Metro.MetroStatusBar();
			// The bottom and top toolbar gradients use the Metro status-bar colours in opposite
			// order, both at 90 degrees, so the two halves mirror each other.
			colorTable.Bar.ToolbarBottomBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(metroColors.MetroStatusBar.BackgroundStyle.BackColor2, metroColors.MetroStatusBar.BackgroundStyle.BackColor, 90);
			colorTable.Bar.ToolbarTopBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(metroColors.MetroStatusBar.BackgroundStyle.BackColor, metroColors.MetroStatusBar.BackgroundStyle.BackColor2, 90);
			// Repaints CountdownBar so it picks up the new gradients.
			CountdownBar.Invalidate();
		}

		private void OnColorItemClick(object sender, System.EventArgs e) {
			DevComponents.DotNetBar.ButtonItem item = (DevComponents.DotNetBar.ButtonItem)sender;
			// With any other data source, the setting is still saved but only a stop message is
			// shown and the style is not applied.
			if (GlobalSettings.DataSourceName != StringTable.Lookup(20598)) {
				Localizer.SaveSetting(StringTable.Lookup(732804), StringTable.Lookup(732828) + item.Name);
				TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(732839), StringTable.Lookup(732956), StringTable.Lookup(733140)));
				return;
			}
			// Reaching here means the data source matched, so the first test always holds and the
			// block runs even when the colour is unchanged.
			if (GlobalSettings.DataSourceName == StringTable.Lookup(20598) || GlobalSettings.MetroColorTheme != item.Name) {
				Localizer.SaveSetting(StringTable.Lookup(732804), StringTable.Lookup(732828) + item.Name);
				// item.Tag must hold a Color; the unboxing cast throws otherwise.
				GlobalSettings.AccentColor = (System.Drawing.Color)item.Tag;
				// A failed style change shows a message but still continues to repaint and update
				// the check marks.
				try {
					TorlevikUi._Divers.ChangeStyle(StringTable.Lookup(732828) + item.Name);
				} catch {
					TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(732839), StringTable.Lookup(732956), StringTable.Lookup(733140)));
				}
				base.Invalidate();
				// Every open form is invalidated so each one repaints with the new accent colour.
				foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms) {
					form.Invalidate();
				}
				foreach (DevComponents.DotNetBar.ButtonItem subItem in closeButton.SubItems) {
					subItem.Checked = false;
				}
				item.Checked = true;
			}
		}

		private void OnProgressVisibleChanged(object sender, System.EventArgs e) {
			// The label and the bar are shown alternately.
			progressLabel.Visible = !progressBar.Visible;
			System.OperatingSystem os = System.Environment.OSVersion;
			// Taskbar progress needs version 6.1 or later: 6.0 is skipped, while 6.1 and 10.0
			// pass.
			if (os.Version.Major == 6 && os.Version.Minor >= 1 || os.Version.Major > 6) {
				if (progressBar.Visible) {
					TaskbarProgress.SetProgressState(base.Handle, Torlevik.ProgressBarWin7.ThumbnailProgressState.Normal);
					TaskbarProgress.SetProgressValue(base.Handle, 0ul, (ulong)progressBar.Maximum);
				} else {
					TaskbarProgress.SetProgressState(base.Handle, Torlevik.ProgressBarWin7.ThumbnailProgressState.NoProgress);
				}
			}
		}

		private void OnProgressValueChanged(object sender, System.EventArgs e) {
			IntPtr handle = base.Handle;
			long value = progressBar.Value;
			int maximum = progressBar.Maximum;
			TaskbarProgress.SetProgressValue(handle, (ulong)value, (ulong)maximum);
		}

		private void OnApiError(object sender, TorlevikApi.ZstoperrorEventArgs e) {
			// A call from another thread returns without setting Handled, leaving the error to the
			// event's raiser.
			if (base.InvokeRequired) {
				return;
			}
			e.Handled = true;
			TorlevikUi.Wait.WaitStatic.WaitClear();
			if (e.Exception != null) {
				// When the message contains both markers, only the text between them is shown;
				// ExceptionMsg is checked before Exception.Message.
				if (e.ExceptionMsg.Contains(StringTable.Lookup(733288))) {
					if (e.ExceptionMsg.Contains(StringTable.Lookup(733309))) {
						TorlevikUi.Dialogs.Stop(TorlevikApi.Api.StrExtract(e.ExceptionMsg, StringTable.Lookup(733288), StringTable.Lookup(733309)));
						return;
					}
				}
			}
			if (e.Exception != null) {
				if (e.Exception.Message.Contains(StringTable.Lookup(733288))) {
					if (e.Exception.Message.Contains(StringTable.Lookup(733309))) {
						TorlevikUi.Dialogs.Stop(TorlevikApi.Api.StrExtract(e.Exception.Message, StringTable.Lookup(733288), StringTable.Lookup(733309)));
						return;
					}
				}
			}
			// Otherwise the general error dialog is shown, and answering Yes opens the details
			// dialog with the exception and command.
			using (TorlevikUi._Dialogs.DialogSqlError dialog = new TorlevikUi._Dialogs.DialogSqlError(e.Title, e.ExceptionMsg, e.SmartMsg, e.LocalMsg)) {
				dialog.ShowDialog(TorlevikUi.Globals.iw);
				if (dialog.DialogResult == System.Windows.Forms.DialogResult.Yes) {
					using (TorlevikUi._Dialogs.DialogSqlErrorDetails details = new TorlevikUi._Dialogs.DialogSqlErrorDetails(e.Title, e.ExceptionMsg, e.SmartMsg, e.LocalMsg, e.Exception, e.Command)) {
						details.ShowDialog(TorlevikUi.Globals.iw);
					}
				}
			}
		}

		/// <summary>
		/// Each API handler sets Handled before showing its UI.
		/// </summary>
		private void OnStopRequested(object sender, TorlevikApi.StopEventArgs e) {
			e.Handled = true;
			TorlevikUi.Dialogs.Stop(e.Message);
		}

		private void OnWaitMessage(object sender, TorlevikApi.WaitMessageEventArgs e) {
			e.Handled = true;
			TorlevikUi.Wait.WaitStatic.WaitWindow(e.Message);
		}

		private void OnWaitClear(object sender, TorlevikApi.WaitClearEventArgs e) {
			e.Handled = true;
			TorlevikUi.Wait.WaitStatic.WaitClear();
		}

		/// <summary>
		/// As a DoWork handler this runs on the worker thread, showing a fully opaque, fading
		/// splash modally at the form's position; once it closes, the splash is disposed and
		/// SplashWorker is cleared.
		/// </summary>
		private void ShowSplash(object sender, System.ComponentModel.DoWorkEventArgs e) {
			LogoSplash splash = new LogoSplash(true, base.Location, base.Size, isDragging, Torlevik.LogoVersion.Year2013, new System.Drawing.Size(ImageResources.splash_new.Width, ImageResources.splash_new.Height));
			splash.DrawYearText(ImageResources.splash_new);
			splash.UpdateLayeredOpacity(255);
			splash.fadeTimer.Enabled = true;
			splash.ShowDialog();
			splash.Dispose();
			SplashWorker = null;
		}
	}
}
