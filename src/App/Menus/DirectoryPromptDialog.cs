/*
 * A fixed-size dialog that asks the user to confirm an identification string and a destination
 * directory, closing with OK or Cancel. The constructor builds the controls, then replaces
 * designer defaults with localized text, a timestamp and the stored destination parameter.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikUi;
using TorlevikUi._BaseClasses;

namespace App.Menus
{
	internal class DirectoryPromptDialog : BaseForm2007
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox IconPictureBox;
		protected internal DevComponents.DotNetBar.ButtonX ConfirmButton;
		protected internal DevComponents.DotNetBar.ButtonX DismissButton;
		protected internal DevComponents.DotNetBar.PanelEx MessagePanel;
		private TorlevikLabelX IdentificationLabel;
		private TorlevikLabelX DestinationLabel;
		internal DevComponents.DotNetBar.Controls.TextBoxX DateTextBox;
		internal BindableTextBoxDirectory DirectoryTextBox;
		
		public DirectoryPromptDialog ()
		{
			InitializeComponent();
			
			this.IconPictureBox.Image = _Divers.GetSystemImageQuestion();
			TorlevikUi._Divers.ChangeForeColor(MessagePanel);
			MessagePanel.Text = _Divers.Iif_langue(Globals.Langue, "Torlevik", "Torlevik - InsightFlow", "Torlevik");
			// The invariant culture keeps the timestamp's digits and separators independent of the
			// user's locale.
			this.DateTextBox.Text = System.DateTime.Now.ToString("yyMMdd-HHmmss", DateTimeFormatInfo.InvariantInfo);
			this.DirectoryTextBox.Text = Globals.Params["destinationDir"];
			this.DismissButton.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 1);
		}
		
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on explicit disposal, not from the finalizer
			// path.
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// The buttons' DialogResult values, together with AcceptButton and CancelButton, let Enter
		/// and Escape close the form without event handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.MessagePanel = new DevComponents.DotNetBar.PanelEx();
			this.IconPictureBox = new System.Windows.Forms.PictureBox();
			this.DismissButton = new DevComponents.DotNetBar.ButtonX();
			this.ConfirmButton = new DevComponents.DotNetBar.ButtonX();
			this.DateTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
			this.IdentificationLabel = new TorlevikUi._BaseClasses.TorlevikLabelX();
			this.DestinationLabel = new TorlevikUi._BaseClasses.TorlevikLabelX();
			this.DirectoryTextBox = new TorlevikUi._BaseClasses.BindableTextBoxDirectory();
			((System.ComponentModel.ISupportInitialize)(this.IconPictureBox)).BeginInit();
			this.SuspendLayout();
			// panelExMessage
			this.MessagePanel.AntiAlias = false;
			this.MessagePanel.CanvasColor = System.Drawing.SystemColors.Control;
			this.MessagePanel.Location = new System.Drawing.Point(53, 17);
			this.MessagePanel.Name = "panelExMessage";
			this.MessagePanel.Size = new System.Drawing.Size(225, 53);
			this.MessagePanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
			this.MessagePanel.Style.BorderWidth = 0;
			this.MessagePanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
			this.MessagePanel.Style.GradientAngle = 90;
			this.MessagePanel.Style.LineAlignment = System.Drawing.StringAlignment.Near;
			this.MessagePanel.Style.WordWrap = true;
			this.MessagePanel.TabIndex = 0;
			// pictureBoxImage
			this.IconPictureBox.BackColor = System.Drawing.Color.Transparent;
			this.IconPictureBox.Location = new System.Drawing.Point(10, 10);
			this.IconPictureBox.Name = "pictureBoxImage";
			this.IconPictureBox.Size = new System.Drawing.Size(32, 32);
			this.IconPictureBox.TabIndex = 7;
			this.IconPictureBox.TabStop = false;
			// buttonCancel
			this.DismissButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.DismissButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
			this.DismissButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.DismissButton.Location = new System.Drawing.Point(288, 153);
			this.DismissButton.Name = "buttonCancel";
			this.DismissButton.Size = new System.Drawing.Size(77, 24);
			this.DismissButton.TabIndex = 6;
			this.DismissButton.Text = "Annuler";
			// buttonOK
			this.ConfirmButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.ConfirmButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
			this.ConfirmButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ConfirmButton.Location = new System.Drawing.Point(205, 153);
			this.ConfirmButton.Name = "buttonOK";
			this.ConfirmButton.Size = new System.Drawing.Size(77, 24);
			this.ConfirmButton.TabIndex = 5;
			this.ConfirmButton.Text = "Valider";
			// textBoxIdentification
			this.DateTextBox.Border.Class = "TextBoxBorder";
			this.DateTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.DateTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.DateTextBox.Location = new System.Drawing.Point(199, 76);
			this.DateTextBox.Name = "textBoxIdentification";
			this.DateTextBox.Size = new System.Drawing.Size(116, 20);
			this.DateTextBox.TabIndex = 2;
			// torlevikLabelXIdentification
			this.IdentificationLabel.BackgroundStyle.Class = "";
			this.IdentificationLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.IdentificationLabel.Location = new System.Drawing.Point(69, 73);
			this.IdentificationLabel.Name = "torlevikLabelXIdentification";
			this.IdentificationLabel.Size = new System.Drawing.Size(115, 23);
			this.IdentificationLabel.TabIndex = 1;
			this.IdentificationLabel.Text = "Identification :";
			this.IdentificationLabel.Text0 = "";
			this.IdentificationLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.IdentificationLabel.TextE = "Identification :";
			this.IdentificationLabel.TextN = "Identification :";
			// torlevikLabelXMediaDestination
			this.DestinationLabel.BackgroundStyle.Class = "";
			this.DestinationLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.DestinationLabel.Location = new System.Drawing.Point(-1, 102);
			this.DestinationLabel.Name = "torlevikLabelXMediaDestination";
			this.DestinationLabel.Size = new System.Drawing.Size(185, 23);
			this.DestinationLabel.TabIndex = 3;
			this.DestinationLabel.Text = "Serveur web d'Insight Flow :";
			this.DestinationLabel.Text0 = "";
			this.DestinationLabel.TextAlignment = System.Drawing.StringAlignment.Far;
			this.DestinationLabel.TextE = "Insight Flow\'s web server :";
			this.DestinationLabel.TextN = "Insight Flow\'s web server :";
			// textBoxDestination
			this.DirectoryTextBox.Border.Class = "TextBoxBorder";
			this.DirectoryTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			this.DirectoryTextBox.ButtonCustom.Shortcut = (DevComponents.DotNetBar.eShortcut)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Enter);
			this.DirectoryTextBox.ButtonCustom.Visible = true;
			this.DirectoryTextBox.DialogPrompt = "";
			this.DirectoryTextBox.InitialDirectory = "TorlevikControls.memory";
			this.DirectoryTextBox.Location = new System.Drawing.Point(199, 105);
			this.DirectoryTextBox.Name = "textBoxDestination";
			this.DirectoryTextBox.Size = new System.Drawing.Size(347, 20);
			this.DirectoryTextBox.TabIndex = 4;
			// FormComposeWork
			this.AcceptButton = this.ConfirmButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.DismissButton;
			this.ClientSize = new System.Drawing.Size(570, 193);
			this.Controls.Add(this.DirectoryTextBox);
			this.Controls.Add(this.DestinationLabel);
			this.Controls.Add(this.IdentificationLabel);
			this.Controls.Add(this.DateTextBox);
			this.Controls.Add(this.MessagePanel);
			this.Controls.Add(this.IconPictureBox);
			this.Controls.Add(this.DismissButton);
			this.Controls.Add(this.ConfirmButton);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormComposeWork";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.IconPictureBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
