namespace SpeechControl.EventArgs;

/// <summary>
/// Provides the recognized text for the partial Speech recognition that has occurred.
/// </summary>
public class SpeechRecognizingEventArgs : System.EventArgs, VoiceAssistantTypeLib.ISpeechRecognizingEventArgs
{
    /// <summary>
    /// The partial/non-final recognized text string.
    /// </summary>
    public string RecognizedText { get; set; }

    public void GetRecognizedText(out string recognizedText) => recognizedText = RecognizedText;
}
