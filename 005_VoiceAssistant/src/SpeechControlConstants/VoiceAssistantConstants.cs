using VoiceAssistant.Shared;

namespace SpeechControlConstants
{
  // This file has the constants that will be used across the voiceassistant, tray, and jaws client.

  internal class SpeechControlConstants
  {
    public const int VoiceAssistantMajorVersionStr = VoiceAssistantVersion.Major;
    

    public static string ServerMutexName = string.Format("VoiceAssistant{0}_8033E451-706A-47C8-BC65-D23ED145E485", VoiceAssistantMajorVersionStr); // indicates that only one server should be created.
    public static string ServerStartedEventName = string.Format("VoiceAssistant{0}_D1A30BE0-0469-453C-9293-BF2AE89481D6", VoiceAssistantMajorVersionStr); // shared event to indicate when the server started.
    public static string ClientMutexName = string.Format("VoiceAssistantClient{0}_E079FDCF-3D3F-4419-9950-E60CA47DAD8E", VoiceAssistantMajorVersionStr);    // indicates that only one client should be created.
  }
}

namespace VoiceAssistant.Shared
{
  public static class VoiceAssistantVersion
  {
    public const int Major = 2;
  }
}
