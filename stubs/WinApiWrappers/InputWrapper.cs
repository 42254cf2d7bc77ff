// Stands in for WinApiWrappers.InputWrapper of the product's closed WinApiWrappers library: moves the mouse pointer
// to a screen point through user32 SetCursorPos (Windows only).
using System.Runtime.InteropServices;

namespace WinApiWrappers
{
    public static class InputWrapper
    {
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetCursorPos(int x, int y);

        public static bool MoveMouse(int x, int y)
        {
            return SetCursorPos(x, y);
        }
    }
}
