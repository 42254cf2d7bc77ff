/*
 * Mirrors Win32 monitor types in sequential layout, so the field order must stay as declared for
 * marshaling to match user32.
 */
using System;
using System.Runtime.InteropServices;

namespace UserAccountsUI
{
    /// <summary>
    /// The user32 calls of <see cref="SignInDialog"/>: the work area of the monitor under the cursor.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Makes MonitorFromWindow or MonitorFromPoint return the nearest monitor instead of null
        /// when no monitor contains the target.
        /// </summary>
        public const uint MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            /// <summary>
            /// Must hold the struct's size, from Marshal.SizeOf, before GetMonitorInfo is called.
            /// </summary>
            public int cbSize;
            public RECT rcMonitor;
            /// <summary>
            /// The work area is the monitor rectangle minus taskbars and docked bars, in screen
            /// coordinates.
            /// </summary>
            public RECT rcWork;
            public uint dwFlags;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

        /// <summary>
        /// Gives the cursor position in screen coordinates and returns false on failure.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out POINT lpPoint);
    }
}
