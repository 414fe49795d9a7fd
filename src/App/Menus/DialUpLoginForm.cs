/*
 * Asks for credentials for a named dial-up phone-book entry, dials it on a background worker, and
 * saves or clears the remembered login in the settings store. The OK click checks the input and
 * locks the form. DoWork dials and records any error text in errorMessage. The completion handler
 * reads that field and either unlocks the form and shows the error, or saves the settings and
 * closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using DotRas;
using TorlevikCryptorEngine;

namespace App.Menus
{
	internal class DialUpLoginForm : Form
	{
		/// <summary>
		/// These are the system-menu command ID for Close and the EnableMenuItem flags used to gray
		/// it out and restore it around a dial.
		/// </summary>
		private const int SC_CLOSE = 61536;
		private const int MF_ENABLED = 0;
		private const int MF_GRAYED = 1;

		private string entryName;
		private SettingsStore settings;
		/// <summary>
		/// This field is shared by the UI thread and the worker. It is null after a successful dial
		/// and otherwise holds the message to show.
		/// </summary>
		private string errorMessage;

		public DialUpLoginForm(string entryName, string userName, string password, SettingsStore settings)
		{
			this.entryName = entryName;
			this.settings = settings;

			InitializeComponent();

			cancelButton.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 1);

			if (!string.IsNullOrEmpty(userName))
			{
				usernameTextBox.Text = userName;
			}

			if (!string.IsNullOrEmpty(password))
			{
				passwordTextBox.Text = password;
			}

			// The remember box is checked only when the stored flag, after trimming, equals the
			// value the completion handler writes for a checked box.
			string rememberFlag = settings.IniReadValue(StringTable.Lookup(729036), StringTable.Lookup(729059)).Trim();
			if (rememberFlag == StringTable.Lookup(76100))
			{
				rememberCheckBox.Checked = true;
			}

			this.Text = StringTable.Lookup(729511) + this.entryName;
			return;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The trimmed text is written back, so the dialer and the settings store both receive
			// the trimmed values.
			usernameTextBox.Text = usernameTextBox.Text.Trim();
			if (usernameTextBox.Text == "")
			{
				TorlevikUi._Divers.FocusError(usernameTextBox);
				return;
			}

			passwordTextBox.Text = passwordTextBox.Text.Trim();
			if (passwordTextBox.Text == "")
			{
				TorlevikUi._Divers.FocusError(passwordTextBox);
				return;
			}

			// A default message is set before dialing, so the form still reports failure unless
			// Dial returns normally.
			errorMessage = StringTable.Lookup(729009);

			// Both buttons and the Close menu item are disabled so the dialog cannot be dismissed
			// while dialing. They are re-enabled only on failure.
			okButton.Enabled = false;
			cancelButton.Enabled = false;
			EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_GRAYED);

			// The credentials are passed as the worker argument instead of being read from the
			// controls on the worker thread.
			dialWorker.RunWorkerAsync(new System.Net.NetworkCredential(usernameTextBox.Text, passwordTextBox.Text));
		}

		private void dialWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			RasDialer RN = null;
			try
			{
				RN = new RasDialer();
				RN.EntryName = entryName;
				RN.PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.User);
				RN.Credentials = (System.Net.NetworkCredential)e.Argument;
				RasHandle hRasConn = RN.Dial();
				// This is reached only if Dial returns without throwing, so any exception leaves
				// an error message in place.
				errorMessage = null;
			}
			catch (RasDialException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		private void dialWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (!string.IsNullOrEmpty(errorMessage))
			{
				okButton.Enabled = true;
				cancelButton.Enabled = true;
				EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_ENABLED);

				TorlevikApi.Api.Stop(errorMessage);
				return;
			}

			// When checked, the flag, the user name and the password encrypted by CryptorHelper
			// are stored. Otherwise the other flag value is written and both fields are blanked.
			if (rememberCheckBox.Checked)
			{
				settings.IniWriteValue(StringTable.Lookup(729036), StringTable.Lookup(729059), StringTable.Lookup(76100));
				settings.IniWriteValue(StringTable.Lookup(729036), StringTable.Lookup(545404), usernameTextBox.Text);
				settings.IniWriteValue(StringTable.Lookup(729036), StringTable.Lookup(545478), CryptorHelper.EncryptText(passwordTextBox.Text));
			}
			else
			{
				settings.IniWriteValue(StringTable.Lookup(729036), StringTable.Lookup(729059), StringTable.Lookup(50523));
				settings.IniWriteValue(StringTable.Lookup(729036), StringTable.Lookup(545404), "");
				settings.IniWriteValue(StringTable.Lookup(729036), StringTable.Lookup(545478), "");
			}

			// Setting DialogResult closes the form when it is shown modally.
			DialogResult = DialogResult.OK;
		}

		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("user32.dll")]
		private static extern int EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);

		#region
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager b = new System.ComponentModel.ComponentResourceManager(typeof(DialUpLoginForm));
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.usernameLabel = new TorlevikUi._BaseClasses.TorlevikLabelX();
			this.usernameTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
			this.passwordLabel = new TorlevikUi._BaseClasses.TorlevikLabelX();
			this.passwordTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
			this.rememberCheckBox = new TorlevikUi._BaseClasses.BindableCheckBox();
			this.cancelButton = new DevComponents.DotNetBar.ButtonX();
			this.okButton = new DevComponents.DotNetBar.ButtonX();
			this.dialWorker = new System.ComponentModel.BackgroundWorker();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// pictureBox
			this.pictureBox.Image = ((System.Drawing.Image)(b.GetObject(StringTable.Lookup(729076))));
			this.pictureBox.Location = new System.Drawing.Point(79, 2);
			this.pictureBox.Name = StringTable.Lookup(729111);
			this.pictureBox.Size = new System.Drawing.Size(212, 137);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// usernameLabel
			this.usernameLabel.BackgroundStyle.Class = "";
			this.usernameLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.usernameLabel.Location = new System.Drawing.Point(22, 157);
			this.usernameLabel.Name = StringTable.Lookup(90365);
			this.usernameLabel.Size = new System.Drawing.Size(115, 23);
			this.usernameLabel.TabIndex = 0;
			this.usernameLabel.Text = StringTable.Lookup(729134);
			this.usernameLabel.Text0 = "";
			this.usernameLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.usernameLabel.TextE = StringTable.Lookup(729173);
			this.usernameLabel.TextN = StringTable.Lookup(729198);
			// usernameTextBox
			this.usernameTextBox.Border.Class = StringTable.Lookup(84381);
			this.usernameTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.usernameTextBox.Location = new System.Drawing.Point(153, 160);
			this.usernameTextBox.Name = StringTable.Lookup(729223);
			this.usernameTextBox.Size = new System.Drawing.Size(179, 20);
			this.usernameTextBox.TabIndex = 1;
			// passwordLabel
			this.passwordLabel.BackgroundStyle.Class = "";
			this.passwordLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.passwordLabel.Location = new System.Drawing.Point(22, 183);
			this.passwordLabel.Name = StringTable.Lookup(90556);
			this.passwordLabel.Size = new System.Drawing.Size(115, 23);
			this.passwordLabel.TabIndex = 2;
			this.passwordLabel.Text = StringTable.Lookup(729248);
			this.passwordLabel.Text0 = "";
			this.passwordLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.passwordLabel.TextE = StringTable.Lookup(729277);
			this.passwordLabel.TextN = StringTable.Lookup(729298);
			// passwordTextBox
			this.passwordTextBox.Border.Class = StringTable.Lookup(84381);
			this.passwordTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.passwordTextBox.Location = new System.Drawing.Point(153, 186);
			this.passwordTextBox.Name = StringTable.Lookup(729319);
			this.passwordTextBox.PasswordChar = '●';
			this.passwordTextBox.Size = new System.Drawing.Size(179, 20);
			this.passwordTextBox.TabIndex = 3;
			// rememberCheckBox
			this.rememberCheckBox.BackgroundStyle.Class = "";
			this.rememberCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.rememberCheckBox.Location = new System.Drawing.Point(117, 212);
			this.rememberCheckBox.Name = StringTable.Lookup(729350);
			this.rememberCheckBox.Size = new System.Drawing.Size(174, 23);
			this.rememberCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
			this.rememberCheckBox.TabIndex = 4;
			this.rememberCheckBox.Text = StringTable.Lookup(729375);
			this.rememberCheckBox.TextE = StringTable.Lookup(729422);
			this.rememberCheckBox.TextN = StringTable.Lookup(729457);
			// cancelButton
			this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cancelButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(183, 258);
			this.cancelButton.Name = StringTable.Lookup(90212);
			this.cancelButton.Size = new System.Drawing.Size(77, 24);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = StringTable.Lookup(84346);
			// okButton
			this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.okButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
			this.okButton.Location = new System.Drawing.Point(100, 258);
			this.okButton.Name = StringTable.Lookup(90237);
			this.okButton.Size = new System.Drawing.Size(77, 24);
			this.okButton.TabIndex = 5;
			this.okButton.Text = StringTable.Lookup(84376);
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// dialWorker
			this.dialWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.dialWorker_DoWork);
			this.dialWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.dialWorker_RunWorkerCompleted);
			// DialUpLoginForm
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(358, 294);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.rememberCheckBox);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.passwordTextBox);
			this.Controls.Add(this.usernameLabel);
			this.Controls.Add(this.usernameTextBox);
			this.Controls.Add(this.pictureBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.Lookup(729498);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private IContainer components = null;
		private PictureBox pictureBox;
		private TorlevikUi._BaseClasses.TorlevikLabelX usernameLabel;
		internal DevComponents.DotNetBar.Controls.TextBoxX usernameTextBox;
		private TorlevikUi._BaseClasses.TorlevikLabelX passwordLabel;
		internal DevComponents.DotNetBar.Controls.TextBoxX passwordTextBox;
		internal TorlevikUi._BaseClasses.BindableCheckBox rememberCheckBox;
		protected internal DevComponents.DotNetBar.ButtonX cancelButton;
		protected internal DevComponents.DotNetBar.ButtonX okButton;
		private BackgroundWorker dialWorker;
	}
}
