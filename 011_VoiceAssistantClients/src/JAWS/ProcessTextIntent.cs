/*
 * Resolves a "JAWS.ProcessText" command into a single JAWSExecuteCmds value. The TextAction slot
 * picks a verb and the TextData slot picks an object. The nested term dictionary maps the verb to
 * a table of objects, and the table-based ExecuteCommandAsync overload does the final lookup.
 * Append, and copy without an object, skip the tables and run fixed commands, while virtualize
 * without an object defaults to the control; any other unresolved case returns false.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.JAWS
{
    class ProcessTextIntent : IntentHandlerBase
    {
        [Obfuscation(Exclude = false, Feature = "-rename")]
        enum ProcessTextEntities { TextAction, TextData }

        public ProcessTextIntent() : base("JAWS.ProcessText")
        {
        }

        public override IReadOnlyList<string> Entities => EnumToStrings(typeof(ProcessTextEntities));

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            var virtualizeTable = new Dictionary<string, JAWSExecuteCmds> { { "version", JAWSExecuteCmds.JAWSExecuteCmds_ShowVersionDetails }, { "control", JAWSExecuteCmds.JAWSExecuteCmds_VirtualizeControl }, { "window", JAWSExecuteCmds.JAWSExecuteCmds_VirtualizeWindow } };
            var showTable = new Dictionary<string, JAWSExecuteCmds> { { "speechhistory", JAWSExecuteCmds.JAWSExecuteCmds_ShowSpeechHistory } };
            var copyTable = new Dictionary<string, JAWSExecuteCmds> { { "speechhistory", JAWSExecuteCmds.JAWSExecuteCmds_CopySpeechHistoryToClipboard }, { "version", JAWSExecuteCmds.JAWSExecuteCmds_CopyVersionDetailsToClipboard }, { "control", JAWSExecuteCmds.JAWSExecuteCmds_CopyControlToClipboard }, { "window", JAWSExecuteCmds.JAWSExecuteCmds_CopyWindowToClipboard } };
            var clearTable = new Dictionary<string, JAWSExecuteCmds> { { "speechhistory", JAWSExecuteCmds.JAWSExecuteCmds_ClearSpeechHistory } };

            // Maps each verb to its object table; for example "copy" then "speechhistory" selects
            // CopySpeechHistoryToClipboard, while "show" maps only "speechhistory".
            var term = new Dictionary<string, Dictionary<string, JAWSExecuteCmds>>{ { "virtualize", virtualizeTable }, { "show", showTable }, { "copy", copyTable }, { "clear", clearTable } };

            var entitiesValues = EntityHelper.GetEntitiesValues<ProcessTextEntities>(voiceCommandInfo.LanguageRecognitionResponse);

            // A null values table gives null here, and the command is rejected without a
            // diagnostic line.
            IReadOnlyList<string> entities = entitiesValues?[ProcessTextEntities.TextAction];

            if (entities == null || entities.Count <=0 )
            {
                return false;
            }

            // All TextAction values are considered, not just the first. "append" anywhere in the
            // list wins, then "copy", otherwise the first value is used. Example: ["virtualize",
            // "copy"] resolves to "copy".
            string textAction = entities[0];
            
            if (entities.Contains("append"))
            {
                textAction = "append";
            }
            else if (entities.Contains("copy"))
            {
                textAction = "copy";
            }

            if (string.IsNullOrWhiteSpace(textAction))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string text = string.Format("Cannot find entity: {0}", ProcessTextEntities.TextAction);
                    intentHandlerCallbacks?.DiagnosticOutput(text);
                }
                return false;
            }

            // Append ignores TextData entirely and always appends the selected text.
            if (textAction == "append")
            {
                return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, JAWSExecuteCmds.JAWSExecuteCmds_AppendSelectedTextToClipboard);
            }

            var textData = EntityHelper.GetFirstEntity<ProcessTextEntities>(entitiesValues, ProcessTextEntities.TextData);

            // Fallbacks when no object was spoken: virtualize acts on the control and copy copies
            // the selected text. Show, clear or an unknown verb are rejected here, before the verb
            // check below.
            if (string.IsNullOrWhiteSpace(textData))
            {
                switch (textAction)
                {
                    case "virtualize": textData = "control"; break;
                    case "copy":
                        {
                            return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, JAWSExecuteCmds.JAWSExecuteCmds_CopySelectedTextToClipboard);
                        }
                    default:
                        {
                            if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                            {
                                string text = string.Format("Cannot find {0}, but {1} isn't virtualize", ProcessTextEntities.TextData, ProcessTextEntities.TextAction);
                                intentHandlerCallbacks?.DiagnosticOutput(text);
                            }
                            return false;
                        }
                }
            }

            // Reached only with an object present; a verb outside the four keys is reported with
            // the term entries and rejected.
            if (!term.ContainsKey(textAction))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string output = string.Format("The value of {0} is not one of: ", ProcessTextEntities.TextAction);

                    foreach (var k in term)
                    {
                        output = string.Format("{0}, {1}", output, k);
                    }

                    intentHandlerCallbacks?.DiagnosticOutput(output);
                }
                return false;
            }

            Dictionary<string, JAWSExecuteCmds> table = term[textAction];

            // The object is resolved inside the chosen verb table by this overload, which also
            // receives the callbacks.
            return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, table, textData).ConfigureAwait(false);
        }
    }
}
