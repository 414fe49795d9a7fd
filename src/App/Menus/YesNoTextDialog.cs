/*
 * Shows a text box prefilled with the given text, plus Yes and No buttons. Their captions come
 * from Api.Iif_langue for GlobalSettings.PrimaryText. The prompt label is chosen by comparing that
 * language value with three table strings. For the third match, the label is passed through
 * Localizer.Translate. For a null or unmatched value, the text set in InitializeComponent stays.
 * In the text box, Enter answers Yes and Escape closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TorlevikApi;

namespace App.Menus
{
	internal class YesNoTextDialog : ScreenshotBalloon
	{
		private DevComponents.DotNetBar.ButtonX yesButton;
		private System.Windows.Forms.Label promptLabel;
		private DevComponents.DotNetBar.ButtonX noButton;
		internal System.Windows.Forms.TextBox InputBox;

		public YesNoTextDialog(string text)
		{
			base.Owner = GlobalSettings.ItemHost;
			this.InitializeComponent();

			//ButtonYes
			this.InputBox.Text = text;
			this.yesButton.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 2);
			//ButtonNo
			this.noButton.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 3);

			string language = GlobalSettings.PrimaryText;
			if (language != null)
			{
				if (language == StringTable.Lookup(18200))
				{
					this.promptLabel.Text = StringTable.Lookup(598994);
				}
				else if (language == StringTable.Lookup(18203))
				{
					this.promptLabel.Text = StringTable.Lookup(599043);
				}
				else if (language == StringTable.Lookup(302))
				{
					// This translates the label text that InitializeComponent set, so it has to
					// run after that call.
					this.promptLabel.Text = Localizer.Translate(GlobalSettings.PrimaryText, this.promptLabel.Text);
				}
			}
		}

		internal void InitializeComponent()
		{
			this.InputBox = new System.Windows.Forms.TextBox();
			this.yesButton = new DevComponents.DotNetBar.ButtonX();
			this.promptLabel = new System.Windows.Forms.Label();
			this.noButton = new DevComponents.DotNetBar.ButtonX();
			this.SuspendLayout();
			//
			// InputBox
			//
			this.InputBox.Location = new System.Drawing.Point(12, 67);
			this.InputBox.Name = StringTable.Lookup(598441);
			this.InputBox.Size = new System.Drawing.Size(235, 20);
			this.InputBox.TabIndex = 1;
			this.InputBox.KeyUp += new KeyEventHandler(this.InputBox_KeyUp);
			//
			// yesButton
			//
			this.yesButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.yesButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.yesButton.Location = new System.Drawing.Point(91, 102);
			this.yesButton.Name = StringTable.Lookup(598856);
			this.yesButton.Size = new System.Drawing.Size(40, 23);
			this.yesButton.TabIndex = 2;
			this.yesButton.Text = StringTable.Lookup(598877);
			//
			// promptLabel
			//
			this.promptLabel.Location = new System.Drawing.Point(13, 26);
			this.promptLabel.Name = StringTable.Lookup(55);
			this.promptLabel.Size = new System.Drawing.Size(215, 23);
			this.promptLabel.TabIndex = 0;
			this.promptLabel.Text = StringTable.Lookup(598884);
			//
			// noButton
			//
			this.noButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.noButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.noButton.Location = new System.Drawing.Point(137, 102);
			this.noButton.Name = StringTable.Lookup(598945);
			this.noButton.Size = new System.Drawing.Size(40, 23);
			this.noButton.TabIndex = 3;
			this.noButton.Text = StringTable.Lookup(598964);
			//
			// YesNoTextDialog
			//
			this.ClientSize = new System.Drawing.Size(259, 137);
			this.Controls.Add(this.noButton);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.yesButton);
			this.Controls.Add(this.InputBox);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = StringTable.Lookup(598971);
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
				this.DialogResult = System.Windows.Forms.DialogResult.Yes;
				this.Close();
				// Returning here keeps the Escape check from running after the dialog has closed.
				return;
			}
			if (e.KeyCode == Keys.Escape)
			{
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
