/*
 * Five read-write voice assistant settings, each paired with its own change event; the wake word
 * is held as an index and the microphone as a string.
 */
using System;

namespace VoiceAssistant.Configurations
{
    interface IVoiceAssistantConfig
    {
        bool VoiceAssistantEnabled {get; set;}
        bool WakeWordEnabled { get; set; }
        int WakeWordIndex { get; set; }
        bool AudioFeedbackEnabled { get; set; }
        string Microphone { get; set; }
        event EventHandler VoiceAssistantEnabledChanged;
        event EventHandler WakeWordEnabledChanged;
        event EventHandler WakeWordChanged;
        event EventHandler AudioFeedbackEnabledChanged;
        event EventHandler MicrophoneChanged;
    }
}
