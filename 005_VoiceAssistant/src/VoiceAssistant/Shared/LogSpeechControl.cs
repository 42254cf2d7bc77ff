/*
 * Registers the voice assistant's event-source logging component with one General subcomponent,
 * and adds a helper that logs an exception chain as fatal entries.
 */
using System;
using System.Diagnostics.Tracing;
using System.Diagnostics;
using SyraRex;

namespace VoiceAssistant.Shared
{
  [EventSource(Name = "CALBETOR/VoiceAssistant", Guid = "07647085-7382-483C-96D3-BBB6D071591D")]
  public class LogSpeechControl : LogComponent
  {
    private LogSpeechControl() { }
    static LogSpeechControl Base = new LogSpeechControl();

    public static LogSubcomponent General = new LogSubcomponent(Base, 1, "General");
  }

  public static class ExceptionLogging
  {
    public static void Log(string label, Exception ex)
    {
      if (ex != null)
      {
        Logging.FSLogFatal(LogSpeechControl.General, label, ex.Message, ex.StackTrace);
        // Recurses down the InnerException chain, relabelling each level, until it reaches null.
        Log("InnerException", ex.InnerException);
      }
    }
  }
}
