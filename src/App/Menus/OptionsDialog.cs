/*
 * Shows a fixed-size dialog with a question icon, a message and five option check boxes that start
 * checked. OK and Cancel close it with DialogResult.OK or Cancel and answer Enter and Escape. The
 * constructor builds the controls, then replaces the message and Cancel texts.
 */
namespace App.Menus 
{
    using System.Runtime.CompilerServices;
    using TorlevikUi;
    using TorlevikUi._BaseClasses;

    internal class OptionsDialog : BaseForm2007
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox questionPictureBox;
        protected internal DevComponents.DotNetBar.ButtonX OkButton;
        protected internal DevComponents.DotNetBar.ButtonX CancelActionButton;
        protected internal DevComponents.DotNetBar.PanelEx MessagePanel;
        internal DevComponents.DotNetBar.Controls.CheckBoxX SecondOptionCheckBox;
        internal DevComponents.DotNetBar.Controls.CheckBoxX ThirdOptionCheckBox;
        internal DevComponents.DotNetBar.Controls.CheckBoxX FourthOptionCheckBox;
        internal DevComponents.DotNetBar.Controls.CheckBoxX FirstOptionCheckBox;
        internal DevComponents.DotNetBar.Controls.CheckBoxX FifthOptionCheckBox;

        public OptionsDialog()
        {
            // Must run first, since it creates every control the following lines set.
            this.InitializeComponent();
            this.questionPictureBox.Image = _Divers.GetSystemImageQuestion();
            _Divers.ChangeForeColor(this.MessagePanel);
            // The message comes from Iif_langue, given the current Globals.Langue and three table
            // strings.
            this.MessagePanel.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(0x3258c), StringTable.Lookup(0x325d5), StringTable.Lookup(0x3262a));
            this.CancelActionButton.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout stays suspended while the controls are configured and resumes once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.MessagePanel = new DevComponents.DotNetBar.PanelEx();
            this.questionPictureBox = new System.Windows.Forms.PictureBox();
            this.CancelActionButton = new DevComponents.DotNetBar.ButtonX();
            this.OkButton = new DevComponents.DotNetBar.ButtonX();
            this.SecondOptionCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.ThirdOptionCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.FourthOptionCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.FirstOptionCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.FifthOptionCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            ((System.ComponentModel.ISupportInitialize) this.questionPictureBox).BeginInit();
            base.SuspendLayout();
            this.MessagePanel.AntiAlias = false;
            this.MessagePanel.CanvasColor = System.Drawing.SystemColors.Control;
            this.MessagePanel.Location = new System.Drawing.Point(0x35, 0x11);
            this.MessagePanel.Name = StringTable.Lookup(0x2e5d8);
            this.MessagePanel.Size = new System.Drawing.Size(0xef, 0x22);
            this.MessagePanel.Style.Border = DevComponents.DotNetBar.eBorderType.None;
            this.MessagePanel.Style.BorderWidth = 0;
            this.MessagePanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.MessagePanel.Style.GradientAngle = 90;
            this.MessagePanel.Style.LineAlignment = System.Drawing.StringAlignment.Near;
            this.MessagePanel.Style.WordWrap = true;
            this.MessagePanel.TabIndex = 0;
            this.questionPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.questionPictureBox.Location = new System.Drawing.Point(10, 10);
            this.questionPictureBox.Name = StringTable.Lookup(0x14954);
            this.questionPictureBox.Size = new System.Drawing.Size(0x20, 0x20);
            this.questionPictureBox.TabIndex = 7;
            this.questionPictureBox.TabStop = false;
            this.CancelActionButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.CancelActionButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            this.CancelActionButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.CancelActionButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelActionButton.Location = new System.Drawing.Point(150, 0xdd);
            this.CancelActionButton.Name = StringTable.Lookup(0x16064);
            this.CancelActionButton.Size = new System.Drawing.Size(0x4d, 0x18);
            this.CancelActionButton.TabIndex = 7;
            this.CancelActionButton.Text = StringTable.Lookup(0x1497a);
            this.OkButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.OkButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom;
            this.OkButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(0x43, 0xdd);
            this.OkButton.Name = StringTable.Lookup(0x1607d);
            this.OkButton.Size = new System.Drawing.Size(0x4d, 0x18);
            this.OkButton.TabIndex = 6;
            this.OkButton.Text = StringTable.Lookup(0x14998);
            this.SecondOptionCheckBox.BackgroundStyle.Class = "";
            this.SecondOptionCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.SecondOptionCheckBox.Checked = true;
            this.SecondOptionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.SecondOptionCheckBox.CheckValue = StringTable.Lookup(0x32438);
            this.SecondOptionCheckBox.Location = new System.Drawing.Point(0x6f, 0x54);
            this.SecondOptionCheckBox.Name = StringTable.Lookup(0x3243b);
            this.SecondOptionCheckBox.Size = new System.Drawing.Size(100, 0x17);
            this.SecondOptionCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.SecondOptionCheckBox.TabIndex = 2;
            this.SecondOptionCheckBox.Text = StringTable.Lookup(0x3245a);
            this.ThirdOptionCheckBox.BackgroundStyle.Class = "";
            this.ThirdOptionCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.ThirdOptionCheckBox.Checked = true;
            this.ThirdOptionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ThirdOptionCheckBox.CheckValue = StringTable.Lookup(0x32438);
            this.ThirdOptionCheckBox.Location = new System.Drawing.Point(0x6f, 0x71);
            this.ThirdOptionCheckBox.Name = StringTable.Lookup(0x32469);
            this.ThirdOptionCheckBox.Size = new System.Drawing.Size(100, 0x17);
            this.ThirdOptionCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.ThirdOptionCheckBox.TabIndex = 3;
            this.ThirdOptionCheckBox.Text = StringTable.Lookup(0x32490);
            this.FourthOptionCheckBox.BackgroundStyle.Class = "";
            this.FourthOptionCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.FourthOptionCheckBox.Checked = true;
            this.FourthOptionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FourthOptionCheckBox.CheckValue = StringTable.Lookup(0x32438);
            this.FourthOptionCheckBox.Location = new System.Drawing.Point(0x6f, 0x8e);
            this.FourthOptionCheckBox.Name = StringTable.Lookup(0x324a9);
            this.FourthOptionCheckBox.Size = new System.Drawing.Size(100, 0x17);
            this.FourthOptionCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.FourthOptionCheckBox.TabIndex = 4;
            this.FourthOptionCheckBox.Text = StringTable.Lookup(0x324d0);
            this.FirstOptionCheckBox.BackgroundStyle.Class = "";
            this.FirstOptionCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.FirstOptionCheckBox.Checked = true;
            this.FirstOptionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FirstOptionCheckBox.CheckValue = StringTable.Lookup(0x32438);
            this.FirstOptionCheckBox.Location = new System.Drawing.Point(0x6f, 0x39);
            this.FirstOptionCheckBox.Name = StringTable.Lookup(0x324e7);
            this.FirstOptionCheckBox.Size = new System.Drawing.Size(100, 0x17);
            this.FirstOptionCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.FirstOptionCheckBox.TabIndex = 1;
            this.FirstOptionCheckBox.Text = StringTable.Lookup(0x3250e);
            this.FifthOptionCheckBox.BackgroundStyle.Class = "";
            this.FifthOptionCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.FifthOptionCheckBox.Checked = true;
            this.FifthOptionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.FifthOptionCheckBox.CheckValue = StringTable.Lookup(0x32438);
            this.FifthOptionCheckBox.Location = new System.Drawing.Point(0x6f, 0xab);
            this.FifthOptionCheckBox.Name = StringTable.Lookup(0x32527);
            this.FifthOptionCheckBox.Size = new System.Drawing.Size(0xa2, 0x17);
            this.FifthOptionCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.FifthOptionCheckBox.TabIndex = 5;
            this.FifthOptionCheckBox.Text = StringTable.Lookup(0x3254c);
            base.AcceptButton = this.OkButton;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this.CancelActionButton;
            base.ClientSize = new System.Drawing.Size(0x12b, 0x109);
            base.Controls.Add(this.FifthOptionCheckBox);
            base.Controls.Add(this.FirstOptionCheckBox);
            base.Controls.Add(this.FourthOptionCheckBox);
            base.Controls.Add(this.ThirdOptionCheckBox);
            base.Controls.Add(this.SecondOptionCheckBox);
            base.Controls.Add(this.MessagePanel);
            base.Controls.Add(this.questionPictureBox);
            base.Controls.Add(this.CancelActionButton);
            base.Controls.Add(this.OkButton);
            this.DoubleBuffered = true;
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = StringTable.Lookup(0x32575);
            base.ShowIcon = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize) this.questionPictureBox).EndInit();
            base.ResumeLayout(false);
        }
    }
}
