/*
 * Defines the serializable shape of one diagnostic snapshot: a timestamp, the reason it was taken,
 * an error string and three sections for general state, microphones and service connections.
 * DiagnosticLog appends these records to its JSON file, so every type here keeps a public
 * parameterless constructor and settable properties.
 */
using System;
using System.Collections.Generic;

namespace VoiceAssistant.Shared.Diagnostic
{
  public class DiagnosticRecord
  {
    public enum RunReason
    {
      EnabledChanged,
      WakeWordEnabledChanged,
      MicrophoneChanged,
      ServiceDefinitionsGathered,
      ResetOnError,
    }

    /// <summary>
    /// Used by deserialization; leaves TimeStamp and DiagnosticRunReason null.
    /// </summary>
    public DiagnosticRecord() { }
    public DiagnosticRecord(RunReason runReason)
    {
      // Both values are stored as text: the "R" pattern gives RFC 1123 style, and the reason is
      // kept by its enum name rather than its number.
      TimeStamp = DateTime.Now.ToString("R");
      DiagnosticRunReason = runReason.ToString();
    }

    // Public members
    public string TimeStamp { get; set; }
    public string DiagnosticRunReason { get; set; }

    public string Error { get; set; } = string.Empty;

    // section containers.
    public GeneralDiagnosticSection General { get; set; }
    /// <summary>
    /// Like General, this and Connections stay null until a caller assigns them, and are then
    /// written as null in the JSON.
    /// </summary>
    public InputDiagnosticSection Input { get; set; }
    public ConnectionsDiagnosticSection Connections { get; set; }



    // Section definitions.
    public class GeneralDiagnosticSection
    {
      public GeneralDiagnosticSection() { }
      public bool VoiceAssistantEnabled { get; set; }
      public bool WakeWordListeningEnabled { get; set; }
      public bool VoiceAssistantInitialized { get; set; }
    }

    public class InputDiagnosticSection
    {
      public InputDiagnosticSection() { }
      /// <summary>
      /// The placeholder text stays when no microphone is assigned; the list starts empty rather
      /// than null.
      /// </summary>
      public string CurrentMicrophone { get; set; } = "No Microphone Detected";
      public List<MicrophoneInfo> AvailableMicrophones { get; set; } = new List<MicrophoneInfo>();
    }

    public class ConnectionsDiagnosticSection
    {
      public ConnectionsDiagnosticSection() { }
      public bool InternetConnected { get; set; }
      public string KeyServiceEnvironment { get; set; }

      public LanguageRecognitionServiceInfo LanguageRecognitionService { get; set; }
      public SpeechRecognitionServiceInfo SpeechRecognitionService { get; set; }

      // Definition of sub definitions.
      public class LanguageRecognitionServiceInfo
      {
        public string FriendlyName { get; set; }
        public string Product { get; set; }
        public string Language { get; set; }
        public string Slot { get; set; }
        public string AppId { get; set; }
        public string Source { get; set; }
      }

      public class SpeechRecognitionServiceInfo
      {
        public string FriendlyName { get; set; }
        public string Product { get; set; }
        public string Language { get; set; }
        public string Region { get; set; }
        public string Id { get; set; }
        public string Source { get; set; }
      }
    }
  }
}
