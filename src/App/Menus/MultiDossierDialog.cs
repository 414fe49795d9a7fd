/*
 * Shows a fixed dialog that either collects values for a new multi-dossier entry or edits the
 * existing header row in mortemp.entete whose cod_con is 'P'. The constructor taking a note and a
 * title selects creation mode and fills the fields from GlobalSettings, while the parameterless
 * one selects edit mode. On Load the list view gets one checked row per key found in
 * GlobalSettings.SortOrder. In edit mode, Load then reads the stored values and check states and
 * keeps a snapshot of them. The OK handler checks the required fields and, in edit mode, writes in
 * one transaction only when a field or the set of checked keys differs from that snapshot.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using System.Data.SqlClient;
using System.Text;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace App.Menus {
	/// <summary>
	/// Description résumée de MultiDossierDialog.
	/// </summary>
	internal class MultiDossierDialog : BaseForm2007 {

		/// <summary>
		/// Each row holds the raw key in Tag and the key without semicolons in Text, and its check
		/// state feeds CheckedKeys.
		/// </summary>
		internal TorlevikListViewEx dossierListView;
		/// <summary>
		/// Fixed by the constructor that was called, and read by both Load and the OK handler to
		/// decide whether the database is read and written.
		/// </summary>
		private bool isCreation;
		/// <summary>
		/// Set only by the OK handler in edit mode, so it stays false in creation mode and when OK
		/// returns early.
		/// </summary>
		internal bool HasChanges = false;
		/// <summary>
		/// The original* fields are filled in Load after the boxes are filled and compared in the
		/// OK handler. They stay null in creation mode and when the query returns no row.
		/// </summary>
		private string originalCode;
		private string originalAmount;
		private string originalPercent;
		private string originalTitle;
		private string originalNote;
		/// <summary>
		/// Holds the CheckedKeys string itself, so the later comparison uses exactly the same
		/// format and suffix.
		/// </summary>
		private string originalCheckedKeys;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private TorlevikLabelX codeLabel;
		private TorlevikLabelX amountLabel;
		private TorlevikLabelX percentLabel;
		private TorlevikLabelX titleLabel;
		private TorlevikLabelX noteLabel;
		private TorlevikLabelX dossierLabel;
		public ButtonX cancelButton;
		public ButtonX okButton;
		internal TextBoxX percentTextBox;
		internal TextBoxX codeTextBox;
		internal TextBoxX titleTextBox;
		internal TextBoxX noteTextBox;
		internal TextBoxX amountTextBox;

		/// <summary>
		/// isCreation is set before the layout is built, and the boxes are filled only after
		/// InitializeComponent, because that call creates them.
		/// </summary>
		public MultiDossierDialog(string note, string title) {
			// 
			// Requis pour la prise en charge du concepteur Windows Forms
			// 
			this.isCreation = true;
			this.InitializeComponent();
			// Replaces the designer's default cancel caption with text chosen by Api.Iif_langue.
			this.cancelButton.Text = Api.Iif_langue( GlobalSettings.PrimaryText, 1);

			this.noteTextBox.Text = note;
			this.titleTextBox.Text = title;
			// amountTextBox is read-only, so this value from GlobalSettings.Footer is the one
			// saved or compared later.
			this.amountTextBox.Text = GlobalSettings.Footer;
			this.percentTextBox.Text = string.Format("{0:F}%", System.Convert.ToDouble(GlobalSettings.MaxItems)/100);

			// The sign is dropped unless the text ends in "00%": "12.50%" becomes "12.50", but
			// "12.00%" stays as it is.
			if (this.percentTextBox.Text.EndsWith("%")) {
				if (!this.percentTextBox.Text.EndsWith("00%")) {
					this.percentTextBox.Text = this.percentTextBox.Text.Substring(0, this.percentTextBox.Text.Length - 1);
				}
			}
		}

		/// <summary>
		/// Edit mode: the boxes stay empty here and are filled by Load from the database.
		/// </summary>
		public MultiDossierDialog() {
			// 
			// Requis pour la prise en charge du concepteur Windows Forms
			// 
			this.isCreation = false;
			this.InitializeComponent();
			this.cancelButton.Text = Api.Iif_langue( GlobalSettings.PrimaryText, 1);
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if ((this.components != null)) {
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region "Code généré par le Concepteur Windows Form "
		/// <summary>
		/// Amount and percent are read-only, so the user edits only the code, title and note fields
		/// and the check boxes. The cancel button closes the dialog through its DialogResult. OK
		/// has none, so only its handler decides whether the dialog closes.
		/// </summary>
		private void InitializeComponent() {
			this.percentTextBox = new TextBoxX();
			this.cancelButton = new ButtonX();
			this.okButton = new ButtonX();
			this.dossierLabel = new TorlevikLabelX();
			this.noteLabel = new TorlevikLabelX();
			this.titleLabel = new TorlevikLabelX();
			this.percentLabel = new TorlevikLabelX();
			this.amountLabel = new TorlevikLabelX();
			this.codeLabel = new TorlevikLabelX();
			this.codeTextBox = new TextBoxX();
			this.titleTextBox = new TextBoxX();
			this.noteTextBox = new TextBoxX();
			this.amountTextBox = new TextBoxX();
			this.dossierListView = new TorlevikListViewEx();
			this.SuspendLayout();
			//
			// percentTextBox
			//
			this.percentTextBox.Border.Class = "TextBoxBorder";
			this.percentTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.percentTextBox.Location = new System.Drawing.Point(92, 73);
			this.percentTextBox.Name = "percentTextBox";
			this.percentTextBox.ReadOnly = true;
			this.percentTextBox.Size = new System.Drawing.Size(86, 20);
			this.percentTextBox.TabIndex = 5;
			//
			// cancelButton
			//
			this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cancelButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(194, 402);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(77, 24);
			this.cancelButton.TabIndex = 13;
			this.cancelButton.Text = "Annuler";
			//
			// okButton
			//
			this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.okButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
			this.okButton.Location = new System.Drawing.Point(111, 402);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(77, 24);
			this.okButton.TabIndex = 12;
			this.okButton.Text = "OK";
			this.okButton.Click += okButton_Click;
			//
			// dossierLabel
			//
			this.dossierLabel.BackgroundStyle.Class = string.Empty;
			this.dossierLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.dossierLabel.Location = new System.Drawing.Point(12, 157);
			this.dossierLabel.Name = "dossierLabel";
			this.dossierLabel.Size = new System.Drawing.Size(73, 23);
			this.dossierLabel.TabIndex = 10;
			this.dossierLabel.Text = "Rubrique(s)";
			this.dossierLabel.Text0 = "";
			this.dossierLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.dossierLabel.TextE = "Rubrique(s)";
			this.dossierLabel.TextN = StringTable.Lookup(90304);
			//
			// noteLabel
			//
			this.noteLabel.BackgroundStyle.Class = string.Empty;
			this.noteLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.noteLabel.Location = new System.Drawing.Point(12, 128);
			this.noteLabel.Name = "noteLabel";
			this.noteLabel.Size = new System.Drawing.Size(73, 23);
			this.noteLabel.TabIndex = 8;
			this.noteLabel.Text = StringTable.Lookup(90352);
			this.noteLabel.Text0 = "";
			this.noteLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.noteLabel.TextE = StringTable.Lookup(90352);
			this.noteLabel.TextN = StringTable.Lookup(90352);
			//
			// titleLabel
			//
			this.titleLabel.BackgroundStyle.Class = string.Empty;
			this.titleLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.titleLabel.Location = new System.Drawing.Point(12, 99);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(73, 23);
			this.titleLabel.TabIndex = 6;
			this.titleLabel.Text = "Référence(s)";
			this.titleLabel.Text0 = "";
			this.titleLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.titleLabel.TextE = "Code intern.";
			this.titleLabel.TextN = StringTable.Lookup(90434);
			//
			// percentLabel
			//
			this.percentLabel.BackgroundStyle.Class = string.Empty;
			this.percentLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.percentLabel.Location = new System.Drawing.Point(12, 70);
			this.percentLabel.Name = "percentLabel";
			this.percentLabel.Size = new System.Drawing.Size(73, 23);
			this.percentLabel.TabIndex = 4;
			this.percentLabel.Text = StringTable.Lookup(90480);
			this.percentLabel.Text0 = "";
			this.percentLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.percentLabel.TextE = StringTable.Lookup(90480);
			this.percentLabel.TextN = StringTable.Lookup(90499);
			//
			// amountLabel
			//
			this.amountLabel.BackgroundStyle.Class = string.Empty;
			this.amountLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.amountLabel.Location = new System.Drawing.Point(12, 41);
			this.amountLabel.Name = "amountLabel";
			this.amountLabel.Size = new System.Drawing.Size(73, 23);
			this.amountLabel.TabIndex = 2;
			this.amountLabel.Text = StringTable.Lookup(90547);
			this.amountLabel.Text0 = "";
			this.amountLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.amountLabel.TextE = StringTable.Lookup(90547);
			this.amountLabel.TextN = StringTable.Lookup(90547);
			//
			// codeLabel
			//
			this.codeLabel.BackgroundStyle.Class = string.Empty;
			this.codeLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.codeLabel.Location = new System.Drawing.Point(12, 12);
			this.codeLabel.Name = "codeLabel";
			this.codeLabel.Size = new System.Drawing.Size(73, 23);
			this.codeLabel.TabIndex = 0;
			this.codeLabel.Text = "Client";
			this.codeLabel.Text0 = "";
			this.codeLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.codeLabel.TextE = "Country";
			this.codeLabel.TextN = StringTable.Lookup(84543);
			//
			// codeTextBox
			//
			this.codeTextBox.Border.Class = "TextBoxBorder";
			this.codeTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.codeTextBox.Location = new System.Drawing.Point(92, 15);
			this.codeTextBox.Name = "codeTextBox";
			this.codeTextBox.Size = new System.Drawing.Size(262, 20);
			this.codeTextBox.TabIndex = 1;
			//
			// titleTextBox
			//
			this.titleTextBox.Border.Class = "TextBoxBorder";
			this.titleTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.titleTextBox.Location = new System.Drawing.Point(92, 102);
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Size = new System.Drawing.Size(263, 20);
			this.titleTextBox.TabIndex = 7;
			//
			// noteTextBox
			//
			this.noteTextBox.Border.Class = "TextBoxBorder";
			this.noteTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.noteTextBox.Location = new System.Drawing.Point(92, 131);
			this.noteTextBox.Name = "noteTextBox";
			this.noteTextBox.Size = new System.Drawing.Size(263, 20);
			this.noteTextBox.TabIndex = 9;
			//
			// amountTextBox
			//
			this.amountTextBox.Border.Class = "TextBoxBorder";
			this.amountTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.amountTextBox.Location = new System.Drawing.Point(92, 44);
			this.amountTextBox.Name = "amountTextBox";
			this.amountTextBox.ReadOnly = true;
			this.amountTextBox.Size = new System.Drawing.Size(86, 20);
			this.amountTextBox.TabIndex = 3;
			//
			// dossierListView
			//
			this.dossierListView.Border.Class = "ListViewBorder";
			this.dossierListView.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.dossierListView.ButtonOkToDisable = null;
			this.dossierListView.Location = new System.Drawing.Point(92, 160);
			this.dossierListView.Name = "dossierListView";
			this.dossierListView.Size = new System.Drawing.Size(263, 207);
			this.dossierListView.TabIndex = 11;
			this.dossierListView.UseCompatibleStateImageBehavior = false;
			//
			// MultiDossierDialog
			//
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(379, 441);
			this.Controls.Add(this.dossierListView);
			this.Controls.Add(this.amountTextBox);
			this.Controls.Add(this.noteTextBox);
			this.Controls.Add(this.titleTextBox);
			this.Controls.Add(this.codeTextBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.percentTextBox);
			this.Controls.Add(this.dossierLabel);
			this.Controls.Add(this.noteLabel);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.percentLabel);
			this.Controls.Add(this.amountLabel);
			this.Controls.Add(this.codeLabel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MultiDossierDialog";
			this.Text = StringTable.Lookup(11768);
			this.Load += MultiDossierDialog_Load;
			this.ResumeLayout(false);
		}

		#endregion
		/// <summary>
		/// Joins the Text of each checked row followed by ';' in list order, appends a fixed
		/// looked-up suffix and passes the result to _Divers.ApplyFiduVersionToVersion. For
		/// example, with rows 550 and 210 checked, the prefix is "550;210;". With nothing checked,
		/// only the suffix goes through.
		/// </summary>
		internal string CheckedKeys {
			get {
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			foreach (ListViewItem item in dossierListView.Items) {
				if (item.Checked) {
					result.Append(item.Text + ";");
				}
			}
			result.Append(StringTable.Lookup(85054));

			return _Divers.ApplyFiduVersionToVersion(result.ToString());
			}
		}

		private void MultiDossierDialog_Load(System.Object sender, System.EventArgs e) {
			// The line under the caption is drawn only when FlagDefaultOn is false and
			// DataSourceName matches one of two specific names.
			if (!(GlobalSettings.FlagDefaultOn)) {
				if ((GlobalSettings.DataSourceName == "Paul Lambert" | GlobalSettings.DataSourceName == "developpement4")) {
					this.DrawLineBelowCaption = true;
				}
			}
			// Batches all row additions until EndUpdate below, so the list redraws once.
			this.dossierListView.BeginUpdate();

			//Setting listview properties
			this.dossierListView.View = System.Windows.Forms.View.Details;

			// Check boxes are the selection mechanism, because each row's Checked state is what
			// CheckedKeys saves.
			this.dossierListView.CheckBoxes = true;
			this.dossierListView.MultiSelect = false;
			this.dossierListView.FullRowSelect = true;
			this.dossierListView.GridLines = true;
			this.dossierListView.HeaderStyle = ColumnHeaderStyle.None;

			//Adding columns to listview 
			this.dossierListView.Columns.Add("Code", 70, System.Windows.Forms.HorizontalAlignment.Left);

			// The name column takes the list width minus 90, which leaves room for the 70-pixel
			// code column.
			ColumnHeader nameColumn = (this.dossierListView.Columns.Add("Nom", this.dossierListView.Width - 90, HorizontalAlignment.Left));

			// The 550 entry needs both a Footer other than "N" and "550" in SortOrder. The other
			// entries only need their key to appear in SortOrder as a substring. The order of
			// these blocks sets the row order and therefore the order of keys in CheckedKeys.
			if (GlobalSettings.Footer != "N") {
				if ((GlobalSettings.SortOrder.Contains("550"))) {
					this.AddItem("550", "FRM_R550", "FORM_R550", "Jobs");
				}
			}

			if ((GlobalSettings.SortOrder.Contains("210"))) {
				this.AddItem("210", "FRM_R210", "FORM_R210", "Annuaire-factures clts");
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(23441)))) {
				this.AddItem(StringTable.Lookup(23441), StringTable.Lookup(23737), StringTable.Lookup(23756), StringTable.Lookup(23787));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(25554)))) {
				this.AddItem(StringTable.Lookup(25554), StringTable.Lookup(87049), StringTable.Lookup(87049), StringTable.Lookup(87049));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(85158)))) {
				this.AddItem(StringTable.Lookup(85158), StringTable.Lookup(87062), StringTable.Lookup(87087), StringTable.Lookup(85537));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(28219)))) {
				this.AddItem(StringTable.Lookup(28219), StringTable.Lookup(28230), StringTable.Lookup(28230), StringTable.Lookup(28230));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(87112)))) {
				this.AddItem(StringTable.Lookup(87112), StringTable.Lookup(87121), StringTable.Lookup(87121), StringTable.Lookup(87148));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(87183)))) {
				this.AddItem(StringTable.Lookup(87183), StringTable.Lookup(87192), StringTable.Lookup(87221), StringTable.Lookup(87252));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(87285)))) {
				this.AddItem(StringTable.Lookup(87285), StringTable.Lookup(87294), StringTable.Lookup(87335), StringTable.Lookup(87380));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(34837)))) {
				this.AddItem(StringTable.Lookup(34837), StringTable.Lookup(87427), StringTable.Lookup(87454), StringTable.Lookup(87483));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(85174)))) {
				this.AddItem(StringTable.Lookup(85174), StringTable.Lookup(87510), StringTable.Lookup(87537), StringTable.Lookup(85711));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(27918)))) {
				this.AddItem(StringTable.Lookup(27918), StringTable.Lookup(1635), StringTable.Lookup(1635), StringTable.Lookup(1635));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(87578)))) {
				this.AddItem(StringTable.Lookup(87578), StringTable.Lookup(87587), StringTable.Lookup(87628), StringTable.Lookup(87669));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(33252)))) {
				this.AddItem(StringTable.Lookup(33252), StringTable.Lookup(87714), StringTable.Lookup(87759), StringTable.Lookup(87802));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(85165)))) {
				this.AddItem(StringTable.Lookup(85165), StringTable.Lookup(87849), StringTable.Lookup(87886), StringTable.Lookup(87927));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(43578)))) {
				this.AddItem(StringTable.Lookup(43578), StringTable.Lookup(87966), StringTable.Lookup(87983), StringTable.Lookup(87966));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(73958)))) {
				this.AddItem(StringTable.Lookup(73958), StringTable.Lookup(88014), StringTable.Lookup(88014), StringTable.Lookup(88014));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88023)))) {
				this.AddItem(StringTable.Lookup(88023), StringTable.Lookup(88030), StringTable.Lookup(88049), StringTable.Lookup(88074));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(20989)))) {
				this.AddItem(StringTable.Lookup(20989), StringTable.Lookup(33667), StringTable.Lookup(33692), StringTable.Lookup(33717));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(37194)))) {
				this.AddItem(StringTable.Lookup(37194), StringTable.Lookup(36010), StringTable.Lookup(36031), StringTable.Lookup(36010));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(35128)))) {
				this.AddItem(StringTable.Lookup(35128), StringTable.Lookup(88095), StringTable.Lookup(88110), StringTable.Lookup(88095));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88133)))) {
				this.AddItem(StringTable.Lookup(88133), StringTable.Lookup(88140), StringTable.Lookup(88140), StringTable.Lookup(88140));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88153)))) {
				this.AddItem(StringTable.Lookup(88153), StringTable.Lookup(88162), StringTable.Lookup(88162), StringTable.Lookup(88162));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88181)))) {
				this.AddItem(StringTable.Lookup(88181), StringTable.Lookup(88190), StringTable.Lookup(88239), StringTable.Lookup(88290));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88335)))) {
				this.AddItem(StringTable.Lookup(88335), StringTable.Lookup(88344), StringTable.Lookup(88344), StringTable.Lookup(88344));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88375)))) {
				this.AddItem(StringTable.Lookup(88375), StringTable.Lookup(88384), StringTable.Lookup(88384), StringTable.Lookup(88384));
			}

			if ((GlobalSettings.SortOrder.Contains(StringTable.Lookup(88433)))) {
				this.AddItem(StringTable.Lookup(88433), StringTable.Lookup(88442), StringTable.Lookup(88442), StringTable.Lookup(88442));
			}

			this.dossierListView.EndUpdate();
			// Only edit mode loads stored values, so creation mode keeps the prefilled boxes and
			// all rows checked.
			if (!isCreation) {
			string ReqSql = "select da, de, tx_simple, k1, k2 from mortemp.entete where cod_con = 'P'";

			// A null or empty result disables OK and stops here, so the snapshots stay null and
			// the dialog can only be cancelled.
			DataSet ds = Api.Zselect(GlobalSettings.ServerAddress, ReqSql);
			if ((ds == null || ds.Tables[0].Rows.Count == 0)) {
				this.okButton.Enabled = false;
				return;
			}
			// The table is passed to Api.TrimEndDataTable before any value is copied, so the boxes
			// and snapshots hold what that call leaves.
			Api.TrimEndDataTable(ds.Tables[0]);
			this.codeTextBox.Text = ds.Tables[0].Rows[0]["da"].ToString();

			originalCode = this.codeTextBox.Text;
			this.amountTextBox.Text = ds.Tables[0].Rows[0]["de"].ToString();
			originalAmount = ((this.amountTextBox.Text));
			// The percent box takes GlobalSettings.Prefix, not a column of the row.
			this.percentTextBox.Text = GlobalSettings.Prefix;
			originalPercent = ((this.percentTextBox.Text));
			this.titleTextBox.Text = ds.Tables[0].Rows[0]["k1"].ToString();
			originalTitle = ((this.titleTextBox.Text));
			this.noteTextBox.Text = ds.Tables[0].Rows[0]["k2"].ToString();
			originalNote = ((this.noteTextBox.Text));

			// tx_simple holds the stored key list. Each row is checked when its Tag appears
			// anywhere in it, which overrides the default check set by AddItem.
			string ModeQuery = Convert.ToString(ds.Tables[0].Rows[0]["tx_simple"]);

			foreach (ListViewItem item in dossierListView.Items) {
				item.Checked = ModeQuery.Contains(item.Tag.ToString());
			}
			// Taken after the check states are restored, so untouched checks compare equal in the
			// OK handler.
			originalCheckedKeys = CheckedKeys;
			// When the stored code equals GlobalSettings.FilterText, the code box is disabled and
			// the code cannot be changed here.
			if (originalCode == GlobalSettings.FilterText) {
				this.codeTextBox.Enabled = false;
			}
			}
		}

		/// <summary>
		/// The displayed key has its semicolons removed, while Tag keeps the raw key used for
		/// matching in Load. The second column uses whichever of the three texts Globals.Langue
		/// selects. Every new row starts checked.
		/// </summary>
		private void AddItem(string key, string textF, string textN, string textE) {
			ListViewItem item = new ListViewItem(key.Replace(";", ""));
			item.Tag = key;
			ListViewItem.ListViewSubItem subItem = item.SubItems.Add(_Divers.Iif_langue(Globals.Langue, textF, textN, textE));

			item.Checked = true;
			this.dossierListView.Items.Add(item);
		}

		private void okButton_Click(System.Object sender, System.EventArgs e) {
			// Trimming first makes whitespace-only input count as empty, and the trimmed values
			// are the ones compared and saved.
			this.codeTextBox.Text = this.codeTextBox.Text.Trim();
			this.titleTextBox.Text = this.titleTextBox.Text.Trim();
			this.noteTextBox.Text = this.noteTextBox.Text.Trim();
			// The fields are checked in the order code, title, note, and the first empty one gets
			// focus while the dialog stays open. Amount and percent are not checked.
			if (this.codeTextBox.Text == "") {
				this.codeTextBox.Focus();
				return;
			} else {
				if (this.titleTextBox.Text == "") {
					this.titleTextBox.Focus();
					return;
				} else if (this.noteTextBox.Text == "") {
					this.noteTextBox.Focus();
					return;
				}
			}
			// Creation mode skips the database and only closes with OK, leaving the caller to read
			// the fields.
			if (!(isCreation)) {
				// Any single difference, including a changed check set, sets HasChanges. When none
				// differs, the dialog closes with OK and nothing is written.
				HasChanges = (this.originalCode != this.codeTextBox.Text | this.originalAmount != this.amountTextBox.Text.ToString() | this.originalPercent != this.percentTextBox.Text | this.originalTitle != this.titleTextBox.Text | this.originalNote != this.noteTextBox.Text | this.originalCheckedKeys != this.CheckedKeys);

				if (HasChanges) {
					// If no connection is obtained, the handler returns without setting
					// DialogResult, so the dialog stays open.
					using (TorlevikSqlConnection connection = new TorlevikSqlConnection(GlobalSettings.Theme, true)) {
						if (connection.Connection == null)
							return;

						// Both UPDATE statements run as one batch under this transaction, so they
						// are committed or rolled back together.
						using (SqlTransaction transaction = connection.Connection.BeginTransaction()) {
							using (SqlCommand command = new SqlCommand("", connection.Connection, transaction)) {
								// The first statement rewrites the 'P' header row joined to the
								// tarif table in Globals.DatabaseName and copies @de into n_compte
								// as well. The second statement marks the profile row and stores
								// @NUM_MODEL.
								command.CommandText = (@"update mortemp.entete 
set [da] = @da, de = @de, [k1] = @k1, k2 = @k2, n_compte = @de, tx_simple=@tx_simple, cod_con_1='P', date_heure_evenement=getdate()
from mortemp.entete a
inner join " + Globals.DatabaseName + @".dbo.tarif_ent_qua_tva_p95 c
on c.cod_tri=a.cod_con and a.cod_int=0
where cod_con='P'

update mortemp.entete_profil set NOTE_DEV_MERCA=1, NUM_MODEL=@NUM_MODEL, date_heure_evenement=getdate()
from mortemp.entete a
inner join " + Globals.DatabaseName + @".dbo.TARIF_ENT_QUA_TVA_P95 b on ( a.cod_con=b.cod_tri  and a.cod_int=0) AND (b.MLHF = 0)
INNER JOIN mortemp.entete_profil c ON c.COD_TRI = 'P'
where cod_con='P'
");
								// Every parameter is sent as SqlDbType.Char.
								command.Parameters.AddWithValue("@da", this.codeTextBox.Text).SqlDbType = SqlDbType.Char;
								command.Parameters.AddWithValue("@k1", this.titleTextBox.Text).SqlDbType = SqlDbType.Char;
								command.Parameters.AddWithValue("@k2", this.noteTextBox.Text).SqlDbType = SqlDbType.Char;
								command.Parameters.AddWithValue("@de", this.amountTextBox.Text).SqlDbType = SqlDbType.Char;
								command.Parameters.AddWithValue("@cf", this.percentTextBox.Text).SqlDbType = SqlDbType.Char;
								command.Parameters.AddWithValue("@tx_simple", this.CheckedKeys).SqlDbType = SqlDbType.Char;
								command.Parameters.AddWithValue("@NUM_MODEL", Globals.MultiDossiersID).SqlDbType = SqlDbType.Char;

								// On success the transaction is committed. On failure it is rolled
								// back and the handler returns, leaving the dialog open.
								if (Api.SqlExec(connection, command)) {
									transaction.Commit();
								} else {
									Api.SafeRollback(transaction);
									return;
								}
							}
						}
					}
				}
			}

			// Reached in creation mode, in edit mode without changes, or after a successful
			// commit.
			this.DialogResult = DialogResult.OK;
			return;
		}
	}
}
