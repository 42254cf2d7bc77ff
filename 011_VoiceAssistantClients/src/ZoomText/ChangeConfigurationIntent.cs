/*
 * Handles the "ZT.ChangeConfiguration" intent by checking that the recognized configuration type
 * is the user configuration, then mapping the spoken action to a ZoomText configuration command.
 * Entity values come from the language recognition response and are keyed by the private enum. A
 * wrong or missing type ends with false and a diagnostic message if diagnostics are enabled.
 * Otherwise the base helper receives the action and the keyword map, and its result is returned.
 */
using System.Text.Json;
using VoiceAssistant.Shared;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.ZoomText
{
    internal class ChangeConfigurationIntent : IntentHandlerBase
    {
        public ChangeConfigurationIntent() : base("ZT.ChangeConfiguration") { }

        #region private fields
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private enum ChangeConfigurationEntities
        {
            configurationAction,
            configurationType
        }

        #endregion

        public override IReadOnlyList<string> Entities { get => EnumToStrings(typeof(ChangeConfigurationEntities)); }

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            // Keeps one value per entity; if the dictionary is null, the null-conditional lookup
            // below yields null, which fails the type check and returns false.
            Dictionary<ChangeConfigurationEntities, string>? entities = EntityHelper.GetEntitiesFirstValue<ChangeConfigurationEntities>(voiceCommandInfo.LanguageRecognitionResponse);

            if (entities?[ChangeConfigurationEntities.configurationType] != "userConfiguration")
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string message = string.Format("The expected value of {0} is userConfiguration", ChangeConfigurationEntities.configurationType);
                    intentHandlerCallbacks?.DiagnosticOutput(message);
                }
                return false;
            }

            // Only the keywords "restore" and "save" are mapped, to restoring the default
            // configuration and saving the current one as default.
            Dictionary<string, ExecuteCmds> KeywordToExecuteCmd = new()
            {
                { "restore", ExecuteCmds.ExecuteCmds_RestoreDefaultConfig },
                { "save", ExecuteCmds.ExecuteCmds_SaveAsDefaultConfig }
            };

            return await ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, KeywordToExecuteCmd, entities?[ChangeConfigurationEntities.configurationAction]).ConfigureAwait(false);
        }
    }
}
