/*
 * Handles ZT.ChangeSetting by trying each recognized zoomtextSetting value in order and stopping
 * at the first whose change succeeds. Window, verbosity and freeze view are set from their own
 * entities and ignore the mode. The enhancements and echoes need an explicit on or off mode. If no
 * setting succeeds, the handler lists the settings it saw in an optional diagnostic and returns
 * false.
 */
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.ZoomText
{
    internal class ChangeSettingIntent : IntentHandlerBase
    {
        public ChangeSettingIntent() : base("ZT.ChangeSetting") { }

        #region private fields
        [System.Reflection.Obfuscation(Feature = "-rename", Exclude = false)]
        private enum ChangeSettingEntities
        {
            zoomtextSetting,
            mode,
            number,
            oneMonitor,
            multipleMonitors,
            verbosityLevel
        }
        #endregion

        public override IReadOnlyList<string> Entities { get => EnumToStrings(typeof(ChangeSettingEntities)); }

        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks? intentHandlerCallbacks)
        {
            var entities = EntityHelper.GetEntitiesValues<ChangeSettingEntities>(voiceCommandInfo.LanguageRecognitionResponse);

            // One utterance can carry several settings. A setting that fails, such as "window"
            // with an unknown monitor mode, lets the next one be tried, and the first success ends
            // the loop.
            foreach (var zoomtextSetting in entities[ChangeSettingEntities.zoomtextSetting])
            {
                if (await ChangeSettingAsync(voiceCommandInfo, targetClientOnly, zoomtextSetting, entities).ConfigureAwait(false))
                {
                    return true;
                }
            }

            if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
            {
                // Enum values format as their names, so two failed settings produce "No supported
                // zoomtextSetting with its mode: window, verbosity".
                string message = string.Format("No supported {0} with its {1}: {2}", ChangeSettingEntities.zoomtextSetting, ChangeSettingEntities.mode,
                    string.Join(", ", entities[ChangeSettingEntities.zoomtextSetting]));
                intentHandlerCallbacks?.DiagnosticOutput(message);
            }
            return false;
        }

        private async Task<bool> ChangeSettingAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, string zoomtextSetting, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            // "on" / "off"; no mode (or "toggle") leaves it null
            var modeValues = entities[ChangeSettingEntities.mode];
            // "on" is checked first, so a response holding both "on" and "off" counts as on.
            bool? on = modeValues.Contains("on") ? true : modeValues.Contains("off") ? false : null;
            // A missing or non-integer number leaves freezeViewIndex at 0, since TryParse sets its
            // out value to 0 on failure; only freeze view uses it.
            int.TryParse(EntityHelper.GetLastEntity(entities, ChangeSettingEntities.number), out int freezeViewIndex);

            switch (zoomtextSetting)
            {
                // A one-monitor mode takes precedence: multiple-monitor modes are read only when
                // no oneMonitor entity matches this map.
                case "window":
                    var oneMonitor = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.oneMonitor);
                    var oneMonitorModes = new Dictionary<string, OneMonitorModes>
                    {
                        { "full", OneMonitorModes.OneMonitorModes_Full },
                        { "overlay", OneMonitorModes.OneMonitorModes_Overlay },
                        { "lens", OneMonitorModes.OneMonitorModes_Lens },
                        { "line", OneMonitorModes.OneMonitorModes_Line },
                        { "dockedTop", OneMonitorModes.OneMonitorModes_DockTop },
                        { "dockedLeft", OneMonitorModes.OneMonitorModes_DockLeft },
                        { "dockedBottom", OneMonitorModes.OneMonitorModes_DockBottom },
                        { "dockedRight", OneMonitorModes.OneMonitorModes_DockRight },
                    };
                    // ContainsKey guards the indexer, which would throw for a value outside the
                    // map.
                    if (oneMonitor != null && oneMonitorModes.ContainsKey(oneMonitor))
                    {
                        return await SetOneMonitorMode(voiceCommandInfo, targetClientOnly, oneMonitorModes[oneMonitor]).ConfigureAwait(false);
                    }

                    var multipleMonitors = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.multipleMonitors);
                    var multipleMonitorModes = new Dictionary<string, MultipleMonitorModes>
                    {
                        { "span", MultipleMonitorModes.MultipleMonitorModes_Span },
                        { "clone", MultipleMonitorModes.MultipleMonitorModes_Clone },
                        { "zoomWith1x", MultipleMonitorModes.MultipleMonitorModes_ZoomWith1x },
                        { "multiViewLocal", MultipleMonitorModes.MultipleMonitorModes_MultiViewLocal },
                        { "multiViewGlobal", MultipleMonitorModes.MultipleMonitorModes_MultiViewGlobal },
                    };
                    if (multipleMonitors != null && multipleMonitorModes.ContainsKey(multipleMonitors))
                    {
                        return await SetMultipleMonitorMode(voiceCommandInfo, targetClientOnly, multipleMonitorModes[multipleMonitors]).ConfigureAwait(false);
                    }
                    // Neither map matched, so the caller moves on to the next spoken setting.
                    return false;

                case "verbosity":
                    var verbosityLevel = EntityHelper.GetFirstEntity(entities, ChangeSettingEntities.verbosityLevel);
                    var verbosities = new Dictionary<string, Verbosities>
                    {
                        { "low", Verbosities.Verbosities_Low },
                        { "medium", Verbosities.Verbosities_Medium },
                        { "high", Verbosities.Verbosities_High },
                    };
                    if (verbosityLevel != null && verbosities.ContainsKey(verbosityLevel))
                    {
                        return await SetVerbosity(voiceCommandInfo, targetClientOnly, verbosities[verbosityLevel]).ConfigureAwait(false);
                    }
                    return false;

                // With a mode, freeze view is set explicitly; without one it is toggled. Both
                // paths use the same index.
                case "freezeView":
                    return on.HasValue
                        ? await EnableFreezeView(voiceCommandInfo, targetClientOnly, on.Value, freezeViewIndex).ConfigureAwait(false)
                        : await ToggleFreezeView(voiceCommandInfo, targetClientOnly, freezeViewIndex).ConfigureAwait(false);
            }

            // Every case above returns, so only the remaining settings reach here, and each of
            // them needs an explicit on or off: "keyboardEcho" with no mode returns false.
            if (!on.HasValue)
            {
                return false;
            }

            switch (zoomtextSetting)
            {
                // The scheme passed is the Current member and on or off comes from the mode alone,
                // whereas in ChangeSchemeIntent Current meant off.
                case "colorEnhancement":
                    return await EnableColorEnhancement(voiceCommandInfo, targetClientOnly, on.Value, ColorSchemes.ColorSchemes_Current).ConfigureAwait(false);
                case "pointerEnhancement":
                    return await EnablePointerEnhancement(voiceCommandInfo, targetClientOnly, on.Value, PointerSchemes.PointerSchemes_Current).ConfigureAwait(false);
                case "cursorEnhancement":
                    return await EnableCursorEnhancement(voiceCommandInfo, targetClientOnly, on.Value, CursorSchemes.CursorSchemes_Current).ConfigureAwait(false);
                case "focusEnhancement":
                    return await EnableFocusEnhancement(voiceCommandInfo, targetClientOnly, on.Value, FocusSchemes.FocusSchemes_Current).ConfigureAwait(false);
                case "keyboardEcho":
                    return await EnableKeyboardEcho(voiceCommandInfo, targetClientOnly, on.Value).ConfigureAwait(false);
                case "mouseEcho":
                    return await EnableMouseEcho(voiceCommandInfo, targetClientOnly, on.Value).ConfigureAwait(false);
                // An unrecognized setting name gives false rather than an error.
                default:
                    return false;
            }
        }
    }
}
