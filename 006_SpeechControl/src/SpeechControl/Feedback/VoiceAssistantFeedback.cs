/*
 * Keeps one session's feedback switches and the hosts' visual feedback callbacks.
 * ShowVisualFeedback first checks the master switch and the type's switch. It then calls every
 * registered callback, or, when none is registered, the static ShowWindow delegate.
 * HideVisualFeedback always calls HideWindow and then every callback. Audio goes to AudioFeedback
 * only when both the audio master switch and the type's switch are on. Both dictionaries and the
 * callback list are guarded by one lock, the list itself. Callbacks are copied out under that lock
 * and run outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VoiceAssistant.Shared;
using VoiceAssistantTypeLib;

namespace SpeechControl.Feedback
{
    /// <summary>
    /// The feedback of one Voice Assistant session: the visual feedback (the hosts' registered IVoiceAssistantFeedback
    /// callbacks, or else the server's own window) and the audio feedback, each switched on and off as a whole and by type.
    /// </summary>
    internal class VoiceAssistantFeedback
    {
        /// <summary>
        /// A type absent from a dictionary counts as on, so every type reads as enabled even before
        /// Initialize runs.
        /// </summary>
        private readonly Dictionary<VisualFeedbackTypes, bool> _visualFeedbackStates = new Dictionary<VisualFeedbackTypes, bool>();
        private readonly Dictionary<AudioFeedbackTypes, bool> _audioFeedbackStates = new Dictionary<AudioFeedbackTypes, bool>();
        /// <summary>
        /// Doubles as the lock for both state dictionaries.
        /// </summary>
        private readonly List<IVoiceAssistantFeedback> _feedbackCallbacks = new List<IVoiceAssistantFeedback>();

        /// <summary>The server's own feedback window (set by the program that runs the window's dispatcher).</summary>
        internal static Action<VisualFeedbackTypes> ShowWindow { get; set; }
        /// <summary>
        /// These are static, so every session shares them. While they are unset, the ?.Invoke calls
        /// below do nothing.
        /// </summary>
        internal static Action HideWindow { get; set; }

        /// <summary>
        /// Checked only when feedback is shown or played. IsVisualFeedbackEnabled ignores it.
        /// </summary>
        public bool VisualFeedbackEnabled { get; set; } = true;

        public bool AudioFeedbackEnabled { get; set; } = true;

        /// <summary>Every feedback type on, as a new session starts.</summary>
        public void Initialize()
        {
            lock (_feedbackCallbacks)
            {
                foreach (VisualFeedbackTypes type in Enum.GetValues(typeof(VisualFeedbackTypes)))
                {
                    _visualFeedbackStates[type] = true;
                }
                foreach (AudioFeedbackTypes type in Enum.GetValues(typeof(AudioFeedbackTypes)))
                {
                    _audioFeedbackStates[type] = true;
                }
            }
        }

        /// <summary>
        /// Hides first, while the callbacks are still registered, so each host is told to hide
        /// before the list is emptied. The per-type states are kept until Initialize resets them.
        /// </summary>
        public void Destroy()
        {
            HideVisualFeedback();
            lock (_feedbackCallbacks)
            {
                _feedbackCallbacks.Clear();
            }
        }

        public void SetVisualFeedbackEnabled(VisualFeedbackTypes type, bool enabled)
        {
            lock (_feedbackCallbacks)
            {
                _visualFeedbackStates[type] = enabled;
            }
        }

        public bool IsVisualFeedbackEnabled(VisualFeedbackTypes type)
        {
            lock (_feedbackCallbacks)
            {
                // Returns true when the type has never been set, and the stored value otherwise.
                // For example, after SetVisualFeedbackEnabled(RecognizingSpeech, false) it returns
                // false for that type and still true for every other type.
                return !_visualFeedbackStates.TryGetValue(type, out bool enabled) || enabled;
            }
        }

        public void SetAudioFeedbackEnabled(AudioFeedbackTypes type, bool enabled)
        {
            lock (_feedbackCallbacks)
            {
                _audioFeedbackStates[type] = enabled;
            }
        }

        public bool IsAudioFeedbackEnabled(AudioFeedbackTypes type)
        {
            lock (_feedbackCallbacks)
            {
                return !_audioFeedbackStates.TryGetValue(type, out bool enabled) || enabled;
            }
        }

        public void AddFeedbackCallback(IVoiceAssistantFeedback feedbackCallback)
        {
            lock (_feedbackCallbacks)
            {
                // Null is ignored and a repeat registration is skipped, so a callback added twice
                // is called only once per show.
                if (feedbackCallback != null && !_feedbackCallbacks.Contains(feedbackCallback))
                {
                    _feedbackCallbacks.Add(feedbackCallback);
                }
            }
        }

        public void RemoveFeedbackCallback(IVoiceAssistantFeedback feedbackCallback)
        {
            lock (_feedbackCallbacks)
            {
                // Removing a callback that is not in the list leaves the list unchanged.
                _feedbackCallbacks.Remove(feedbackCallback);
            }
        }

        public void ShowVisualFeedback(VisualFeedbackTypes type)
        {
            if (!VisualFeedbackEnabled || !IsVisualFeedbackEnabled(type))
            {
                return;
            }

            var callbacks = GetFeedbackCallbacks();
            // The server's window is a fallback only: if even one host callback is registered, the
            // window is not shown.
            if (callbacks.Length == 0)
            {
                ShowWindow?.Invoke(type);
                return;
            }

            foreach (var callback in callbacks)
            {
                // A throwing callback is logged, and the remaining callbacks still run.
                try
                {
                    callback.ShowVisualFeedback(type);
                }
                catch (Exception ex)
                {
                    ExceptionLogging.Log(nameof(ShowVisualFeedback), ex);
                }
            }
        }

        public void HideVisualFeedback()
        {
            // Unlike showing, hiding ignores the enabled switches and always reaches the window as
            // well as every callback.
            HideWindow?.Invoke();
            foreach (var callback in GetFeedbackCallbacks())
            {
                try
                {
                    callback.HideVisualFeedback();
                }
                catch (Exception ex)
                {
                    ExceptionLogging.Log(nameof(HideVisualFeedback), ex);
                }
            }
        }

        /// <summary>
        /// Passes false for looping. PlayLooping passes true for the same type.
        /// </summary>
        public void Play(AudioFeedbackTypes type)
        {
            if (IsAudioOn(type))
            {
                AudioFeedback.Play(type, false);
            }
        }

        public void PlaySync(AudioFeedbackTypes type)
        {
            if (IsAudioOn(type))
            {
                AudioFeedback.PlaySync(type);
            }
        }

        public void PlayLooping(AudioFeedbackTypes type)
        {
            if (IsAudioOn(type))
            {
                AudioFeedback.Play(type, true);
            }
        }

        private bool IsAudioOn(AudioFeedbackTypes type)
        {
            return AudioFeedbackEnabled && IsAudioFeedbackEnabled(type);
        }

        /// <summary>
        /// Returns a snapshot, so callbacks can register or unregister while the copy is being
        /// iterated.
        /// </summary>
        private IVoiceAssistantFeedback[] GetFeedbackCallbacks()
        {
            lock (_feedbackCallbacks)
            {
                return _feedbackCallbacks.ToArray();
            }
        }
    }
}
