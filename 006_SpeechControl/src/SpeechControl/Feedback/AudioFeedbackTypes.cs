/*
 * Names the six situations that can trigger an audio cue.
 */
namespace SpeechControl.Feedback
{
    enum AudioFeedbackTypes
    {
        RecognitionStart,
        RecognitionStop,
        RecognitionFailed,
        NoSpeechDetected,
        Processing,
        ClientCallbackError
    }
}
