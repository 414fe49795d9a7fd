/*
 * Lets code that holds the main form only as an IStarterMainForm reach its position, size, window
 * state, owned forms and thread marshalling, by implementing each interface member explicitly and
 * forwarding it to the same-named member inherited through the base form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace App.Menus
{
	internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm
	{
		#pragma warning disable 1591
		/// <summary>
		/// Being explicit, these members are reachable only through an interface reference; Invoke
		/// and BeginInvoke run the delegate on the thread that owns the form's handle.
		/// </summary>
		IAsyncResult TorlevikUi.Interfaces.IStarterMainForm.BeginInvoke(Delegate method) {return base.BeginInvoke(method);}
		Point TorlevikUi.Interfaces.IStarterMainForm.PointToScreen(Point point) {return base.PointToScreen(point);}
		object TorlevikUi.Interfaces.IStarterMainForm.Invoke(Delegate method) {return base.Invoke(method);}
		int TorlevikUi.Interfaces.IStarterMainForm.Top {get {return base.Top;} set {base.Top = value;}}
		int TorlevikUi.Interfaces.IStarterMainForm.Left {get {return base.Left;} set {base.Left = value;}}
		int TorlevikUi.Interfaces.IStarterMainForm.Width {get {return base.Width;} set {base.Width = value;}}
		int TorlevikUi.Interfaces.IStarterMainForm.Height {get {return base.Height;} set {base.Height = value;}}
		Form[] TorlevikUi.Interfaces.IStarterMainForm.OwnedForms {get {return base.OwnedForms;}}
		Point TorlevikUi.Interfaces.IStarterMainForm.Location {get {return base.Location;} set {base.Location = value;}}
		Size TorlevikUi.Interfaces.IStarterMainForm.Size {get {return base.Size;} set {base.Size = value;}}
		FormWindowState TorlevikUi.Interfaces.IStarterMainForm.WindowState {get {return base.WindowState;} set {base.WindowState = value;}}

		#pragma warning restore 1591
		/// <summary>
		/// Four edge distances held as plain fields; a default value has all four at zero.
		/// </summary>
		internal struct Insets
		{
			internal int Left;
			internal int Top;
			internal int Right;
			internal int Bottom;
		}
	}
}
