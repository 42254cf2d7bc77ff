/*
 * Handles "JAWS.SayAddress", which takes no entities: every command of this intent runs
 * JAWSExecuteCmds_IndicateLinkSourceURL through ExecuteCommandAsync, and that result is returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
    class SayAddressIntent : IntentHandlerBase
    {
        public SayAddressIntent() : base("JAWS.SayAddress")
        {
        }

        public override IReadOnlyList<string> Entities => EnumToStrings(null);

        protected override async Task<bool> OnIntentInternal( VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, JAWSExecuteCmds.JAWSExecuteCmds_IndicateLinkSourceURL).ConfigureAwait(false);
        }
    }
}
