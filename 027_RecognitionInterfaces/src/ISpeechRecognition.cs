/*
 * Declares the contract for speech-to-text from a chosen microphone: initialize with product
 * details and language, enable a device, run one recognition asynchronously, and follow its
 * session, speech boundaries, text and cancellation through events.
 */
using System;
using System.Threading.Tasks;

namespace Recognition.Interfaces
{
    public interface ISpeechRecognition
    {
        event EventHandler SessionStarted;

        event EventHandler SessionStopped;

        event EventHandler<RecognitionCanceledEventArgs> SpeechRecognitionCanceled;

        event EventHandler SpeechStartDetected;

        event EventHandler SpeechEndDetected;

        event EventHandler<RecognizedTextEventArgs> SpeechRecognizing;

        event EventHandler<RecognizedTextEventArgs> SpeechRecognized;

        bool Initialize(String productName, Version productVersion, String recognitionLanguage);

        bool Destroy();

        bool Enable(String microphoneId);

        bool Disable();

        bool IsEnabled();

        /// <summary>
        /// The returned Task carries no text; recognized text is delivered only through the
        /// SpeechRecognizing and SpeechRecognized events.
        /// </summary>
        Task RecognizeOnceAsync();

        Task StopRecognizeOnceAsync();

        bool IsRecognizing();
    }
}
