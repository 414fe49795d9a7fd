using System;
using System.Runtime.InteropServices;

namespace App.Menus
{
    /// <summary>The Win32 calls with which LogoSplash draws its layered window.</summary>
    internal static class NativeMethods
    {
        internal enum Bool
        {
            False = 0,
            True
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct Point2
        {
            public int x;
            public int y;

            public Point2(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct Size2
        {
            public int cx;
            public int cy;

            public Size2(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct BlendFunction
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern Bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point2 pptDst, ref Size2 psize,
            IntPtr hdcSrc, ref Point2 pprSrc, int crKey, ref BlendFunction pblend, int dwFlags);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", ExactSpelling = true)]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern Bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", ExactSpelling = true)]
        internal static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern Bool DeleteObject(IntPtr hObject);
    }
}
