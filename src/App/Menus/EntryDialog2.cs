/*
 * Modal dialog that asks for a short uppercase code and a description, then closes with OK only
 * when both are non-empty after cleanup. While the user types the code, the description box copies
 * it until the description box is first entered. A flag on the form records that entry and is
 * never cleared, so copying stops for the rest of the dialog's life. Enter and Escape map to the
 * OK and Cancel buttons.
 */
using System;
using System.Windows.Forms;

namespace App.Menus
{
	internal class EntryDialog2 : TorlevikUi._BaseClasses.BaseForm2007
	{
		
		
		private System.ComponentModel.IContainer components;
		
		private bool bDansTextBox1;
		
		private System.Windows.Forms.PictureBox _PictureBox1;
		
		//REMARQUE : la procédure suivante est requise par le Concepteur Windows Form
		//Elle peut être modifiée en utilisant le Concepteur Windows Form.  
		//Ne la modifiez pas en utilisant l'éditeur de code.
        protected internal DevComponents.DotNetBar.ButtonX BtnCancel;
		
        protected internal DevComponents.DotNetBar.ButtonX BtnOk;
		
        private DevComponents.DotNetBar.PanelEx _Label1;
		internal DevComponents.DotNetBar.Controls.TextBoxX CodeBox;
		
        private TorlevikUi._BaseClasses.TorlevikLabelX _Label4;
		
        private TorlevikUi._BaseClasses.TorlevikLabelX _Label2;
		internal DevComponents.DotNetBar.Controls.TextBoxX DescriptionBox;
		
		
		public EntryDialog2():base()
		{
			
			//Cet appel est requis par le Concepteur Windows Form.
			InitializeComponent();
			
			_PictureBox1.Image = TorlevikUi._Divers.GetSystemImageQuestion(); ;

            TorlevikUi._Divers.ChangeForeColor(_Label1);
            _Label1.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, "Your profile", "Su perfil", "Votre profil");
            // Colons are dropped and an asterisk appended, so "Profile designation:" becomes
            // "Profile designation *".
            _Label4.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, "Profile designation:", "Designacion de su perfil:", "Désignation de votre profil :").Replace(":", "") + " *";
            _Label2.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, "Description :", "Descripcion:", "Description :").Replace(StringTable.Lookup(85047), StringTable.Lookup(85054)).Replace(StringTable.Lookup(85061), StringTable.Lookup(18105));
			
		}

        private void DlgSaisieAbonne_Load(System.Object eventSender, System.EventArgs eventArgs)
        {
        }
		
		private void DlgSaisieAbonne_Shown(System.Object eventSender, System.EventArgs eventArgs)
		{
			CodeBox.Focus();
		}

        private void BtnOk_Click(System.Object eventSender, System.EventArgs eventArgs)
        {
            // Trimming runs before tabs and line breaks are removed, so "  A\tB \r\n" becomes
            // "AB". When this reassignment changes CodeBox.Text, it raises TextChanged, which
            // copies the cleaned code into the description if that box was never entered; the next
            // line then cleans the description box.
            CodeBox.Text = CodeBox.Text.Trim().Replace(Microsoft.VisualBasic.Constants.vbCr, "").Replace(Microsoft.VisualBasic.Constants.vbLf, "").Replace(Microsoft.VisualBasic.Constants.vbTab, "");
            DescriptionBox.Text = DescriptionBox.Text.Trim().Replace(Microsoft.VisualBasic.Constants.vbCr, "").Replace(Microsoft.VisualBasic.Constants.vbLf, "").Replace(Microsoft.VisualBasic.Constants.vbTab, "");
			// An empty field keeps the dialog open and moves focus to it, and the code is checked
			// before the description.
			if (CodeBox.Text == "")
			{
				CodeBox.Focus();
				return;
			}
			if (DescriptionBox.Text == "")
			{
				DescriptionBox.Focus();
				return;
			}
			// Setting DialogResult on a modal form closes it; Cancel closes through its button's
			// own DialogResult.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
		
		private void DescriptionBox_Enter(System.Object eventSender, System.EventArgs eventArgs)
		{
			bDansTextBox1 = true;
		}
		private void CodeBox_TextChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (!bDansTextBox1)
			{
				DescriptionBox.Text = CodeBox.Text;
			}
		}
		#region Code généré par le Concepteur Windows Form
		protected override void Dispose(bool disposing)
		{
			//CODEGEN: Cette procédure est requise par le Concepteur Windows Form
			//Ne la modifiez pas en utilisant l'éditeur de code.
			if (disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		//Requis par le Concepteur Windows Form
        private void InitializeComponent()
        {
            this._Label1 = new DevComponents.DotNetBar.PanelEx();
            this._PictureBox1 = new System.Windows.Forms.PictureBox();
            this.BtnCancel = new DevComponents.DotNetBar.ButtonX();
            this.BtnOk = new DevComponents.DotNetBar.ButtonX();
            this.CodeBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this._Label4 = new TorlevikUi._BaseClasses.TorlevikLabelX();
            this._Label2 = new TorlevikUi._BaseClasses.TorlevikLabelX();
            this.DescriptionBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            ((System.ComponentModel.ISupportInitialize)(this._PictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // _Label1
            // 
            this._Label1.AntiAlias = false;
            this._Label1.CanvasColor = System.Drawing.SystemColors.Control;
            this._Label1.Location = new System.Drawing.Point(53, 17);
            this._Label1.Name = "_Label1";
            this._Label1.Size = new System.Drawing.Size(225, 23);
            this._Label1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this._Label1.Style.BorderWidth = 0;
            this._Label1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.CalendarTitleForeColor;
            this._Label1.Style.GradientAngle = 90;
            this._Label1.Style.LineAlignment = System.Drawing.StringAlignment.Near;
            this._Label1.Style.WordWrap = true;
            this._Label1.TabIndex = 0;
            // 
            // _PictureBox1
            // 
            this._PictureBox1.BackColor = System.Drawing.Color.Transparent;
            this._PictureBox1.Location = new System.Drawing.Point(10, 10);
            this._PictureBox1.Name = "_PictureBox1";
            this._PictureBox1.Size = new System.Drawing.Size(32, 32);
            this._PictureBox1.TabIndex = 7;
            this._PictureBox1.TabStop = false;
            // 
            // BtnCancel
            // 
            this.BtnCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.BtnCancel.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Location = new System.Drawing.Point(249, 157);
            this.BtnCancel.Name = "_btAnnuler";
            this.BtnCancel.Size = new System.Drawing.Size(77, 24);
            this.BtnCancel.TabIndex = 8;
            this.BtnCancel.Text = "Annuler";
            // 
            // BtnOk
            // 
            this.BtnOk.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.BtnOk.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.BtnOk.Location = new System.Drawing.Point(166, 157);
            this.BtnOk.Name = "_btOK";
            this.BtnOk.Size = new System.Drawing.Size(77, 24);
            this.BtnOk.TabIndex = 7;
            this.BtnOk.Text = "OK";
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // CodeBox
            // 
            // 
            // 
            // 
            this.CodeBox.Border.Class = "TextBoxBorder";
            this.CodeBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.CodeBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.CodeBox.Location = new System.Drawing.Point(202, 73);
            this.CodeBox.MaxLength = 10;
            this.CodeBox.Name = "_TextBox1";
            this.CodeBox.Size = new System.Drawing.Size(109, 20);
            this.CodeBox.TabIndex = 2;
            this.CodeBox.TextChanged += new System.EventHandler(this.CodeBox_TextChanged);
            // 
            // _Label4
            // 
            // 
            // 
            // 
            this._Label4.BackgroundStyle.Class = "";
            this._Label4.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this._Label4.Location = new System.Drawing.Point(-2, 70);
            this._Label4.Name = "_Label4";
            this._Label4.Size = new System.Drawing.Size(198, 23);
            this._Label4.TabIndex = 1;
            this._Label4.Text = "Désignation de votre profil :";
            this._Label4.Text0 = "";
            this._Label4.TextAlignment = System.Drawing.StringAlignment.Far;
            this._Label4.TextE = "Designation of your profile:";
            this._Label4.TextN = "Designation of your profile:";
            // 
            // _Label2
            // 
            // 
            // 
            // 
            this._Label2.BackgroundStyle.Class = "";
            this._Label2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this._Label2.Location = new System.Drawing.Point(-2, 100);
            this._Label2.Name = "_Label2";
            this._Label2.Size = new System.Drawing.Size(198, 23);
            this._Label2.TabIndex = 5;
            this._Label2.Text = "Description";
            this._Label2.Text0 = "";
            this._Label2.TextAlignment = System.Drawing.StringAlignment.Far;
            this._Label2.TextE = "Description";
            this._Label2.TextN = "Description";
            // 
            // DescriptionBox
            // 
            // 
            // 
            // 
            this.DescriptionBox.Border.Class = "TextBoxBorder";
            this.DescriptionBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.DescriptionBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.DescriptionBox.Location = new System.Drawing.Point(202, 103);
            this.DescriptionBox.MaxLength = 200;
            this.DescriptionBox.Name = "_TextBox2";
            this.DescriptionBox.Size = new System.Drawing.Size(282, 20);
            this.DescriptionBox.TabIndex = 6;
            this.DescriptionBox.Enter += new System.EventHandler(this.DescriptionBox_Enter);
            // 
            // EntryDialog2
            // 
            this.AcceptButton = this.BtnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BtnCancel;
            this.ClientSize = new System.Drawing.Size(496, 193);
            this.Controls.Add(this.DescriptionBox);
            this.Controls.Add(this._Label2);
            this.Controls.Add(this._Label4);
            this.Controls.Add(this.CodeBox);
            this.Controls.Add(this._Label1);
            this.Controls.Add(this._PictureBox1);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnOk);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputBoxDoubleBouton";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.DlgSaisieAbonne_Load);
            this.Shown += new System.EventHandler(this.DlgSaisieAbonne_Shown);
            ((System.ComponentModel.ISupportInitialize)(this._PictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
