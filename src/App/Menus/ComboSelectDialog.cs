/*
 * Shows a prompt label and a drop-down list, and returns DialogResult.OK from its OK button. The
 * list is filled by ComboBoxBinder from a source and a preselected value. Load, paint and close
 * events are passed to base-class background handlers, so the background is captured when the form
 * loads and restored when it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorlevikApi;

namespace App.Menus
{
	internal class ComboSelectDialog : ScreenshotBalloon
	{
		private DevComponents.DotNetBar.ButtonX okButton;
		internal System.Windows.Forms.ComboBox ItemCombo;
		private System.Windows.Forms.Label promptLabel;

		public ComboSelectDialog(string source, string selectedValue, string prompt)
		{
			base.Owner = GlobalSettings.ItemHost;
			this.InitializeComponent();

			this.promptLabel.Text = prompt;

			// This must come after InitializeComponent, because ItemCombo is only created there.
			ComboBoxBinder.BindComboBox(ItemCombo, source, selectedValue);
		}

		internal void InitializeComponent()
		{
			this.okButton = new DevComponents.DotNetBar.ButtonX();
			this.promptLabel = new System.Windows.Forms.Label();
			this.ItemCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			//
			// okButton
			//
			this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.okButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(111, 102);
			this.okButton.Name = StringTable.Lookup(598577);
			this.okButton.Size = new System.Drawing.Size(40, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = StringTable.Lookup(84376);
			//
			// promptLabel
			//
			this.promptLabel.Location = new System.Drawing.Point(13, 26);
			this.promptLabel.Name = StringTable.Lookup(55);
			this.promptLabel.Size = new System.Drawing.Size(215, 23);
			this.promptLabel.TabIndex = 0;
			this.promptLabel.Text = StringTable.Lookup(598596);
			//
			// ItemCombo
			//
			this.ItemCombo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.ItemCombo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.ItemCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ItemCombo.FormattingEnabled = true;
			this.ItemCombo.Location = new System.Drawing.Point(12, 67);
			this.ItemCombo.Name = StringTable.Lookup(598617);
			this.ItemCombo.Size = new System.Drawing.Size(235, 21);
			this.ItemCombo.TabIndex = 1;
			//
			// ComboSelectDialog
			//
			this.ClientSize = new System.Drawing.Size(259, 137);
			this.Controls.Add(this.ItemCombo);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.okButton);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = StringTable.Lookup(598636);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Dialog_FormClosed);
			this.Load += new System.EventHandler(this.Dialog_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Dialog_Paint);
			this.ResumeLayout(false);
		}

		private void Dialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			this.RestoreBackground(sender, e);
		}

		private void Dialog_Load(object sender, System.EventArgs e)
		{
			this.CaptureBackground(sender, e);
		}

		private void Dialog_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			this.HandlePaint(sender, e);
		}
	}
}
