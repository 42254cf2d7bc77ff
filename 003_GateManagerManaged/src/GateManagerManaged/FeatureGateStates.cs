/*
 * Defines the per-product feature gate settings document and loads and saves it as JSON. Each gate
 * holds three optional flags, where null means unset. The factory singleton builds the file path
 * from the product, the major version and whether the caller is an interactive user. It then reads
 * or writes that file under a lock on itself. While Override is set, Load returns it and Save does
 * nothing, so the disk is bypassed.
 */
using SyraRex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using static SyraRex.LogComponent;

#nullable enable

namespace GateManagerManaged
{
	public class FeatureGateSettings
	{
		public string Version { get; set; } = string.Empty;
		public Dictionary<string, FeatureGateSetting> FeatureGates { get; set; } = new Dictionary<string, FeatureGateSetting>();


		/// <summary>
		/// Constructor
		/// </summary>
		public FeatureGateSettings()
		{
		}
		/// <summary>
		/// A null version becomes an empty string; the dictionary reference is kept, not copied, so
		/// later changes by the caller show up here.
		/// </summary>
		public FeatureGateSettings(Version version, Dictionary<string, FeatureGateSetting> featureGates)
		{
			Version = version?.ToString() ?? string.Empty;
			FeatureGates = featureGates;
		}
	}

	public class FeatureGateSetting
	{
		/// <summary>
		/// EAP feature is enabled by the user.
		/// This is stored in "dataRoot\NordaVo\GateManager\VersionMajor\Product.json"
		/// </summary>
		public bool? UserEnabled { get; set; }

		/// <summary>
		/// EAP feature is enabled by the service deployer.
		/// </summary>
		public bool? ServiceEnabled { get; set; }

		/// <summary>
		/// EAP feature is forcefully visible by the user for information purpose.
		/// </summary>
		public bool? ForceVisible { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public FeatureGateSetting() { }
		public FeatureGateSetting(bool? userEnabled, bool? serviceEnabled, bool? forceVisible)
		{
			UserEnabled = userEnabled;
			ServiceEnabled = serviceEnabled;
			ForceVisible = forceVisible;
		}

		/// <summary>
		/// True when at least one flag is set; a gate with all three null is saved as an empty JSON
		/// object, since Save omits nulls.
		/// </summary>
		public bool HasValues()
		{
			if (UserEnabled.HasValue) return true;
			if (ServiceEnabled.HasValue) return true;
			if (ForceVisible.HasValue) return true;
			return false;
		}
	}

	/// <summary>
	/// Loads and saves feature gate settings.
	/// </summary>
	internal class FeatureGateSettingsFactory
	{
		/// <summary>
		/// Constructor
		/// </summary>
		private FeatureGateSettingsFactory() { }

		/// <summary>
		/// Factory singleton
		/// </summary>
		public static FeatureGateSettingsFactory Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// When non-null, Load returns this object as is and Save refuses to write.
		/// </summary>
		public FeatureGateSettings? Override { get; set; }

		/// <summary>
		/// Never returns null. A blank path, a missing file, unreadable or malformed JSON, or JSON
		/// that deserializes to null each yield a new empty settings object. Default serializer
		/// options match property names case-sensitively, as Save writes them.
		/// </summary>
		public FeatureGateSettings Load(string product, Version version, bool isInteractiveUser)
		{
			if (Override != null) { return Override; }
			var featureStateFile = GetSettingsFilePath(product, version, isInteractiveUser);
			if (string.IsNullOrWhiteSpace(featureStateFile))
			{
				Logging.FSLogError(LogGateManager.General, "Feature gate settings path is not set.");
				return new FeatureGateSettings();
			}
			if (!File.Exists(featureStateFile))
			{
				Logging.FSLog(LogGateManager.General, "Feature gate settings file does not exist.");
				return new FeatureGateSettings();
			}
			try
			{
				var json = string.Empty;
				lock (_instance)
				{
					json = File.ReadAllText(featureStateFile);
				}
				Logging.FSLogInformation(LogGateManager.General, $"Loading feature states from {featureStateFile}.");
				var featureGateSettings = JsonSerializer.Deserialize<FeatureGateSettings>(json);
				if (featureGateSettings != null) return featureGateSettings;
            }
			catch (Exception ex)
			{
                Logging.FSLogError(LogGateManager.General, ex);
            }
            return new FeatureGateSettings();
		}

		/// <summary>
		/// Serializes indented with null flags omitted, creates the folder if needed, then
		/// overwrites the file under the same lock Load reads with. Failures are logged and
		/// swallowed.
		/// </summary>
		public void Save(string product, Version version, bool isInteractiveUser, FeatureGateSettings featureGateSettings)
		{
            if (Override != null)
			{ 
				Logging.FSLogError(LogGateManager.General, "Override is set so we should not save.");
				return;
			}
			var featureStateFile = GetSettingsFilePath(product, version, isInteractiveUser);
			if (string.IsNullOrWhiteSpace(featureStateFile))
			{
                Logging.FSLogError(LogGateManager.General, "Feature gate settings file path is not set.");
                return;
            }
            try
			{
				// Confirm the directory exists.
				var configDir = Path.GetDirectoryName(featureStateFile);
				if (configDir == null)
				{
                    Logging.FSLogError(LogGateManager.General, "Feature gate settings path was not found.");
					return;
                }
				if (!Directory.Exists(configDir))
				{
					Directory.CreateDirectory(configDir);
				}

				//write the json file
				var options = new JsonSerializerOptions() 
				{ 
					WriteIndented = true,
                    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
                };
                var json = JsonSerializer.Serialize(featureGateSettings, options);
				Logging.FSLogInformation(LogGateManager.General, $"Saving feature states to {featureStateFile}.");
				lock (_instance)
				{
					File.WriteAllText(featureStateFile, json);
				}
			}
			catch (Exception ex)
			{
                Logging.FSLogError(LogGateManager.General, ex);
            }
		}

		/// <summary>
		/// Gets the gate manager data directory.
		/// </summary>
		internal static string GetGateManagerDirectory(bool isInteractiveUser)
		{
			try
			{
				string specialDirectory;
				// Interactive users get a folder under their own application data; other callers
				// use the machine-wide common application data folder, so each kind keeps separate
				// settings.
				if (isInteractiveUser)
				{
					specialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.None);
				}
				else
				{
					specialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.None);
				}
				return Path.Combine(specialDirectory, "NordaVo", "GateManager");
			}
			catch (Exception ex)
			{
				Logging.FSLogError(LogGateManager.General, ex);
			}
			// Reached only when the folder lookup throws; callers treat the empty string as no
			// path.
			return string.Empty;
		}

		/// <summary>
		/// Gets the specific feature state file path.
		/// </summary>
		internal static string GetSettingsFilePath(string product, Version version, bool isInteractiveUser)
		{
			// A blank product or null version gives an empty path, which Load and Save treat as a
			// logged no-op.
			if (string.IsNullOrWhiteSpace(product) || version == null)
			{
				Logging.FSLogError(LogGateManager.General, "Product name or version is not set.");
				return string.Empty;
			}
			var dataRoot = GetGateManagerDirectory(isInteractiveUser);
			if (string.IsNullOrWhiteSpace(dataRoot))
			{
				Logging.FSLogError(LogGateManager.General, "Gate Manager directory is not set.");
				return string.Empty;
			}
			var configFilename = $"{product}.json";
			// Only the major version picks the folder: "Demo" at 12.3 resolves to
			// <root>\12\Demo.json, so all 12.x releases share one settings file.
			return Path.Combine(dataRoot, version.Major.ToString(), configFilename);
		}

		/// <summary>
		/// Factory singleton
		/// </summary>
		private static FeatureGateSettingsFactory _instance = new FeatureGateSettingsFactory();
	}
}
