/*
 * Handles "JAWS.None", which declares no entities, by passing the command and target flag straight
 * to NoneAsync and returning its result.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using VoiceAssistant.Clients;
namespace VoiceAssistant.Clients.JAWS
{
    class NoneIntent : IntentHandlerBase
    {
        public NoneIntent() : base("JAWS.None")
        {
        }
        public override IReadOnlyList<string> Entities => EnumToStrings(null);

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            return await NoneAsync( voiceCommandInfo, targetClientOnly).ConfigureAwait(false);
        }
    }
}
