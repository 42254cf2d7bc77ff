/*
 * Handles the zoom-level voice intent: it takes a number or zoom-level entity from the recognition
 * response, parses it as a decimal and asks the client to set that level, or reports through the
 * callbacks why it can't and returns false.
 */
using VoiceAssistant.Shared;

namespace VoiceAssistant.Clients.ZoomText
{
    internal class ChangeZoomLevelIntent : IntentHandlerBase
    {
        public ChangeZoomLevelIntent() : base("ZT.ChangeZoomLevel") { }

        /// <summary>
        /// Lets a derived intent reuse this handling under its own intent name.
        /// </summary>
        protected ChangeZoomLevelIntent(string name) : base(name) { }

        #region private fields
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private enum ChangeZoomLevelEntities
        {
            number,
            zoomLevel
        }
        #endregion

        public override IReadOnlyList<string> Entities { get => EnumToStrings(typeof(ChangeZoomLevelEntities)); }

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
        {
            var entities = EntityHelper.GetEntitiesValues<ChangeZoomLevelEntities>(voiceCommandInfo.LanguageRecognitionResponse);

            // "2.5" (number) or "2x" (zoomLevel); the client takes the level in hundredths
            string? value = EntityHelper.GetLastEntity(entities, ChangeZoomLevelEntities.number)
                ?? EntityHelper.GetFirstEntity(entities, ChangeZoomLevelEntities.zoomLevel)?.TrimEnd('x', 'X');

            // When neither entity is present, value is null and TryParse fails; invariant culture
            // makes "2.5" parse the same in every locale.
            if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double zoomLevel))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    string message = string.Format("Cannot find {0} or {1}", ChangeZoomLevelEntities.number, ChangeZoomLevelEntities.zoomLevel);
                    intentHandlerCallbacks?.DiagnosticOutput(message);
                }
                return false;
            }

            // Example: "2x" trims to "2", and 2.0 * 100 gives 200; Convert.ToInt32 rounds a
            // fractional product rather than truncating it.
            return await SetZoomLevel(voiceCommandInfo, targetClientOnly, Convert.ToInt32(zoomLevel * 100)).ConfigureAwait(false);
        }
    }
}
