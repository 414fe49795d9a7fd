using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorlevikWM
{
    /// <summary>The COPYDATASTRUCT of a WM_COPYDATA message; dwData says how the text is encoded.</summary>
    [StructLayout(LayoutKind.Sequential)]
    struct CopyData
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    /// <summary>Sends text to another window in a WM_COPYDATA message.</summary>
    public class TorlevikWMsender
    {
        internal const int WM_COPYDATA = 0x004A;
        internal const int AnsiText = 0;
        internal const int UnicodeText = 1;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyData lParam);

        /// <summary>Sends the text in the ANSI code page (null-terminated) to window to, from window from.</summary>
        public void Send(IntPtr to, string text, IntPtr from)
        {
            SendBytes(to, Encoding.Default.GetBytes(text + "\0"), AnsiText, from);
        }

        /// <summary>Sends the text as UTF-16 (null-terminated) to window to, from window from.</summary>
        public void SendUnicode(IntPtr to, string text, IntPtr from)
        {
            SendBytes(to, Encoding.Unicode.GetBytes(text + "\0"), UnicodeText, from);
        }

        static void SendBytes(IntPtr to, byte[] bytes, int encoding, IntPtr from)
        {
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                CopyData data = new CopyData();
                data.dwData = (IntPtr)encoding;
                data.cbData = bytes.Length;
                data.lpData = buffer;
                SendMessage(to, WM_COPYDATA, from, ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
