using System.Windows;
using VoiceAssistantTypeLib;

namespace SpeechControl.Feedback
{
    /// <summary>
    /// Shows and hides the server's VisualFeedback window on the WPF dispatcher of the program (Windows only),
    /// centered on the work area of the main screen.
    /// </summary>
    internal static class VisualFeedbackWindow
    {
        private static VisualFeedback _window;

        public static void Show(VisualFeedbackTypes type)
        {
            Application.Current?.Dispatcher.BeginInvoke(() =>
            {
                _window ??= new VisualFeedback();
                _window.ShowInRect(type, SystemParameters.WorkArea);
            });
        }

        public static void Hide()
        {
            Application.Current?.Dispatcher.BeginInvoke(() => _window?.Hide());
        }
    }
}
