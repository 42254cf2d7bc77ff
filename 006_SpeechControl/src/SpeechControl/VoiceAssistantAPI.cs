namespace SpeechControl
{
    /// <summary>
    /// HRESULTs of the Voice Assistant API that hosts' callbacks return (facility 0x44F, as SpeechControlHResults).
    /// </summary>
    internal static class VoiceAssistantAPI
    {
        public const uint eFAIL = 0x844F1002;                // VoiceAssistant.HR_FAIL
        public const uint eALREADY_INITIALIZED = 0x844F1005; // SpeechControlHResults.E_ALREADY_INITIALIZED
        public const uint eALREADY_ENABLED = 0x844F1007;     // SpeechControlHResults.E_ALREADY_ENABLED
        public const uint eALREADY_DISABLED = 0x844F1010;    // a callback cancelled the action: VoiceAssistant.HR_CALLBACK_CANCELED
    }
}
