/*
 * Reports a session's per-type feedback switches to hosts as integers. Each getter asks the
 * wrapped VoiceAssistantFeedback whether one visual or audio type is on and writes 1 or 0 through
 * its out parameter, since Convert.ToInt32 maps true to 1 and false to 0. Only the per-type
 * switches are read, not the VisualFeedbackEnabled or AudioFeedbackEnabled master switches. A type
 * turned off by its master switch can therefore still read as 1.
 */
using System;
using VoiceAssistantTypeLib;

namespace SpeechControl.Feedback
{
    /// <summary>
    /// The feedback states of a session as the hosts read them (IVoiceAssistant.GetFeedbackStates).
    /// </summary>
    internal class SpeechControlFeedbackStates : IVoiceAssistantFeedbackStates
    {
        /// <summary>
        /// The session's feedback object, shared with the session; no copy is taken, so every read
        /// sees its current switches.
        /// </summary>
        private readonly VoiceAssistantFeedback _feedback;

        public SpeechControlFeedbackStates(VoiceAssistantFeedback feedback)
        {
            _feedback = feedback;
        }

        /// <summary>
        /// The visual getters map host names onto the server's types: recognition start reads
        /// RecognizingSpeech, and processing reads RecognizingLanguage.
        /// </summary>
        public void GetRecognitionStartVisualFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsVisualFeedbackEnabled(VisualFeedbackTypes.RecognizingSpeech));
        public void GetProcessingVisualFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsVisualFeedbackEnabled(VisualFeedbackTypes.RecognizingLanguage));
        public void GetRecognitionStartAudioFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionStart));
        public void GetRecognitionStopAudioFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionStop));
        public void GetRecognitionFailedAudioFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsAudioFeedbackEnabled(AudioFeedbackTypes.RecognitionFailed));
        public void GetNoSpeechDetectedAudioFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsAudioFeedbackEnabled(AudioFeedbackTypes.NoSpeechDetected));
        public void GetProcessingAudioFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsAudioFeedbackEnabled(AudioFeedbackTypes.Processing));
        /// <summary>
        /// Client callback errors are switched as an audio feedback type.
        /// </summary>
        public void GetClientCallbackErrorFeedbackEnabled(out int enabled) => enabled = Convert.ToInt32(_feedback.IsAudioFeedbackEnabled(AudioFeedbackTypes.ClientCallbackError));
    }
}
