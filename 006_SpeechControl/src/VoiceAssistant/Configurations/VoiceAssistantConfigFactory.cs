/*
 * Keeps one shared, reference-counted settings object per product name and major version, each
 * backed by its own XML file under the user's ApplicationData folder. CreateConfiguration either
 * reuses a live instance found by scanning the dictionary keys or builds a new one whose
 * constructor loads the file. ReleaseConfiguration drops the instance once every caller has
 * released it, so the next request reloads from disk. Each property setter compares the new value,
 * raises the matching change event and then rewrites the whole file. Dictionary access is
 * serialized on the dictionary itself, while file access is serialized per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using VoiceAssistant.Shared;

namespace VoiceAssistant.Configurations
{
    internal static class VoiceAssistantConfigFactory
    {
        /// <summary>
        /// Maps each live configuration to the number of outstanding CreateConfiguration calls.
        /// Keys use reference equality because the nested class does not override Equals, so
        /// lookups by product go through FindConfig instead.
        /// </summary>
        private static readonly Dictionary<VoiceAssistantConfig, int> _voiceAssistantConfigDict = new Dictionary<VoiceAssistantConfig, int>();
        /// <summary>
        /// Calls with "Foo"/2023 and then "foo"/2023 return the same instance with a count of 2,
        /// since product matching ignores case. Each call should be matched by one
        /// ReleaseConfiguration so the instance can eventually be dropped.
        /// </summary>
        public static IVoiceAssistantConfig CreateConfiguration(string product, int majorVersion)
        {
            // Lookup and insert happen under one lock, so two threads asking for the same product
            // cannot both create an instance. FindConfig takes the same lock again, which a
            // Monitor-based lock allows on the same thread.
            lock (_voiceAssistantConfigDict)
            {
                VoiceAssistantConfig voiceAssistantConfig = FindConfig(product, majorVersion);
                if (voiceAssistantConfig != null)
                {
                    _voiceAssistantConfigDict[voiceAssistantConfig] += 1;
                    return voiceAssistantConfig;
                }
                voiceAssistantConfig = new VoiceAssistantConfig(product, majorVersion);
                _voiceAssistantConfigDict.Add(voiceAssistantConfig, 1);
                return voiceAssistantConfig;
            }
        }

        public static void ReleaseConfiguration(IVoiceAssistantConfig voiceAssistantConfig)
        {
            // Objects not created by this factory, including null, are ignored.
            if(!(voiceAssistantConfig is VoiceAssistantConfig structuredVoiceAssistantConfig)) {
                return;
            }
            lock (_voiceAssistantConfigDict)
            {
                // Releasing an instance that was already dropped does nothing, so the count never
                // goes below zero.
                if (_voiceAssistantConfigDict.ContainsKey(structuredVoiceAssistantConfig))
                {
                    _voiceAssistantConfigDict[structuredVoiceAssistantConfig] -= 1;
                    // At zero the instance is forgotten. Callers still holding it keep working,
                    // but a later CreateConfiguration builds a fresh one from the file.
                    if (_voiceAssistantConfigDict[structuredVoiceAssistantConfig] <= 0)
                    {
                        _voiceAssistantConfigDict.Remove(structuredVoiceAssistantConfig);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first key matching the product (ignoring case) and the
        /// major version, or null when none is live.
        /// </summary>
        private static VoiceAssistantConfig FindConfig(string product, int majorVersion)
        {
            lock (_voiceAssistantConfigDict)
            {
                foreach (var item in _voiceAssistantConfigDict)
                {
                    VoiceAssistantConfig voiceAssistantConfig = item.Key;
                    if (voiceAssistantConfig.IsSameProduct(product, majorVersion))
                    {
                        return voiceAssistantConfig;
                    }                
                }
                return null;
            }
        }

        /// <summary>
        /// Settings for one product and version, wrapping a VoiceAssistantSettings object that is
        /// loaded from and saved to an XML file. The wrapped object is never null after
        /// construction.
        /// </summary>
        private class VoiceAssistantConfig : IVoiceAssistantConfig
        {
            private VoiceAssistantSettings Settings { get; set; }
            private string _product;
            private int _majorVersion;
            private string _configPath;
            private string _configName;
            public event EventHandler VoiceAssistantEnabledChanged;
            public event EventHandler WakeWordEnabledChanged;
            public event EventHandler WakeWordChanged;
            public event EventHandler AudioFeedbackEnabledChanged;
            public event EventHandler MicrophoneChanged;

            /// <summary>
            /// Serializes Load and Save for this instance only; instances for different products
            /// use separate locks.
            /// </summary>
            private readonly object _settingsFileLock = new object();

            public VoiceAssistantConfig(string product, int majorVersion)
            {
                _product = product;
                _majorVersion = majorVersion;
                // A null or whitespace product leaves both path fields null. Nothing is loaded,
                // ConfigXmlPath becomes an empty string and Save returns without writing.
                if (!string.IsNullOrWhiteSpace(_product))
                {
                    _configName = string.Format("{0}.xml", _product);
                    // Major version 2022 uses a different folder layout. For product "Foo", 2022
                    // gives VoiceAssistant\{VoiceAssistantVersion.Major}\Config\2022\Foo.xml,
                    // while 2023 gives VoiceAssistant\2023\Settings\Foo.xml.
                    if (majorVersion == 2022)
                    {
                        _configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NordaVo\\VoiceAssistant", 
                            VoiceAssistantVersion.Major.ToString(), "Config", _majorVersion.ToString());
                    }
                    else
                    {
                        _configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NordaVo\\VoiceAssistant", 
                            _majorVersion.ToString(), "Settings");
                    }
                    Load();
                }
                // Covers a blank product, a missing file and a failed read, so the property
                // accessors can use Settings without null checks.
                if (Settings == null)
                {
                    Settings = new VoiceAssistantSettings();
                }
            }

            public bool IsSameProduct(string product, int majorVersion)
            {
                // Case-insensitive comparison; string.Compare treats two nulls as equal, so a
                // null-product instance matches a later null request.
                if(string.Compare(_product, product, true) != 0) {
                    return false;
                }
                if (_majorVersion != majorVersion) {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Each setter raises its event and saves only when the value actually changes, so
            /// assigning the current value writes nothing.
            /// </summary>
            public bool VoiceAssistantEnabled
            {
                get
                {
                    return Settings.VoiceAssistantEnabled;
                }
                set
                {
                    if (Settings.VoiceAssistantEnabled != value)
                    {
                        Settings.VoiceAssistantEnabled = value;
                        OnSettingChanged(VoiceAssistantEnabledChanged);
                    }
                }
            }

            public bool WakeWordEnabled
            {
                get
                {
                    return Settings.WakeWordEnabled;
                }
                set
                {
                    if (Settings.WakeWordEnabled != value)
                    {
                        Settings.WakeWordEnabled = value;
                        OnSettingChanged(WakeWordEnabledChanged);
                    }
                }
            }

            /// <summary>
            /// The new index is stored as given, with no bounds check here.
            /// </summary>
            public int WakeWordIndex
            {
                get
                {
                    return Settings.WakeWordIndex;
                }
                set
                {
                    if (Settings.WakeWordIndex != value)
                    {
                        Settings.WakeWordIndex = value;
                        OnSettingChanged(WakeWordChanged);
                    }
                }
            }

            public bool AudioFeedbackEnabled
            {
                get
                {
                    return Settings.AudioFeedbackEnabled;
                }
                set
                {
                    if (Settings.AudioFeedbackEnabled != value)
                    {
                        Settings.AudioFeedbackEnabled = value;
                        OnSettingChanged(AudioFeedbackEnabledChanged);
                    }
                }
            }

            public string Microphone
            {
                get
                {
                    return Settings.Microphone;
                }
                set
                {
                    // Ordinal string comparison, so a change in letter case alone counts as a
                    // change and is saved.
                    if (Settings.Microphone != value)
                    {
                        Settings.Microphone = value;
                        OnSettingChanged(MicrophoneChanged);
                    }
                }
            }

            /// <summary>
            /// Handlers run synchronously on the setter's thread, and Save runs only after they
            /// return. A handler that reads the configuration therefore sees the new value before
            /// it reaches disk.
            /// </summary>
            private void OnSettingChanged(EventHandler eventHandler)
            {
                if (eventHandler != null)
                {
                    eventHandler(this, EventArgs.Empty);
                }

                Save();
            }

            private void Load()
            {
                lock (_settingsFileLock)
                {
                    // Only the first load reads the file; once Settings is set, later calls return
                    // at once.
                    if (Settings != null)
                    {
                        return;
                    }
                    // A missing file leaves Settings null, so the constructor substitutes
                    // defaults.
                    if (File.Exists(ConfigXmlPath))
                    {
                        XmlSerializer serializer = null;
                        try
                        {
                            using (TextReader tr = new StreamReader(ConfigXmlPath))
                            {
                                serializer = new XmlSerializer(typeof(VoiceAssistant.Configurations.VoiceAssistantSettings));
                                // The as-cast gives null when the XML holds a different type, and
                                // that case also falls back to defaults.
                                this.Settings = serializer.Deserialize(tr) as VoiceAssistant.Configurations.VoiceAssistantSettings;
                                if (Settings == null)
                                {
                                    Settings = new VoiceAssistant.Configurations.VoiceAssistantSettings();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A malformed file is logged and Settings stays null, so defaults are
                            // used and the next change overwrites the file.
                            SyraRex.Logging.FSLogError(LogSpeechControl.General, ex, 186u);
                        }
                    }
                }
            }

            private void Save()
            {
                // The path is blank when the product was blank, which leaves this instance
                // memory-only.
                if(string.IsNullOrWhiteSpace(ConfigXmlPath)) {
                    return;
                }
                lock (_settingsFileLock)
                {
                    if (Settings == null)
                    {
                        return;
                    }
                    try
                    {
                        // CreateDirectory builds any missing parent folders and does nothing when
                        // the folder already exists.
                        Directory.CreateDirectory(Path.GetFullPath(_configPath ?? string.Empty)); // ensure directory exists
                        // XmlWriter.Create replaces any existing file, so each save rewrites every
                        // setting, not just the one that changed.
                        using (XmlWriter xw = XmlWriter.Create(ConfigXmlPath, new XmlWriterSettings { Indent = true }))
                        {
                            new XmlSerializer(typeof(VoiceAssistant.Configurations.VoiceAssistantSettings)).Serialize(xw, Settings);
                        }
                    }
                    catch (Exception ex)
                    {
                        SyraRex.Logging.FSLogError(LogSpeechControl.General, ex, 217u);
                    }
                }
            }

            /// <summary>
            /// With both fields null this yields an empty string, which Save treats as the signal
            /// to skip writing.
            /// </summary>
            private string ConfigXmlPath
            {
                get
                {
                    return Path.Combine(_configPath ?? string.Empty, _configName ?? string.Empty);
                }
            }

        }
    }
}
