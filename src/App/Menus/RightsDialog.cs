/*
 * Builds a fixed-size modal dialog with a question icon, a caption chosen through
 * `Globals.Langue`, ten bindable check boxes, and OK and Cancel buttons that close it with the
 * matching `DialogResult`. The constructor stores a folder name and builds the controls. When the
 * form loads, several check boxes are enabled or disabled from the global footer setting and from
 * substrings of that folder name. Boxes 1, 8 and 9 keep their designer state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using TorlevikUi;
using TorlevikUi._BaseClasses;
using DevComponents.DotNetBar;
using System.Windows.Forms;


namespace App.Menus
{
    public class RightsDialog : BaseForm2007
    {
        /// <summary>
        /// Read only by the `Load` handler, which calls `Contains` on it, so it must be non-null by
        /// the time the form is shown.
        /// </summary>
        private string _nomDossier;
        private IContainer components;
        private PanelEx panelEx1;
        private PictureBox pictureBox1;
        protected internal ButtonX CancelBtn;
        protected internal ButtonX OkBtn;
        internal BindableCheckBox RightCheckBox1;
        internal BindableCheckBox RightCheckBox2;
        internal BindableCheckBox RightCheckBox3;
        internal BindableCheckBox RightCheckBox4;
        internal BindableCheckBox RightCheckBox5;
        internal BindableCheckBox RightCheckBox6;
        internal BindableCheckBox RightCheckBox7;
        internal BindableCheckBox RightCheckBox10;
        internal BindableCheckBox RightCheckBox9;
        internal BindableCheckBox RightCheckBox8;

        public RightsDialog(string nomDossier)
        {
            _nomDossier = nomDossier;

            // Must run before the next lines, because `pictureBox1` and `panelEx1` are created
            // here.
            InitializeComponent();

            pictureBox1.Image = _Divers.GetSystemImageQuestion();
            _Divers.ChangeForeColor(panelEx1);

            panelEx1.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(86080), StringTable.Lookup(86125), StringTable.Lookup(86182));
        }

        /// <summary>
        /// Wired to `Load` in `InitializeComponent`, so it runs after the constructor, just before
        /// the first display.
        /// </summary>
        private void RightsDialog_Load(object sender, EventArgs e)
        {
            // Enabled only when the footer exactly equals one of three looked-up strings.
            RightCheckBox2.Enabled = GlobalSettings.Footer == StringTable.Lookup(85113) || GlobalSettings.Footer == StringTable.Lookup(85124) || GlobalSettings.Footer == StringTable.Lookup(85131);

            // Boxes 3 and 10 use the same test: a footer match or a folder-name substring.
            RightCheckBox3.Enabled = GlobalSettings.Footer == StringTable.Lookup(85131) || _nomDossier.Contains(StringTable.Lookup(85142));
            // Boxes 4 to 7 each depend only on whether the folder name contains its own looked-up
            // string.
            RightCheckBox4.Enabled = _nomDossier.Contains(StringTable.Lookup(85151));
            RightCheckBox5.Enabled = _nomDossier.Contains(StringTable.Lookup(85158));
            RightCheckBox6.Enabled = _nomDossier.Contains(StringTable.Lookup(85165));
            RightCheckBox7.Enabled = _nomDossier.Contains(StringTable.Lookup(85174));
            RightCheckBox10.Enabled = GlobalSettings.Footer == StringTable.Lookup(85131) || _nomDossier.Contains(StringTable.Lookup(85142));
        }

        #region Code généré par le Concepteur Windows Form

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panelEx1 = new PanelEx();
            pictureBox1 = new PictureBox();
            CancelBtn = new ButtonX();
            OkBtn = new ButtonX();
            RightCheckBox1 = new BindableCheckBox();
            RightCheckBox2 = new BindableCheckBox();
            RightCheckBox3 = new BindableCheckBox();
            RightCheckBox4 = new BindableCheckBox();
            RightCheckBox5 = new BindableCheckBox();
            RightCheckBox6 = new BindableCheckBox();
            RightCheckBox7 = new BindableCheckBox();
            RightCheckBox10 = new BindableCheckBox();
            RightCheckBox9 = new BindableCheckBox();
            RightCheckBox8 = new BindableCheckBox();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // panelEx1
            // 
            panelEx1.AntiAlias = false;
            panelEx1.CanvasColor = SystemColors.Control;
            panelEx1.Location = new Point(53, 17);
            panelEx1.Name = StringTable.Lookup(84287);
            panelEx1.Size = new Size(307, 23);
            panelEx1.Style.Border = eBorderType.SingleLine;
            panelEx1.Style.BorderWidth = 0;
            panelEx1.Style.ForeColor.ColorSchemePart = eColorSchemePart.PanelText;
            panelEx1.Style.GradientAngle = 90;
            panelEx1.Style.LineAlignment = StringAlignment.Near;
            panelEx1.Style.WordWrap = true;
            panelEx1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = Color.Transparent;
            pictureBox1.Location = new Point(10, 10);
            pictureBox1.Name = StringTable.Lookup(84308);
            pictureBox1.Size = new Size(32, 32);
            pictureBox1.TabIndex = 11;
            pictureBox1.TabStop = false;
            // 
            // CancelBtn
            // 
            CancelBtn.AccessibleRole = AccessibleRole.PushButton;
            CancelBtn.ColorTable = eButtonColor.OrangeWithBackground;
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.Location = new Point(187, 375);
            CancelBtn.Name = StringTable.Lookup(84331);
            CancelBtn.Size = new Size(77, 24);
            CancelBtn.TabIndex = 12;
            CancelBtn.Text = StringTable.Lookup(84346);
            // 
            // OkBtn
            // 
            OkBtn.AccessibleRole = AccessibleRole.PushButton;
            OkBtn.ColorTable = eButtonColor.OrangeWithBackground;
            OkBtn.DialogResult = DialogResult.OK;
            OkBtn.Location = new Point(104, 375);
            OkBtn.Name = StringTable.Lookup(84361);
            OkBtn.Size = new Size(77, 24);
            OkBtn.TabIndex = 11;
            OkBtn.Text = StringTable.Lookup(84376);
            // 
            // RightCheckBox1
            // 
            RightCheckBox1.BackgroundStyle.Class = "";
            RightCheckBox1.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox1.Location = new Point(112, 57);
            RightCheckBox1.Name = StringTable.Lookup(85183);
            RightCheckBox1.Size = new Size(180, 23);
            RightCheckBox1.Source = StringTable.Lookup(85206);
            RightCheckBox1.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox1.TabIndex = 1;
            RightCheckBox1.Text = StringTable.Lookup(33583);
            RightCheckBox1.TextE = StringTable.Lookup(33549);
            RightCheckBox1.TextN = StringTable.Lookup(33568);
            // 
            // RightCheckBox2
            // 
            RightCheckBox2.BackgroundStyle.Class = "";
            RightCheckBox2.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox2.Location = new Point(112, 86);
            RightCheckBox2.Name = StringTable.Lookup(85217);
            RightCheckBox2.Size = new Size(180, 23);
            RightCheckBox2.Source = StringTable.Lookup(85206);
            RightCheckBox2.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox2.TabIndex = 2;
            RightCheckBox2.Text = StringTable.Lookup(33642);
            RightCheckBox2.TextE = StringTable.Lookup(33598);
            RightCheckBox2.TextN = StringTable.Lookup(33617);
            // 
            // RightCheckBox3
            // 
            RightCheckBox3.BackgroundStyle.Class = "";
            RightCheckBox3.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox3.Location = new Point(112, 115);
            RightCheckBox3.Name = StringTable.Lookup(85240);
            RightCheckBox3.Size = new Size(180, 23);
            RightCheckBox3.Source = StringTable.Lookup(85206);
            RightCheckBox3.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox3.TabIndex = 3;
            RightCheckBox3.Text = StringTable.Lookup(85263);
            RightCheckBox3.TextE = StringTable.Lookup(85296);
            RightCheckBox3.TextN = StringTable.Lookup(85329);
            // 
            // RightCheckBox4
            // 
            RightCheckBox4.BackgroundStyle.Class = "";
            RightCheckBox4.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox4.Location = new Point(112, 144);
            RightCheckBox4.Name = StringTable.Lookup(85368);
            RightCheckBox4.Size = new Size(180, 23);
            RightCheckBox4.Source = StringTable.Lookup(85206);
            RightCheckBox4.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox4.TabIndex = 4;
            RightCheckBox4.Text = StringTable.Lookup(85391);
            RightCheckBox4.TextE = StringTable.Lookup(85430);
            RightCheckBox4.TextN = StringTable.Lookup(85469);
            // 
            // RightCheckBox5
            // 
            RightCheckBox5.BackgroundStyle.Class = "";
            RightCheckBox5.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox5.Location = new Point(112, 173);
            RightCheckBox5.Name = StringTable.Lookup(85514);
            RightCheckBox5.Size = new Size(180, 23);
            RightCheckBox5.Source = StringTable.Lookup(85206);
            RightCheckBox5.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox5.TabIndex = 5;
            RightCheckBox5.Text = StringTable.Lookup(85537);
            RightCheckBox5.TextE = StringTable.Lookup(85560);
            RightCheckBox5.TextN = StringTable.Lookup(85585);
            // 
            // RightCheckBox6
            // 
            RightCheckBox6.BackgroundStyle.Class = "";
            RightCheckBox6.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox6.Location = new Point(112, 202);
            RightCheckBox6.Name = StringTable.Lookup(85610);
            RightCheckBox6.Size = new Size(180, 23);
            RightCheckBox6.Source = StringTable.Lookup(85206);
            RightCheckBox6.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox6.TabIndex = 6;
            RightCheckBox6.Text = StringTable.Lookup(85635);
            RightCheckBox6.TextE = StringTable.Lookup(85650);
            RightCheckBox6.TextN = StringTable.Lookup(85667);
            // 
            // RightCheckBox7
            // 
            RightCheckBox7.BackgroundStyle.Class = "";
            RightCheckBox7.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox7.Location = new Point(112, 231);
            RightCheckBox7.Name = StringTable.Lookup(85686);
            RightCheckBox7.Size = new Size(180, 23);
            RightCheckBox7.Source = StringTable.Lookup(85206);
            RightCheckBox7.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox7.TabIndex = 7;
            RightCheckBox7.Text = StringTable.Lookup(85711);
            RightCheckBox7.TextE = StringTable.Lookup(85746);
            RightCheckBox7.TextN = StringTable.Lookup(85773);
            // 
            // RightCheckBox10
            // 
            RightCheckBox10.BackgroundStyle.Class = "";
            RightCheckBox10.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox10.Location = new Point(112, 318);
            RightCheckBox10.Name = StringTable.Lookup(85806);
            RightCheckBox10.Size = new Size(180, 23);
            RightCheckBox10.Source = StringTable.Lookup(85206);
            RightCheckBox10.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox10.TabIndex = 10;
            RightCheckBox10.Text = StringTable.Lookup(85837);
            RightCheckBox10.TextE = StringTable.Lookup(85876);
            RightCheckBox10.TextN = StringTable.Lookup(85907);
            // 
            // RightCheckBox9
            // 
            RightCheckBox9.BackgroundStyle.Class = "";
            RightCheckBox9.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox9.Location = new Point(112, 289);
            RightCheckBox9.Name = StringTable.Lookup(85942);
            RightCheckBox9.Size = new Size(180, 23);
            RightCheckBox9.Source = StringTable.Lookup(85206);
            RightCheckBox9.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox9.TabIndex = 9;
            RightCheckBox9.Text = StringTable.Lookup(85969);
            RightCheckBox9.TextE = StringTable.Lookup(85969);
            RightCheckBox9.TextN = StringTable.Lookup(85969);
            // 
            // RightCheckBox8
            // 
            RightCheckBox8.BackgroundStyle.Class = "";
            RightCheckBox8.BackgroundStyle.CornerType = eCornerType.Square;
            RightCheckBox8.Location = new Point(112, 260);
            RightCheckBox8.Name = StringTable.Lookup(86014);
            RightCheckBox8.Size = new Size(180, 23);
            RightCheckBox8.Source = StringTable.Lookup(85206);
            RightCheckBox8.Style = eDotNetBarStyle.StyleManagerControlled;
            RightCheckBox8.TabIndex = 8;
            RightCheckBox8.Text = StringTable.Lookup(36972);
            RightCheckBox8.TextE = StringTable.Lookup(36932);
            RightCheckBox8.TextN = StringTable.Lookup(36951);
            // 
            // RightsDialog
            // 
            AcceptButton = OkBtn;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBtn;
            ClientSize = new Size(366, 415);
            Controls.Add(RightCheckBox10);
            Controls.Add(RightCheckBox9);
            Controls.Add(RightCheckBox8);
            Controls.Add(RightCheckBox7);
            Controls.Add(RightCheckBox6);
            Controls.Add(RightCheckBox5);
            Controls.Add(RightCheckBox4);
            Controls.Add(RightCheckBox3);
            Controls.Add(RightCheckBox2);
            Controls.Add(RightCheckBox1);
            Controls.Add(panelEx1);
            Controls.Add(pictureBox1);
            Controls.Add(CancelBtn);
            Controls.Add(OkBtn);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringTable.Lookup(86045);
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Load += new EventHandler(RightsDialog_Load);
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
