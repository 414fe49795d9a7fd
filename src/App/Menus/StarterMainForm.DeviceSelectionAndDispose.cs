/*
 * Picks a device id for the current browser session and stores it in Globals.IdDevice. It copies
 * the shared device table, adds a true/false column, and sets it to true on rows whose stored
 * pattern matches the browser's user agent. It then runs a fixed chain of filter queries built
 * from the browser's orientation, screen height and width, and keeps the first row of the first
 * query that returns anything. The file also holds a resize handler and the form's disposal.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TorlevikUi.Interfaces;
using TorlevikVirtualUI;
using TorlevikUi;
using System.Text.RegularExpressions;

namespace App.Menus
{
	internal partial class StarterMainForm : RibbonBaseForm, IStarterMainForm
	{
		/// <summary>
		/// Globals.IdDevice keeps its old value if the device table is null or empty, if VirtualUI
		/// is null, or if no query finds a row.
		/// </summary>
		internal void SelectDeviceId() {
			if (Globals.Devices != null)
			{
				if (Globals.Devices.Rows.Count > 0 && Globals.VirtualUI != null)
				{
					// Works on a copy, so the added column and its flags never change
					// Globals.Devices.
					DataTable dataTable = Globals.Devices.Copy();
					dataTable.Columns.Add(StringTable.Lookup(744599), typeof(bool));
					foreach (DataRow dataRow in dataTable.Rows)
					{
						dataRow[StringTable.Lookup(744599)] = false;
						// A row with an empty pattern keeps its flag at false.
						if (dataRow[StringTable.Lookup(744622)].ToString() != "")
						{
							Regex regex;
							try
							{
								regex = new Regex(dataRow[StringTable.Lookup(744622)].ToString(), RegexOptions.IgnoreCase);
							}
							catch
							{
								// A pattern that fails to compile skips only that row and leaves
								// its flag false, so the rest of the selection still runs.
								continue;
							}
							if (regex.IsMatch(Globals.VirtualUI.BrowserInfo.UserAgent))
							{
								dataRow[StringTable.Lookup(744599)] = true;
							}
						}
					}
					// Orientation code: 1 for portrait, 2 for landscape, and 0 for anything else.
					// For example, a landscape browser of 1920 by 1080 fills the first filter with
					// 2, its height and its width.
					int num = 0;
					if (Globals.VirtualUI.BrowserInfo.Orientation == BrowserOrientation.Portrait)
					{
						num = 1;
					}
					if (Globals.VirtualUI.BrowserInfo.Orientation == BrowserOrientation.Landscape)
					{
						num = 2;
					}
					// Each later query runs only while every earlier one returned no rows, so the
					// order of these steps sets which match wins. Every query sorts its result by
					// the same lookup.
					DataRow[] array = dataTable.Select(string.Format(StringTable.Lookup(744645), num, Globals.VirtualUI.BrowserInfo.ScreenHeight, Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(744891), num, Globals.VirtualUI.BrowserInfo.ScreenHeight), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(745103), num, Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(745313), Globals.VirtualUI.BrowserInfo.ScreenHeight, Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(745513), Globals.VirtualUI.BrowserInfo.ScreenHeight), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(745679), Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(745843), num, Globals.VirtualUI.BrowserInfo.ScreenHeight, Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(746091), num, Globals.VirtualUI.BrowserInfo.ScreenHeight), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(746305), num, Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(746517), Globals.VirtualUI.BrowserInfo.ScreenHeight, Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(746719), Globals.VirtualUI.BrowserInfo.ScreenHeight), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(746887), Globals.VirtualUI.BrowserInfo.ScreenWidth), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(747053), num), StringTable.Lookup(29423));
					}
					if (array.Length == 0)
					{
						array = dataTable.Select(string.Format(StringTable.Lookup(747229), num), StringTable.Lookup(29423));
					}
					// The first row of the sorted result supplies the id.
					if (array.Length > 0)
					{
						Globals.IdDevice = array[0][StringTable.Lookup(20582)].ToString();
					}
				}
			}
		}

		/// <summary>
		/// Sets the minimum size to 100 by 100, and does so only when virtualUi is not null.
		/// </summary>
		private void SetMinimumSize(object sender, EventArgs e) {
			if (virtualUi != null)
			{
				MinimumSize = new System.Drawing.Size(100, 100);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit dispose. The base class is
			// called in both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
