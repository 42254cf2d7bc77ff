/*
 * Declares the contract for keyword spotting on a microphone: set up and tear down, enable a
 * device, start or stop listening for one named keyword, and receive detections or cancellations
 * through events.
 */
using System;
using System.Threading.Tasks;

namespace Recognition.Interfaces
{
    public interface IKeywordRecognition
    {
        event EventHandler<RecognitionCanceledEventArgs> KeywordRecognitionCanceled;

        event EventHandler<RecognizedTextEventArgs> KeywordRecognized;

        bool Initialize();

        bool Destroy();

        string[] GetAllKeywords();

        bool Enable(String microphoneId);

        bool Disable();

        bool IsEnabled();

        Task StartKeywordRecognitionAsync(String keywordName);

        Task StopKeywordRecognitionAsync();

        bool IsKeywordRecognitionStarted();
    }
}
