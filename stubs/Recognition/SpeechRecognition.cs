// Stands in for the product's cloud speech recognizer: no microphone or speech service here. A recognition session
// (RecognizeOnceAsync) reports the text it is given (Recognize) as recognized speech, or no speech when none is given
// before StopRecognizeOnceAsync or the end of the session.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Recognition.Interfaces;

namespace Recognition
{
    public class SpeechRecognition : ISpeechRecognition
    {
        private string _microphoneId;
        private TaskCompletionSource<string> _session;

        public event EventHandler SessionStarted;
        public event EventHandler SessionStopped;
        public event EventHandler<RecognitionCanceledEventArgs> SpeechRecognitionCanceled;
        public event EventHandler SpeechStartDetected;
        public event EventHandler SpeechEndDetected;
        public event EventHandler<RecognizedTextEventArgs> SpeechRecognizing;
        public event EventHandler<RecognizedTextEventArgs> SpeechRecognized;

        public bool Initialize(string productName, Version productVersion, string recognitionLanguage) => true;

        public bool Destroy()
        {
            Disable();
            return true;
        }

        public bool Enable(string microphoneId)
        {
            _microphoneId = microphoneId ?? string.Empty;
            return true;
        }

        public bool Disable()
        {
            _microphoneId = null;
            _session?.TrySetCanceled();
            return true;
        }

        public bool IsEnabled() => _microphoneId != null;

        /// <summary>Starts a session; it ends when text is given, or with no speech when stopped.</summary>
        public Task RecognizeOnceAsync()
        {
            var session = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            _session = session;
            SessionStarted?.Invoke(this, EventArgs.Empty);
            session.Task.ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    SpeechRecognitionCanceled?.Invoke(this, new RecognitionCanceledEventArgs(CancellationErrors.NoError));
                }
                else
                {
                    SpeechRecognized?.Invoke(this, new RecognizedTextEventArgs(task.Result, TimeSpan.Zero));
                }
                SessionStopped?.Invoke(this, EventArgs.Empty);
            });
            return Task.CompletedTask;
        }

        public Task StopRecognizeOnceAsync()
        {
            _session?.TrySetResult(string.Empty);
            return Task.CompletedTask;
        }

        public bool IsRecognizing() => _session?.Task.IsCompleted == false;

        /// <summary>Speech heard in the current session: reported as it is recognized.</summary>
        public void Recognize(string text)
        {
            if (_session?.Task.IsCompleted != false)
            {
                return;
            }
            var stopwatch = Stopwatch.StartNew();
            SpeechStartDetected?.Invoke(this, EventArgs.Empty);
            SpeechRecognizing?.Invoke(this, new RecognizedTextEventArgs(text, stopwatch.Elapsed));
            SpeechEndDetected?.Invoke(this, EventArgs.Empty);
            _session.TrySetResult(text);
        }
    }
}
