/*
 * Starts or finishes a text selection from a "JAWS.Selection" command. The first SelectionAction
 * value is looked up in a two-entry table by the table-based ExecuteCommandAsync overload, and a
 * blank or missing value returns false, with a diagnostic line when enabled.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
    class SelectionIntent : IntentHandlerBase
    {
        [Obfuscation(Exclude = false, Feature = "-rename")]
        enum SelectionEntities { SelectionAction }

        public SelectionIntent() : base("JAWS.Selection")
        {
        }

        public override IReadOnlyList<string> Entities => EnumToStrings(typeof(SelectionEntities));

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            var valuesTable = EntityHelper.GetEntitiesValues<SelectionEntities>(voiceCommandInfo.LanguageRecognitionResponse);
            string selectionAction = EntityHelper.GetFirstEntity<SelectionEntities>(valuesTable, SelectionEntities.SelectionAction);

            // Whitespace is treated as missing, so only a non-blank value is passed to the table
            // lookup.
            if (string.IsNullOrWhiteSpace(selectionAction))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string text = string.Format("Cannot find entity: {0}", SelectionEntities.SelectionAction);
                    intentHandlerCallbacks?.DiagnosticOutput(text);
                }
                return false;
            }

            // Only "start" and "finish" are mapped, matched case-sensitively; any other action
            // value is passed on and left to the overload to resolve.
            var selectionActionTable = new Dictionary<string, JAWSExecuteCmds>
            {
                { "start", JAWSExecuteCmds.JAWSExecuteCmds_StartSelection },
                { "finish", JAWSExecuteCmds.JAWSExecuteCmds_FinishSelection }
            };

            return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, selectionActionTable, selectionAction).ConfigureAwait(false);
        }
    }
}
