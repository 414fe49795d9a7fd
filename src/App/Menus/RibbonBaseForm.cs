/*
 * Ribbon form base whose ApplyTransparencyKey changes the window's transparency key. While the key
 * changes, it covers the form with an on-screen copy of itself.
 */
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DevComponents.AdvTree;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar.Metro;
namespace App.Menus
{
	internal class RibbonBaseForm : Office2007RibbonForm
	{
		internal RibbonBaseForm.ApplModeEnum ApplMode;
		public RibbonBaseForm()
		{
		}
		protected void InitializeForm()
		{
		}
		/// <summary>
		/// When called off the UI thread, it re-invokes itself there through Invoke, and it does
		/// nothing in WithSetParent mode. The screen copy and overlay are made only for a non-empty
		/// key that differs from the current one, outside a Terminal Services session. The overlay
		/// is closed and disposed right after the key is set.
		/// </summary>
		internal void ApplyTransparencyKey(Color transparencyKey)
		{
			if (base.InvokeRequired)
			{
				object[] args = new object[] { transparencyKey };
				base.Invoke(new RibbonBaseForm.SetTransparencyKeyDelegate(this.ApplyTransparencyKey), args);
				return;
			}
			if (this.ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent)
			{
				return;
			}
			SplashForm nativeHost = null;
			if (transparencyKey != System.Drawing.Color.Empty)
			{
				if (base.TransparencyKey != transparencyKey)
				{
					if (!SystemInformation.TerminalServerSession)
					{
						Graphics graphics = base.CreateGraphics();
						Bitmap bitmap = new Bitmap(base.Width, base.Height, graphics);
						Graphics graphics2 = Graphics.FromImage(bitmap);
						graphics2.CopyFromScreen(base.Location.X, base.Location.Y, 0, 0, base.Size);
						graphics2.Save();
						graphics.Dispose();
						graphics2.Dispose();
						nativeHost = new SplashForm();
						nativeHost.Location = base.Location;
						nativeHost.Size = base.Size;
						nativeHost.BackgroundImage = bitmap;
						nativeHost.Show();
					}
				}
			}
			base.TransparencyKey = transparencyKey;
			if (nativeHost != null)
			{
				nativeHost.Close();
				nativeHost.Dispose();
			}
		}

		internal enum ApplModeEnum
		{
			WithTransparency,
			WithSetParent
		}
		private delegate void SetTransparencyKeyDelegate(Color key);
	}
}
