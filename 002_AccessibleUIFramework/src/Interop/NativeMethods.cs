/*
 * Thin managed wrappers over user32 and kernel32 for hooking a thread's messages and for reading,
 * measuring and moving windows. Each public method forwards to a private DllImport, either
 * converting int handles to IntPtr or choosing the 32- or 64-bit entry point, so callers never
 * touch the extern declarations.
 */
using System;
using System.Runtime.InteropServices;

namespace AccessibleUIFramework.Interop
{
   /// <summary>
   /// The user32 and kernel32 calls of <see cref="Helpers.MessageBoxHelper"/>.
   /// </summary>
   internal static class NativeMethods
   {
      /// <summary>
      /// Signature of a hook procedure for SetWindowsHookEx. The delegate passed in must stay
      /// referenced while the hook is installed, or the garbage collector may free it while native
      /// code still calls it.
      /// </summary>
      public delegate int MessageCallBackDelegate(int nCode, int wParam, int lParam);

      public enum GetWindowLongFields
      {
         GWL_HINSTANCE = -6,
      }

      [StructLayout(LayoutKind.Sequential)]
      public struct RECT
      {
         public int left;
         public int top;
         public int right;
         public int bottom;
      }

      public static IntPtr SetWindowsHookExPublic(int idHook, MessageCallBackDelegate lpfn, IntPtr hMod, int dwThreadId)
      {
         return SetWindowsHookEx(idHook, lpfn, hMod, dwThreadId);
      }

      /// <summary>
      /// A 64-bit process (IntPtr.Size 8) calls GetWindowLongPtrW. A 32-bit process calls
      /// GetWindowLongW and widens the int result, because user32 exports GetWindowLongPtrW only on
      /// 64-bit Windows.
      /// </summary>
      public static IntPtr GetWindowLongPtr(IntPtr hWnd, GetWindowLongFields nIndex)
      {
         return IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, (int)nIndex) : new IntPtr(GetWindowLong32(hWnd, (int)nIndex));
      }

      public static int GetCurrentThreadIdPublic()
      {
         return GetCurrentThreadId();
      }

      public static bool GetWindowRectPublic(IntPtr hWnd, out RECT rect)
      {
         return GetWindowRect(hWnd, out rect);
      }

      /// <summary>
      /// The int overloads wrap the handle with new IntPtr(int), so only handles that fit in 32
      /// bits pass through unchanged.
      /// </summary>
      public static bool GetWindowRectPublic(int hWnd, out RECT rect)
      {
         return GetWindowRect(new IntPtr(hWnd), out rect);
      }

      public static bool SetWindowPosPublic(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags)
      {
         return SetWindowPos(new IntPtr(hWnd), new IntPtr(hWndInsertAfter), x, y, cx, cy, flags);
      }

      public static bool UnhookWindowsHookExPublic(int hhk)
      {
         return UnhookWindowsHookEx(new IntPtr(hhk));
      }

      /// <summary>
      /// SetLastError lets a caller read the failure code with Marshal.GetLastWin32Error when a
      /// zero handle comes back.
      /// </summary>
      [DllImport("user32.dll", SetLastError = true)]
      private static extern IntPtr SetWindowsHookEx(int idHook, MessageCallBackDelegate lpfn, IntPtr hMod, int dwThreadId);

      [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
      private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

      [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
      private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

      [DllImport("kernel32.dll")]
      private static extern int GetCurrentThreadId();

      [DllImport("user32.dll")]
      [return: MarshalAs(UnmanagedType.Bool)]
      private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

      [DllImport("user32.dll")]
      [return: MarshalAs(UnmanagedType.Bool)]
      private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);

      [DllImport("user32.dll")]
      [return: MarshalAs(UnmanagedType.Bool)]
      private static extern bool UnhookWindowsHookEx(IntPtr hhk);
   }
}
