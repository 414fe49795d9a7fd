/*
 * A lazily created, process-wide taskbar progress object, with static wrappers that forward the
 * state and value for a window handle to it.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Menus
{
    public static class TaskbarProgress
    {
        private static ITaskbarProgress instance;

        /// <summary>
        /// Double-checked locking creates one WindowsTaskbarProgress and resets it before any
        /// caller gets it.
        /// </summary>
        internal static ITaskbarProgress Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (typeof(TaskbarProgress))
                    {
                        if (instance == null)
                        {
                            instance = new WindowsTaskbarProgress();
                            instance.Reset();
                        }
                    }
                }
                return instance;
            }
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        internal static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        public static void SetProgressState(IntPtr handle, Torlevik.ProgressBarWin7.ThumbnailProgressState state)
        {
            Instance.SetProgressState(handle, state);
        }

        /// <summary>
        /// The completed and total values are passed on unchanged; their scaling is left to the
        /// instance.
        /// </summary>
        public static void SetProgressValue(IntPtr handle, ulong completed, ulong total)
        {
            Instance.SetProgressValue(handle, completed, total);
        }
    }
}
