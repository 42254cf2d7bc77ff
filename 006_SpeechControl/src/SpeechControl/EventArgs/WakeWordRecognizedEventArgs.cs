using VoiceAssistantTypeLib;

namespace SpeechControl.EventArgs;

/// <summary>
/// Provides the wake word that was recognized.
/// </summary>
public class WakeWordRecognizedEventArgs : IWakeWordRecognizedEventArgs
{
    public string RecognizedText { get; set; }

    public void GetRecognizedText(out string recognizedText)
    {
        recognizedText = RecognizedText;
    }
}
