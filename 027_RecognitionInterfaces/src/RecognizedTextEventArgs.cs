/*
 * Event data pairing recognized text with a duration; both are set by the constructor and
 * read-only outside.
 */
using System;

namespace Recognition.Interfaces
{
    public class RecognizedTextEventArgs : EventArgs
    {
        /// <summary>
        /// recognizedText is stored as given, with no null check, so handlers may receive null.
        /// </summary>
        public RecognizedTextEventArgs(String recognizedText, TimeSpan duration)
        {
            this.RecognizedText = recognizedText;
            this.Duration = duration;
        }

        public String RecognizedText { get; private set; }

        public TimeSpan Duration { get; private set; }
    }
}
