/*
 * Turns a recognized ZT.ChangeScheme command into one scheme change. It tries the color, pointer,
 * cursor and focus families in that order; the first family for which GetScheme finds a scheme is
 * enabled and its result returned, so later families are never looked at. A scheme comes from its
 * spoken name or, when the spoken zoomtextSetting names that family, from a number. When no family
 * yields one, the handler writes an optional diagnostic and returns false.
 */
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.ZoomText
{
    internal class ChangeSchemeIntent : IntentHandlerBase
    {
        public ChangeSchemeIntent() : base("ZT.ChangeScheme") { }

        #region private fields
        /// <summary>
        /// The member names are the entity names: Entities reports them as strings and
        /// GetEntitiesValues keys the recognized values by this enum, so renaming a member changes
        /// what is read.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private enum ChangeSchemeEntities
        {
            zoomtextSetting,
            colorScheme,
            pointerScheme,
            cursorScheme,
            focusScheme,
            number
        }
        #endregion

        /// <summary>
        /// Lists all six entity names, including zoomtextSetting and number, which only GetScheme
        /// reads.
        /// </summary>
        public override IReadOnlyList<string> Entities { get => EnumToStrings(typeof(ChangeSchemeEntities)); }

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
        {
            var entities = EntityHelper.GetEntitiesValues<ChangeSchemeEntities>(voiceCommandInfo.LanguageRecognitionResponse);

            // Keys are the recognized colorScheme values; a value missing from this map falls
            // through to the number lookup in GetScheme.
            var colorScheme = GetScheme(entities, ChangeSchemeEntities.colorScheme, "colorEnhancement", new Dictionary<string, ColorSchemes>
            {
                { "normalColors", ColorSchemes.ColorSchemes_Current },
                { "customColors", ColorSchemes.ColorSchemes_Custom },
                { "invertBrightness", ColorSchemes.ColorSchemes_InvertBrightness },
                { "invertColors", ColorSchemes.ColorSchemes_InvertColors },
                { "yellowOnBlack", ColorSchemes.ColorSchemes_YellowOnBlack },
                { "blueDye", ColorSchemes.ColorSchemes_BlueDye },
                { "blackAndWhite", ColorSchemes.ColorSchemes_BlackOnWhite },
                { "whiteAndBlack", ColorSchemes.ColorSchemes_WhiteOnBlack },
            });
            if (colorScheme.HasValue)
            {
                // The enable flag is false only for the Current member, so "normalColors" turns
                // color enhancement off while any other color scheme turns it on with that scheme;
                // the three families below follow the same rule.
                return await EnableColorEnhancement(voiceCommandInfo, targetClientOnly, colorScheme != ColorSchemes.ColorSchemes_Current, colorScheme.Value).ConfigureAwait(false);
            }

            var pointerScheme = GetScheme(entities, ChangeSchemeEntities.pointerScheme, "pointerEnhancement", new Dictionary<string, PointerSchemes>
            {
                { "normalPointer", PointerSchemes.PointerSchemes_Current },
                { "customPointer", PointerSchemes.PointerSchemes_Custom },
                { "yellowWithFullCrosshairs", PointerSchemes.PointerSchemes_YellowWithFullCrosshairs },
                { "redWithCircle", PointerSchemes.PointerSchemes_RedWithCircle },
                { "giantGreen", PointerSchemes.PointerSchemes_GiantGreen },
                { "controlKeyCrosshairs", PointerSchemes.PointerSchemes_ControlKeyCrosshairs },
                { "circleWhenMoving", PointerSchemes.PointerSchemes_CircleWhenMoving },
                { "largeYellow", PointerSchemes.PointerSchemes_LargeYellow },
            });
            if (pointerScheme.HasValue)
            {
                return await EnablePointerEnhancement(voiceCommandInfo, targetClientOnly, pointerScheme != PointerSchemes.PointerSchemes_Current, pointerScheme.Value).ConfigureAwait(false);
            }

            var cursorScheme = GetScheme(entities, ChangeSchemeEntities.cursorScheme, "cursorEnhancement", new Dictionary<string, CursorSchemes>
            {
                { "normalCursor", CursorSchemes.CursorSchemes_Current },
                { "customCursor", CursorSchemes.CursorSchemes_Custom },
                { "blueWedge", CursorSchemes.CursorSchemes_BlueWedge },
                { "greenCircle", CursorSchemes.CursorSchemes_GreenCircle },
                { "redFrame", CursorSchemes.CursorSchemes_RedFrame },
                { "thinMagentaFrame", CursorSchemes.CursorSchemes_ThinMagentaFrame },
            });
            if (cursorScheme.HasValue)
            {
                return await EnableCursorEnhancement(voiceCommandInfo, targetClientOnly, cursorScheme != CursorSchemes.CursorSchemes_Current, cursorScheme.Value).ConfigureAwait(false);
            }

            var focusScheme = GetScheme(entities, ChangeSchemeEntities.focusScheme, "focusEnhancement", new Dictionary<string, FocusSchemes>
            {
                { "normalFocus", FocusSchemes.FocusSchemes_Current },
                { "customFocus", FocusSchemes.FocusSchemes_Custom },
                { "redRectangle", FocusSchemes.FocusSchemes_RedRectangle },
                { "thickGreenUnderline", FocusSchemes.FocusSchemes_ThickGreenUnderline },
                { "yellowBlock", FocusSchemes.FocusSchemes_YellowBlock },
                { "thinRedRectangle", FocusSchemes.FocusSchemes_ThinRedRectangle },
            });
            if (focusScheme.HasValue)
            {
                return await EnableFocusEnhancement(voiceCommandInfo, targetClientOnly, focusScheme != FocusSchemes.FocusSchemes_Current, focusScheme.Value).ConfigureAwait(false);
            }

            // Reached only when all four families came back null.
            if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
            {
                intentHandlerCallbacks?.DiagnosticOutput("Cannot find a scheme by name, or a zoomtextSetting with a scheme number");
            }
            return false;
        }

        /// <summary>
        /// The scheme named by its entity, or the scheme numbered by "number" when zoomtextSetting is the scheme's setting (1 is the first named scheme)
        /// </summary>
        private static T? GetScheme<T>(IReadOnlyDictionary<ChangeSchemeEntities, IReadOnlyList<string>> entities, ChangeSchemeEntities schemeEntity, string setting, Dictionary<string, T> schemes) where T : struct, Enum
        {
            // Starts at default because TryGetValue overwrites it on a miss and StringToEnum
            // receives it by ref.
            T scheme = default;
            var name = EntityHelper.GetFirstEntity(entities, schemeEntity);
            if (name != null && schemes.TryGetValue(name, out scheme))
            {
                // A spoken name wins over a number, even when both are present.
                return scheme;
            }

            // A bare number applies only to the family the user named. With zoomtextSetting
            // "pointerEnhancement" and number "3", the color call fails this check and returns
            // null, and the pointer call gets its scheme from StringToEnum with the bounds 1 and
            // int.MaxValue.
            if (entities[ChangeSchemeEntities.zoomtextSetting].Contains(setting) &&
                EntityHelper.StringToEnum(EntityHelper.GetLastEntity(entities, ChangeSchemeEntities.number), 1, int.MaxValue, 1, ref scheme))
            {
                return scheme;
            }

            return null;
        }
    }
}
