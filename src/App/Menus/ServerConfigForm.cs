/*
 * Dialog that writes a tunnel declaration file. On load it reads an embedded XML list of network
 * drives to build exclusions for a server query. The query returns distinct tunnel names, which
 * are bound to the combo. If the query returns null, OK is disabled and nothing can be written. On
 * OK the inputs are checked one by one, then a fixed seven-line text file is saved and
 * DialogResult is set to OK, which closes the dialog.
 */
using System;
using System.CodeDom;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using TorlevikApi;
using TorlevikUi;

namespace App.Menus
{
    /// <summary>
    /// Boite de dialogue AeroSysCrypt
    /// </summary>
    internal class ServerConfigForm : TorlevikUi._BaseClasses.BaseForm2007
    {
        #region " Boilerplate code "

        private System.ComponentModel.IContainer components = null;
        protected internal ButtonX OkBtn;
        protected internal ButtonX CancelBtn;
        private TorlevikUi._BaseClasses.TorlevikLabelX torlevikLabelX1;
        private TorlevikUi._BaseClasses.TorlevikLabelX torlevikLabelX2;
        internal TorlevikUi._BaseClasses.BindableTextBoxFile FilePathBox;
        internal DevComponents.DotNetBar.Controls.ComboBoxEx DatabaseCombo;
        private TorlevikUi._BaseClasses.TorlevikLabelX torlevikLabelX3;
        private IpAddressInput IpAddressInput1;
        /// <summary>
        /// The designer sets the default value to 9101 and the minimum to 1. The value is written
        /// unchanged as the port line of the file.
        /// </summary>
        internal TorlevikUi._BaseClasses.IntegerInputReadOnly PortBox;

        /// <summary>
        /// Initialiser boite de dialogue
        /// </summary>
        public ServerConfigForm() {
            InitializeComponent();
            // Replaces the designer's fixed "Cancel" caption at runtime with text chosen by
            // Api.Iif_langue.
            CancelBtn.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 1);
        }

        /// <summary>
        /// Clear resources
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This procedure is required for the Designer.
        /// It can be modified using the Designer.  
        /// Do not modify it using the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.CancelBtn = new DevComponents.DotNetBar.ButtonX();
            this.OkBtn = new DevComponents.DotNetBar.ButtonX();
            this.torlevikLabelX1 = new TorlevikUi._BaseClasses.TorlevikLabelX();
            this.torlevikLabelX2 = new TorlevikUi._BaseClasses.TorlevikLabelX();
            this.FilePathBox = new TorlevikUi._BaseClasses.BindableTextBoxFile();
            this.DatabaseCombo = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.torlevikLabelX3 = new TorlevikUi._BaseClasses.TorlevikLabelX();
            this.IpAddressInput1 = new DevComponents.Editors.IpAddressInput();
            this.PortBox = new TorlevikUi._BaseClasses.IntegerInputReadOnly();
            ((System.ComponentModel.ISupportInitialize)(this.IpAddressInput1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PortBox)).BeginInit();
            this.SuspendLayout();
            // 
            // CancelBtn
            // 
            this.CancelBtn.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.CancelBtn.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(288, 153);
            this.CancelBtn.Name = "btnCancel";
            this.CancelBtn.Size = new System.Drawing.Size(77, 24);
            this.CancelBtn.TabIndex = 9;
            this.CancelBtn.Text = "Cancel";
            // 
            // OkBtn
            // 
            this.OkBtn.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.OkBtn.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.OkBtn.Location = new System.Drawing.Point(205, 153);
            this.OkBtn.Name = "btnOk";
            this.OkBtn.Size = new System.Drawing.Size(77, 24);
            this.OkBtn.TabIndex = 8;
            this.OkBtn.Text = "Ok";
            this.OkBtn.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // torlevikLabelX1
            // 
            // 
            // 
            // 
            this.torlevikLabelX1.BackgroundStyle.Class = "";
            this.torlevikLabelX1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.torlevikLabelX1.Location = new System.Drawing.Point(69, 26);
            this.torlevikLabelX1.Name = "torlevikLabelX1";
            this.torlevikLabelX1.Size = new System.Drawing.Size(115, 23);
            this.torlevikLabelX1.TabIndex = 0;
            this.torlevikLabelX1.Text = "Name of my tunnel:";
            this.torlevikLabelX1.Text0 = "";
            this.torlevikLabelX1.TextAlignment = System.Drawing.StringAlignment.Far;
            this.torlevikLabelX1.TextE = "Name of my tunnel:";
            this.torlevikLabelX1.TextN = "Name of my tunnel:";
            // 
            // torlevikLabelX2
            // 
            // 
            // 
            // 
            this.torlevikLabelX2.BackgroundStyle.Class = "";
            this.torlevikLabelX2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.torlevikLabelX2.Location = new System.Drawing.Point(103, 84);
            this.torlevikLabelX2.Name = "torlevikLabelX2";
            this.torlevikLabelX2.Size = new System.Drawing.Size(81, 23);
            this.torlevikLabelX2.TabIndex = 5;
            this.torlevikLabelX2.Text = "Remote Server:";
            this.torlevikLabelX2.Text0 = "";
            this.torlevikLabelX2.TextAlignment = System.Drawing.StringAlignment.Far;
            this.torlevikLabelX2.TextE = "Remote Server:";
            this.torlevikLabelX2.TextN = "Remote Server:";
            // 
            // FilePathBox
            // 
            // 
            // 
            // 
            this.FilePathBox.Border.Class = "TextBoxBorder";
            this.FilePathBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.FilePathBox.ButtonCustom.Shortcut = DevComponents.DotNetBar.eShortcut.CtrlEnter;
            this.FilePathBox.ButtonCustom.Visible = true;
            this.FilePathBox.DialogPrompt = "";
            this.FilePathBox.Extensions = new string[] {
        ".aer"};
            this.FilePathBox.InitialDirectory = "";
            this.FilePathBox.Location = new System.Drawing.Point(199, 58);
            this.FilePathBox.Name = "BindableTextBoxFile1";
            this.FilePathBox.Size = new System.Drawing.Size(347, 20);
            this.FilePathBox.TabIndex = 4;
            // 
            // DatabaseCombo
            // 
            this.DatabaseCombo.DisplayMember = "TUnom";
            this.DatabaseCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.DatabaseCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DatabaseCombo.FormattingEnabled = true;
            this.DatabaseCombo.ItemHeight = 14;
            this.DatabaseCombo.Location = new System.Drawing.Point(199, 29);
            this.DatabaseCombo.Name = "ComboBoxEx1";
            this.DatabaseCombo.Size = new System.Drawing.Size(347, 20);
            this.DatabaseCombo.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.DatabaseCombo.TabIndex = 2;
            // 
            // torlevikLabelX3
            // 
            // 
            // 
            // 
            this.torlevikLabelX3.BackgroundStyle.Class = "";
            this.torlevikLabelX3.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.torlevikLabelX3.Location = new System.Drawing.Point(69, 55);
            this.torlevikLabelX3.Name = "torlevikLabelX3";
            this.torlevikLabelX3.Size = new System.Drawing.Size(115, 23);
            this.torlevikLabelX3.TabIndex = 3;
            this.torlevikLabelX3.Text = "Tunnel file:";
            this.torlevikLabelX3.Text0 = "";
            this.torlevikLabelX3.TextAlignment = System.Drawing.StringAlignment.Far;
            this.torlevikLabelX3.TextE = "Tunnel file:";
            this.torlevikLabelX3.TextN = "Tunnel file:";
            // 
            // IpAddressInput1
            // 
            this.IpAddressInput1.AutoOverwrite = true;
            // 
            // 
            // 
            this.IpAddressInput1.BackgroundStyle.Class = "DateTimeInputBackground";
            this.IpAddressInput1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.IpAddressInput1.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.IpAddressInput1.ButtonFreeText.Visible = true;
            this.IpAddressInput1.Location = new System.Drawing.Point(199, 86);
            this.IpAddressInput1.Name = "IpAddressInput1";
            this.IpAddressInput1.Size = new System.Drawing.Size(149, 20);
            this.IpAddressInput1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.IpAddressInput1.TabIndex = 6;
            // 
            // PortBox
            // 
            // 
            // 
            // 
            this.PortBox.BackgroundStyle.Class = "DateTimeInputBackground";
            this.PortBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.PortBox.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
            this.PortBox.Increment = 0;
            this.PortBox.Location = new System.Drawing.Point(354, 87);
            this.PortBox.MinValue = 1;
            this.PortBox.Name = "IntegerInput1";
            this.PortBox.Size = new System.Drawing.Size(38, 20);
            this.PortBox.TabIndex = 7;
            this.PortBox.Value = 9101;
            // 
            // ServerConfigForm
            // 
            this.AcceptButton = this.OkBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(570, 193);
            this.Controls.Add(this.PortBox);
            this.Controls.Add(this.IpAddressInput1);
            this.Controls.Add(this.torlevikLabelX3);
            this.Controls.Add(this.DatabaseCombo);
            this.Controls.Add(this.FilePathBox);
            this.Controls.Add(this.torlevikLabelX2);
            this.Controls.Add(this.torlevikLabelX1);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkBtn);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AeroSysCrypt";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.AeroSysCrypt_Load);
            ((System.ComponentModel.ISupportInitialize)(this.IpAddressInput1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PortBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Données initiales
        /// </summary>
        private void AeroSysCrypt_Load(object sender, EventArgs e) {
            // Remplir les tunnels
            StringBuilder sb = new StringBuilder();
            // The WHERE clause opens here, so every condition appended later can start with "and".
            sb.Append("select distinct(TUnom) from Tuiles where not TUnom like '%Airspace%' ");
            DataSet ds = new DataSet();
            Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Net.NetTunnels.xml");
            using (s) {
                ds.ReadXml(s);
            }
            foreach (DataRow myData in ds.Tables[0].Rows) {
                string nomReseau = myData["Network Drive"].ToString();
                // Drives under \\tnt2\ are cut down by Api.StrExtract. Drives under \\tntld2\ keep
                // their full path. Any other drive becomes null and adds no filter.
                if (nomReseau.StartsWith(@"\\tnt2\")) {
                    nomReseau = Api.StrExtract(nomReseau, @"\", @"\");
                } else if (!nomReseau.StartsWith(@"\\tntld2\")) {
                    nomReseau = null;
                }
                if (!String.IsNullOrEmpty(nomReseau)) {
                    // Quotes are doubled so the name stays one SQL literal. Example: the name ABC
                    // adds "and TUnom not like 'ABCext'", which hides the tunnel named ABCext.
                    sb.AppendFormat("and TUnom not like '{0}ext' ", nomReseau.Replace("'", "''"));
                }
            }
            // Closes the filter and sorts, so the combo lists names alphabetically.
            sb.Append("and TUnom not like '%poss_long%' order by TUnom");
            DataSet myData2 = Api.Zselect(GlobalSettings.ServerAddress, sb.ToString());
            if (myData2 == null) {
                this.OkBtn.Enabled = false;
                return;
            }
            Api.TrimEndDataTable(myData2.Tables[0]);
            // Setting ValueMember to TUnom makes SelectedValue the plain name string that
            // btnOk_Click writes into the file.
            this.DatabaseCombo.DisplayMember = "TUnom";
            this.DatabaseCombo.ValueMember = "TUnom";
            this.DatabaseCombo.DataSource = myData2.Tables[0];
        }

        /// <summary>
        /// Envoyer la requête
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e) {
            // Contrôler les champs
            if (this.DatabaseCombo.SelectedValue == null) {
                _Divers.FocusError(this.DatabaseCombo);
                return;
            }
            // The file must already exist and have an AER extension in any letter case. It is then
            // overwritten below.
            if (this.FilePathBox.Text == "" || !File.Exists(this.FilePathBox.Text) || Api.JustExt(this.FilePathBox.Text).ToUpper() != "AER") {
                _Divers.FocusError(this.FilePathBox);
                return;
            }
            // The check is a case-insensitive substring test on the whole path. For example,
            // C:\old_torlevik\a.aer is also refused.
            if (this.FilePathBox.Text.ToUpper().Contains("TORLEVIK")) {
                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, "You can't declare a file in Torlevik folder.", "Torlevik mappasta alatti fájlok nem deklarálhatóak.", "Les fichiers du dossier Torlevik ne peuvent se déclarer."));
                _Divers.FocusError(this.FilePathBox);
                return;
            }
            IPAddress ipServer = null;
            // Only text that IPAddress.TryParse accepts passes, and that same text is written
            // unchanged.
            if (!IPAddress.TryParse(this.IpAddressInput1.Text, out ipServer)) {
                _Divers.FocusError(this.IpAddressInput1);
                return;
            }
            // Créer le fichier
            StringBuilder sb = new StringBuilder();
            // The line order is the file format: marker, Globals.DatabaseName, Globals.RepData,
            // IP, port, tunnel name, and a value from Api.Xsha1 built from the marker and the user
            // name.
            sb.AppendLine("(TORLEVIKAERSYSCRYPTTUNNEL_V1)");
            sb.AppendLine(Globals.DatabaseName);
            sb.AppendLine(Globals.RepData);
            sb.AppendLine(this.IpAddressInput1.Text);
            sb.AppendLine(this.PortBox.Value.ToString());
            sb.AppendLine(this.DatabaseCombo.SelectedValue.ToString());
            sb.AppendLine(Api.Xsha1("(TORLEVIKAERSYSCRYPTTUNNEL_V1)" + Globals.TorlevikNomUtil + "AEROSYSV)"));
            // Api.ForceExt sets the .AER extension on the path before saving.
            Api.StrToFile(sb.ToString(), Api.ForceExt(this.FilePathBox.Text, ".AER"));
            // Bye bye !
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

    }
}
