/*
 * A balloon base class that freezes the host's content panel behind it. On load it copies that
 * screen area into a bitmap and makes it the panel background, and on close it removes the image.
 * All three handlers do nothing in WithSetParent mode or once IsInitialized is true.
 */
#pragma warning disable
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Unikey;

using TorlevikApi;


namespace App.Menus {
    internal class ScreenshotBalloon : DevComponents.DotNetBar.Balloon {
        /// <summary>
        /// Set only when a snapshot was installed, so RestoreBackground clears only an image this
        /// balloon set.
        /// </summary>
        private bool backgroundCaptured;

        public ScreenshotBalloon() {
        }


        protected void CaptureBackground(object sender, EventArgs e) {
// Checked before the early return, so the white back color applies in every mode.
if (GlobalSettings.DataSourceName == StringTable.Lookup(20587)) {
BackColor = System.Drawing.Color.White;
}
if (GlobalSettings.ItemHost.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent || GlobalSettings.IsInitialized)
return;
// Published on the host while the balloon is open, and cleared again in RestoreBackground.
GlobalSettings.ItemHost.BalloonHandle = Handle;
if (GlobalSettings.ItemHost.AppInfo != null) {
Graphics screenGraphics = CreateGraphics();
System.Drawing.Size size = GlobalSettings.ItemHost.ContentPanel.ClientSize;
Bitmap bmp = new Bitmap(size.Width, size.Height, screenGraphics);
Graphics bitmapGraphics = Graphics.FromImage(bmp);
Point origin = ((Control)GlobalSettings.ItemHost).PointToScreen(new Point(0, 0));
// The panel location is converted to screen coordinates and moved up 2 pixels. For example, host
// origin (100,50) and panel (0,30) copy from (100,78).
bitmapGraphics.CopyFromScreen(GlobalSettings.ItemHost.ContentPanel.Location.X + origin.X, GlobalSettings.ItemHost.ContentPanel.Location.Y + origin.Y - 2, 0, 0, size);
GlobalSettings.ItemHost.ContentPanel.BackgroundImage = bmp;
backgroundCaptured = true;
// Both Graphics objects are disposed, but the bitmap is kept because the panel now uses it.
screenGraphics.Dispose();
bitmapGraphics.Dispose();
}
}

		protected void HandlePaint(object sender, PaintEventArgs e) {
if (GlobalSettings.ItemHost.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent || GlobalSettings.IsInitialized)
return;
if (GlobalSettings.ItemHost.AppInfo != null)
GlobalSettings.ItemHost.AppInfo.RaiseAppWindow();
}

		protected void RestoreBackground(object sender, FormClosedEventArgs e) {
if (GlobalSettings.ItemHost.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent || GlobalSettings.IsInitialized)
return;
GlobalSettings.ItemHost.BalloonHandle = IntPtr.Zero;
if (backgroundCaptured) {
GlobalSettings.ItemHost.ContentPanel.BackgroundImage = null;
// Back color becomes the form's transparency key once the snapshot is removed.
GlobalSettings.ItemHost.ContentPanel.BackColor = ((Form)GlobalSettings.ItemHost).TransparencyKey;
backgroundCaptured = false;
}
}

    }
}
