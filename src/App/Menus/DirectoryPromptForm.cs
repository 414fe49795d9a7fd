/*
 * Shows a modal prompt for an uppercase code and an optional directory. It closes with OK only
 * when the code passes a prefix check. The constructor fills in the localized label texts and
 * images after the designer layout is built. On load, the directory row is collapsed through the
 * same handler the toggle button uses, so the dialog opens compact.
 */
namespace App.Menus
{
    using TorlevikApi;
    using TorlevikUi;
    using TorlevikUi._BaseClasses;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class DirectoryPromptForm : BaseForm2007
    {
        private IContainer components;
        private PictureBox QuestionPictureBox;
        protected internal DevComponents.DotNetBar.ButtonX OkButton;
        protected internal new DevComponents.DotNetBar.ButtonX CancelButton;
        private DevComponents.DotNetBar.PanelEx CodeLabelPanel;
        private DevComponents.DotNetBar.ButtonX ToggleButton;
        private DevComponents.DotNetBar.PanelEx DirectoryLabelPanel;
        internal DevComponents.DotNetBar.Controls.TextBoxX CodeTextBox;
        internal BindableTextBoxDirectory DirectoryTextBox;

        public DirectoryPromptForm()
        {
            InitializeComponent();
            this.QuestionPictureBox.Image = _Divers.GetSystemImageQuestion();
            _Divers.ChangeForeColor(this.CodeLabelPanel);
            this.CodeLabelPanel.Text = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(86637), StringTable.Lookup(86637), StringTable.Lookup(86672));
            this.DirectoryLabelPanel.Text = _Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(86721), StringTable.Lookup(86790), StringTable.Lookup(86845));
            this.ToggleButton.Image = _Divers.ImageFromResource(StringTable.Lookup(86932));
        }

        private void OnFormLoad(object sender, EventArgs e)
        {
            // The designer leaves the directory row visible, so this call hides it and shrinks the
            // form by 75 (0x4b) pixels. The null arguments are harmless because the handler never
            // reads them.
            this.OnToggleClick(null, null);
        }

        private void OnFormShown(object sender, EventArgs e)
        {
            this.CodeTextBox.Focus();
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            this.CodeTextBox.Text = this.CodeTextBox.Text.Trim();
            this.DirectoryTextBox.Text = this.DirectoryTextBox.Text.Trim();
            // An empty directory stays empty instead of being passed to AddBS.
            if (this.DirectoryTextBox.Text != "")
            {
                this.DirectoryTextBox.Text = TorlevikApi.Api.AddBS(this.DirectoryTextBox.Text);
            }
            // On a failed prefix check DialogResult stays unset, so the modal form stays open and
            // focus goes back to the code box. Cancel needs no handler, because its DialogResult
            // is set in the designer.
            if (!this.CodeTextBox.Text.StartsWith(StringTable.Lookup(86235)))
            {
                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(86248), StringTable.Lookup(86331), StringTable.Lookup(86414)).Replace(StringTable.Lookup(18102), ""));
                bool focused = this.CodeTextBox.Focus();
            }
            else
            {
                base.DialogResult = DialogResult.OK;
            }
        }

        private void OnToggleClick(object sender, EventArgs e)
        {
            this.DirectoryLabelPanel.Visible = !this.DirectoryLabelPanel.Visible;
            this.DirectoryTextBox.Visible = !this.DirectoryTextBox.Visible;
            // The label and text box are flipped separately but start in the same state, so they
            // stay in step. For example, the buttons start at Top 171 (0xab), move to 96 after the
            // first collapse, and return to 171 on expand.
            if (!this.DirectoryTextBox.Visible)
            {
                // Clearing here means a collapsed directory reaches OnOkClick as an empty string.
                this.DirectoryTextBox.Text = "";
                this.OkButton.Top -= 0x4b;
                this.CancelButton.Top -= 0x4b;
                this.ToggleButton.Top -= 0x4b;
                this.Height -= 0x4b;
            }
            else
            {
                this.OkButton.Top += 0x4b;
                this.CancelButton.Top += 0x4b;
                this.ToggleButton.Top += 0x4b;
                this.Height += 0x4b;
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
        /// OkButton has no DialogResult of its own, so Enter, through AcceptButton, always runs the
        /// validation in OnOkClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.CodeLabelPanel = new DevComponents.DotNetBar.PanelEx();
            this.QuestionPictureBox = new PictureBox();
            this.CancelButton = new DevComponents.DotNetBar.ButtonX();
            this.OkButton = new DevComponents.DotNetBar.ButtonX();
            this.CodeTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.ToggleButton = new DevComponents.DotNetBar.ButtonX();
            this.DirectoryTextBox = new BindableTextBoxDirectory();
            this.DirectoryLabelPanel = new DevComponents.DotNetBar.PanelEx();
            ((ISupportInitialize) this.QuestionPictureBox).BeginInit();
            base.SuspendLayout();
            this.CodeLabelPanel.AntiAlias = false;
            this.CodeLabelPanel.CanvasColor = SystemColors.Control;
            this.CodeLabelPanel.Location = new Point(0x35, 0x11);
            this.CodeLabelPanel.Name = StringTable.Lookup(84287);
            this.CodeLabelPanel.Size = new Size(0xe1, 0x17);
            this.CodeLabelPanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.CodeLabelPanel.Style.BorderWidth = 0;
            this.CodeLabelPanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.CodeLabelPanel.Style.GradientAngle = 90;
            this.CodeLabelPanel.Style.LineAlignment = StringAlignment.Near;
            this.CodeLabelPanel.Style.WordWrap = true;
            this.CodeLabelPanel.TabIndex = 0;
            this.QuestionPictureBox.BackColor = Color.Transparent;
            this.QuestionPictureBox.Location = new Point(10, 10);
            this.QuestionPictureBox.Name = StringTable.Lookup(84308);
            this.QuestionPictureBox.Size = new Size(0x20, 0x20);
            this.QuestionPictureBox.TabIndex = 7;
            this.QuestionPictureBox.TabStop = false;
            this.CancelButton.AccessibleRole = AccessibleRole.PushButton;
            this.CancelButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.CancelButton.DialogResult = DialogResult.Cancel;
            this.CancelButton.Location = new Point(0x94, 0xab);
            this.CancelButton.Name = StringTable.Lookup(84331);
            this.CancelButton.Size = new Size(0x4d, 0x18);
            this.CancelButton.TabIndex = 5;
            this.CancelButton.Text = StringTable.Lookup(84346);
            this.OkButton.AccessibleRole = AccessibleRole.PushButton;
            this.OkButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.OkButton.Location = new Point(0x41, 0xab);
            this.OkButton.Name = StringTable.Lookup(84361);
            this.OkButton.Size = new Size(0x4d, 0x18);
            this.OkButton.TabIndex = 4;
            this.OkButton.Text = StringTable.Lookup(84376);
            this.OkButton.Click += new EventHandler(this.OnOkClick);
            this.CodeTextBox.Border.Class = StringTable.Lookup(84381);
            this.CodeTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.CodeTextBox.CharacterCasing = CharacterCasing.Upper;
            this.CodeTextBox.Location = new Point(0x41, 0x34);
            this.CodeTextBox.Name = StringTable.Lookup(86515);
            this.CodeTextBox.Size = new Size(0xc4, 20);
            this.CodeTextBox.TabIndex = 1;
            this.CodeTextBox.Text = StringTable.Lookup(86534);
            this.ToggleButton.AccessibleRole = AccessibleRole.PushButton;
            this.ToggleButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.ToggleButton.Location = new Point(0xf4, 0xa7);
            this.ToggleButton.Name = StringTable.Lookup(86549);
            this.ToggleButton.Size = new Size(0x20, 0x20);
            this.ToggleButton.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.ToggleButton.TabIndex = 6;
            this.ToggleButton.Click += new EventHandler(this.OnToggleClick);
            this.DirectoryTextBox.Border.Class = StringTable.Lookup(84381);
            this.DirectoryTextBox.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.DirectoryTextBox.ButtonCustom.Shortcut = (DevComponents.DotNetBar.eShortcut) (Keys.Control | Keys.Enter);
            this.DirectoryTextBox.ButtonCustom.Visible = true;
            this.DirectoryTextBox.Location = new Point(0x41, 0x7e);
            this.DirectoryTextBox.Name = StringTable.Lookup(86568);
            this.DirectoryTextBox.Size = new Size(0xc4, 20);
            this.DirectoryTextBox.TabIndex = 3;
            this.DirectoryLabelPanel.AntiAlias = false;
            this.DirectoryLabelPanel.CanvasColor = SystemColors.Control;
            this.DirectoryLabelPanel.Location = new Point(0x35, 0x5f);
            this.DirectoryLabelPanel.Name = StringTable.Lookup(86589);
            this.DirectoryLabelPanel.Size = new Size(0xe1, 0x17);
            this.DirectoryLabelPanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.DirectoryLabelPanel.Style.BorderWidth = 0;
            this.DirectoryLabelPanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.DirectoryLabelPanel.Style.GradientAngle = 90;
            this.DirectoryLabelPanel.Style.LineAlignment = StringAlignment.Near;
            this.DirectoryLabelPanel.Style.WordWrap = true;
            this.DirectoryLabelPanel.TabIndex = 2;
            base.AcceptButton = this.OkButton;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.CancelButton;
            base.ClientSize = new Size(0x120, 0xd3);
            base.Controls.Add(this.DirectoryLabelPanel);
            base.Controls.Add(this.DirectoryTextBox);
            base.Controls.Add(this.ToggleButton);
            base.Controls.Add(this.CodeTextBox);
            base.Controls.Add(this.CodeLabelPanel);
            base.Controls.Add(this.QuestionPictureBox);
            base.Controls.Add(this.CancelButton);
            base.Controls.Add(this.OkButton);
            this.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = StringTable.Lookup(86610);
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.Load += new EventHandler(this.OnFormLoad);
            base.Shown += new EventHandler(this.OnFormShown);
            ((ISupportInitialize) this.QuestionPictureBox).EndInit();
            base.ResumeLayout(false);
        }
    }
}
