/*
 * Shows a notification balloon with a title and a message, and no buttons, using the alert base
 * for placement and fading. A positive timeout in seconds starts the inherited auto-close timer.
 */
namespace Torlevik.Notify
{
    using App.Menus;
    using DevComponents.DotNetBar;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class NotifyAlertInfo : NotifyAlertBase
    {
        private IContainer components;
        private LabelX messageLabel;
        private LabelX titleLabel;

        public NotifyAlertInfo(string title, string message, int timeoutSeconds)
        {
            this.InitializeComponent();
            this.titleLabel.Text = title;
            this.messageLabel.Text = message;
            if (timeoutSeconds > 0)
            {
                // Seconds become milliseconds, so 10 gives 10000.
                this.AutoCloseTimer.Interval = timeoutSeconds * 0x3e8;
                this.AutoCloseTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Sets opacity to 0.65, the fade target, so with animations on the first fade tick ends
        /// the fade at once.
        /// </summary>
        private void InitializeComponent()
        {
            this.messageLabel = new LabelX();
            this.titleLabel = new LabelX();
            base.SuspendLayout();
            this.IconImage.BackgroundStyle.Class = "";
            this.messageLabel.BackColor = Color.Transparent;
            this.messageLabel.BackgroundStyle.Class = "";
            this.messageLabel.Location = new Point(0x57, 0x39);
            this.messageLabel.Name = StringTable.Get(0x2e807);
            this.messageLabel.Size = new Size(0xb8, 0x44);
            this.messageLabel.TabIndex = 5;
            this.messageLabel.Text = StringTable.Get(0x2e822);
            this.messageLabel.TextLineAlignment = StringAlignment.Near;
            this.messageLabel.WordWrap = true;
            this.titleLabel.BackColor = Color.Transparent;
            this.titleLabel.BackgroundStyle.Class = "";
            this.titleLabel.Location = new Point(0x57, 0x21);
            this.titleLabel.Name = StringTable.Get(0x2e8ec);
            this.titleLabel.Size = new Size(0xb8, 0x10);
            this.titleLabel.TabIndex = 4;
            this.titleLabel.Text = StringTable.Get(0x2e903);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x118, 0x88);
            base.Controls.Add(this.messageLabel);
            base.Controls.Add(this.titleLabel);
            base.Name = StringTable.Get(0x2e9aa);
            base.Opacity = 0.65;
            base.Controls.SetChildIndex(this.IconImage, 0);
            base.Controls.SetChildIndex(this.titleLabel, 0);
            base.Controls.SetChildIndex(this.messageLabel, 0);
            base.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
