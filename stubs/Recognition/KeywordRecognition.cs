// Stands in for the product's cloud keyword (wake word) recognizer: no microphone model here. It knows the wake words
// it is given, keeps its enabled/listening state, and reports a keyword when it is given text (Recognize) that is the
// keyword it listens for.
using System;
using System.Threading.Tasks;
using Recognition.Interfaces;

namespace Recognition
{
    public class KeywordRecognition : IKeywordRecognition
    {
        private readonly string[] _keywords;
        private string _microphoneId;
        private string _keyword;

        public KeywordRecognition(string[] keywords)
        {
            _keywords = keywords;
        }

        public event EventHandler<RecognitionCanceledEventArgs> KeywordRecognitionCanceled;
        public event EventHandler<RecognizedTextEventArgs> KeywordRecognized;

        public bool Initialize() => true;

        public bool Destroy()
        {
            _keyword = null;
            _microphoneId = null;
            return true;
        }

        public string[] GetAllKeywords() => (string[])_keywords.Clone();

        public bool Enable(string microphoneId)
        {
            _microphoneId = microphoneId ?? string.Empty;
            return true;
        }

        public bool Disable()
        {
            _microphoneId = null;
            _keyword = null;
            return true;
        }

        public bool IsEnabled() => _microphoneId != null;

        public Task StartKeywordRecognitionAsync(string keywordName)
        {
            _keyword = keywordName;
            return Task.CompletedTask;
        }

        public Task StopKeywordRecognitionAsync()
        {
            if (_keyword != null)
            {
                _keyword = null;
                KeywordRecognitionCanceled?.Invoke(this, new RecognitionCanceledEventArgs(CancellationErrors.NoError));
            }
            return Task.CompletedTask;
        }

        public bool IsKeywordRecognitionStarted() => _keyword != null;

        /// <summary>Text heard while listening: reports it when it is the keyword listened for.</summary>
        public void Recognize(string text)
        {
            if (_keyword != null && string.Equals(text?.Trim(), _keyword, StringComparison.OrdinalIgnoreCase))
            {
                KeywordRecognized?.Invoke(this, new RecognizedTextEventArgs(_keyword, TimeSpan.Zero));
            }
        }
    }
}
