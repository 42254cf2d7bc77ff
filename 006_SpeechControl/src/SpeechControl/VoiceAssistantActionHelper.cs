using System;
using System.Collections.Generic;
using ManagedTelemetryClient;
using VoiceAssistant.Feedback;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    /// <summary>
    /// Runs the client callbacks of one recognition (011's ActionHelper): a failing callback is logged, counted for
    /// telemetry and given the client callback error feedback; the recognition's telemetry goes out in one data point.
    /// </summary>
    internal class VoiceAssistantActionHelper : global::VoiceAssistant.ActionHelper
    {
        private readonly VoiceAssistant _voiceAssistant;
        private readonly List<TelemetryAttribute> _telemetry = new List<TelemetryAttribute>();

        public VoiceAssistantActionHelper(VoiceAssistant voiceAssistant)
        {
            _voiceAssistant = voiceAssistant;
        }

        public void AddForTelemetry(string name, string value)
        {
            lock (_telemetry)
            {
                _telemetry.Add(new TelemetryAttribute(name, value));
            }
        }

        public void FlushTelemetry()
        {
            List<TelemetryAttribute> attributes;
            lock (_telemetry)
            {
                attributes = new List<TelemetryAttribute>(_telemetry);
                _telemetry.Clear();
            }
            if (attributes.Count > 0)
            {
                VoiceAssistantTelemetry.Submit(attributes);
            }
        }

        protected override void OnCatchException(string actionName, Exception ex)
        {
            SyraRex.Logging.FSLogError(LogSpeechControl.General, $"Client callback {actionName} failed: 0x{ex.HResult:X8} {ex.Message}");
            AddForTelemetry("CallbackError", $"{actionName}: 0x{ex.HResult:X8}");
            VoiceAssistantFeedbacks.OnClientCallbackError(_voiceAssistant);
        }
    }
}
