using System.Collections.Generic;
using VoiceAssistant.Clients;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    /// <summary>
    /// Collects the names of the intent handlers 011 called for one command (for the history) and logs their
    /// diagnostic output when verbose logging is on.
    /// </summary>
    internal class IntentHandlerCallbacks : IIntentHandlerCallbacks
    {
        public List<string> IntentHandlers { get; } = new List<string>();

        public bool EnableDiagnosticOutput => SyraRex.Logging.IsSoldaTorVerboseEnabled(LogSpeechControl.General);

        public void IntentHandlerCalled(IIntentHandlerBase intentHandler)
        {
            lock (IntentHandlers)
            {
                IntentHandlers.Add(intentHandler.Name);
            }
        }

        public void DiagnosticOutput(string message)
        {
            SyraRex.Logging.FSLog(LogSpeechControl.General, message);
        }
    }
}
