/*
 * Locates the screen reader's window by class name and sends it each request synchronously.
 * Preview data is serialized to JSON with RuleProvider's shared options. Each string is copied
 * into unmanaged memory, which is freed once SendMessage returns. If no window is found, the
 * request is logged and dropped, and the caller is not told.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.Json;
using SyraRex;

namespace NotificationViewer.Services
{
    // Sends the viewer's requests to the screen reader's main window with WM_COPYDATA: dwData names the request,
    // the data is a null-terminated UTF-16 string ("1"/"0" to enable rules, a RulePreviewData as JSON to preview).
    public class JawsCommunicator : IJawsCommunicator
    {
        private const int WM_COPYDATA = 0x004A;
        private const string JawsWindowClass = "JFWUI2";

        private enum Request
        {
            /// <summary>
            /// These numbers travel as dwData, so the receiver tells requests apart by them;
            /// changing a value changes which request is made.
            /// </summary>
            SetEnableRules = 1,
            PreviewSpeechOfRule = 2,
            PreviewBrailleOfRule = 3,
        }

        public void SetEnableRules(bool enabled)
        {
            Send(Request.SetEnableRules, enabled ? "1" : "0");
        }

        public void PreviewSpeechOfRule(RulePreviewData rulePreviewData)
        {
            Send(Request.PreviewSpeechOfRule, JsonSerializer.Serialize(rulePreviewData, RuleProvider.JsonOptions));
        }

        public void PreviewBrailleOfRule(RulePreviewData rulePreviewData)
        {
            Send(Request.PreviewBrailleOfRule, JsonSerializer.Serialize(rulePreviewData, RuleProvider.JsonOptions));
        }

        private static void Send(Request request, string text)
        {
            // A null window name matches any title, so the first top-level window found with that
            // class is used.
            IntPtr jawsWindow = FindWindow(JawsWindowClass, null);
            if (jawsWindow == IntPtr.Zero)
            {
                Logging.FSLogWarning(Logger.General, "Screen reader window not found, {0} not sent", request);
                return;
            }

            IntPtr data = Marshal.StringToHGlobalUni(text);
            try
            {
                // cbData counts bytes, including the terminator. For "1" it is (1 + 1) × 2 = 4.
                var copyData = new COPYDATASTRUCT { dwData = (IntPtr)request, cbData = (text.Length + 1) * sizeof(char), lpData = data };
                // SendMessage blocks until the target window has handled the message, so the data
                // is still valid while it is read.
                SendMessage(jawsWindow, WM_COPYDATA, IntPtr.Zero, ref copyData);
            }
            finally
            {
                // Runs even if SendMessage throws, so the unmanaged copy is always released.
                Marshal.FreeHGlobal(data);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string? lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }
}
