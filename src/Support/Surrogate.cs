#region Using

using App.Menus;
using Torlevik.ProgressBarWin7;
using Torlevik.eu.torlevik.webservice;
using System;
using System.CodeDom.Compiler;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web.Services;
using System.Windows.Forms;

#endregion

namespace App.Menus
{
	[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
internal interface ITaskbarProgress
{
	// ITaskbarList
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void Reset();

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void RegisterWindow(IntPtr hwnd);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void UnregisterWindow(IntPtr hwnd);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void ActivateWindow(IntPtr hwnd);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	void DeactivateWindow(IntPtr hwnd);

	// ITaskbarList2
	[MethodImpl(MethodImplOptions.PreserveSig)]
	void SetWindowFlag(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

	// ITaskbarList3
	void SetProgressValue(IntPtr hwnd, UInt64 ullCompleted, UInt64 ullTotal);
	void SetProgressState(IntPtr hwnd, ThumbnailProgressState tbpFlags);
}
}

namespace Torlevik.ProgressBarWin7
{
	public enum ThumbnailProgressState
	{
		NoProgress = 0,
		Indeterminate = 1,
		Normal = 2,
		Error = 4,
		Paused = 8,
	}
}

namespace Torlevik.eu.torlevik.webservice
{
	[GeneratedCode("System.Web.Services", "4.0.30319.1")]
	public delegate void
UpdateUnikeyCompletedEventHandler(object sender,
	UpdateUnikeyCompletedEventArgs e);
}

namespace Torlevik
{
	internal enum LogoVersion
	{
		Year2008,
		Year2013,
	}
}

namespace Torlevik.Shield
{
	internal enum TypeShield
	{
		Server,
		Key,
	}
}
