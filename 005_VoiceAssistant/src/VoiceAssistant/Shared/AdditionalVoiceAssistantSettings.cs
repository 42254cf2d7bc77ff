/*
 * Loads optional endpoint and environment overrides from a JSON file under the user's roaming
 * application data folder, once, when the type is first used. The static constructor builds the
 * single instance and runs Read, and the getters then serve the parsed values or their fallbacks.
 * A missing, empty, unreadable or unparseable file leaves the parsed settings null, so every
 * getter falls back.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using SyraRex;
using System.IO;

namespace VoiceAssistant.Shared
{
  /// <summary>
  /// JSON shape of the override file; property names are lowercase so they match the file's keys
  /// under the serializer's default case-sensitive matching.
  /// </summary>
  internal sealed class AdditionalSettingsFile
  {
    public string comment { get; set; } = "";
    public string keyServiceEnvironment { get; set; } = "production";
    public List<LuisEndpointServiceDefinition> luisEndpointSettings { get; set; } = new List<LuisEndpointServiceDefinition>();
    public List<SpeechEndpointServiceDefinition> speechEndpointSettings { get; set; } = new List<SpeechEndpointServiceDefinition>();
  }

  public sealed class AdditionalVoiceAssistantSettings
  {
    public static AdditionalVoiceAssistantSettings Instance { get; }
    
    static AdditionalVoiceAssistantSettings()
    {
      Instance = new AdditionalVoiceAssistantSettings();
      Instance.Read();
    }
    private AdditionalVoiceAssistantSettings() { }

    private static string _voiceAssistantAdditionalSettings = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NordaVo\\VoiceAssistant\\additionalVoiceAssistantSettings.json");
    private AdditionalSettingsFile _additionalSettings;

 
    private void Read()
    {
      var jsonString = "";
      try
      {
        if (File.Exists(_voiceAssistantAdditionalSettings))
        {
          jsonString = File.ReadAllText(_voiceAssistantAdditionalSettings);
        }
        else
          return;
      }
      catch (Exception ex)
      {
        Logging.FSLogError(LogSpeechControl.General, "Cannot read " + _voiceAssistantAdditionalSettings + ex.Message);
        return;
      }

      if (string.IsNullOrWhiteSpace(jsonString))
        return;

      try
      {
        _additionalSettings = JsonSerializer.Deserialize<AdditionalSettingsFile>(jsonString);
        // Every definition read from the file is stamped as coming from the override file,
        // replacing any source value the JSON held.
        _additionalSettings?.luisEndpointSettings?.ForEach(o => o.source = ServiceDefinitionSource.OverrideFile);
        _additionalSettings?.speechEndpointSettings?.ForEach(o => o.source = ServiceDefinitionSource.OverrideFile);
      }
      catch (Exception ex)
      {
        Logging.FSLogError(LogSpeechControl.General, "Cannot parse" + _voiceAssistantAdditionalSettings + ex.Message);
        return;
      } 

    }

    /// <summary>
    /// Yields "production" only when the file parsed and left out the key; with no parsed file, or
    /// an explicit null, it yields an empty string.
    /// </summary>
    public string GetKeyserviceEnvironment() => _additionalSettings?.keyServiceEnvironment ?? "";

    /// <summary>
    /// Returns the parsed list itself when present, otherwise a new empty list on each call.
    /// </summary>
    public List<LuisEndpointServiceDefinition> GetLuisEndpointSettings() => _additionalSettings?.luisEndpointSettings ?? new List<LuisEndpointServiceDefinition>();
    public List<SpeechEndpointServiceDefinition> GetSpeechEndpointSettings() => _additionalSettings?.speechEndpointSettings ?? new List<SpeechEndpointServiceDefinition>();
  }
}
