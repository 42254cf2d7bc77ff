/*
 * Writes a snapshot of feature gate states, plus an online flag, as indented JSON to a per-product
 * diagnostics file. Dump gets its target from GetDiagnosticsFilePath. That path sits in the same
 * data root as the settings file but under a Diagnostics subfolder, so the two files stay apart.
 * The single shared instance doubles as the lock for writes, and every failure is logged rather
 * than thrown.
 */
using SyraRex;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Serialization;
using System.Text.Json;
using System;
using static SyraRex.LogComponent;

#nullable enable

namespace GateManagerManaged
{
    /// <summary>
    /// Writes feature gate diagnostics files.
    /// </summary>
    internal class FeatureGatesDiagnostics
    {
        /// <summary>
        /// Diagnostics singleton
        /// </summary>
        public static FeatureGatesDiagnostics Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Creates the folder if needed and overwrites any earlier file. A null isOnline is
        /// recorded as false, and a null featureGates map is left out of the JSON by the
        /// ignore-null option. Path, I/O and serialization errors are only logged, so the caller
        /// cannot tell whether the file was written.
        /// </summary>
        public void Dump(string product, Version version, bool? isOnline, bool isInteractiveUser, Dictionary<string, bool> featureGates)
        {
            var diagnosticsFile = GetDiagnosticsFilePath(product, version, isInteractiveUser);
            if (string.IsNullOrWhiteSpace(diagnosticsFile))
            {
                Logging.FSLogError(LogGateManager.General, "Dump: Disgnostics file path is not set.");
                return;
            }
            try
            {
                // Make sure the data directory exists.
                var configDir = Path.GetDirectoryName(diagnosticsFile);
                if (configDir == null)
                {
                    Logging.FSLogError(LogGateManager.General, "Dump: Disgnostics file path was not found.");
                    return;
                }
                if (!Directory.Exists(configDir))
                {
                    Directory.CreateDirectory(configDir);
                }

                // Write the file.
                var diagnostics = new FeatureGatesDiagnosticsJson()
                {
                    IsOnline = isOnline ?? false,
                    FeatureGates = featureGates,
                };
                var options = new JsonSerializerOptions()
                {
                    WriteIndented = true,
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                };
                var json = JsonSerializer.Serialize(diagnostics, options);
                // Keeps concurrent Dump calls in this process from writing the file at the same
                // time; this lock is separate from the settings factory's.
                lock (_instance)
                {
                    File.WriteAllText(diagnosticsFile, json);
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(LogGateManager.General, ex);
            }
        }

        /// <summary>
        /// Returns an empty string, after logging, when product is blank, version is null or the
        /// data root is unavailable. Only the major version counts: product "Demo" at 12.3 maps to
        /// &lt;root&gt;\Diagnostics\12\Demo.json, shared by every 12.x.
        /// </summary>
        internal static string GetDiagnosticsFilePath(string product, Version version, bool isInteractiveUser)
        {
            if (string.IsNullOrWhiteSpace(product) || version == null)
            {
                Logging.FSLogError(LogGateManager.General, "GetDiagnosticsFilePath: Product name or version is not set.");
                return string.Empty;
            }
            var dataRoot = FeatureGateSettingsFactory.GetGateManagerDirectory(isInteractiveUser);
            if (string.IsNullOrWhiteSpace(dataRoot))
            {
                Logging.FSLogError(LogGateManager.General, "v: Gate Manager directory is not set.");
                return string.Empty;
            }
            var configFilename = $"{product}.json";
            return Path.Combine(dataRoot, "Diagnostics", version.Major.ToString(), configFilename);
        }

        private static FeatureGatesDiagnostics _instance = new FeatureGatesDiagnostics();
    }

    internal class FeatureGatesDiagnosticsJson
    {
        public bool IsOnline { get; set; }
        public Dictionary<string, bool>? FeatureGates { get; set; }
    }
}
