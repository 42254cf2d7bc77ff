/*
 * Declares the contract for turning a text message into an intent prediction, returned
 * asynchronously as an ILanguageRecognitionResponse, with events for start, stop and cancellation.
 */
using System;
using System.Threading.Tasks;

namespace Recognition.Interfaces
{
    public interface ILanguageRecognition
    {
        event EventHandler LanguageRecognitionStarted;

        event EventHandler LanguageRecognitionStopped;

        event EventHandler<RecognitionCanceledEventArgs> LanguageRecognitionCanceled;

        bool Initialize(String productName, Version productVersion, string predictionLanguage);

        bool Destroy();

        /// <summary>
        /// When the argument is omitted, log is true.
        /// </summary>
        Task<ILanguageRecognitionResponse> GetPredictionAsync(string message, bool log = true);

        bool IsRecognizing();
    }
}
