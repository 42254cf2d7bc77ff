/*
 * Plays the feedback sounds through one shared SoundPlayer guarded by a lock. Starting a sound
 * stops and disposes the one before it, and Stop ends whatever is playing. File names come from
 * the enum member's name, and playback errors are logged rather than thrown.
 */
using System;
using System.IO;
using VoiceAssistant.Shared;

namespace SpeechControl.Feedback
{
    /// <summary>
    /// Plays the feedback sounds, Feedback\Sounds\&lt;type&gt;.wav beside the program, one at a time (Windows sound player).
    /// A missing sound file plays nothing.
    /// </summary>
    internal static class AudioFeedback
    {
        private static readonly object _lock = new object();
        private static IDisposable _player;

        public static string GetSoundFile(AudioFeedbackTypes type)
        {
            return Path.Combine(AppContext.BaseDirectory, "Feedback", "Sounds", type + ".wav");
        }

        public static void Play(AudioFeedbackTypes type, bool looping)
        {
            var file = GetSoundFile(type);
            // When the file is missing nothing is started, and a sound already playing keeps
            // going.
            if (File.Exists(file))
            {
                Start(file, looping, false);
            }
        }

        public static void PlaySync(AudioFeedbackTypes type)
        {
            var file = GetSoundFile(type);
            if (File.Exists(file))
            {
                Start(file, false, true);
            }
        }

        public static void Stop()
        {
            lock (_lock)
            {
                if (_player != null)
                {
                    StopPlayer();
                }
            }
        }

        private static void Start(string file, bool looping, bool sync)
        {
            try
            {
                System.Media.SoundPlayer player;
                // Only the swap of the player happens under the lock, and playing happens outside
                // it. A PlaySync that blocks until its sound ends therefore does not keep Stop or
                // another Start waiting.
                lock (_lock)
                {
                    if (_player != null)
                    {
                        StopPlayer();
                    }
                    player = new System.Media.SoundPlayer(file);
                    _player = player;
                }

                if (sync)
                {
                    player.PlaySync();
                }
                else if (looping)
                {
                    player.PlayLooping();
                }
                else
                {
                    player.Play();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log(nameof(AudioFeedback), ex);
            }
        }

        /// <summary>
        /// Callers must hold the lock. The field is cleared before stopping so it never points at a
        /// disposed player, and the cast holds because only Start assigns the field.
        /// </summary>
        private static void StopPlayer()
        {
            var player = (System.Media.SoundPlayer)_player;
            _player = null;
            player.Stop();
            player.Dispose();
        }
    }
}
