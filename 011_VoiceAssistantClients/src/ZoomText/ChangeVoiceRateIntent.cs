/*
 * Handles ZT.ChangeVoiceRate by parsing the last number entity as an integer speech rate and
 * passing it to SetSpeechRate. A missing or non-integer number returns false, with an optional
 * diagnostic.
 */
using VoiceAssistant.Shared;

namespace VoiceAssistant.Clients.ZoomText
{
    internal class ChangeVoiceRateIntent : IntentHandlerBase
    {
        public ChangeVoiceRateIntent() : base("ZT.ChangeVoiceRate") { }

        #region private fields
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private enum ChangeVoiceRateEntities
        {
            number
        }
        #endregion

        public override IReadOnlyList<string> Entities { get => EnumToStrings(typeof(ChangeVoiceRateEntities)); }

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
        {
            var entities = EntityHelper.GetEntitiesValues<ChangeVoiceRateEntities>(voiceCommandInfo.LanguageRecognitionResponse);
            // int.TryParse accepts only an integer, so "five" or "5.5" fails here; a value such as
            // "250" passes with no range check in this method.
            if (!int.TryParse(EntityHelper.GetLastEntity(entities, ChangeVoiceRateEntities.number), out int speechRate))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string message = string.Format("Cannot find entity: {0}", ChangeVoiceRateEntities.number);
                    intentHandlerCallbacks?.DiagnosticOutput(message);
                }
                return false;
            }

            return await SetSpeechRate(voiceCommandInfo, targetClientOnly, speechRate).ConfigureAwait(false);
        }
    }
}
