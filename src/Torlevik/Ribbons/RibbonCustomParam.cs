/*
 * Lets the user pick custom bar classes out of DLL files and stores the choice as XML in the
 * PREFERENC column of the user's UTILISA row. The constructor opens a SQL or DBF connection,
 * depending on GlobalSettings.DatabaseType, reads that row and rebuilds one button per saved row
 * through load_assembly. Dropping DLL files on the explorer bar adds more buttons. Each button
 * hosts a combo that lists the assembly's BarCustom subclasses plus a final entry that removes the
 * button. save_Click turns the buttons back into rows and writes them over the same open
 * connection, and FormClosed closes that connection.
 */
namespace Torlevik.Ribbons;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DevComponents.DotNetBar.Controls;
using TorlevikApi;
using TorlevikUi;
using System.Data.SqlClient;
using System.Data.OleDb;
using App.Menus;

internal partial class RibbonCustomParam : TransparentBackdropForm
{
	/// <summary>
	/// Set only at the end of the constructor, so the SubItemsChanged handler does not count the
	/// buttons rebuilt from saved preferences as a user change.
	/// </summary>
	internal bool FormInitialized;

	private string IdUser;
	private TorlevikSqlConnection oConnSql;
	private TorlevikDbfConnection oConnDbf;
	/// <summary>
	/// Has ASSEMBLY and NAMESPACE columns, and save_Click clears and refills it with one row per
	/// button.
	/// </summary>
	private DataTable dt_userdata;

	internal bool Saved;
	private bool isModified;

	public RibbonCustomParam()
	{
		InitializeComponent();
		explorerBarGroupItem1.ExpandButtonVisible = false;
		// Called by hand so the Save and Cancel buttons are centred before the first real resize.
		RibbonCustomParam_Resize(null, null);

		IdUser = GlobalSettings.UserId;
		// ouverture de la connexion
		DataSet ds = null;
		// Only one of oConnSql or oConnDbf is created, and save_Click and FormClosed pick the same
		// one by DatabaseType.
		if (GlobalSettings.DatabaseType == TypeDbEnum.SQL)
        {
	        oConnSql = new TorlevikSqlConnection(GlobalSettings.ServerAddress);
	        if(oConnSql.Connection == null)
	        {
		        Dialogs.Stop(oConnSql.LastError);
		        return;
	        }
	        // lecture des données utilisateur
	        ds = Api.Zselect(oConnSql, "SELECT * from UTILISA where IDUTILIS=@IDUTILIS",
		        new TorlevikSqlParam("@IDUTILIS", IdUser, SqlDbType.Char));
        }
        else
        {
	        oConnDbf = new TorlevikDbfConnection(GlobalSettings.ServerAddress);
	        if(oConnDbf.Connection == null)
	        {
		        Dialogs.Stop(oConnDbf.LastError);
		        return;
	        }
	        // lecture des données utilisateur
	        ds = Api.Zselect(oConnDbf, "SELECT * FROM ?PREFIX?UTILISA WHERE IDUTILIS = @IDUTILIS",
		        new TorlevikDbParam(IdUser, OleDbType.Char, 10));
        }
        // The method returns with no message here, and FormInitialized stays false.
        if (ds == null)
        {
	        return;
        }
        if (ds.Tables[0].Rows.Count == 0)
        {
	        Dialogs.Stop("Personnalisation invalide");
	        return;
        }
        string custom = ds.Tables[0].Rows[0]["PREFERENC"].ToString().Trim();
        // An empty PREFERENC is what save_Click writes when no button remains, so it is read back
        // as an empty table.
        if (custom == "")
        {
	        dt_userdata = new DataTable("BARRES");
	        dt_userdata.Columns.Add(new DataColumn("ASSEMBLY", typeof(string)));
	        dt_userdata.Columns.Add(new DataColumn("NAMESPACE", typeof(string)));
        }
        else
        {
	        StringReader sr = new StringReader(custom);
	        DataSet dss = new DataSet();
	        try
	        {
		        // DTD processing is prohibited and no resolver is set. A parse error is swallowed
		        // and leaves dss with no tables, so the check below ends the constructor.
		        dss.ReadXml(XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
	        }
	        catch
	        {
		        // rien
	        }
	        if (dss.Tables.Count == 0)
	        {
		        return;
        }
        dt_userdata = dss.Tables[0];
        }
        foreach (DataRow dtprefs in dt_userdata.Rows)
        {
		        // NAMESPACE holds the full type name that load_assembly tries to preselect in the
		        // combo.
		        load_assembly(dtprefs["ASSEMBLY"].ToString().Trim(),dtprefs["NAMESPACE"].ToString().Trim());
        }
        FormInitialized = true;
	}

	private void RibbonCustomParam_FormClosed(object sender, FormClosedEventArgs e)
	{
		if (oConnSql != null)
		{

			try
			{
				oConnSql.Connection.Close();
			}
			catch
			{
				// rien
			}
			oConnSql = null;
		}
		if (oConnDbf != null)
		{

			try
			{
				oConnDbf.Connection.Close();
				oConnDbf.Connection.Dispose();
			}
			catch
			{
				// rien
			}
			oConnDbf = null;
		}
		// The ribbon is rebuilt only after a successful save that followed a change.
		if (Saved && isModified)
		{
			// rafraichir le ruban en cours
			RibbonCustomContainer.RibbonCustomAdd();
		}
	}


	private void RibbonCustomParam_FormClosing(object sender, FormClosingEventArgs e)
	{
		if (!Saved)
		{
			if (isModified)
			{
				// Answering no cancels the close, so unsaved changes are kept.
				if (!Dialogs.AnswerYesNo(Api.Iif_langue(GlobalSettings.PrimaryText, 8), "", GlobalSettings.PrimaryText))
				{
					e.Cancel = true;
				}
			}
		}
	}

	private void explorerBar1_DragEnter(object sender, DragEventArgs e)
	{
		if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
		{
			e.Effect = DragDropEffects.All;
		}
	}

	private void explorerBar1_DragDrop(object sender, DragEventArgs e)
	{
		// Every dropped file marks the form modified, even a file that load_assembly skips because
		// it is not a DLL.
		string[] dir = ((string[]) e.Data.GetData(DataFormats.FileDrop));
		foreach (string file in dir)
		{
			load_assembly(file);
			isModified = true;
		}
	}

	private void load_assembly(string file)
	{
		load_assembly(file, null);
	}

	/// <summary>
	/// When some types fail to load, ReflectionTypeLoadException.Types holds null in their place.
	/// Filtering the nulls keeps the classes that did load.
	/// </summary>
	internal static Type[] GetLoadableTypes(Assembly assy)
	{
		try
		{
			return assy.GetTypes();
		}
		catch (ReflectionTypeLoadException ex)
		{
			return Array.FindAll(ex.Types, t => t != null);
		}
	}

	/// <summary>
	/// currentClass is null for dropped files, so the first matching type is selected. For saved
	/// rows only the type with that exact name is selected.
	/// </summary>
	private void load_assembly(string file, string currentClass)
	{
		if (Api.JustExt(file).ToUpper() != "DLL")
		{
			return;
		}
		Assembly assy = null;
		try
		{
			assy = Assembly.LoadFrom(Localizer.GetFullPath(file));
		}
		catch
		{
			// rien
		}
		if (assy == null)
		{
			return;
		}
		RibbonCustomComboBoxItem combo = new RibbonCustomComboBoxItem();
		combo.DropDownHeight = 1060;
		combo.Name = Api.GetGuid();
		// determiner la dimension max en fonction de la largeur de la barre
		combo.ComboWidth = explorerBar1.Width - 50;

		combo.DropDownStyle = ComboBoxStyle.DropDownList;
		combo.Assembly = Localizer.GetAssemblyName(file);

		string selectedClass = null;
		foreach (Type t in GetLoadableTypes(assy))
		{
			// Only direct subclasses match, compared by full name, so a class that inherits
			// BarCustom through another class is not listed.
			if (t.BaseType != null && t.BaseType.FullName == "TorlevikTunnel.BarCustom")
			{
				ComboItem code = new ComboItem();
				code.Text = t.FullName;
				// With matches A and B: a null currentClass selects A, "B" selects B, and "C"
				// leaves selectedClass null, so the caption ends in "()".
				if (currentClass == null && selectedClass == null)
				{
					selectedClass = t.FullName;
				}
				else if (currentClass != null)
				{
					if (t.FullName == currentClass)
					{
						selectedClass = t.FullName;
					}
				}
				combo.Items.Add(code);
			}
		}
		if (combo.Items.Count == 0)
		{
			combo.Dispose();
			return;
		}
		combo.BeginGroup = true;
		// This entry is always added last, and comboBoxItem_SelectedIndexChanged treats the last
		// index as "remove this button".
		ComboItem vide = new ComboItem();
		vide.Text = "0 " + Localizer.Translate(GlobalSettings.PrimaryText, "RAHA27fb561674b14b6e8cf3893c", "", "force_culture");
		vide.Image = ImageResources.wdel16;
		combo.Items.Add(vide);
		// evenement de selection d'un objet
		combo.SelectedIndexChanged += comboBoxItem_SelectedIndexChanged;
		if (selectedClass != null)
		{
			// Setting Text can raise SelectedIndexChanged, but ButtonHost is still null at this
			// point, so the handler returns early.
			combo.Text = selectedClass;
		}
		RibbonCustomButtonItem button = new RibbonCustomButtonItem();
		combo.ButtonHost = button;
		button.ButtonStyle = eButtonStyle.ImageAndText;
		button.Cursor = Cursors.Hand;
		button.Name = Api.GetGuid();
		// The caption format "Assembly (Class)" is what save_Click parses between " (" and ")" to
		// get the class.
		button.Text = Localizer.GetAssemblyName(file) + " (" + selectedClass + ")";
		button.SubItems.Add(combo);
		button.ComboBoxChild = combo;
		button.PopupShowing += buttonItem_PopupShowing;
		button.MouseDown += buttonItem_MouseDown;
		button.MouseUp += buttonItem_MouseUp;

		explorerBarGroupItem1.SubItems.Add(button);
		explorerBarGroupItem1.RecalcSize();
		explorerBarGroupItem1.Refresh();

	}

	private void buttonItem_MouseUp(object sender, MouseEventArgs e)
	{
		foreach (BaseItem b in explorerBarGroupItem1.SubItems)
		{
			if (b is RibbonCustomButtonItem)
			{
				RibbonCustomButtonItem bouton = (RibbonCustomButtonItem) b;
				bouton.CanCustomize=true;
				bouton.ComboBoxChild.Visible=true;
			}
		}

	}

	private void buttonItem_MouseDown(object sender, MouseEventArgs e)
	{
		if (e.Button != MouseButtons.Left)
		{
			return;
		}
		foreach (BaseItem b in explorerBarGroupItem1.SubItems)
		{
			if (b is RibbonCustomButtonItem)
			{
				RibbonCustomButtonItem bouton = (RibbonCustomButtonItem) b;
				// A left click within 32 pixels of the form's right edge shows every combo and
				// turns customizing off. A click elsewhere hides the combos. MouseUp re-enables
				// both.
				if (e.X > Width - 32)
				{
					bouton.CanCustomize = false;
					bouton.ComboBoxChild.Visible = true;
				}
				else
				{
					bouton.ComboBoxChild.Visible = false;
					bouton.CanCustomize = true;
				}
			}
		}
	}

	private void buttonItem_PopupShowing(object sender, EventArgs e)
	{
		// mettre a jour la largeur du combo;
		RibbonCustomButtonItem btn = (RibbonCustomButtonItem) sender;
		btn.ComboBoxChild.ComboWidth = explorerBar1.Width - 50;
	}

	private void comboBoxItem_SelectedIndexChanged(object sender, EventArgs e)
	{
		RibbonCustomComboBoxItem combo = (RibbonCustomComboBoxItem) sender;
		// lié au chargement
		if (combo.ButtonHost == null)
		{
			return;
		}
		// Removing the button raises SubItemsChanged, which marks the form modified.
		if (combo.SelectedIndex == combo.Items.Count - 1)
		{
			combo.ButtonHost.Visible = false;
			combo.Visible = false;
			explorerBarGroupItem1.SubItems.Remove(combo.ButtonHost);
			// SubItemsChanged
			explorerBarGroupItem1.RecalcSize();
			explorerBar1.Invalidate();
		}
		else
		{
			ComboItem selected = (ComboItem) combo.Items[combo.SelectedIndex];
			// Keeps the caption in the format save_Click extracts the class from.
			combo.ButtonHost.Text = combo.Assembly + " (" + selected.Text + ")";
		}
	}

	private void explorerBarGroupItem1_Click(object sender, EventArgs e)
	{
		explorerBarGroupItem1.Expanded = true;
	}

	private void explorerBarGroupItem1_SubItemsChanged(object sender, CollectionChangeEventArgs e)
	{
		if (FormInitialized)
		{
			isModified = true;
		}
	}

	private void RibbonCustomParam_Resize(object sender, EventArgs e)
	{
		// Each button is 120 wide, so this leaves a 44-pixel gap around the centre. For example,
		// Width 749 puts Cancel at 232 and Save at 396.
		buttonXProCancel.Left = (Width / 2) - 120 - 22;
		buttonXProSave.Left = (Width / 2) + 22;
	}

	private void cancel_Click(object sender, EventArgs e)
	{
		Close();
	}

	private void save_Click(object sender, EventArgs e)
	{
		dt_userdata.Clear();
		// Every sub-item is cast to RibbonCustomButtonItem. load_assembly adds only such buttons.
		foreach (RibbonCustomButtonItem bouton in explorerBarGroupItem1.SubItems)
		{
			DataRow data = dt_userdata.NewRow();
			data["ASSEMBLY"] = bouton.ComboBoxChild.Assembly;
			data["NAMESPACE"] = Api.StrExtract(bouton.Text, " (", ")");
			dt_userdata.Rows.Add(data);
		}
		string custom;
		if (dt_userdata.Rows.Count == 0)
		{
			// No buttons gives an empty string, which the constructor reads back as an empty
			// table.
			custom = "";
		}
		else
		{
			custom = Api.DataTableToXmlString(dt_userdata);
		}
		
		if (GlobalSettings.DatabaseType == TypeDbEnum.SQL)
		{
			using (SqlCommand cmd = new SqlCommand("UPDATE UTILISA SET PREFERENC=@PREFERENC WHERE IDUTILIS=@IDUTILIS", oConnSql.Connection))
			{
				cmd.Parameters.Add("@PREFERENC", SqlDbType.Text).Value = custom;
				cmd.Parameters.Add("@IDUTILIS", SqlDbType.Char, 10).Value = IdUser;
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException m)
				{
					Api.Zstoperror("", cmd, m);
					// On failure the form stays open and Saved stays false.
					return;
				}
			}
		}
		else
		{
			using (OleDbCommand cmd = new OleDbCommand("UPDATE ?PREFIX?UTILISA SET PREFERENC=@PREFERENC WHERE IDUTILIS=@IDUTILIS", oConnDbf.Connection))
			{
				cmd.Parameters.Add("@PREFERENC", OleDbType.LongVarChar, 999999).Value = custom;
				cmd.Parameters.Add("@IDUTILIS", OleDbType.Char, 10).Value = IdUser;
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (OleDbException m)
				{
					MessageBox.Show(m.Message);
					return;
				}
			}
		}
		// Set before Close so FormClosing skips the unsaved-changes prompt and FormClosed can
		// refresh the ribbon.
		Saved = true;
		Close();
	}
}
