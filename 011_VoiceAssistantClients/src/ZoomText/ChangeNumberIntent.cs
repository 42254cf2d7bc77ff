/*
 * Handles the "ZT.ChangeNumber" intent as a guarded form of the zoom-level intent: it requires at
 * least one recognized number entity, then hands the whole command to the inherited handler
 * unchanged. Without a number it writes a diagnostic message when diagnostics are enabled and
 * returns false.
 */
using VoiceAssistant.Shared;

namespace VoiceAssistant.Clients.ZoomText
{
    internal class ChangeNumberIntent : ChangeZoomLevelIntent
    {
        public ChangeNumberIntent() : base("ZT.ChangeNumber") { }

        #region private fields
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private enum ChangeNumberEntities
        {
            number
        }
        #endregion

        public override IReadOnlyList<string> Entities { get => EnumToStrings(typeof(ChangeNumberEntities)); }

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
        {
            // Counts every recognized value of the number entity rather than only the first, so
            // two spoken numbers give a count of 2.
            int countOfTheRequiredEntityValues = EntityHelper.GetEntitiesValues<ChangeNumberEntities>(voiceCommandInfo.LanguageRecognitionResponse)[ChangeNumberEntities.number].Count;

            if (countOfTheRequiredEntityValues <= 0)
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string message = string.Format("Cannot find entity: {0}", ChangeNumberEntities.number);
                    intentHandlerCallbacks?.DiagnosticOutput(message);
                }
                return false;
            }

            // The same arguments are passed on, so the inherited zoom-level handler decides the
            // final result.
            return await base.OnIntentInternal(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks).ConfigureAwait(false);
        }
    }
}
