namespace SpeechControl.EventArgs;

/// <summary>
/// Provides the recognized text for the full Speech recognition that has completed.
/// </summary>
public class SpeechRecognizedEventArgs : System.EventArgs, VoiceAssistantTypeLib.ISpeechRecognizedEventArgs
{
    /// <summary>
    /// The full recognized text string.
    /// </summary>
    public string RecognizedText { get; set; }

    public void GetRecognizedText(out string recognizedText) => recognizedText = RecognizedText;
}
