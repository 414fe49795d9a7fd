/*
 * Form whose load, paint and close overrides drive a backdrop shared through
 * GlobalSettings.ItemHost. On load it copies the screen behind ItemHost.ContentPanel into the
 * panel's background; on each paint it asks AppInfo to raise the app window. On close it clears
 * that image and sets the panel color to the host's transparency key. Each step is skipped when
 * there is no ItemHost or in WithSetParent mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DevComponents.AdvTree;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar.Metro;
namespace App.Menus
{
	internal class TransparentBackdropForm : MetroFormZallarel
	{
		public TransparentBackdropForm() : base(GlobalSettings.DataSourceName == StringTable.Lookup(20587), GlobalSettings.DataSourceName == StringTable.Lookup(20587))
		{
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			CaptureBackdrop(this, e);

		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			RefreshBackdrop(this, e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			ReleaseBackdrop(this, e);
		}

		/// <summary>
		/// The screen copy is taken only while AppInfo is set and GlobalSettings is not yet
		/// initialized. Its source is the panel's location plus the host's client origin on screen,
		/// raised 2 pixels: with the origin at (100, 200) and the panel at (0, 30), copying starts
		/// at (100, 228).
		/// </summary>
		internal static void CaptureBackdrop(object sender, EventArgs e)
		{
			if (GlobalSettings.ItemHost == null)
			{
				return;
			}
			if (GlobalSettings.ItemHost.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent)
			{
				return;
			}
			Form form = (Form)sender;
			GlobalSettings.ItemHost.HostedFormHandle = form.Handle;
			if (GlobalSettings.ItemHost.AppInfo != null && !GlobalSettings.IsInitialized)
			{
				Graphics graphics = form.CreateGraphics();
				Size clientSize = GlobalSettings.ItemHost.ContentPanel.ClientSize;
				Bitmap bitmap = new Bitmap(clientSize.Width, clientSize.Height, graphics);
				Graphics graphics2 = Graphics.FromImage(bitmap);
				var screenOrigin = ((Control)GlobalSettings.ItemHost).PointToScreen(new Point(0, 0));
				var offset = screenOrigin.X;
				graphics2.CopyFromScreen(GlobalSettings.ItemHost.ContentPanel.Location.X + offset, GlobalSettings.ItemHost.ContentPanel.Location.Y + screenOrigin.Y - 2, 0, 0, clientSize);
				GlobalSettings.ItemHost.ContentPanel.BackgroundImage = bitmap;
				TransparentBackdropForm.backdropCaptured = true;
				graphics.Dispose();
				graphics2.Dispose();
			}
		}

		internal static void RefreshBackdrop(object sender, PaintEventArgs e)
		{
			if (GlobalSettings.ItemHost == null)
			{
				return;
			}
			if (GlobalSettings.ItemHost.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent)
			{
				return;
			}
			if (GlobalSettings.ItemHost.AppInfo != null && !GlobalSettings.IsInitialized)
			{
				GlobalSettings.ItemHost.AppInfo.RaiseAppWindow();
			}
		}

		/// <summary>
		/// Unlike the other two hooks, this one leaves everything untouched once AppInfo is set and
		/// initialization is finished. Setting BackColor to the form's TransparencyKey makes the
		/// panel area transparent.
		/// </summary>
		internal static void ReleaseBackdrop(object sender, FormClosedEventArgs e)
		{
			if (GlobalSettings.ItemHost == null)
			{
				return;
			}
			if (GlobalSettings.ItemHost.AppInfo != null && GlobalSettings.IsInitialized)
			{
				return;
			}
			if (GlobalSettings.ItemHost.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent)
			{
				return;
			}
			GlobalSettings.ItemHost.HostedFormHandle = IntPtr.Zero;
			if (TransparentBackdropForm.backdropCaptured)
			{
				GlobalSettings.ItemHost.ContentPanel.BackgroundImage = null;
				GlobalSettings.ItemHost.ContentPanel.BackColor = ((Form)GlobalSettings.ItemHost).TransparencyKey;
				TransparentBackdropForm.backdropCaptured = false;
			}
		}

		/// <summary>
		/// Static, so one flag is shared by all instances. A capture by any instance sets it and
		/// the next release clears it.
		/// </summary>
		private static bool backdropCaptured = false;
	}
}
