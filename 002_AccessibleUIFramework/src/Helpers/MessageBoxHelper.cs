/*
 * Shows a modal message box over a visible owner, positioned near the owner's top-left corner and
 * kept inside the screen's working area. Before showing, it installs a thread-local CBT hook; when
 * the message box window is activated, the hook moves it and removes itself. IsMessageBoxOpen is
 * true only while the blocking Show call runs. When no visible owner is given, nothing is shown
 * and the result is None.
 */
using AccessibleUIFramework.Interop;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Point = System.Drawing.Point;

namespace AccessibleUIFramework.Helpers
{
   public static class MessageBoxHelper
   {
      /// <summary>
      /// Set and cleared around the blocking Show call, so it reads true only while a box from this
      /// helper is on screen.
      /// </summary>
      public static bool IsMessageBoxOpen { get; private set; }

      public static MessageBoxResult ShowMessageBox(Window owner, string messageBoxText, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
      {
         MessageBoxResult result;
         if (owner != null && owner.Visibility == Visibility.Visible)
         {
            // A minimized owner is restored so the box can be placed against the owner's on-screen
            // rectangle.
            if (owner.WindowState == WindowState.Minimized)
            {
               owner.WindowState = WindowState.Normal;
            }

            // The hook must exist before Show, because activation happens inside the blocking
            // call.
            PrepToOffSetMessageBoxOnWindow(owner);

            try
            {
               IsMessageBoxOpen = true;
               result = MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult, FlowDirectionHelper.MessageBoxFlowDirectionOption);
            }
            finally
            {
               // Cleared in finally so the flag resets even when Show throws.
               IsMessageBoxOpen = false;
            }
         }
         else
         {
            // A message box without a visible owner is not shown.
            result = MessageBoxResult.None;
         }

         return result;
      }

      private static void PrepToOffSetMessageBoxOnWindow(Window mainWindow)
      {
         var arrangeMessageBox = new MessageBoxOffSet();
         arrangeMessageBox.Prep(mainWindow);
      }

      private class MessageBoxOffSet
      {
         private int _messageHook;
         private IntPtr _parentFormHandle;

         public void Prep(Window mainWindow)
         {
            var callBackDelegate = new NativeMethods.MessageCallBackDelegate(MessageCallBack);
            // Roots the delegate so the garbage collector does not reclaim it while native code
            // can still call it.
            GCHandle.Alloc(callBackDelegate);
            _parentFormHandle = new WindowInteropHelper(mainWindow).Handle;

            // Hooks only the current thread, using the owner window's module handle.
            _messageHook = NativeMethods.SetWindowsHookExPublic(5, // WH_CBT
                       callBackDelegate,
                       NativeMethods.GetWindowLongPtr(_parentFormHandle, NativeMethods.GetWindowLongFields.GWL_HINSTANCE),
                       NativeMethods.GetCurrentThreadIdPublic()).ToInt32();
         }

         private int MessageCallBack(int message, int wParam, int lParam)
         {
            switch (message)
            {
               // For this code wParam is the handle of the window being activated, here the
               // message box.
               case 5:     // HCBT_ACTIVATE
                  {
                     NativeMethods.RECT parentRect;

                     NativeMethods.GetWindowRectPublic(_parentFormHandle, out parentRect);
                     NativeMethods.GetWindowRectPublic(wParam, out NativeMethods.RECT childRect);
                     int width = childRect.right - childRect.left;
                     int height = childRect.bottom - childRect.top;

                     // Offsets from the owner's top-left; an owner at (100, 50) puts the box at
                     // (110, 70) with its size unchanged.
                     childRect.left = parentRect.left + 10;
                     childRect.top = parentRect.top + 20;
                     childRect.right = childRect.left + width;
                     childRect.bottom = childRect.top + height;

                     // Uses the working area of the screen that contains the new top-left corner.
                     var workAreaRect = System.Windows.Forms.Screen.GetWorkingArea(new Point(childRect.left, childRect.top));
                     if (childRect.left < workAreaRect.Left)
                     {
                        childRect.left = workAreaRect.Left;
                     }

                     // Shifts left instead of shrinking; with right edge 1920, width 400 and left
                     // 1700, right becomes 1920 and left 1520.
                     if (childRect.right > workAreaRect.Right)
                     {
                        childRect.right = workAreaRect.Right;
                        childRect.left = childRect.right - width;
                     }

                     if (childRect.top < workAreaRect.Top)
                     {
                        childRect.top = workAreaRect.Top;
                        childRect.bottom = childRect.top + height;
                     }

                     // Applied after the top check, so a box taller than the work area ends
                     // aligned to the bottom edge.
                     if (childRect.bottom > workAreaRect.Bottom)
                     {
                        childRect.bottom = workAreaRect.Bottom;
                        childRect.top = childRect.bottom - height;
                     }

                     // Width and height are passed but ignored because the flags request no
                     // resize.
                     NativeMethods.SetWindowPosPublic(wParam, 0,
                              childRect.left, childRect.top, width, height,
                              21 // SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE
                     );

                     // Unhooks after the first activation so later windows on this thread are not
                     // moved.
                     NativeMethods.UnhookWindowsHookExPublic(_messageHook);
                  }
                  break;
            }
            return 0; // 0: does not block window
         }
      }
   }
}
