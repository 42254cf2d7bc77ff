using System;
using System.Windows;
using SpeechControl.ComServer;
using SpeechControl.Feedback;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    /// <summary>
    /// The Voice Assistant server program that COM starts (LocalServer32) when JAWS, ZoomText or Fusion creates the
    /// VoiceAssistant class: it registers the class factory and serves until the last client is gone (Windows only).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // The WPF application of the main thread: the visual feedback window and its pack:// images.
            var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            VoiceAssistantFeedback.ShowWindow = VisualFeedbackWindow.Show;
            VoiceAssistantFeedback.HideWindow = VisualFeedbackWindow.Hide;

            try
            {
                COMServer.Instance.Run();
                return 0;
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log(nameof(Main), ex);
                return ex.HResult;
            }
            finally
            {
                COMServer.Instance.Dispose();
            }
        }
    }
}
