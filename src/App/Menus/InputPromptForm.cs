/*
 * A small balloon prompt with a label, a text box and an OK button. The caller supplies the
 * starting text and reads InputTextBox afterwards. Load, paint and close events are passed to the
 * ScreenshotBalloon background handlers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Unikey;

using TorlevikApi;

namespace App.Menus {
    internal class InputPromptForm : ScreenshotBalloon {
        private DevComponents.DotNetBar.ButtonX okButton;
        private Label promptLabel;
        internal TextBox InputTextBox;

        public InputPromptForm(string text) {
            // Set before InitializeComponent, so the owner is in place before any Load handling
            // that uses the host.
            Owner = GlobalSettings.ItemHost;
            InitializeComponent();
            InputTextBox.Text = text;
            string language = GlobalSettings.PrimaryText;
            // If the language matches none of these branches, the label keeps the default text
            // assigned in InitializeComponent.
            if (language == StringTable.Lookup(18200)) {
                promptLabel.Text = StringTable.Lookup(598533);
            } else if (language == StringTable.Lookup(18203)) {
                promptLabel.Text = StringTable.Lookup(598558);
            } else if (language == StringTable.Lookup(302)) {
                promptLabel.Text = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(598477));
            }
        }

        internal void InitializeComponent() {
InputTextBox = new TextBox();
okButton = new DevComponents.DotNetBar.ButtonX();
promptLabel = new Label();
SuspendLayout();
InputTextBox.Location = new System.Drawing.Point(12, 67);
InputTextBox.Name = StringTable.Lookup(598441);
InputTextBox.Size = new System.Drawing.Size(235, 20);
InputTextBox.TabIndex = 1;
InputTextBox.KeyUp += new KeyEventHandler(InputTextBox_KeyUp);
okButton.AccessibleRole = AccessibleRole.PushButton;
okButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
okButton.Location = new System.Drawing.Point(109, 102);
okButton.Name = StringTable.Lookup(598458);
okButton.Size = new System.Drawing.Size(40, 23);
okButton.TabIndex = 2;
okButton.Text = StringTable.Lookup(84376);
promptLabel.Location = new System.Drawing.Point(13, 26);
promptLabel.Name = StringTable.Lookup(55);
promptLabel.Size = new System.Drawing.Size(215, 23);
promptLabel.TabIndex = 0;
promptLabel.Text = StringTable.Lookup(598477);
ClientSize = new System.Drawing.Size(259, 137);
Controls.Add(this.promptLabel);
Controls.Add(this.okButton);
Controls.Add(this.InputTextBox);
Location = new System.Drawing.Point(0, 0);
Name = StringTable.Lookup(598504);
FormClosed += new FormClosedEventHandler(InputPromptForm_FormClosed);
Load += new EventHandler(InputPromptForm_Load);
Paint += new PaintEventHandler(InputPromptForm_Paint);
ResumeLayout(false);
PerformLayout();
}

        void InputTextBox_KeyUp(object sender, KeyEventArgs e) {
// Enter accepts, setting OK before closing. Escape closes without setting a result.
if (e.KeyCode == Keys.Return) {
DialogResult = System.Windows.Forms.DialogResult.OK;
Close();
return;
}
if (e.KeyCode == Keys.Escape)
Close();
}

		private void InputPromptForm_FormClosed(object sender, FormClosedEventArgs e) {
RestoreBackground(sender, e);
}

		private void InputPromptForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
HandlePaint(sender, e);
}

		private void InputPromptForm_Load(object sender, EventArgs e) {
CaptureBackground(sender, e);
}

    }
}
