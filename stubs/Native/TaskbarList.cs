// Stand-in for the Windows shell's TaskbarList COM object (CLSID 56FDF344-FD6D-11d0-958A-006097C9A090), which the
// program creates through App.Menus.WindowsTaskbarProgress to show its progress on its taskbar button. Mono has no
// shell taskbar and no COM server (ole32): every call does nothing.
using System;
using Torlevik.ProgressBarWin7;

namespace App.Menus
{
    internal class TaskbarListClass : WindowsTaskbarProgress
    {
        public void Reset() { }
        public void RegisterWindow(IntPtr hwnd) { }
        public void UnregisterWindow(IntPtr hwnd) { }
        public void ActivateWindow(IntPtr hwnd) { }
        public void DeactivateWindow(IntPtr hwnd) { }
        public void SetWindowFlag(IntPtr hwnd, bool fullscreen) { }
        public void SetProgressValue(IntPtr hwnd, ulong completed, ulong total) { }
        public void SetProgressState(IntPtr hwnd, ThumbnailProgressState state) { }
    }
}
