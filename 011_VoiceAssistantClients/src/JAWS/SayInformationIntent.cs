/*
 * Answers a "JAWS.SayInformation" command by mapping the first InformationToSay value to a
 * JAWSExecuteCmds through a term table. The command then runs through the table-based
 * ExecuteCommandAsync overload. A missing or blank value is rejected before the table is built.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
    class SayInformationIntent : IntentHandlerBase
    {
        [Obfuscation(Exclude = false, Feature = "-rename")]
        enum SayInformationEntities { InformationToSay }

        public SayInformationIntent() : base("JAWS.SayInformation")
        {
        }

        public override IReadOnlyList<string> Entities => EnumToStrings(typeof(SayInformationEntities));

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            var valuesTable = EntityHelper.GetEntitiesValues<SayInformationEntities>(voiceCommandInfo.LanguageRecognitionResponse);
            string information = EntityHelper.GetFirstEntity<SayInformationEntities>(valuesTable, SayInformationEntities.InformationToSay);

            // Whitespace counts as missing, so an empty slot never reaches the table lookup.
            if (string.IsNullOrWhiteSpace(information))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string text = string.Format("Cannot find entity: {0}", SayInformationEntities.InformationToSay);
                    intentHandlerCallbacks?.DiagnosticOutput(text);
                }
                return false;
            }

            // Keys are case-sensitive, as in "selectedText". "address" runs the same command as
            // SayAddressIntent, and values outside the table are passed on for the overload to
            // handle.
            var sayInformationTable = new Dictionary<string, JAWSExecuteCmds>
            {
                { "address", JAWSExecuteCmds.JAWSExecuteCmds_IndicateLinkSourceURL },
                { "date", JAWSExecuteCmds.JAWSExecuteCmds_SayDate },
                { "time", JAWSExecuteCmds.JAWSExecuteCmds_SayTime },
                { "battery", JAWSExecuteCmds.JAWSExecuteCmds_SayBatteryLevel },
                { "selectedText", JAWSExecuteCmds.JAWSExecuteCmds_SaySelectedText},
                { "notification", JAWSExecuteCmds.JAWSExecuteCmds_RepeatLastNotification },
                { "version", JAWSExecuteCmds.JAWSExecuteCmds_SayVersion }
            };

            return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, sayInformationTable, information).ConfigureAwait(false);
        }


    }
}
