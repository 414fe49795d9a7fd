/*
 * Draws borderless, topmost alert balloons that stack along the bottom-right of the
 * GlobalSettings.ItemHost bounds, fade in, and can be dragged by a strip at the top. Derived
 * alerts run this constructor first, then their own InitializeComponent, so their opacity replaces
 * the starting value set here. SentinelValues.UnsetMarker counts open alerts and picks each one's
 * slot: Load increments it and FormClosed decrements it, unless it holds -999. Two 50 ms timers
 * drive fading and hover, while AutoCloseTimer is created here but only started by derived
 * classes.
 */
namespace Torlevik.Notify
{
    using App.Menus;
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    internal class NotifyAlertBase : Balloon
    {
        private const int WM_NCLBUTTONDOWN = 0xa1;
        private const int HTCAPTION = 2;
        protected ReflectionImage IconImage;
        private IContainer components;
        /// <summary>
        /// Null when animations are off or FlagDefaultOn is set, so every use checks for null.
        /// </summary>
        internal Timer FadeInTimer;
        internal Timer HoverTimer;
        protected Timer AutoCloseTimer;
        private Panel dragPanel;

        public NotifyAlertBase()
        {
            // With FlagDefaultOn, no fade or hover timers or theme are set up, and opacity is left
            // as the designer and derived classes set it.
            if (GlobalSettings.FlagDefaultOn)
            {
                this.InitializeComponent();
            }
            else
            {
                if (GlobalSettings.AnimationsEnabled)
                {
                    // Starting value for the fade; a derived InitializeComponent may raise it
                    // before the form is shown.
                    base.Opacity = 0.1;
                }
                else
                {
                    base.Opacity = 1.0;
                }
                this.InitializeComponent();
                if (!GlobalSettings.AnimationsEnabled)
                {
                    this.IconImage.ReflectionEnabled = false;
                }
                this.InitializeTimersAndTheme();
            }
        }

        private void NotifyAlertBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops and unhooks the timers so no tick runs on a closing form.
            if (!GlobalSettings.FlagDefaultOn)
            {
                if (this.FadeInTimer != null)
                {
                    this.FadeInTimer.Enabled = false;
                    this.FadeInTimer.Tick -= new EventHandler(this.FadeInTimer_Tick);
                }
                if (this.HoverTimer != null)
                {
                    this.HoverTimer.Enabled = false;
                    this.HoverTimer.Tick -= new EventHandler(this.HoverTimer_Tick);
                }
            }
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            // While the cursor is over the alert, it stays fully opaque and the auto-close timer
            // is stopped; it is never restarted, so one hover keeps the alert open.
            if (base.ClientRectangle.Contains(base.PointToClient(Cursor.Position)))
            {
                if (this.FadeInTimer != null)
                {
                    this.FadeInTimer.Enabled = false;
                }
                base.Opacity = 1.0;
                this.AutoCloseTimer.Enabled = false;
            }
            else
            {
                // After the fade ends, leaving the alert drops it back to 0.65. Without animations
                // FadeInTimer is null, so it stays at 1.0.
                if ((this.FadeInTimer != null) && !this.FadeInTimer.Enabled)
                {
                    base.Opacity = 0.65;
                }
            }
        }

        private void FadeInTimer_Tick(object sender, EventArgs e)
        {
            // Adds 0.01 every 50 ms: starting at 0.5, it takes 15 ticks, about 0.75 s, to reach
            // 0.65.
            if (base.Opacity >= 0.65)
            {
                this.FadeInTimer.Enabled = false;
            }
            else
            {
                base.Opacity += 0.01;
            }
        }

        private void InitializeTimersAndTheme()
        {
            if (GlobalSettings.AnimationsEnabled)
            {
                this.FadeInTimer = new Timer();
                this.FadeInTimer.Interval = 50;
                this.FadeInTimer.Tick += new EventHandler(this.FadeInTimer_Tick);
                this.FadeInTimer.Enabled = true;
            }
            this.HoverTimer = new Timer();
            this.HoverTimer.Interval = 50;
            this.HoverTimer.Tick += new EventHandler(this.HoverTimer_Tick);
            this.HoverTimer.Enabled = true;
            // For one data source, swaps in the Metro icon and takes the background and border
            // colors from the current Metro color table.
            if (GlobalSettings.DataSourceName == StringTable.Get(0x506b))
            {
                this.IconImage.Image = ImageResources.metro_notify64;
                DevComponents.DotNetBar.Metro.ColorTables.MetroColorTable colorTable = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
                this.BackColor = colorTable.CanvasColor;
                base.BackColor2 = colorTable.CanvasColor;
                base.BorderColor = colorTable.BaseColor;
            }
        }

        [DllImport("user32.dll", EntryPoint="ReleaseCapture")]
        private static extern bool ReleaseCapture();
        [DllImport("user32.dll", EntryPoint="SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        private void NotifyAlertBase_Load(object sender, EventArgs e)
        {
            // -999 turns off stacking and counting.
            if (SentinelValues.UnsetMarker != -999)
            {
                // Shrinking by 20 and shifting by 10 leaves margins of 30 px at left and top and
                // 10 px at right and bottom.
                Rectangle rectangle = new Rectangle(GlobalSettings.ItemHost.Location, GlobalSettings.ItemHost.Size);
                rectangle.Inflate(-20, -20);
                rectangle.Offset(10, 10);
                // Slot n sits (Width+5)*(n+1) px left of the right edge, so the first alert lies
                // one width plus 5 px in, and the second lies two widths plus 10 px in.
                base.Location = new Point((rectangle.Right - ((base.Width + 5) * (SentinelValues.UnsetMarker + 1))), (rectangle.Bottom - base.Height) - 5);
                // Once a slot would start over 40 px left of the area, alerts cascade instead.
                // ZeroValue records the count at the first overflow, and each later alert moves 30
                // px left and 15 px up: with ZeroValue 3 and a count of 4, the step is 2, giving
                // 60 px left and 30 px up from the bottom-right corner.
                if ((base.Location.X - rectangle.Left) < -40)
                {
                    if (SentinelValues.ZeroValue == 0)
                    {
                        SentinelValues.ZeroValue = SentinelValues.UnsetMarker;
                    }
                    base.Location = new Point(((rectangle.Right - base.Width) - 5) - (30 * ((1 + SentinelValues.UnsetMarker) - SentinelValues.ZeroValue)), rectangle.Bottom - base.Height - 5 - (15 * ((1 + SentinelValues.UnsetMarker) - SentinelValues.ZeroValue)));
                }
                SentinelValues.UnsetMarker++;
            }
            if (!GlobalSettings.AnimationsEnabled)
            {
                base.Opacity = 1.0;
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NotifyAlertBase));
            this.IconImage = new ReflectionImage();
            this.dragPanel = new Panel();
            this.AutoCloseTimer = new Timer(this.components);
            base.SuspendLayout();
            this.IconImage.BackColor = Color.Transparent;
            this.IconImage.BackgroundStyle.Class = "";
            this.IconImage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.IconImage.Image = (Image) resources.GetObject(StringTable.Get(0x2e780));
            this.IconImage.Location = new Point(8, 8);
            this.IconImage.Name = StringTable.Get(0x2e7ad);
            this.IconImage.Size = new Size(0x40, 0x64);
            this.IconImage.TabIndex = 0;
            this.dragPanel.BackColor = Color.Transparent;
            this.dragPanel.Location = new Point(3, 2);
            this.dragPanel.Name = StringTable.Get(0x2e7ce);
            this.dragPanel.Size = new Size(0xff, 0x1b);
            this.dragPanel.TabIndex = 1;
            this.dragPanel.MouseDown += new MouseEventHandler(this.DragPanel_MouseDown);
            this.AutoCloseTimer.Tick += new EventHandler(this.AutoCloseTimer_Tick);
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = Color.FromArgb(0xff, 0xff, 0xff);
            base.BackColor2 = Color.FromArgb(0xc9, 0xd9, 0xef);
            base.BorderColor = Color.FromArgb(0x65, 0x93, 0xcf);
            base.CaptionFont = new Font(StringTable.Get(0x2e7db), 8f, FontStyle.Bold);
            base.ClientSize = new Size(0x118, 0x88);
            base.Controls.Add(this.dragPanel);
            base.Controls.Add(this.IconImage);
            this.ForeColor = Color.FromArgb(0x4c, 0x4c, 0x4c);
            base.Location = new Point(0, 0);
            base.Name = StringTable.Get(0x2e7e8);
            base.Style = DevComponents.DotNetBar.eBallonStyle.Office2007Alert;
            base.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.NotifyAlertBase_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.NotifyAlertBase_FormClosed);
            base.Load += new EventHandler(this.NotifyAlertBase_Load);
            base.ResumeLayout(false);
        }

        private void NotifyAlertBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Frees the slot so the next alert reuses it.
            if (SentinelValues.UnsetMarker != -999)
            {
                SentinelValues.UnsetMarker--;
            }
        }

        private void DragPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                // Releases the mouse capture and reports a left press on the caption, so Windows
                // moves the window as if its title bar were dragged.
                SendMessage(base.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
        }

        private void AutoCloseTimer_Tick(object sender, EventArgs e)
        {
            base.Close();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x80;
                return createParams;
            }
        }
    }
}
