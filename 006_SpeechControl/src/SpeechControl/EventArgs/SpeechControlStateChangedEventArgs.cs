using System;
using VoiceAssistantTypeLib;

namespace SpeechControl.EventArgs
{
    /// <summary>
    /// EventArgs for SpeechControlStateChanged event.
    /// </summary>
    public class SpeechControlStateChangedEventArgs : IVoiceAssistantStateChangedEventArgs
    {
        /// <summary>
        /// Microphones in the state.
        /// </summary>
        public IMicrophonesCollection Microphones { get; internal set; } = null;


        /// <summary>
        /// Get Microphones.
        /// </summary>
        /// <param name="microphones">Outputs Microphones.</param>
        public void GetMicrophones(out IMicrophonesCollection microphones)
        {
            microphones = this.Microphones;
        }
    }
}
