/*
 * Asks the user to pick from two bound drop-down lists and to type into a text box, and returns
 * DialogResult.OK from its OK button. The constructor may preselect the first list from a one-row
 * database lookup. It then disables OK if either list is empty or Labels.OverrideLabel is empty or
 * null. In the text box, Enter respects that disabled state and Escape closes the form. Load,
 * paint and close events are passed to base-class background handlers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TorlevikApi;

namespace App.Menus
{
	internal class ComboTextDialog : ScreenshotBalloon
	{
		private DevComponents.DotNetBar.ButtonX okButton;
		internal System.Windows.Forms.ComboBox ItemCombo;
		internal System.Windows.Forms.ComboBox SecondCombo;
		internal System.Windows.Forms.TextBox InputBox;
		private System.Windows.Forms.Label promptLabel;

		public ComboTextDialog(string prompt)
		{
			base.Owner = GlobalSettings.ItemHost;
			this.InitializeComponent();

			this.promptLabel.Text = prompt;

			// This stays empty unless every nested check passes. So the first list binds with no
			// preselection when there is no export folder, the reference code is blank or
			// different, or the query gives null, not exactly one table, or no rows.
			string defaultValue = "";
			if (GlobalSettings.ExportFolder != null)
			{
				if (GlobalSettings.ReferenceDossierCode.Trim() != "")
				{
					if (GlobalSettings.ReferenceDossierCode == Labels.ExtraLabel)
					{
						System.Data.DataSet dataSet = TorlevikApi.Api.Zselect(TorlevikApi.Api.JustPath(GlobalSettings.ExportFolder), StringTable.Lookup(598701), new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(90176), GlobalSettings.LogPath, System.Data.SqlDbType.Char));

						if (dataSet != null)
						{
							if (dataSet.Tables.Count == 1)
							{
								if (dataSet.Tables[0].Rows.Count > 0)
								{
									defaultValue = dataSet.Tables[0].Rows[0][StringTable.Lookup(598843)].ToString();
								}
							}
						}
					}
				}
			}

			ComboBoxBinder.BindComboBox(ItemCombo, StringTable.Lookup(110448), defaultValue);
			ComboBoxBinder.BindComboBox(SecondCombo, StringTable.Lookup(41871), "");

			if (ItemCombo.Items.Count == 0 || SecondCombo.Items.Count == 0 || Labels.OverrideLabel == "" || Labels.OverrideLabel == null)
			{
				this.okButton.Enabled = false;
			}
		}

		internal void InitializeComponent()
		{
			this.okButton = new DevComponents.DotNetBar.ButtonX();
			this.promptLabel = new System.Windows.Forms.Label();
			this.ItemCombo = new System.Windows.Forms.ComboBox();
			this.SecondCombo = new System.Windows.Forms.ComboBox();
			this.InputBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// okButton
			//
			this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.okButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(109, 153);
			this.okButton.Name = StringTable.Lookup(598577);
			this.okButton.Size = new System.Drawing.Size(40, 23);
			this.okButton.TabIndex = 4;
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
			// SecondCombo
			//
			this.SecondCombo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.SecondCombo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.SecondCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SecondCombo.FormattingEnabled = true;
			this.SecondCombo.Location = new System.Drawing.Point(12, 94);
			this.SecondCombo.Name = StringTable.Lookup(598657);
			this.SecondCombo.Size = new System.Drawing.Size(235, 21);
			this.SecondCombo.TabIndex = 2;
			//
			// InputBox
			//
			this.InputBox.Location = new System.Drawing.Point(12, 122);
			this.InputBox.Name = StringTable.Lookup(598441);
			this.InputBox.Size = new System.Drawing.Size(235, 20);
			this.InputBox.TabIndex = 3;
			this.InputBox.KeyUp += new KeyEventHandler(this.InputBox_KeyUp);
			//
			// ComboTextDialog
			//
			this.ClientSize = new System.Drawing.Size(259, 189);
			this.Controls.Add(this.InputBox);
			this.Controls.Add(this.SecondCombo);
			this.Controls.Add(this.ItemCombo);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.okButton);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = StringTable.Lookup(598676);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Dialog_FormClosed);
			this.Load += new System.EventHandler(this.Dialog_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Dialog_Paint);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void InputBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// This repeats the constructor's check, so Enter cannot get past a disabled OK
				// button.
				if (!this.okButton.Enabled)
				{
					return;
				}
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
			}
			else if (e.KeyCode == Keys.Escape)
			{
				// Escape closes the form without assigning DialogResult, unlike Enter.
				this.Close();
			}
		}

		private void Dialog_Load(object sender, System.EventArgs e)
		{
			this.CaptureBackground(sender, e);
		}

		private void Dialog_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			this.HandlePaint(sender, e);
		}

		private void Dialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			this.RestoreBackground(sender, e);
		}

	}
}
