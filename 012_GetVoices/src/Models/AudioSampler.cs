/*
 * Plays a bundled MP3 sample for the selected voice through one shared instance. Setting
 * CurrentVoice resolves Samples/<name>.mp3 next to the assembly and keeps the path only if that
 * file exists. PlaySampleForCurrentVoice stops any playback, then opens and plays that path.
 * IsPlaying becomes true on play and is cleared by Stop or when the media ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using SyraRex;

namespace GetVoices.Models
{
    internal sealed class AudioSampler
    {
        private string m_currentVoice;
        private string m_currentSamplePath;
        private readonly string m_samplesRoot;

        static AudioSampler()
        {
            Instance = new AudioSampler();
        }

        public static AudioSampler Instance { get; }

        private MediaPlayer m_mediaPlayer = new MediaPlayer();

        private AudioSampler()
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            m_samplesRoot = Path.Combine(dir, "Samples");
            m_mediaPlayer.MediaEnded += OnMediaEnded;
        }

        public string CurrentVoice
        {
            get => m_currentVoice;
            set
            {
                m_currentVoice = value;
                UpdateCurrentSamplePath();
            }
        }

        public bool IsPlaying { get; set; }

        public void PlaySampleForCurrentVoice()
        {
            if (string.IsNullOrEmpty(m_currentSamplePath))
            {
                Logging.FSLogError(Logger.General, "Current sample path is null or empty.");
                return;
            }

            try
            {
                // Stopping first cuts off a sample that is still playing before the player is
                // reopened on the new file.
                Stop();
                m_mediaPlayer.Open(new Uri(m_currentSamplePath));
                m_mediaPlayer.Play();
                IsPlaying = true;
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, e);
            }
        }

        /// <summary>
        /// Checks only the cached path, which UpdateCurrentSamplePath leaves null unless the file
        /// existed when the voice was set.
        /// </summary>
        public bool CanPlaySampleForCurrentVoice() => m_currentSamplePath != null;

        public void Stop()
        {
            m_mediaPlayer.Stop();
            IsPlaying = false;
        }

        private void UpdateCurrentSamplePath()
        {
            // The path is reset first, so a failed lookup disables playback instead of leaving the
            // previous voice's sample in place.
            m_currentSamplePath = null;
            if (string.IsNullOrEmpty(CurrentVoice))
            {
                Logging.FSLogError(Logger.General, "CurrentVoice is null or empty.");
                return;
            }

            // Spaces become underscores, so "Voice One" maps to Samples\Voice_One.mp3.
            string filename = CurrentVoice.Replace(' ', '_') + ".mp3";
            string filePath = Path.Combine(m_samplesRoot, filename);
            if (!File.Exists(filePath))
            {
                Logging.FSLogError(Logger.General, "Expected sample does not exist: {0}", filePath);
                return;
            }

            m_currentSamplePath = filePath;
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            IsPlaying = false;
        }
    }
}
