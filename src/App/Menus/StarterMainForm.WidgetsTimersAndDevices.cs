/*
 * Loads widget controls from DLL files into the content panel and saves their layout back to the
 * current user's record. It also runs the jobs and mail polling timers, rebuilds the devices menu
 * and switches the touch layout. MajuroCreateWidgets parses the user's stored widget XML and calls
 * CreateWidget for each row, then clamps the positions. MajuroRemoveWidgets does the reverse: it
 * records each container's file, location, class and size in a table, destroys the widgets and
 * writes the XML only when it changed. The user's "actioninprogress" flag decides whether widgets
 * can be dropped, moved and resized.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi.Forms.Other;
using TorlevikUi.MovableControls.Tools;
using TorlevikUi.Widgets;
using System.Data.SqlClient;
using System.IO;
using DevComponents.DotNetBar;

namespace App.Menus
{
internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm
{
////////////////////////////////////////////////////////////////////
// Majuro methods
////////////////////////////////////////////////////////////////////
#region Majuro methods

	private TorlevikUi.Widgets.WidgetContainer CreateWidget(string fileName, Point location, string widgetType)
	{
        // Only DLL files are accepted; any other extension returns null, which MajuroCreateWidgets
        // simply skips.
        if (TorlevikApi.Api.JustExt(fileName).ToUpper() != "DLL")
        {
            return null;
        }
        fileName = Localizer.GetAssemblyName(
            fileName);

		// Load Assembly
		System.Reflection.Assembly widgetAssembly = null;
		// Load failures are swallowed, leaving widgetAssembly null so the method returns null
		// below.
		try
		{
            // A copy under Globals.PathOnC wins when it exists, and fileName is then cut to the
            // bare file name, which is what the container stores and what is later saved in the
            // XML.
            if (!string.IsNullOrEmpty(Globals.PathOnC) && File.Exists(Globals.PathOnC + TorlevikApi.Api.JustFName(fileName)))
            {
                widgetAssembly = Assembly.LoadFrom(Globals.PathOnC + TorlevikApi.Api.JustFName(fileName));
                fileName = TorlevikApi.Api.JustFName(fileName);
            }
            else
            {
			    widgetAssembly = System.Reflection.Assembly.LoadFrom(Localizer.GetFullPath(
                    fileName));
            }
		}
        catch
            { }

		if (widgetAssembly == null)
			{
			return null;
			}

		// Ask User for the WidgetBaseType
		System.Data.DataTable widgetTypes = null;
		// With no type given, the user picks one from the assembly; saved widgets pass their
		// stored class name and skip the dialog.
		if (widgetType == null)
		{
			widgetTypes = new System.Data.DataTable();
			DataColumn nameColumn = widgetTypes.Columns.Add("awidgetname", typeof(string));
			DataColumn typeNameColumn = widgetTypes.Columns.Add("awidgettype", typeof(string));
			DataColumn typeColumn = widgetTypes.Columns.Add("awidgettype_type", typeof(Type));
			foreach (System.Type candidateType in widgetAssembly.GetTypes())
			{
				// Only direct subclasses of WidgetBaseControl are listed; a type deriving through
				// an intermediate class is not offered. The Type column lets the chosen name map
				// back to its type without a second scan.
				if (candidateType.BaseType == typeof(WidgetBaseControl))
				{
					DataRow typeRow = widgetTypes.Rows.Add(
						new object[] { candidateType.ToString(), candidateType.ToString(), candidateType	});
				}
			}
			if (widgetTypes.Rows.Count == 0)
				{
				return null;
				}
			// The first listed type is preselected.
			widgetType = TorlevikUi.Dialogs.AskList(
				_Divers.Iif_langue(Globals.Langue, "Choose WidgetType", "WählenSie ein", "Choisissez un type de widget"),
				"", GlobalSettings.PrimaryText, widgetTypes.Rows[0]["awidgettype"].ToString(), null,
				widgetTypes, false, false, true);
		}
		// A null or empty choice ends creation without error.
		if (string.IsNullOrEmpty(widgetType))
		{
			return null;
		}

		// Instantiate widget
		WidgetBaseControl widget = null;
		object widgetInstance = null;
		try
		{
			System.Type widgetClass;
			// widgetTypes is set only on the interactive path; otherwise the assembly is scanned
			// by the full name that Type.ToString() gives, the same form stored as ClassName.
			if (widgetTypes != null)
				{
				widgetClass = (System.Type)(widgetTypes.Select(
					string.Format("awidgettype = '{0}'", widgetType))[0]["awidgettype_type"]);
				}
			else
				{
				// loop through assembly looking for right type
				 widgetClass = null;
				foreach (Type candidateType in widgetAssembly.GetTypes())
				{
					if (candidateType.ToString() == widgetType)
					{
						widgetClass = candidateType;
						break;
					}
				}
				if (widgetClass == null)
				{
					TorlevikUi.Dialogs.Stop("Type " + widgetType + " not found in assembly.");
					return null;
				}
			}
			widgetInstance = Activator.CreateInstance(widgetClass);
			// A type that is not a WidgetBaseControl makes this cast throw, which the general
			// handler reports before returning null.
			widget = (WidgetBaseControl)widgetInstance;
			}
		catch (System.Reflection.TargetInvocationException invocationException)
			{
			// Exceptions thrown by the widget's constructor arrive wrapped, so the inner message
			// is shown.
			TorlevikUi.Dialogs.Stop(widgetType + " activator error, " + invocationException.InnerException.Message);
			return null;
			}
		catch (System.Exception exception)
			{
			TorlevikUi.Dialogs.Stop(widgetType + " activator error, " + exception.Message);
			return null;
			}

		// Create container for widget
		WidgetContainer container = new WidgetContainer(fileName,
									widgetType,
									widget.SaveSize,
									System.Convert.ToBoolean(Globals.CurrentUser["actioninprogress"]));
		// The container is 20 pixels larger each way and the widget sits at (10,10), leaving a
		// 10-pixel margin on every side; a 200x100 widget gets a 220x120 container.
		container.Size = new Size(widget.Width + 20, widget.Height + 20);
		widget.Location = new Point(10, 10);
		container.Controls.Add(widget);
		container.Location = location;
		ContentPanel.Controls.Add(container);
		// Fill widgets are docked to fill the panel without a border, so the passed location has
		// no visible effect.
		if (widget.Fill)
			{
			container.Dock = DockStyle.Fill;
			container.BorderStyle = System.Windows.Forms.BorderStyle.None;
			}
		container.BringToFront();
		// Anchoring on all four sides makes the widget follow the container when it is resized.
		widget.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

		// Widgets become movable only when no action is in progress; non-sizable widgets get the
		// mover but with grips hidden.
		if (!System.Convert.ToBoolean(Globals.CurrentUser["actioninprogress"]))
		{
			foreach (Control child in container.Controls)
			{
				child.Cursor = Cursors.Default;
			}
			MoverResizer moverResizer = new TorlevikUi.MovableControls.Tools.MoverResizer(container);
			if (!widget.Sizable)
				moverResizer.Gripstyle = TorlevikUi.MovableControls.Tools.GripStyle.hide;
			}

		// OnShown runs only after the container is added, positioned and docked.
		widget.OnShown();
		return container;
		}
	
	public void MajuroCreateWidgets()
	{
		if (!System.Convert.ToBoolean(Globals.CurrentUser["actioninprogress"]))
			{
			ContentPanel.AllowDrop = true;
			}

		// Get cu_widgets
		if (Globals.CurrentUser["widgets"].ToString() != "")
		{
			// A null or table-less parse returns early, skipping ClampWidgetLocations as well.
			DataSet widgetsData = TorlevikApi.Api.DataSetFromXmlString(Globals.CurrentUser["widgets"].ToString());
			if (widgetsData == null || widgetsData.Tables.Count < 1)
				return;
			foreach (DataRow widgetRow in widgetsData.Tables[0].Rows)
			{
				// The casts to Point and Size rely on the typed columns that MajuroRemoveWidgets
				// writes.
				WidgetContainer container = CreateWidget(
					widgetRow["file"].ToString(),
					(Point)widgetRow["location"],
					widgetRow["class"].ToString());
				if (container != null)
				{
					Size savedSize = (Size)widgetRow["size"];
					// The saved size applies only when the widget opts into SaveSize and the
					// stored size is not empty; MajuroRemoveWidgets stores Size.Empty for the
					// others.
					if (container.SaveSize && !savedSize.IsEmpty)
						{
						container.Size = savedSize;
						}
				}
			}
		}
		// Clamping runs after every widget exists, so saved positions from a larger panel are
		// pulled back into view.
		ClampWidgetLocations();
	}

	/** Keep all widgets in their proper place within the panel.
	*/
	private void ClampWidgetLocations()
	{
		foreach (Control child in ContentPanel.Controls)
		{
			if (child is WidgetContainer)
			{
				// move the widget to a safe pos
				Point safeLocation = child.Location;
				// Y stays between 1 and Height-15, and X keeps at least 15 pixels visible on
				// either side; in an 800-wide panel a 200-wide widget at X=-300 moves to -185, and
				// one at X=900 moves to 785.
				if (safeLocation.Y < 1)
					safeLocation.Y = 1;
				if (safeLocation.Y > ContentPanel.Height - 15)
					safeLocation.Y = ContentPanel.Height - 15;
				if (safeLocation.X < -child.Width + 15)
					safeLocation.X = -child.Width + 15;
				if (safeLocation.X > ContentPanel.Width - 15)
					safeLocation.X = ContentPanel.Width - 15;
				if (safeLocation.X != child.Location.X || safeLocation.Y != child.Location.Y)
					child.Location = safeLocation;
				}
		}
	}

	public void MajuroRemoveWidgets(string currentUserId, string currentWidgets)
	{
		ContentPanel.AllowDrop = false;

		List<WidgetContainer> containers = new List<WidgetContainer>();
		DataTable widgetsTable = new DataTable("cu_widgets");
		DataColumn fileColumn = widgetsTable.Columns.Add("file", typeof(string));
		widgetsTable.Columns.Add("location", typeof(Point));
		widgetsTable.Columns.Add("class", typeof(string));
		widgetsTable.Columns.Add("size", typeof(Size));
		// Walking from last to first saves back-most widgets first, and since CreateWidget brings
		// each new container to front, reloading rebuilds the same stacking order.
		for (int index = ContentPanel.Controls.Count - 1;
				index >= 0; index--)
			{
			Control child = ContentPanel.Controls[index];
			if (child is WidgetContainer)
				{
				WidgetContainer container = (WidgetContainer)child;
				DataRow widgetRow = widgetsTable.Rows.Add(
					new object[] { container.File, container.Location, container.ClassName,
					container.SaveSize ? container.Size : Size.Empty});
				// Removal happens in a second loop so the indices used here stay valid.
				containers.Add(container); // remove AFTER the foreach
				}
			}
		foreach (WidgetContainer container in containers)
			{
			foreach (Control child in container.Controls)
				{
				if (child is WidgetBaseControl)
					{
					// Each widget is told it is being destroyed before its container leaves the
					// panel.
					WidgetBaseControl.DestroyEventArgs destroyArgs = 
						new WidgetBaseControl.DestroyEventArgs(WidgetBaseControl.DestroyReasons.acancel);
					((WidgetBaseControl)child).OnDestroy(destroyArgs);
					break; // there can only be one Widget per WidgetContainer
					}
				}
			ContentPanel.Controls.Remove(container);
			}

			// With no user id, the widgets are still removed but nothing is persisted.
			if (currentUserId == null)
				return;
			string widgetsXml;
			// No widgets yields an empty string, matching the empty check in MajuroCreateWidgets.
			if (widgetsTable.Rows.Count == 0)
				widgetsXml = "";
			else
				widgetsXml = TorlevikApi.Api.DataTableToXmlString(widgetsTable);

			// The database is written only when the XML differs from the value passed in.
			if (widgetsXml != currentWidgets)
				{
				using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("update cu set widgets=@widgets where cu.cu = @cu"))
					{
					command.Parameters.AddWithValue("widgets", widgetsXml).SqlDbType = System.Data.SqlDbType.VarChar;
					command.Parameters.AddWithValue("cu", currentUserId).SqlDbType = System.Data.SqlDbType.Char;
					TorlevikApi.Api.SqlExec(Globals.RepData, command);
					}
				}
			if (Globals.CurrentUser != null)
				{
				// The cached user row is updated only for the current user, so a later
				// MajuroCreateWidgets sees the new layout.
				if (currentUserId == Globals.CurrentUser["cu"].ToString())
					{
					Globals.CurrentUser["widgets"] = widgetsXml;
					}
				}
		}
			
	/**	Periodically run this user's automatic jobs.
	 */
	private void OnJobsTimerTick(object sender, System.EventArgs e)
	{
		// The timer is stopped while the automatic jobs run and restarted afterwards.
		JobsTimer.Enabled = false;
		Globals.MainJobs.RunJobsAuto();
		JobsTimer.Enabled = true;
	}

	/**	<summary>
	 * Called by MJobs, shows a Voucher form in MJob mode.
	 * Can only be called from the main assembly.
	 * </summary>
	 * <returns>null if Cancel</returns>
	 */
	public string MJobsVoucher()
		{
		// The caller's assembly full name must match this exact string, otherwise an exception is
		// thrown before any form opens.
		if (System.Reflection.Assembly.GetCallingAssembly().FullName !=
			"Torlevik, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b6c0894abd0363ae")
			throw new ApplicationException(
				"TorlevikUi.MainForm.MJobsVoucher is a private method of Torlevik." +
				" Application can only be called from Torlevik.dll ! The TorlevikUi.MainForm will not work !");
		using (VoucherEntryForm frm = new VoucherEntryForm(
			VoucherEntryForm.VoucherFormMode.MJob))
			{
			DialogResult dr = frm.ShowDialog(Globals.iw);
			// OK returns the form's filter text; any other result returns null.
			if (frm.DialogResult == DialogResult.OK)
				return frm.FilterBuilder.ToString();
			return null;
			}
		}

	public string UpdateCertifResult
		{
		get
		{
			return LicenseGuard.pendingMessage;
			}
		}

	/**	<summary>
	 * Periodically look for pending mails of the current user,
	 * if found show a form.
	 * </summary>
	 */
	private void OnMailTimerTick(object sender, System.EventArgs e)
	{
		// Without a current user, the tick does nothing and the timer state is left unchanged.
		if (Globals.CurrentUser == null)
        return;
		MailTimer.Enabled = false;
		// Two result sets are returned: the first lists the user's in-progress mail items that are
		// not finished, and the second holds the latest save date of the not-in-progress ones
		// where the user is the actor.
		string query =
			" select xa.cu, pl.plproc actioninprogress, xa.xa mmail, xa.xasavedate" +
			" from xa" +
			" join pl on xa.xa=pl.xa" +
			" join an on pl.an=an.an" +
			" join cu on cu.cu=xa.cu" +
			" where cu.cu=@cu and pl.plmailstate<>8" +
			" and an.anliproot='util-mms-sendmail' and pl.plproc>0 and pl.plenddate is null;" +
			" select max(xa.xasavedate) as TheDate from xa" +
			" join pl on xa.xa=pl.xa" +
			" join an on pl.an=an.an" +
			" join cu on cu.cu=xa.cu" +
			" where cu.cu=xa.cu" +
			" and pl.plmailstate<>8" +
			" and an.anliproot='util-mms-sendmail' and pl.plproc<=0 and pl.plenddate is null" +
			" and pl.plactorcu=@cu";
		DataSet mailData = TorlevikApi.Api.Zselect(Globals.RepData, query,
			new TorlevikSqlParam("cu", Globals.CurrentUser["cu"], SqlDbType.Char),
			new TorlevikSqlParam("spid", Globals.CurrentSpId));
		if (mailData != null)
			{
			foreach (DataRow mailRow in mailData.Tables[0].Rows)
				{
				// The key joins the user id and the second result's date, so it is the same for
				// every row in this tick, for example "U1-" followed by that date's text.
				string mailKey = Globals.CurrentUser["cu"].ToString() + "-" + mailData.Tables[1].Rows[0][0].ToString();
				string userId = mailRow["cu"].ToString();
				string actionInProgress = mailRow["actioninprogress"].ToString();
				MMailForm mailForm =
					new MMailForm(mailKey, userId,
					new string[] { mailRow["mmail"].ToString() }, actionInProgress,
					System.Convert.ToDateTime(mailRow["xasavedate"]));
				// Each row opens its own non-modal form, so the timer restarts while the forms
				// stay open.
				mailForm.Show(Globals.iw);
				}
			}
		MailTimer.Enabled = true;
		}

	public void SetTimerMmailMajuroEnabled(bool enabled)
	{
		// Enabling needs an interval above 999 ms and is otherwise ignored, while disabling always
		// applies; both act on the timer exposed by GlobalSettings.ItemHost.
		if (enabled && GlobalSettings.ItemHost.MailTimer.Interval > 999)
			GlobalSettings.ItemHost.MailTimer.Enabled = true;
		if (!enabled)
			GlobalSettings.ItemHost.MailTimer.Enabled = false;
		}
#endregion  // end Majuro

////////////////////////////////////////////////////////////////////
// Miscellaneous methods
////////////////////////////////////////////////////////////////////
#region Miscellaneous

	private void OnContentResized(object sender, System.EventArgs e)
	{
		// The bar starts 15 pixels right of the caption and ends 15 pixels before the panel edge,
		// or before the hint label when it is visible. With a panel 800 wide, the bar at left 300
		// and the hint at left 650, the width is 800-15-300-150=335.
		progressBar2.Left = CaptionLabel.Left + CaptionLabel.Width + 15;
		if (!hintLabel.Visible)
			{
			progressBar2.Width = contentPanel.Width - 15 - progressBar2.Left;
			}
		else
			{
			progressBar2.Width = contentPanel.Width - 15 -
				progressBar2.Left -
				(contentPanel.Width - hintLabel.Left);
			}
		}

	/**	Rebuild the Devices menu.
	 */
	public void UpdateDevicesMenu()
	{
		// The menu is rebuilt from scratch and hidden when there are no devices.
		DevicesMenuItem.SubItems.Clear();
		if (Globals.Devices == null || Globals.Devices.Rows.Count == 0)
		{
			DevicesMenuItem.Visible = false;
			return;
		}
		// add the default entry
		ButtonItem deviceItem;
		// The default entry has no Tag, so choosing it sets Globals.IdDevice to null.
		deviceItem = new ButtonItem();
		deviceItem.Text = _Divers.Iif_langue(Globals.Langue, "P.C.", "P.C.", "D.É.");
		deviceItem.Click += OnDeviceItemClick;
		DevicesMenuItem.SubItems.Add(deviceItem);
		bool anyChecked = false;
		foreach (System.Data.DataRow deviceRow in Globals.Devices.Rows)
			{
			deviceItem = new ButtonItem();
			deviceItem.Text = deviceRow["deshortname"].ToString();
			deviceItem.Tag = deviceRow["dev"];
			// Matching uses the string form of the "dev" column against Globals.IdDevice.
			deviceItem.Checked = deviceRow["dev"].ToString() == Globals.IdDevice;
			anyChecked |= deviceItem.Checked;
			deviceItem.Click += OnDeviceItemClick;
			int itemIndex = DevicesMenuItem.SubItems.Add(deviceItem);
			}
		// tolerance: at least one device must be highlighted
		if (!anyChecked)
			((ButtonItem)DevicesMenuItem.SubItems[0]).Checked = true;
		DevicesMenuItem.Visible = true;
	}

	/** One of the device menus was clicked, so update Globals.IdDevice.
	 */
	private void OnDeviceItemClick(object sender, System.EventArgs e)
		{
		ButtonItem deviceItem = (ButtonItem)sender;
		// Clicking the already checked entry changes nothing.
		if (deviceItem.Checked)
			return;			// device is the same

		foreach (ButtonItem otherItem in DevicesMenuItem.SubItems)
			{
			otherItem.Checked = false;
			}
		deviceItem.Checked = true;
		// The cast expects string Tags; the default entry's null Tag gives null.
		Globals.IdDevice = (string)deviceItem.Tag;
		}

	private void OnTouchSwitchChanged(object sender, System.EventArgs e)
		{
		// Toggle for the touch layout.
		Globals.VirtualUI.IsTouchDevice = TouchSwitch.Value;

		// Touch mode uses a 12-point Verdana font for the bar; leaving it restores defaultFont.
		if (TouchSwitch.Value)
			{
			MainBar.Font = new System.Drawing.Font("Verdana", 12F,
				System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			}
		else
			{
			MainBar.Font = defaultFont;
			}
		MainBar.RecalcLayout();
		ApplyTouchLayout(TouchSwitch.Value);
		}

	private void ApplyTouchLayout(bool touch)
		{
		// In touch mode, these menus open on click and the bar wraps its items, so the layout is
		// recalculated again.
		DevicesMenuItem.AutoExpandOnClick = touch;
		LanguageButton.AutoExpandOnClick = touch;
		ReportsMenuItem.AutoExpandOnClick = touch;
		DisconnectButton.AutoExpandOnClick = touch;
		MainBar.WrapItemsDock = touch;
		MainBar.RecalcLayout();
		}
#endregion
}
}
