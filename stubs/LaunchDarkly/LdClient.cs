// Stand-in for the LaunchDarkly client SDK's LdClient (LaunchDarkly.Sdk.Client, not served). Instead of the
// LaunchDarkly service it reads the flag values from a local flag file in LaunchDarkly's simple file-data form,
// {"flagValues": {"<flag key>": <value>, ...}}, whose path the environment variable LAUNCHDARKLY_FLAG_FILE names.
// It watches that file and raises FlagTracker.FlagValueChanged for each flag whose value changes in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using LaunchDarkly.Sdk.Client.Interfaces;

namespace LaunchDarkly.Sdk.Client
{
    public sealed class ConfigurationBuilder
    {
        public enum AutoEnvAttributes
        {
            Enabled,
            Disabled,
        }
    }

    public sealed class LdClient : IDisposable
    {
        /// <summary>The setting that names the flag file.</summary>
        public const string FlagFileVariable = "LAUNCHDARKLY_FLAG_FILE";

        private static readonly object s_instanceLock = new object();
        private static LdClient s_instance;

        private readonly object _flagsLock = new object();
        private readonly string _flagFile;
        private readonly Tracker _flagTracker = new Tracker();
        private Dictionary<string, LdValue> _flags = new Dictionary<string, LdValue>();
        private FileSystemWatcher _watcher;

        private LdClient(string mobileKey, Context context, string flagFile)
        {
            MobileKey = mobileKey;
            Context = context;
            _flagFile = flagFile;
        }

        /// <summary>The client made by the last Init, until it is disposed.</summary>
        public static LdClient Instance => s_instance;

        internal string MobileKey { get; }
        internal Context Context { get; }

        public bool Initialized { get; private set; }

        public IFlagTracker FlagTracker => _flagTracker;

        /// <summary>
        /// This stub ignores maxWaitTime and autoEnvAttributes and reads the flag file at once; the
        /// real Init waits up to maxWaitTime for flags from LaunchDarkly, and when
        /// autoEnvAttributes is Enabled it adds automatic environment attributes to the context.
        /// </summary>
        public static LdClient Init(string mobileKey, ConfigurationBuilder.AutoEnvAttributes autoEnvAttributes, Context context, TimeSpan maxWaitTime)
        {
            var client = new LdClient(mobileKey, context, Environment.GetEnvironmentVariable(FlagFileVariable));
            lock (s_instanceLock)
            {
                s_instance?.Dispose();
                s_instance = client;
            }
            client.Start();
            return client;
        }

        private void Start()
        {
            if (string.IsNullOrWhiteSpace(_flagFile))
                return;
            var flags = ReadFlagFile();
            if (flags == null)
                return;
            lock (_flagsLock)
                _flags = flags;
            Initialized = true;

            string fullPath = Path.GetFullPath(_flagFile);
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.CreationTime,
            };
            _watcher.Changed += (s, e) => Reload();
            _watcher.Created += (s, e) => Reload();
            _watcher.Renamed += (s, e) => Reload();
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>Reads {"flagValues": {...}}; null when the file is missing or not (yet) complete JSON.</summary>
        private Dictionary<string, LdValue> ReadFlagFile()
        {
            try
            {
                using var document = JsonDocument.Parse(File.ReadAllText(_flagFile));
                var flags = new Dictionary<string, LdValue>();
                if (document.RootElement.TryGetProperty("flagValues", out JsonElement flagValues))
                {
                    foreach (JsonProperty flag in flagValues.EnumerateObject())
                        flags[flag.Name] = new LdValue(flag.Value);
                }
                return flags;
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
            catch (JsonException) { return null; }
        }

        private void Reload()
        {
            var changes = new List<FlagValueChangeEvent>();
            lock (_flagsLock)
            {
                if (!Initialized)
                    return;
                var flags = ReadFlagFile();
                if (flags == null)
                    return;
                foreach (var flag in flags)
                {
                    if (!_flags.TryGetValue(flag.Key, out LdValue old) || old.ToJsonString() != flag.Value.ToJsonString())
                        changes.Add(new FlagValueChangeEvent(flag.Key, flag.Value));
                }
                foreach (var flag in _flags)
                {
                    if (!flags.ContainsKey(flag.Key))
                        changes.Add(new FlagValueChangeEvent(flag.Key, default));
                }
                _flags = flags;
            }
            foreach (var change in changes)
                _flagTracker.Raise(this, change);
        }

        public IDictionary<string, LdValue> AllFlags()
        {
            lock (_flagsLock)
                return new Dictionary<string, LdValue>(_flags);
        }

        public EvaluationDetail<bool> BoolVariationDetail(string key, bool defaultValue)
        {
            if (!Initialized)
                return new EvaluationDetail<bool>(defaultValue, null, new EvaluationReason(EvaluationReasonKind.Error, EvaluationErrorKind.ClientNotReady));
            LdValue value;
            lock (_flagsLock)
            {
                if (!_flags.TryGetValue(key, out value))
                    return new EvaluationDetail<bool>(defaultValue, null, new EvaluationReason(EvaluationReasonKind.Error, EvaluationErrorKind.FlagNotFound));
            }
            if (!value.IsBool)
                return new EvaluationDetail<bool>(defaultValue, null, new EvaluationReason(EvaluationReasonKind.Error, EvaluationErrorKind.WrongType));
            // This stub reports variation index 0 and reason Fallthrough for every boolean flag it
            // finds, whereas the real client reports the index and reason from the flag's actual
            // evaluation.
            return new EvaluationDetail<bool>(value.AsBool, 0, new EvaluationReason(EvaluationReasonKind.Fallthrough, null));
        }

        public void Dispose()
        {
            _watcher?.Dispose();
            _watcher = null;
            Initialized = false;
            lock (s_instanceLock)
            {
                if (s_instance == this)
                    s_instance = null;
            }
        }

        private sealed class Tracker : IFlagTracker
        {
            public event EventHandler<FlagValueChangeEvent> FlagValueChanged;

            internal void Raise(object sender, FlagValueChangeEvent change) => FlagValueChanged?.Invoke(sender, change);
        }
    }
}

namespace LaunchDarkly.Sdk.Client.Interfaces
{
    public interface IFlagTracker
    {
        event EventHandler<FlagValueChangeEvent> FlagValueChanged;
    }

    /// <summary>A flag whose value changed; NewValue is null when the flag was removed.</summary>
    public sealed class FlagValueChangeEvent
    {
        /// <summary>
        /// This stub's event carries only the key and the new value; the real SDK's event also
        /// gives the old value and whether the flag was deleted.
        /// </summary>
        internal FlagValueChangeEvent(string key, LdValue newValue)
        {
            Key = key;
            NewValue = newValue;
        }

        public string Key { get; }
        public LdValue NewValue { get; }
    }
}
