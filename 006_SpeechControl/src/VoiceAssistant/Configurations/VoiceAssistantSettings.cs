/*
 * Holds the voice assistant's settings with their defaults. Clone copies every property into a new
 * instance, so a caller can change the copy without changing the original.
 */
namespace VoiceAssistant.Configurations
{
    public class VoiceAssistantSettings
    {
        /// <summary>
        /// Copies all five properties one by one. Microphone shares the same string reference,
        /// which is harmless because strings are immutable.
        /// </summary>
        public VoiceAssistantSettings Clone()
        {
            return new VoiceAssistantSettings()
            {
                VoiceAssistantEnabled = this.VoiceAssistantEnabled,
                WakeWordEnabled = this.WakeWordEnabled,
                WakeWordIndex = this.WakeWordIndex,
                Microphone = this.Microphone,
                AudioFeedbackEnabled = this.AudioFeedbackEnabled,
            };
        }

        public bool VoiceAssistantEnabled { get; set; } = true;
        public bool WakeWordEnabled { get; set; } = true;
        public int WakeWordIndex { get; set; } = -1;
        public bool AudioFeedbackEnabled { get; set; } = true;
        public string Microphone { get; set; } = string.Empty;
    }
}
