/*
 * Handles ZT.Help, which declares no entity enum, by opening the voice assistant help topic and
 * returning whatever HelpAsync reports.
 */
namespace VoiceAssistant.Clients.ZoomText
{
    internal class HelpIntent : IntentHandlerBase
    {
        public HelpIntent() : base("ZT.Help") { }

        public override IReadOnlyList<string> Entities => EnumToStrings();

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
        {
            return await HelpAsync(voiceCommandInfo, targetClientOnly, VoiceAssistantTypeLib.HelpTopics.HelpTopics_VoiceAssistant).ConfigureAwait(false);
        }
    }
}
