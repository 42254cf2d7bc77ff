/*
 * Routes recognition events from voice assistants to registered VoiceAssistantFeedback objects,
 * keeping at most one feedback per assistant in a static, locked dictionary. Each handler loops
 * over a snapshot of that dictionary, so feedback calls run outside the lock. Visual feedback is
 * shown or hidden on every registered feedback, while most audio plays only on the feedback of the
 * assistant that raised the event. Language recognition start arms a one-shot timer that later
 * shows the processing visual and loops a sound. Language stop or cancel disposes that timer,
 * hides all visuals and calls AudioFeedback.Stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Recognition.Interfaces;
using SpeechControl;
using SpeechControl.Feedback;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Feedback
{
    internal static class VoiceAssistantFeedbacks
    {
        /// <summary>
        /// For example, a language recognition that stops within 500 ms disposes the timer before
        /// it fires, so no processing visual or sound ever appears.
        /// </summary>
        const int _processingFeedbackDelay = 500; // ms, controls the amount of processing feedback before it is played to avoid feedback spam on quick recognitions.
        /// <summary>
        /// Shared by all assistants. Null means no processing feedback is pending. It is disposed
        /// and set to null under _processingFeedbackTimerLock.
        /// </summary>
        private static Timer _processingFeedbackTimer;
        /// <summary>
        /// Every access locks this dictionary itself.
        /// </summary>
        private static readonly Dictionary<IVoiceAssistant, VoiceAssistantFeedback> _feedbackCallbacks = new Dictionary<IVoiceAssistant, VoiceAssistantFeedback>();
        private static readonly object _processingFeedbackTimerLock = new object();

        /// <summary>
        /// Null arguments are ignored. A second call for the same assistant overwrites the first
        /// entry.
        /// </summary>
        public static void AddFeedback(IVoiceAssistant voiceAssistant, VoiceAssistantFeedback feedback)
        {
            if(voiceAssistant == null || feedback == null) {
                return;
            }
            lock(_feedbackCallbacks) {
                if(_feedbackCallbacks.ContainsKey(voiceAssistant)) {
                    _feedbackCallbacks[voiceAssistant] = feedback;
                    return;
                }
                _feedbackCallbacks.Add(voiceAssistant, feedback);
            }
        }
        /// <summary>
        /// Removes the entry only when the given feedback is the one registered now. This way a
        /// caller whose feedback was replaced through AddFeedback cannot remove the newer one.
        /// </summary>
        public static void RemoveFeedback(IVoiceAssistant voiceAssistant, VoiceAssistantFeedback feedback)
        {
            if(voiceAssistant == null || feedback == null) {
                return;
            }
            lock(_feedbackCallbacks) {
                if (!_feedbackCallbacks.ContainsKey(voiceAssistant)) {
                    return;
                }
                if (_feedbackCallbacks[voiceAssistant] != feedback)
                {
                    return;
                }
                _feedbackCallbacks.Remove(voiceAssistant);
            }
        }
        public static bool IsEmpty() {
            lock(_feedbackCallbacks) {
                return _feedbackCallbacks.Count <= 0;
            }
        }

        /// <summary>
        /// Copies the entries under the lock and returns the copy. Handlers can then call into
        /// feedbacks without holding the lock, and Add or Remove running meanwhile cannot break
        /// their enumeration.
        /// </summary>
        private static Dictionary<IVoiceAssistant, VoiceAssistantFeedback> GetAllFeedbacks() {
            Dictionary<IVoiceAssistant, VoiceAssistantFeedback> feedbackCallbacks = new Dictionary<IVoiceAssistant, VoiceAssistantFeedback>();
            lock(_feedbackCallbacks)
            {
                foreach (var item in _feedbackCallbacks)
                {
                    feedbackCallbacks.Add(item.Key, item.Value);
                }
            }
            return feedbackCallbacks;
        }

        /// <summary>
        /// A cancel with NoError gives no feedback. Keys are unique, so the loop returns after the
        /// first match.
        /// </summary>
        public static void OnWakeWordRecognitionCanceled(IVoiceAssistant voiceAssistant, RecognitionCanceledEventArgs e)
        {
            if(e.Error == CancellationErrors.NoError) {
                return;
            }
            foreach (var item in GetAllFeedbacks())
            {
                if (voiceAssistant == item.Key)
                {
                    item.Value.Play(AudioFeedbackTypes.RecognitionFailed);
                    return;
                }
            }
        }

        /// <summary>
        /// Every feedback shows the speech visual, but only the raising assistant's feedback plays
        /// the start sound.
        /// </summary>
        public static void OnSpeechRecognitionSessionStart(IVoiceAssistant voiceAssistant, EventArgs e)
        {
            foreach (var item in GetAllFeedbacks())
            {
                item.Value.ShowVisualFeedback(VisualFeedbackTypes.RecognizingSpeech);
                if (voiceAssistant == item.Key)
                {
                    item.Value.Play(AudioFeedbackTypes.RecognitionStart);
                }
            }
        }

        public static void OnSpeechRecognitionSessionEnd(IVoiceAssistant voiceAssistant, EventArgs e)
        {
        }

        /// <summary>
        /// Visuals are hidden on every feedback whatever the error. The failure sound plays only
        /// when there is an error, and only for the raising assistant.
        /// </summary>
        public static void OnSpeechRecognitionCanceled(IVoiceAssistant voiceAssistant, RecognitionCanceledEventArgs e)
        {
            foreach (var item in GetAllFeedbacks())
            {
                item.Value.HideVisualFeedback();
                if (e.Error != CancellationErrors.NoError && voiceAssistant == item.Key)
                {
                    item.Value.Play(AudioFeedbackTypes.RecognitionFailed);
                }
            }

        }

        public static void OnSpeechRecognizing(IVoiceAssistant voiceAssistant, RecognizedTextEventArgs e)
        {
            foreach (var item in GetAllFeedbacks())
            {
            }
        }

        public static void OnSpeechRecognized(IVoiceAssistant voiceAssistant, RecognizedTextEventArgs e)
        {
            foreach (var item in GetAllFeedbacks())
            {
            }
        }

        /// <summary>
        /// The processing feedback is delayed rather than shown at once.
        /// </summary>
        public static void OnLanguageRecognitionStart(IVoiceAssistant voiceAssistant, EventArgs e)
        {
            ActivateProcessingFeedback(voiceAssistant);
        }

        /// <summary>
        /// The processing feedback is shut down first. If that came after the stop tone, its
        /// AudioFeedback.Stop call would run after the tone had started.
        /// </summary>
        public static void OnLanguageRecognitionStop(IVoiceAssistant voiceAssistant, EventArgs e)
        {
            DeactivateProcessingFeedback();
            foreach (var item in GetAllFeedbacks())
            {
                if (voiceAssistant == item.Key)
                {
                    item.Value.PlaySync(AudioFeedbackTypes.RecognitionStop);
                    return;
                }
            }
        }

        /// <summary>
        /// Follows the same order as OnLanguageRecognitionStop but plays the failure tone. The
        /// error is not checked, so a NoError cancel also plays it.
        /// </summary>
        public static void OnLanguageRecognitionCanceled(IVoiceAssistant voiceAssistant, RecognitionCanceledEventArgs e)
        {
            DeactivateProcessingFeedback();
            foreach (var item in GetAllFeedbacks())
            {
                if (voiceAssistant == item.Key)
                {
                    item.Value.PlaySync(AudioFeedbackTypes.RecognitionFailed);
                    return;
                }
            }
        }

        /// <summary>
        /// Has no early return, so every feedback's visual is hidden. The failure tone plays
        /// through PlaySync only for the raising assistant.
        /// </summary>
        public static void OnNotRecognized(IVoiceAssistant voiceAssistant)
        {
            foreach (var item in GetAllFeedbacks())
            {
                item.Value.HideVisualFeedback();
                if (voiceAssistant == item.Key)
                {
                    item.Value.PlaySync(AudioFeedbackTypes.RecognitionFailed);
                }
            }
        }

        /// <summary>
        /// Has the same shape as OnNotRecognized, but plays the no-speech tone.
        /// </summary>
        public static void OnNoSpeechHeard(IVoiceAssistant voiceAssistant)
        {
            foreach (var item in GetAllFeedbacks())
            {
                item.Value.HideVisualFeedback();
                if (voiceAssistant == item.Key)
                {
                    item.Value.PlaySync(AudioFeedbackTypes.NoSpeechDetected);
                }
            }
        }

        /// <summary>
        /// Only the raising assistant's feedback plays the error sound; visuals are left as they
        /// are.
        /// </summary>
        public static void OnClientCallbackError(IVoiceAssistant voiceAssistant)
        {
            foreach (var item in GetAllFeedbacks())
            {
                if (voiceAssistant == item.Key)
                {
                    item.Value.Play(AudioFeedbackTypes.ClientCallbackError);
                    return;
                }
            }
        }

        /// <summary>
        /// Any pending timer is disposed first, so two quick starts leave only the newer timer. The
        /// timer fires once, after _processingFeedbackDelay, with an Infinite period. The lambda
        /// captures voiceAssistant, so only that assistant's feedback loops the processing sound.
        /// </summary>
        private static void ActivateProcessingFeedback(IVoiceAssistant voiceAssistant)
        {
            StopProcessingFeedbackTimer(); // Stop in case of double recognitions.
            _processingFeedbackTimer = new Timer((object state) =>
            {
                lock (_processingFeedbackTimerLock)
                { // Force critical section as timer can get called after this has been disposed from early statements such as update or cannot recognize events, etc.
                    // StopProcessingFeedbackTimer sets the field to null under this same lock, so
                    // a callback that was already queued finds null here.
                    if (_processingFeedbackTimer != null)
                    { // the timer can get called after the dispose has been called, so it must not execute in this case. 
                        foreach (var item in GetAllFeedbacks())
                        {
                            item.Value.ShowVisualFeedback(VisualFeedbackTypes.RecognizingLanguage);
                            if (voiceAssistant == item.Key)
                            {
                                item.Value.PlayLooping(AudioFeedbackTypes.Processing);
                                // The sleep runs while _processingFeedbackTimerLock is held. A
                                // StopProcessingFeedbackTimer call during that second therefore
                                // waits until the callback finishes.
                                Thread.Sleep(1000); // If we played bing, we don't want it to be clipped immediately by the recognized tone.
                            }
                        } 
                    } // ths has been disposed so drop through.
                }
            }, null, _processingFeedbackDelay, Timeout.Infinite);
        }

        /// <summary>
        /// Shared by language stop and cancel. AudioFeedback.Stop is a static call and is not tied
        /// to any one assistant.
        /// </summary>
        private static void DeactivateProcessingFeedback()
        {
            StopProcessingFeedbackTimer();
            foreach (var item in GetAllFeedbacks())
            {
                item.Value.HideVisualFeedback();
            }
            AudioFeedback.Stop();
        }

        private static void StopProcessingFeedbackTimer()
        {
            // This unlocked check skips the lock when nothing is pending. The ?. inside checks
            // again because the field can change between this test and taking the lock.
            if (_processingFeedbackTimer != null)
            {
                lock (_processingFeedbackTimerLock) // Force critical section as timer can get called after this has been disposed from early statements such as update or cannot recognize events, etc
                {
                    _processingFeedbackTimer?.Dispose();
                    _processingFeedbackTimer = null;
                }
            }
        }
    }
}
