/*
 * Exposes dialog calls to host products. Each call builds its dialog inside a shared helper that
 * runs it modally on an STA thread, owned by the host window when one is passed, and blocks the
 * caller until the dialog closes. The dialog's own result property is read afterwards. When
 * building or showing the dialog fails, the error is logged and a fallback result is returned
 * instead.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using SyraRex;
using UserAccountsUI;

namespace Interop
{
    public enum UserAction
    {
        Status,
        NoAction,
        Error
    }

    public enum FeatureUnavailableReason
    {
        NoAccount,
        AiRestricted
    }

    public enum SignOutConfirmationAction
    {
        Unknown,
        NoAction,
        KeepMeSignedIn,
        SignOut,
        SignOutAndExit
    }

    /// <summary>
    /// What the host products call, in the form of CloudSyncUI.Interop: each call shows its dialog on an STA
    /// thread, owned by the host's window when one is given, and returns the dialog's result.
    /// </summary>
    public class UserAccounts
    {
        public void ShowSignInDialog(nint parentWindow, string signInUrl, string statusUrl, out UserAction userAction)
        {
            // A null dialog means an exception was logged, and that maps to UserAction.Error.
            userAction = RunDialogOnStaThread(parentWindow, () => new SignInDialog(signInUrl, statusUrl))?.UserAction ?? UserAction.Error;
        }

        public void ShowSignOutConfirmationDialog(nint parentWindow, string language, string productName, bool cloudSyncFeatureAvailable,
            bool optionalAccount, out SignOutConfirmationAction userAction)
        {
            userAction = RunDialogOnStaThread(parentWindow,
                () => new SignOutConfirmationDialog(productName, language, cloudSyncFeatureAvailable, optionalAccount))?.UserAction
                ?? SignOutConfirmationAction.Unknown;
        }

        private static WINDOW RunDialogOnStaThread<WINDOW>(nint parent, Func<WINDOW> createWindow) where WINDOW : Window
        {
            WINDOW shown = null;
            void Show()
            {
                try
                {
                    WINDOW window = createWindow();
                    if (parent != IntPtr.Zero)
                    {
                        new WindowInteropHelper(window).Owner = parent;
                    }
                    window.ShowDialog();
                    // This is set only after ShowDialog returns normally, so a throw leaves the
                    // result null.
                    shown = window;
                }
                catch (Exception e)
                {
                    Logging.FSLogError(Logger.General, $"Interop.RunDialogOnStaThread exception\n{e}");
                }
            }

            // WPF windows need an STA thread: an STA caller shows the dialog directly, and any
            // other caller gets a new STA thread.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                Show();
            }
            else
            {
                var thread = new Thread(Show) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // Join blocks until the dialog closes, so shown is already set when it is read
                // below.
                thread.Join();
            }
            return shown;
        }
    }
}
