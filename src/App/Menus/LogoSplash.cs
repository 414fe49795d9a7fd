using System;
using System.Net.Sockets;
using TorlevikClientServer;
using TorlevikApi;
using System.Windows.Forms;
using System.Drawing;
using DevComponents.DotNetBar;
using TorlevikUi;
using TorlevikWM;
using TorlevikUi.Wait;
using TorlevikComponents.ColorPicker;
using TorlevikXML;
using TorlevikCrypt;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Web;
using TorlevikUi.Delegates;
using System.Threading;
using TorlevikComponents;
using LogicNP.FileView;
using System.Drawing.Text;

namespace App.Menus {
    internal class LogoSplash : System.Windows.Forms.Form {
        internal System.Windows.Forms.Timer fadeTimer;

        private System.Drawing.Bitmap bitmap = null;
        private Torlevik.LogoVersion logoVersion;
        private byte opacity = 255;
        private DateTime dtStartShowSplashScreen = DateTime.Now;
        public LogoSplash(bool startFadeOut, Point parentLocation, Size parentSize, bool centerInParent,
            Torlevik.LogoVersion logoVersion, Size windowSize) {
            this.logoVersion = logoVersion;
            this.FormBorderStyle = FormBorderStyle.None;

            if (!centerInParent) {
                this.Location = new Point((Screen.PrimaryScreen.Bounds.Width - windowSize.Width) / 2,
                    (Screen.PrimaryScreen.Bounds.Height - windowSize.Height) / 2);
            } else {
                this.Location = new Point(parentLocation.X + (parentSize.Width - windowSize.Width) / 2,
                    parentLocation.Y + (parentSize.Height - windowSize.Height) / 2);
            }
            this.ShowInTaskbar = false;
            this.TopMost = true;

            this.Cursor = Cursors.WaitCursor;

            if (startFadeOut) {
                fadeTimer = new System.Windows.Forms.Timer();
                fadeTimer.Interval = 50;
                fadeTimer.Tick += new System.EventHandler(this.OnTimeEvent);
            }
            this.FormClosed += new FormClosedEventHandler(LogoSplash_FormClosed);
            this.Click += new EventHandler(LogoSplash_Click);
        }
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (fadeTimer != null) {
                fadeTimer.Dispose();
            }
        }
        #region API
        internal void DrawYearText(Bitmap b) {
            this.bitmap = b;
            string ss = "© RentaLin - " + DateTime.Now.Year.ToString();
            Font font;
            if (logoVersion == Torlevik.LogoVersion.Year2013) {
                font = new Font("Segoe UI", 12, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            } else {
                font = new System.Drawing.Font("Microsoft Sans Serif", 10f, System.Drawing.FontStyle.Bold);
            }
            Graphics g = Graphics.FromImage(bitmap);
            SizeF sz = g.MeasureString(ss, font);

            int top, left;

            if (logoVersion == Torlevik.LogoVersion.Year2013) {
                ss = " 2012-2016";
                top = 245;
                left = 126;
            } else {
                top = 163;
                left = 372 - Convert.ToInt32(sz.Width);
            }
            SolidBrush sb;
            if (logoVersion == Torlevik.LogoVersion.Year2013) {
                sb = new SolidBrush(Color.White);
            } else {
                sb = new SolidBrush(Color.FromArgb(141, 135, 135));
            }

            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            g.DrawString(ss, font, sb, left, top);

            g.Dispose();
        }
        internal void UpdateLayeredOpacity(byte opacity) {
            if (bitmap == null) return;
            this.opacity = opacity;

            IntPtr screenDc = NativeMethods.GetDC(IntPtr.Zero);
            IntPtr memDc = NativeMethods.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try {
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                oldBitmap = NativeMethods.SelectObject(memDc, hBitmap);

                NativeMethods.Size2 size = new NativeMethods.Size2(bitmap.Width, bitmap.Height);
                NativeMethods.Point2 pointSource = new NativeMethods.Point2(0, 0);
                NativeMethods.Point2 topPos = new NativeMethods.Point2(this.Left, this.Top);
                NativeMethods.BlendFunction blend = new NativeMethods.BlendFunction();
                blend.BlendOp = 0;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = opacity;
                blend.AlphaFormat = 1;

                NativeMethods.Bool ret = NativeMethods.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size,
                    memDc, ref pointSource, 0, ref blend, 2);
            } finally {
                NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero) {
                    NativeMethods.SelectObject(memDc, oldBitmap);
                    NativeMethods.DeleteObject(hBitmap);
                }
                NativeMethods.DeleteDC(memDc);
            }
        }
        #endregion

        protected override System.Windows.Forms.CreateParams CreateParams {
            get {
                System.Windows.Forms.CreateParams cp = base.CreateParams;
                const int WS_EX_NOACTIVATE = 0x08000000;
                const int WS_EX_LAYERED = 0x80000;
                cp.ExStyle |= WS_EX_LAYERED;
                cp.ExStyle |= WS_EX_NOACTIVATE;
                return cp;
            }
        }
        void LogoSplash_FormClosed(object sender, FormClosedEventArgs e) {
            try {
                this.Cursor = Cursors.Default;
            } catch { }

            if (GlobalSettings.ItemHost != null) {
                // Change back to normal arrow.
                object o = GlobalSettings.ItemHost.Invoke(
                    new TorlevikUi.Delegates.GenericDelegateVoidNoParam(delegate() {
                        GlobalSettings.ItemHost.Cursor = Cursors.Default;
                    }));
            }
            if (GlobalSettings.ItemHost != null && GlobalSettings.ItemHost.AppInfo != null &&
                (int)GlobalSettings.ItemHost.AppInfo.ChildWindow != 0) {
                bool ret = WMdll.SetForegroundWindow(GlobalSettings.ItemHost.AppInfo.ChildWindow);
            }
            TorlevikSqlConnection.BeforeRepairOrAskPassword = null;
        }
        void LogoSplash_Click(object sender, EventArgs e) {
            this.bitmap = null;
            Close();
        }
        void OnTimeEvent(object sender, EventArgs e) {
            if (!fadeTimer.Enabled) { return; }

            fadeTimer.Enabled = false;

            if (opacity < 255) {
                opacity += 5;
            }
            UpdateLayeredOpacity(opacity);

            TimeSpan ts = DateTime.Now.Subtract(this.dtStartShowSplashScreen);
            if (GlobalSettings.ItemHost.ResultCode == 1 && ts.Seconds >= 5 ||
                    (GlobalSettings.ItemHost.ResultCode == 2 || ts.Seconds >= 10)) {
                this.bitmap = null;
                Close();
            } else {
                fadeTimer.Enabled = true;
            }
        }
        void InitializeComponent() {
            this.SuspendLayout();
            //
            // Splash Form
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "Start";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
