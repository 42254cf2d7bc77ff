/*
 * Names for the server mutex, server-started event and client mutex, each built from a prefix,
 * major version 2 and a fixed suffix; bumping the version renames all three.
 */
namespace SpeechControlConstants
{
    class SpeechControlConstants
    {
        public const int VoiceAssistantMajorVersionStr = 2;
        public static string ServerMutexName = "VoiceAssistant" + VoiceAssistantMajorVersionStr + "_8033E451-706A-47C8-BC65-D23ED145E485";
        public static string ServerStartedEventName = "VoiceAssistant" + VoiceAssistantMajorVersionStr + "_D1A30BE0-0469-453C-9293-BF2AE89481D6";
        public static string ClientMutexName = "VoiceAssistantClient" + VoiceAssistantMajorVersionStr + "_E079FDCF-3D3F-4419-9950-E60CA47DAD8E";
    }
}
