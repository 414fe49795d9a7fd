/*
 * A modal dialog that asks for a code, a value prefilled from the constructor argument plus a
 * language-dependent suffix, and a confirmation of the code. While the user types the code, the
 * confirmation box copies it, until the confirmation box first gets focus. OK closes the dialog
 * only when all three cleaned fields are non-empty.
 */
namespace App.Menus
{
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;
    using TorlevikUi;
    using TorlevikUi._BaseClasses;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class EntryDialog : BaseForm2007
    {
        /// <summary>
        /// Set when the confirmation box first gets focus and never cleared, so later code edits
        /// stop overwriting the confirmation.
        /// </summary>
        private bool confirmEdited;
        private IContainer components;
        private PictureBox iconBox;
        protected internal ButtonX okButton;
        protected internal ButtonX cancelButton;
        private PanelEx messagePanel;
        internal TextBoxX codeBox;
        private TorlevikLabelX codeLabel;
        private TorlevikLabelX valueLabel;
        internal TextBoxX valueBox;
        private TorlevikLabelX confirmLabel;
        internal TextBoxX confirmBox;

        public EntryDialog(string valueText)
        {
            this.InitializeComponent();
            this.iconBox.Image = _Divers.GetSystemImageQuestion();
            _Divers.ChangeForeColor(this.messagePanel);
            // Globals.Langue chooses one of the three looked-up strings, as in the label and value
            // lines below.
            this.messagePanel.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84677), StringTable.Lookup(84704), StringTable.Lookup(84735));
            this.codeLabel.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84770), StringTable.Lookup(84833), StringTable.Lookup(84898)).Replace(StringTable.Lookup(84967), "") + StringTable.Lookup(84972);
            this.confirmLabel.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(84977), StringTable.Lookup(84977), StringTable.Lookup(85012)).Replace(StringTable.Lookup(85047), StringTable.Lookup(85054)).Replace(StringTable.Lookup(85061), StringTable.Lookup(18105));
            this.valueBox.Text = valueText + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(85064), StringTable.Lookup(85079), StringTable.Lookup(85096));
        }

        private void EntryDialog_Load(object sender, EventArgs e)
        {
        }

        private void EntryDialog_Shown(object sender, EventArgs e)
        {
            this.codeBox.Focus();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Writing back to codeBox raises codeBox_TextChanged. If the confirmation box has
            // never had focus, the cleaned code is copied into confirmBox before the next line
            // cleans it.
            this.codeBox.Text = this.codeBox.Text.Trim().Replace(StringTable.Lookup(84284), "").Replace(StringTable.Lookup(18317), "").Replace(StringTable.Lookup(19835), "");
            this.valueBox.Text = this.valueBox.Text.Trim();
            this.confirmBox.Text = this.confirmBox.Text.Trim().Replace(StringTable.Lookup(84284), "").Replace(StringTable.Lookup(18317), "").Replace(StringTable.Lookup(19835), "");
            // The checks run in field order, and focus goes to the first empty field. okButton has
            // no DialogResult of its own, so the dialog stays open unless the last branch runs.
            if (this.codeBox.Text == "")
            {
                this.codeBox.Focus();
            }
            else if (this.valueBox.Text == "")
            {
                this.valueBox.Focus();
            }
            else if (this.confirmBox.Text == "")
            {
                this.confirmBox.Focus();
            }
            else
            {
                base.DialogResult = DialogResult.OK;
            }
        }

        private void confirmBox_Enter(object sender, EventArgs e)
        {
            // Focus from a click, from Tab, or from the Focus call in okButton_Click all set this
            // flag.
            this.confirmEdited = true;
        }

        private void codeBox_TextChanged(object sender, EventArgs e)
        {
            if (!this.confirmEdited)
            {
                // For example, typing "AB" in codeBox leaves "AB" in confirmBox while the flag is
                // still false.
                this.confirmBox.Text = this.codeBox.Text;
            }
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
        /// codeBox accepts at most 10 characters and confirmBox up to 200. Both force upper case,
        /// so the mirrored text matches.
        /// </summary>
        private void InitializeComponent()
        {
            this.messagePanel = new PanelEx();
            this.iconBox = new PictureBox();
            this.cancelButton = new ButtonX();
            this.okButton = new ButtonX();
            this.codeBox = new TextBoxX();
            this.codeLabel = new TorlevikLabelX();
            this.valueLabel = new TorlevikLabelX();
            this.valueBox = new TextBoxX();
            this.confirmLabel = new TorlevikLabelX();
            this.confirmBox = new TextBoxX();
            ((ISupportInitialize) this.iconBox).BeginInit();
            base.SuspendLayout();
            this.messagePanel.AntiAlias = false;
            this.messagePanel.CanvasColor = SystemColors.Control;
            this.messagePanel.Location = new Point(0x35, 0x11);
            this.messagePanel.Name = StringTable.Lookup(84287);
            this.messagePanel.Size = new Size(0xe1, 0x17);
            this.messagePanel.Style.Border = eBorderType.SingleLine;
            this.messagePanel.Style.BorderWidth = 0;
            this.messagePanel.Style.ForeColor.ColorSchemePart = eColorSchemePart.BarItemText;
            this.messagePanel.Style.GradientAngle = 90;
            this.messagePanel.Style.LineAlignment = StringAlignment.Near;
            this.messagePanel.Style.WordWrap = true;
            this.messagePanel.TabIndex = 0;
            this.iconBox.BackColor = Color.Transparent;
            this.iconBox.Location = new Point(10, 10);
            this.iconBox.Name = StringTable.Lookup(84308);
            this.iconBox.Size = new Size(0x20, 0x20);
            this.iconBox.TabIndex = 7;
            this.iconBox.TabStop = false;
            this.cancelButton.AccessibleRole = AccessibleRole.PushButton;
            this.cancelButton.ColorTable = eButtonColor.OrangeWithBackground;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(0xf9, 0xba);
            this.cancelButton.Name = StringTable.Lookup(84331);
            this.cancelButton.Size = new Size(0x4d, 0x18);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = StringTable.Lookup(84346);
            this.okButton.AccessibleRole = AccessibleRole.PushButton;
            this.okButton.ColorTable = eButtonColor.OrangeWithBackground;
            this.okButton.Location = new Point(0xa6, 0xba);
            this.okButton.Name = StringTable.Lookup(84361);
            this.okButton.Size = new Size(0x4d, 0x18);
            this.okButton.TabIndex = 7;
            this.okButton.Text = StringTable.Lookup(84376);
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.codeBox.Border.Class = StringTable.Lookup(84381);
            this.codeBox.Border.CornerType = eCornerType.Square;
            this.codeBox.CharacterCasing = CharacterCasing.Upper;
            this.codeBox.Location = new Point(0xca, 0x49);
            this.codeBox.MaxLength = 10;
            this.codeBox.Name = StringTable.Lookup(84408);
            this.codeBox.Size = new Size(0x6d, 0x14);
            this.codeBox.TabIndex = 2;
            this.codeBox.TextChanged += new EventHandler(this.codeBox_TextChanged);
            this.codeLabel.BackgroundStyle.Class = "";
            this.codeLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.codeLabel.Location = new Point(-2, 70);
            this.codeLabel.Name = StringTable.Lookup(55);
            this.codeLabel.Size = new Size(0xc6, 0x17);
            this.codeLabel.TabIndex = 1;
            this.codeLabel.Text = StringTable.Lookup(84427);
            this.codeLabel.Text0 = "";
            this.codeLabel.TextAlignment = StringAlignment.Far;
            this.codeLabel.TextE = StringTable.Lookup(84496);
            this.codeLabel.TextN = StringTable.Lookup(84496);
            this.valueLabel.BackgroundStyle.Class = "";
            this.valueLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.valueLabel.Location = new Point(-2, 0x63);
            this.valueLabel.Name = StringTable.Lookup(216);
            this.valueLabel.Size = new Size(0xc6, 0x17);
            this.valueLabel.TabIndex = 3;
            this.valueLabel.Text = StringTable.Lookup(84519);
            this.valueLabel.Text0 = "";
            this.valueLabel.TextAlignment = StringAlignment.Far;
            this.valueLabel.TextE = StringTable.Lookup(84530);
            this.valueLabel.TextN = StringTable.Lookup(84543);
            this.valueBox.Border.Class = StringTable.Lookup(84381);
            this.valueBox.Border.CornerType = eCornerType.Square;
            this.valueBox.Location = new Point(0xca, 0x66);
            this.valueBox.MaxLength = 200;
            this.valueBox.Name = StringTable.Lookup(84556);
            this.valueBox.Size = new Size(0x11a, 20);
            this.valueBox.TabIndex = 4;
            this.confirmLabel.BackgroundStyle.Class = "";
            this.confirmLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.confirmLabel.Location = new Point(-2, 0x80);
            this.confirmLabel.Name = StringTable.Lookup(84577);
            this.confirmLabel.Size = new Size(0xc6, 0x17);
            this.confirmLabel.TabIndex = 5;
            this.confirmLabel.Text = StringTable.Lookup(84590);
            this.confirmLabel.Text0 = "";
            this.confirmLabel.TextAlignment = StringAlignment.Far;
            this.confirmLabel.TextE = StringTable.Lookup(84530);
            this.confirmLabel.TextN = StringTable.Lookup(84543);
            this.confirmBox.Border.Class = StringTable.Lookup(84381);
            this.confirmBox.Border.CornerType = eCornerType.Square;
            this.confirmBox.CharacterCasing = CharacterCasing.Upper;
            this.confirmBox.Location = new Point(0xca, 0x83);
            this.confirmBox.MaxLength = 200;
            this.confirmBox.Name = StringTable.Lookup(84625);
            this.confirmBox.Size = new Size(0x11a, 20);
            this.confirmBox.TabIndex = 6;
            this.confirmBox.Enter += new EventHandler(this.confirmBox_Enter);
            base.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelButton;
            base.ClientSize = new Size(0x1f0, 0xde);
            base.Controls.Add(this.confirmBox);
            base.Controls.Add(this.confirmLabel);
            base.Controls.Add(this.valueBox);
            base.Controls.Add(this.valueLabel);
            base.Controls.Add(this.codeLabel);
            base.Controls.Add(this.codeBox);
            base.Controls.Add(this.messagePanel);
            base.Controls.Add(this.iconBox);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.okButton);
            this.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = StringTable.Lookup(84648);
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.Load += new EventHandler(this.EntryDialog_Load);
            base.Shown += new EventHandler(this.EntryDialog_Shown);
            ((ISupportInitialize) this.iconBox).EndInit();
            base.ResumeLayout(false);
        }
    }
}
