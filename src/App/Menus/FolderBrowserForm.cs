/*
 * Shows a dialog where the user picks a folder record from a grouped tree or from a search grid,
 * then opens it. The constructor runs one query that returns three tables. Table 0 lists the
 * folders with a group path. Table 1 gives a key for the registry value that remembers the last
 * choice. Table 2 may name the current folder. The tree is built in two passes so that every group
 * node exists before folders are hung under it. Tree and grid choices both go through OpenFolder,
 * which stores the choice in the registry and in a five-entry recent list; the form closes only
 * when it returns true.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using DevComponents.AdvTree;
	using DevComponents.DotNetBar;

	using DevComponents.DotNetBar.Metro;
using TorlevikUi;
using TorlevikApi;

namespace App.Menus
{
	internal class FolderBrowserForm : DevComponents.DotNetBar.Metro.MetroFormZallarel
	{

		/// <summary>
		/// Set only when the constructor runs to its end; every early return leaves it false.
		/// </summary>
		internal bool Loaded;
		private TorlevikApi.TorlevikSqlConnection sqlConnection;
		private Microsoft.Win32.RegistryKey settingsKey;
		/// <summary>
		/// Set by OpenFolder from the row's flag column or a match with currentFolderName, and
		/// reset to false when the user-limit check fails.
		/// </summary>
		internal bool IsLocked;
		/// <summary>
		/// Appended to the registry value name, so the remembered selection is stored separately
		/// for each value of this key.
		/// </summary>
		private string folderKey;
		private DevComponents.AdvTree.Node nodeToSelect;
		/// <summary>
		/// Kept after construction because OpenFolder looks folders up by name in table 0.
		/// </summary>
		private DataSet foldersData;
		private StarterMainForm mainForm;
		/// <summary>
		/// Created by reflection from a file in the export folder's directory; when it implements
		/// IStringUpdater it rewrites both the tree query and the search query.
		/// </summary>
		private object customizer;
		private System.ComponentModel.IContainer components;
		private TorlevikUi._BaseClasses.TabControl tabControl;
		private DevComponents.DotNetBar.TabControlPanel searchPanel;
		private DevComponents.DotNetBar.TabItem searchTab;
		private DevComponents.DotNetBar.TabControlPanel treePanel;
		private DevComponents.DotNetBar.TabItem treeTab;
		private DevComponents.AdvTree.AdvTree folderTree;
		private DevComponents.AdvTree.Node rootNode;
		private DevComponents.AdvTree.NodeConnector nodeConnector;
		private DevComponents.DotNetBar.ElementStyle nodeStyle;
		private System.Windows.Forms.Timer activationTimer;
		private System.Windows.Forms.TextBox searchBox;
		private DevComponents.DotNetBar.Controls.DataGridViewX resultsGrid;
		private DevComponents.DotNetBar.ElementStyle italicStyle;
		private DevComponents.DotNetBar.ButtonX searchButton;
		/// <summary>
		/// Holds the chosen name, or empty when the choice failed or was refused.
		/// </summary>
		internal string SelectedName = "";
		/// <summary>
		/// Empty unless table 2 has exactly one row.
		/// </summary>
		private string currentFolderName = "";

		/// <summary>
		/// The early returns below happen before InitializeComponent, so in those cases no controls
		/// exist and Loaded stays false; no message is shown.
		/// </summary>
		public FolderBrowserForm(StarterMainForm mainForm)
			: base(GlobalSettings.DataSourceName == StringTable.Lookup(20587), GlobalSettings.DataSourceName == StringTable.Lookup(20587))
		{
			this.mainForm = mainForm;
			string dataPath = TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder);
			customizer = TorlevikUi._Divers.InstanciateObjectWithReflection(TorlevikApi.Api.AddBS(dataPath) + StringTable.Lookup(730252), StringTable.Lookup(730275));
			// The optional pieces are added when IsInitialized is true and when the data source
			// name matches a looked-up value.
			string query = (StringTable.Lookup(730320) + (GlobalSettings.IsInitialized ? StringTable.Lookup(161276) : "") + StringTable.Lookup(730367) + ((GlobalSettings.DataSourceName == StringTable.Lookup(20598)) ? StringTable.Lookup(730414) : "") + StringTable.Lookup(730471));
			if (customizer != null)
			{
				if (customizer is TorlevikUi.ICustomizers.IStringUpdater)
				{
					TorlevikUi.ICustomizers.IStringUpdater iStringUpdater = (TorlevikUi.ICustomizers.IStringUpdater)customizer;
					query = iStringUpdater.StringUpdate(query);
				}
			}
			sqlConnection = new TorlevikApi.TorlevikSqlConnection(dataPath, true);
			if (sqlConnection.Connection == null)
			{
				return;
			}
			// The suffix is appended after the customizer ran, so StringUpdate never sees it.
			foldersData = TorlevikApi.Api.Zselect(sqlConnection, query + StringTable.Lookup(730504));
			if (foldersData == null)
			{
				return;
			}
			if (foldersData.Tables.Count == 0)
			{
				return;
			}
			folderKey = foldersData.Tables[1].Rows[0][StringTable.Lookup(730684)].ToString();
			string lastSelected = "";
			try
			{
				// Opened writable because OpenFolder writes the choice back. Any failure is
				// swallowed, leaving lastSelected empty and settingsKey possibly null; OpenFolder
				// checks for null before writing.
				settingsKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringTable.Lookup(18108), true);
				// Padded to ten characters before being compared with node names in both passes,
				// so a node name shorter than ten characters never matches.
				lastSelected = (settingsKey.GetValue(StringTable.Lookup(729843) + folderKey).ToString()).PadRight(10);
			}
			catch
			{
			}
			// Runs after the data load; the language texts below replace the designer texts it
			// sets.
			this.InitializeComponent();
			string language = GlobalSettings.PrimaryText;
			// Two languages get fixed texts, a third passes the designer texts through Localizer,
			// and any other keeps the defaults.
			if (language != null)
			{
				if (language == StringTable.Lookup(18200))
				{
					this.searchButton.Text = StringTable.Lookup(71573);
					this.Text = StringTable.Lookup(730709);
					this.treeTab.Text = StringTable.Lookup(730736);
					this.searchTab.Text = StringTable.Lookup(730767);
				}
				else if (language == StringTable.Lookup(18203))
				{
					this.searchButton.Text = StringTable.Lookup(730798);
					this.Text = StringTable.Lookup(730811);
					this.treeTab.Text = StringTable.Lookup(730852);
					this.searchTab.Text = StringTable.Lookup(730881);
				}
				else if (language == StringTable.Lookup(302))
				{
					((System.Windows.Forms.Control)this.searchButton).Text = Localizer.Translate(GlobalSettings.PrimaryText, ((System.Windows.Forms.Control)this.searchButton).Text);
					((System.Windows.Forms.Control)this).Text = Localizer.Translate(GlobalSettings.PrimaryText, ((System.Windows.Forms.Control)this).Text);
					((DevComponents.DotNetBar.BaseItem)this.treeTab).Text = Localizer.Translate(GlobalSettings.PrimaryText, ((DevComponents.DotNetBar.BaseItem)this.treeTab).Text);
					((DevComponents.DotNetBar.BaseItem)this.searchTab).Text = Localizer.Translate(GlobalSettings.PrimaryText, ((DevComponents.DotNetBar.BaseItem)this.searchTab).Text);
				}
			}
			if (foldersData.Tables[2].Rows.Count == 1)
			{
				currentFolderName = foldersData.Tables[2].Rows[0][StringTable.Lookup(18759)].ToString().Trim();
			}
			if (currentFolderName != "")
			{
				this.Text = this.Text + StringTable.Lookup(36613) + currentFolderName;
			}
			// Shared by the root and every group node created below.
			DevComponents.DotNetBar.ElementStyle groupStyle = new DevComponents.DotNetBar.ElementStyle();
			groupStyle.Border = DevComponents.DotNetBar.eStyleBorderType.Solid;
			groupStyle.BorderWidth = 1;
			groupStyle.BorderBottomColor = System.Drawing.Color.Black;
			groupStyle.Font = new System.Drawing.Font(StringTable.Lookup(189728), 11.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.folderTree.BeginUpdate();
			this.folderTree.AllowDrop = false;
			// Two columns with hidden headers: the node text in a 200-pixel column, the
			// description cell in the second.
			this.folderTree.Columns.Add(new DevComponents.AdvTree.ColumnHeader(""));
			this.folderTree.Columns[0].Width.Absolute = 200;
			this.folderTree.Columns.Add(new DevComponents.AdvTree.ColumnHeader(""));
			this.folderTree.ColumnsVisible = false;
			this.rootNode.Text = StringTable.Lookup(3348);
			this.rootNode.Style = groupStyle;
			// First pass: rows with a blank group path become children of the root; rows with a
			// path only create their chain of group nodes, and the folders themselves are added in
			// the second pass.
			foreach (DataRow dataRow in foldersData.Tables[0].Rows)
			{
				if (dataRow[StringTable.Lookup(730912)].ToString().Trim() == "")
				{
					DevComponents.AdvTree.Node node = new DevComponents.AdvTree.Node();
					node.Name = dataRow[StringTable.Lookup(20582)].ToString();
					node.Text = dataRow[StringTable.Lookup(20582)].ToString();
					node.Cells.Add(new DevComponents.AdvTree.Cell(dataRow[StringTable.Lookup(152796)].ToString() + StringTable.Lookup(730919)));
					// Same rule as IsLocked in OpenFolder: a set flag column or a description
					// equal to the current folder name gives the plain folder icon.
					if (Convert.ToBoolean(dataRow[StringTable.Lookup(729869)]) || dataRow[StringTable.Lookup(152796)].ToString().Trim() == currentFolderName)
					{
						node.Image = ImageResources.folder24;
					}
					else
					{
						node.Image = ImageResources.folder_voucher24;
					}
					this.rootNode.Nodes.Add(node);
					if (lastSelected == node.Name)
					{
						this.nodeToSelect = node;
					}
					// Same blank-column test the search grid uses to italicise rows.
					if (GlobalSettings.IsInitialized && dataRow[StringTable.Lookup(91664)].ToString().Trim() == "")
					{
						node.Style = this.italicStyle;
					}
				}
				else
				{
					DevComponents.AdvTree.Node parentNode;
					if (TorlevikApi.Api.Occurs(StringTable.Lookup(18099), dataRow[StringTable.Lookup(730912)].ToString()) == 0)
					{
						parentNode = this.rootNode;
					}
					else
					{
						parentNode = this.folderTree.FindNodeByName(StringTable.Lookup(729687) + dataRow[StringTable.Lookup(730912)].ToString().Substring(0, TorlevikApi.Api.RAt(StringTable.Lookup(18099), dataRow[StringTable.Lookup(730912)].ToString()) - 1));
					}
					if (parentNode == null)
					{
						parentNode = this.rootNode;
					}
					// The loop runs once per path segment: a path with one separator runs levels 1
					// and 2. Level 2 uses the whole trimmed path, level 1 the text before the
					// separator position that At returns.
					int level = 1;
					while (level <= 1 + TorlevikApi.Api.Occurs(StringTable.Lookup(18099), dataRow[StringTable.Lookup(730912)].ToString()))
					{
						string groupName;
						if (level == 1 + TorlevikApi.Api.Occurs(StringTable.Lookup(18099), dataRow[StringTable.Lookup(730912)].ToString()))
						{
							groupName = StringTable.Lookup(729687) + dataRow[StringTable.Lookup(730912)].ToString().Trim();
						}
						else
						{
							groupName = StringTable.Lookup(729687) + dataRow[StringTable.Lookup(730912)].ToString().Substring(0, TorlevikApi.Api.At(StringTable.Lookup(18099), dataRow[StringTable.Lookup(730912)].ToString(), level) - 1);
						}
						// An existing group is reused, so rows sharing a prefix share group nodes.
						// The fixed name prefix is what SelectTreeNode uses to ignore groups.
						if (this.folderTree.FindNodeByName(groupName) == null)
						{
							DevComponents.AdvTree.Node groupNode = new DevComponents.AdvTree.Node();
							groupNode.Name = groupName;
							groupNode.Text = TorlevikApi.Api.StrExtract(StringTable.Lookup(18099) + dataRow[StringTable.Lookup(730912)].ToString().Trim() + StringTable.Lookup(18099), StringTable.Lookup(18099), StringTable.Lookup(18099), level);
							groupNode.Style = groupStyle;
							parentNode.Nodes.Add(groupNode);
							parentNode = groupNode;
						}
						else
						{
							parentNode = this.folderTree.FindNodeByName(groupName);
						}
						// Expands every group on the path so the folder is visible without
						// clicking.
						parentNode.Expanded = true;
						level++;
					}
				}
			}
			// Second pass: each grouped folder is placed under the node named with the prefix plus
			// its full trimmed path, built in the first pass.
			foreach (DataRow dataRow2 in foldersData.Tables[0].Rows)
			{
				if (dataRow2[StringTable.Lookup(730912)].ToString().Trim() != "")
				{
					DevComponents.AdvTree.Node groupNode = this.folderTree.FindNodeByName(StringTable.Lookup(729687) + dataRow2[StringTable.Lookup(730912)].ToString().Trim());
					DevComponents.AdvTree.Node node = new DevComponents.AdvTree.Node();
					node.Name = dataRow2[StringTable.Lookup(20582)].ToString();
					node.Text = dataRow2[StringTable.Lookup(20582)].ToString();
					if (Convert.ToBoolean(dataRow2[StringTable.Lookup(729869)]) || dataRow2[StringTable.Lookup(152796)].ToString().Trim() == currentFolderName)
					{
						node.Image = ImageResources.folder24;
					}
					else
					{
						node.Image = ImageResources.folder_voucher24;
					}
					node.Cells.Add(new DevComponents.AdvTree.Cell(dataRow2[StringTable.Lookup(152796)].ToString() + StringTable.Lookup(730919)));
					groupNode.Nodes.Add(node);
					if (lastSelected == node.Name)
					{
						this.nodeToSelect = node;
					}
					if (GlobalSettings.IsInitialized && dataRow2[StringTable.Lookup(91664)].ToString().Trim() == "")
					{
						node.Style = this.italicStyle;
					}
				}
			}
			this.folderTree.EndUpdate();
			// Applied after EndUpdate, once the tree holds all nodes.
			if (this.nodeToSelect != null)
			{
				this.folderTree.SelectedNode = this.nodeToSelect;
			}
			this.Loaded = true;
			if (GlobalSettings.IsInitialized)
			{
				// Hooked only when IsInitialized, matching the italic rule in the tree.
				this.resultsGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.resultsGrid_CellFormatting);
			}
		}

		/// <summary>
		/// Fixed margins keep the tab, tree and grid in step with the form; Minimum and Maximum
		/// size both fix the width at 726, so in effect only the height changes.
		/// </summary>
		private void FolderBrowserForm_Resize(object sender, EventArgs e)
		{
			this.tabControl.Size = new System.Drawing.Size(this.Width - 12, this.Height - 52);
			this.folderTree.Size = new System.Drawing.Size(this.Width - 153, this.Height - 120);
			this.resultsGrid.Size = new System.Drawing.Size(this.Width - 154, this.Height - 186);
		}

		/// <summary>
		/// Shows the tree tab instead of the designer's tab index 1, stretches the form to the
		/// screen height minus 100, and starts the timer, which fires once at its default interval.
		/// </summary>
		private void FolderBrowserForm_Load(object sender, EventArgs e)
		{
			this.tabControl.SelectedTab = this.treeTab;
			if (Screen.PrimaryScreen != null)
			{
				this.Top = 50;
				this.Height = Screen.PrimaryScreen.Bounds.Height - 100;
			}
			this.activationTimer.Enabled = true;
		}

		/// <summary>
		/// Errors are ignored, which also covers the connection or key never having been created.
		/// </summary>
		private void FolderBrowserForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			try
			{
				this.sqlConnection.Connection.Close();
				this.sqlConnection.Dispose();
			}
			catch
			{
			}
			try
			{
				this.settingsKey.Close();
			}
			catch
			{
			}
		}

		/// <summary>
		/// One-shot: it disables itself. While the main form still has a splash worker or window,
		/// it brings the main window forward and calls FinishStartup(true) before focusing the
		/// tree.
		/// </summary>
		private void activationTimer_Tick(object sender, EventArgs e)
		{
			this.activationTimer.Enabled = false;
			if (this.mainForm.SplashWorker != null || this.mainForm.SplashWindow != null)
			{
				TorlevikWM.WMdll.SetForegroundWindow(this.mainForm.Handle);
				this.mainForm.FinishStartup(true);
			}
			this.folderTree.Focus();
		}

		/// <summary>
		/// Re-arms the timer, so returning to the tree tab repeats the focus step.
		/// </summary>
		private void treeTab_Click(object sender, EventArgs e)
		{
			this.activationTimer.Enabled = true;
		}

		/// <summary>
		/// Ignores the root and names whose first five characters equal the group-name prefix, so
		/// only folder nodes are opened.
		/// </summary>
		private void SelectTreeNode()
		{
			if (this.folderTree.SelectedNode == null)
			{
				return;
			}
			if (this.folderTree.SelectedNode != this.rootNode)
			{
				if (this.folderTree.SelectedNode.Name.Length > 5)
				{
					if (this.folderTree.SelectedNode.Name.Substring(0, 5) == StringTable.Lookup(729687))
					{
						return;
					}
				}
				this.SelectedName = this.folderTree.SelectedNode.Name;
				if (!this.OpenFolder(this.SelectedName))
				{
					return;
				}
				this.Close();
			}
		}

		private void folderTree_DoubleClick(object sender, EventArgs e)
		{
			this.SelectTreeNode();
		}

		private void folderTree_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				this.SelectTreeNode();
			}
		}

		/// <summary>
		/// A blank search only refocuses the box. Otherwise the query is built like the
		/// constructor's and passes the trimmed text as a Char parameter.
		/// </summary>
		private void searchButton_Click(object sender, EventArgs e)
		{
			if (this.searchBox.Text.Trim() == "")
			{
				this.searchBox.Focus();
			}
			else
			{
				string query = (StringTable.Lookup(729698) + (GlobalSettings.IsInitialized ? StringTable.Lookup(161276) : "") + StringTable.Lookup(729725) + ((GlobalSettings.DataSourceName == StringTable.Lookup(20598)) ? StringTable.Lookup(161386) : "") + StringTable.Lookup(729818));
				if (this.customizer != null)
				{
					if (this.customizer is TorlevikUi.ICustomizers.IStringUpdater)
					{
						TorlevikUi.ICustomizers.IStringUpdater iStringUpdater = (TorlevikUi.ICustomizers.IStringUpdater)this.customizer;
						query = iStringUpdater.StringUpdate(query);
					}
				}
				DataSet dataSet = TorlevikApi.Api.Zselect(this.sqlConnection, query, new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(162571), this.searchBox.Text.Trim(), SqlDbType.Char));
				if (dataSet == null)
				{
					return;
				}
				// With no rows, a stop message is shown and the previous grid contents stay as
				// they were.
				if (dataSet.Tables[0].Rows.Count == 0)
				{
					TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 7));
					this.searchBox.Focus();
					return;
				}
				this.resultsGrid.DataSource = dataSet.Tables[0];
				this.resultsGrid.Columns[StringTable.Lookup(20582)].HeaderText = StringTable.Lookup(189192);
				((System.Windows.Forms.DataGridView)this.resultsGrid).Columns[StringTable.Lookup(152796)].HeaderText = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(3499), StringTable.Lookup(189987), StringTable.Lookup(3492));
				this.resultsGrid.Columns[StringTable.Lookup(20582)].Width = 103;
				this.resultsGrid.Columns[StringTable.Lookup(152796)].Width = 425;
				// The column is hidden but still bound, because resultsGrid_CellFormatting reads
				// it.
				if (this.resultsGrid.Columns.Contains(StringTable.Lookup(91664)))
				{
					this.resultsGrid.Columns[StringTable.Lookup(91664)].Visible = false;
				}
				this.resultsGrid.Visible = true;
				this.resultsGrid.Focus();
			}
		}

		private void searchBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Whitespace-only text still reaches the button handler, which treats it as blank.
				if (this.searchBox.Text != "")
				{
					this.searchButton_Click(null, null);
				}
			}
		}

		private void searchTab_Click(object sender, EventArgs e)
		{
			this.searchBox.Focus();
		}

		private void resultsGrid_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				this.SelectGridRow();
				// Marked handled so the grid does not also act on Enter by moving to the next row.
				e.Handled = true;
			}
		}

		private void resultsGrid_DoubleClick(object sender, EventArgs e)
		{
			this.SelectGridRow();
		}

		/// <summary>
		/// Uses the first cell of the first selected row; a missing value is caught, leaving the
		/// name empty and nothing opened.
		/// </summary>
		private void SelectGridRow()
		{
			this.SelectedName = "";
			if (this.resultsGrid.SelectedRows != null)
			{
				if (this.resultsGrid.SelectedRows.Count > 0)
				{
					try
					{
						this.SelectedName = this.resultsGrid.SelectedRows[0].Cells[0].Value.ToString();
					}
					catch
					{
					}
				}
			}
			if (this.SelectedName == "")
			{
				return;
			}
			if (!this.OpenFolder(this.SelectedName))
			{
				return;
			}
			this.Close();
		}

		/// <summary>
		/// Returns false only when a locked folder fails CheckUserLimit; in that case nothing is
		/// added to the recent list.
		/// </summary>
		private bool OpenFolder(string folderName)
		{
			if (this.settingsKey != null)
			{
				this.settingsKey.SetValue(StringTable.Lookup(729843) + this.folderKey, folderName);
			}
			DataRow[] array = this.foldersData.Tables[0].Select(StringTable.Lookup(729860) + folderName + StringTable.Lookup(84284));
			DataRow dataRow = array[0];
			string text = dataRow[StringTable.Lookup(152796)].ToString();
			this.IsLocked = (Convert.ToBoolean(dataRow[StringTable.Lookup(729869)]) || text.Trim() == this.currentFolderName);
			if (this.IsLocked)
			{
				if (!DatabaseMaintenance.CheckUserLimit())
				{
					this.IsLocked = false;
					this.SelectedName = "";
					return false;
				}
			}
			// Each stored entry is the name padded to ten characters followed by its description;
			// entries of ten characters or fewer are skipped by the checks below.
			string[] recent = new string[5];
			for (int i = 0; i < 5; i++)
			{
				recent[i] = Localizer.GetSetting(StringTable.Lookup(189133) + i.ToString());
			}
			// Drops entries whose first ten characters no longer match a folder row, shifting
			// later entries up and blanking slot 4.
			for (int j = 0; j < 5; j++)
			{
				if (recent[j].Length > 10)
				{
					array = this.foldersData.Tables[0].Select(StringTable.Lookup(729860) + recent[j].Substring(0, 10) + StringTable.Lookup(84284));
					if (array.Length == 0)
					{
						for (int k = j; k < 4; k++)
						{
							recent[k] = recent[k + 1];
						}
						recent[4] = "";
					}
				}
			}
			// Removes this folder's existing entry so it appears only once.
			for (int l = 0; l < 5; l++)
			{
				if (recent[l].Length > 10 && recent[l].Substring(0, 10) == folderName)
				{
					for (int m = l; m < 4; m++)
					{
						recent[m] = recent[m + 1];
					}
					recent[4] = "";
				}
			}
			// Example: [X,Y,Z,"",""] with Y opened becomes [X,Z,"","",""] after removal, then
			// [X,X,Z,"",""] after the shift; slot 0 becomes Y, giving [Y,X,Z,"",""]. A full list
			// loses its fifth entry.
			if (recent[0] != "")
			{
				for (int n = 4; n > 0; n--)
				{
					recent[n] = recent[n - 1];
				}
			}
			recent[0] = folderName.PadRight(10) + text;
			for (int index = 0; index < 5; index++)
			{
				Localizer.SaveSetting(StringTable.Lookup(189133) + index.ToString(), recent[index]);
			}
			// Rebuilt after all five settings are saved, so the menu reads the new order.
			DatabaseMaintenance.RebuildRecentMenu(this.mainForm);
			return true;
		}

		private void resultsGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Index -1 means a header cell, which has no data row to test.
			if (e.RowIndex > -1)
			{
				if (e.ColumnIndex > -1)
				{
					if (this.resultsGrid.Rows[e.RowIndex].Cells[StringTable.Lookup(91664)].Value.ToString().Trim() == "")
					{
						e.CellStyle.Font = new System.Drawing.Font(e.CellStyle.Font, System.Drawing.FontStyle.Italic);
					}
				}
			}
		}

		/// <summary>
		/// The connector is not in components, so it is disposed on its own, after the base call
		/// and whatever the flag.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
			if (this.nodeConnector != null)
			{
				this.nodeConnector.Dispose();
			}
		}

		/// <summary>
		/// Designer layout. resultsGrid starts hidden until the first search finds rows, and the
		/// tree's AllowDrop is switched off again in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.tabControl = new TorlevikUi._BaseClasses.TabControl();
			this.treePanel = new DevComponents.DotNetBar.TabControlPanel();
			this.folderTree = new DevComponents.AdvTree.AdvTree();
			this.rootNode = new DevComponents.AdvTree.Node();
			this.nodeConnector = new DevComponents.AdvTree.NodeConnector();
			this.nodeStyle = new DevComponents.DotNetBar.ElementStyle();
			this.italicStyle = new DevComponents.DotNetBar.ElementStyle();
			this.treeTab = new DevComponents.DotNetBar.TabItem(this.components);
			this.searchPanel = new DevComponents.DotNetBar.TabControlPanel();
			this.resultsGrid = new DevComponents.DotNetBar.Controls.DataGridViewX();
			this.searchBox = new System.Windows.Forms.TextBox();
			this.searchTab = new DevComponents.DotNetBar.TabItem(this.components);
			this.activationTimer = new System.Windows.Forms.Timer(this.components);
			this.searchButton = new DevComponents.DotNetBar.ButtonX();
			((System.ComponentModel.ISupportInitialize)this.tabControl).BeginInit();
			this.tabControl.SuspendLayout();
			this.treePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.folderTree).BeginInit();
			this.searchPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.resultsGrid).BeginInit();
			this.SuspendLayout();
			this.tabControl.BackColor = System.Drawing.Color.FromArgb(194, 217, 247);
			this.tabControl.CanReorderTabs = true;
			this.tabControl.Controls.Add(this.searchPanel);
			this.tabControl.Controls.Add(this.treePanel);
			this.tabControl.Location = new System.Drawing.Point(2, 3);
			this.tabControl.Name = StringTable.Lookup(729880);
			this.tabControl.SelectedTabFont = new System.Drawing.Font(StringTable.Lookup(189728), 8.25f, System.Drawing.FontStyle.Bold);
			this.tabControl.SelectedTabIndex = 1;
			this.tabControl.Size = new System.Drawing.Size(714, 314);
			this.tabControl.Style = DevComponents.DotNetBar.eTabStripStyle.VS2005Document;
			this.tabControl.TabIndex = 0;
			this.tabControl.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
			this.tabControl.Tabs.Add(this.treeTab);
			this.tabControl.Tabs.Add(this.searchTab);
			this.tabControl.Text = StringTable.Lookup(729880);
			this.treePanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			this.treePanel.Controls.Add(this.folderTree);
			this.treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treePanel.Location = new System.Drawing.Point(0, 22);
			this.treePanel.Name = StringTable.Lookup(729903);
			this.treePanel.Padding = new System.Windows.Forms.Padding(1);
			this.treePanel.Size = new System.Drawing.Size(714, 292);
			this.treePanel.Style.BackColor1.Color = System.Drawing.Color.FromArgb(253, 253, 254);
			this.treePanel.Style.BackColor2.Color = System.Drawing.Color.FromArgb(157, 188, 227);
			this.treePanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
			this.treePanel.Style.BorderColor.Color = System.Drawing.Color.FromArgb(146, 165, 199);
			this.treePanel.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Bottom;
			this.treePanel.Style.GradientAngle = 90;
			this.treePanel.TabIndex = 1;
			this.treePanel.TabItem = this.treeTab;
			this.folderTree.AllowDrop = true;
			this.folderTree.BackColor = System.Drawing.SystemColors.Window;
			this.folderTree.BackgroundStyle.Class = StringTable.Lookup(729936);
			this.folderTree.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.folderTree.KeyboardSearchEnabled = false;
			this.folderTree.LicenseKey = StringTable.Lookup(729963);
			this.folderTree.Location = new System.Drawing.Point(72, 15);
			this.folderTree.Name = StringTable.Lookup(730036);
			this.folderTree.Nodes.AddRange(new DevComponents.AdvTree.Node[] { this.rootNode });
			this.folderTree.NodesConnector = this.nodeConnector;
			this.folderTree.NodeStyle = this.nodeStyle;
			this.folderTree.PathSeparator = StringTable.Lookup(105141);
			this.folderTree.Size = new System.Drawing.Size(573, 256);
			this.folderTree.Styles.Add(this.nodeStyle);
			this.folderTree.Styles.Add(this.italicStyle);
			this.folderTree.TabIndex = 0;
			this.folderTree.Text = StringTable.Lookup(730036);
			this.folderTree.DoubleClick += new System.EventHandler(this.folderTree_DoubleClick);
			this.folderTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.folderTree_KeyUp);
			this.rootNode.Expanded = true;
			this.rootNode.Name = StringTable.Lookup(730053);
			this.rootNode.Text = StringTable.Lookup(730053);
			this.nodeConnector.LineColor = System.Drawing.SystemColors.ControlText;
			this.nodeStyle.Class = "";
			this.nodeStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.nodeStyle.Name = StringTable.Lookup(730064);
			this.nodeStyle.TextColor = System.Drawing.SystemColors.ControlText;
			this.italicStyle.Class = "";
			this.italicStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.italicStyle.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25f, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
			this.italicStyle.Name = StringTable.Lookup(730097);
			this.treeTab.AttachedControl = this.treePanel;
			this.treeTab.Name = StringTable.Lookup(730134);
			this.treeTab.Text = StringTable.Lookup(3192);
			this.treeTab.Click += new System.EventHandler(this.treeTab_Click);
			this.searchPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			this.searchPanel.Controls.Add(this.searchButton);
			this.searchPanel.Controls.Add(this.resultsGrid);
			this.searchPanel.Controls.Add(this.searchBox);
			this.searchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.searchPanel.Location = new System.Drawing.Point(0, 22);
			this.searchPanel.Name = StringTable.Lookup(730151);
			this.searchPanel.Padding = new System.Windows.Forms.Padding(1);
			this.searchPanel.Size = new System.Drawing.Size(714, 292);
			this.searchPanel.Style.BackColor1.Color = System.Drawing.Color.FromArgb(253, 253, 254);
			this.searchPanel.Style.BackColor2.Color = System.Drawing.Color.FromArgb(157, 188, 227);
			this.searchPanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
			this.searchPanel.Style.BorderColor.Color = System.Drawing.Color.FromArgb(146, 165, 199);
			this.searchPanel.Style.BorderSide = DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right | DevComponents.DotNetBar.eBorderSide.Bottom;
			this.searchPanel.Style.GradientAngle = 90;
			this.searchPanel.TabIndex = 2;
			this.searchPanel.TabItem = this.searchTab;
			this.resultsGrid.AllowUserToAddRows = false;
			this.resultsGrid.AllowUserToDeleteRows = false;
			this.resultsGrid.BackgroundColor = System.Drawing.Color.White;
			this.resultsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.resultsGrid.DefaultCellStyle = dataGridViewCellStyle;
			this.resultsGrid.GridColor = System.Drawing.Color.FromArgb(208, 215, 229);
			this.resultsGrid.Location = new System.Drawing.Point(72, 80);
			this.resultsGrid.Name = StringTable.Lookup(730184);
			this.resultsGrid.ReadOnly = true;
			this.resultsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.resultsGrid.Size = new System.Drawing.Size(573, 190);
			this.resultsGrid.TabIndex = 2;
			this.resultsGrid.Visible = false;
			this.resultsGrid.DoubleClick += new System.EventHandler(this.resultsGrid_DoubleClick);
			this.resultsGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.resultsGrid_KeyDown);
			this.searchBox.Location = new System.Drawing.Point(72, 39);
			this.searchBox.Name = StringTable.Lookup(598441);
			this.searchBox.Size = new System.Drawing.Size(201, 20);
			this.searchBox.TabIndex = 0;
			this.searchBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.searchBox_KeyUp);
			this.searchTab.AttachedControl = this.searchPanel;
			this.searchTab.Name = StringTable.Lookup(730193);
			this.searchTab.Text = StringTable.Lookup(3256);
			this.searchTab.Click += new System.EventHandler(this.searchTab_Click);
			this.activationTimer.Tick += new System.EventHandler(this.activationTimer_Tick);
			this.searchButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.searchButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
			this.searchButton.Location = new System.Drawing.Point(306, 39);
			this.searchButton.Name = StringTable.Lookup(730210);
			this.searchButton.Size = new System.Drawing.Size(75, 23);
			this.searchButton.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
			this.searchButton.TabIndex = 1;
			this.searchButton.Text = StringTable.Lookup(3318);
			this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
			this.ClientSize = new System.Drawing.Size(710, 342);
			this.Controls.Add(this.tabControl);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(726, 99999999);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(726, 0);
			this.Name = StringTable.Lookup(730227);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = StringTable.Lookup(3836);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FolderBrowserForm_FormClosed);
			this.Load += new System.EventHandler(this.FolderBrowserForm_Load);
			this.Resize += new System.EventHandler(this.FolderBrowserForm_Resize);
			((System.ComponentModel.ISupportInitialize)this.tabControl).EndInit();
			this.tabControl.ResumeLayout(false);
			this.treePanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.folderTree).EndInit();
			this.searchPanel.ResumeLayout(false);
			this.searchPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.resultsGrid).EndInit();
			this.ResumeLayout(false);
		}
	}
}
