/*
 * Turns recognized voice intents into calls on a handler object. Each intent method reads entity
 * strings from the recognition response, maps them through a small dictionary or switch to an
 * ExecuteCmds value or a dedicated setter, and runs that call inside helper.InvokeAsync under a
 * label. The shared ExecuteAsync overloads do the lookup and report whether the text matched, so a
 * false result means the utterance named nothing this client acts on. The ChangeSetting intent
 * first tries setting-plus-companion handlers (scheme, monitor mode, verbosity) and only then
 * plain on, off or toggle changes. Every handler call goes through null-conditional access, so
 * with no handler the matching and return values still happen but nothing is invoked.
 */
using SpeechControl.Clients.Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using VoiceAssistantTypeLib;

namespace SpeechControl.Clients.ZoomText
{
    /// <summary>
    /// Its only fields are the two handler references, set once in the constructor; intent methods
    /// otherwise work from their arguments, so nothing carries over between requests.
    /// </summary>
    public class ZoomTextClient : ClientBase
    {
        /// <summary>
        /// Passes a null handler and a threshold of 0 to the base. With a null handler every ?.
        /// call below does nothing, so such an instance still matches intents and returns true or
        /// false but changes nothing.
        /// </summary>
        public ZoomTextClient(CultureInfo culture) : this(null, culture, 0)
        {
        }

        /// <summary>
        /// The threshold and culture go straight to the base class; this class does not read either
        /// of them itself.
        /// </summary>
        internal ZoomTextClient(IZoomTextEvents zoomTextEventHandler, CultureInfo culture, double intentScoreThreshold)
            : base("ZoomText", culture, intentScoreThreshold)
        {
            _zoomTextEventHandler = zoomTextEventHandler;
            // The as cast gives null when the handler does not implement IZoomTextEvents2. Only
            // the freeze-view enable call reads this field, so for such handlers that one action
            // does nothing while its method still returns true.
            _zoomTextEventHandler2 = zoomTextEventHandler as IZoomTextEvents2;
        }

        /// <summary>
        /// Looks up one spoken value in a map and, on a hit, runs the mapped command through the
        /// helper. It returns true whenever the name maps to a real command, even if helper is null
        /// and nothing ran; false means no match, which lets callers try other values or other
        /// handlers. Keys are compared by the dictionary's default comparer, which is
        /// case-sensitive, so "Left" would not match "left".
        /// </summary>
        private async Task<bool> ExecuteAsync(Dictionary<string, ExecuteCmds> cmds, ActionHelper helper, string cmdName)
        {
            // The null check on cmdName has to come before ContainsKey, because
            // Dictionary.ContainsKey throws ArgumentNullException on a null key. Entity lookups in
            // this class regularly pass null when an entity is absent.
            if (cmds == null || cmdName == null || !cmds.ContainsKey(cmdName))
            {
                return false;
            }

            ExecuteCmds action = cmds[cmdName];
            // A name mapped to aInvalidCommand counts as no match, so the intent reports false
            // rather than sending an invalid command.
            if (action == ExecuteCmds.aInvalidCommand)
            {
                return false;
            }

            if (helper != null)
            {
                // The enum member's name is the helper label, e.g. ExecuteCmds.ZoomIn runs under
                // "ZoomIn". The lambda captures the local action, so the command that runs is the
                // one looked up above.
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(action);
                }).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Tries each value in list order and stops at the first one that maps. With ["foo",
        /// "window"] the unknown "foo" is skipped and "window" runs; any values after the first hit
        /// are never tried. A null list, or one with no matching value, returns false.
        /// </summary>
        private async Task<bool> ExecuteAsync(Dictionary<string, ExecuteCmds> cmds, ActionHelper helper, IReadOnlyList<string> cmdNames)
        {
            if (cmdNames != null)
            {
                foreach (string cmdName in cmdNames)
                {
                    if (await ExecuteAsync(cmds, helper, cmdName).ConfigureAwait(false))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region None Intent

        /// <summary>
        /// Handles the fallback intent by sending the handler's None notification. It returns true,
        /// so an utterance classified as None still counts as handled and is not passed on as
        /// unmatched.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private protected override async Task<bool> OnNoneIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            if (helper != null)
            {
                await helper.InvokeAsync("None", () =>
                {
                    _zoomTextEventHandler?.None();
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region TellAJoke Intent

        /// <summary>
        /// Ignores the response entirely and sends one fixed command. Like the other fixed-command
        /// intents below, it returns true even when helper is null and nothing is sent.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnTellAJokeIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            ExecuteCmds action = ExecuteCmds.TellJoke;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(action);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region SayTime Intent

        /// <summary>
        /// A fixed command with no entities; the helper label is the enum name "SayTime".
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSayTimeIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            ExecuteCmds action = ExecuteCmds.SayTime;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(action);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region SayDate Intent

        /// <summary>
        /// Same shape as the time intent, with the date command instead.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSayDateIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            ExecuteCmds action = ExecuteCmds.SayDate;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(action);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region LaunchSpeechControlHelp Intent

        /// <summary>
        /// Uses the handler's Help call instead of ExecuteCommand and opens the main help topic.
        /// The "help" feature in OnStartStopFeatureIntent makes the same call under a different
        /// label.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnLaunchSpeechControlHelpIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            if (helper != null)
            {
                await helper.InvokeAsync("HelpTopic", () =>
                {
                    _zoomTextEventHandler?.Help(HelpTopics.htMainHelpfile);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region CaptureScreen Intent

        /// <summary>
        /// The label is taken from action, while the lambda names ExecuteCmds.SaveSlideImage
        /// directly instead of reading action. Both are the same value at present, so a change to
        /// one should be made to the other.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnCaptureScreenIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            ExecuteCmds action = ExecuteCmds.SaveSlideImage;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(ExecuteCmds.SaveSlideImage);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region SwitchBetweenScreens Intent

        /// <summary>
        /// Each call flips the dual-monitor view. No entity chooses a target screen, so saying the
        /// phrase twice returns to the first view.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSwitchBetweenScreensIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            ExecuteCmds action = ExecuteCmds.ToggleDualMonitorView;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(action);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region SwitchApplication Intent

        /// <summary>
        /// No entity picks which application; the switch command is sent as is and the intent
        /// returns true.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSwitchApplicationIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            ExecuteCmds action = ExecuteCmds.SwitchApplication;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () =>
                {
                    _zoomTextEventHandler?.ExecuteCommand(action);
                }).ConfigureAwait(false);
            }

            return true;
        }

        #endregion

        #region ChangeScheme Intent

        /// <summary>
        /// Members key the dictionary that GetEntitiesValues builds for OnChangeSchemeIntent.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum ChangeSchemeEntities
        {
            zoomtextSetting,
            moveDirection
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnChangeSchemeIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // GetEntitiesValues gives every value per entity, which suits the list overload of
            // ExecuteAsync used below.
            IReadOnlyDictionary<ChangeSchemeEntities, IReadOnlyList<string>> entities = GetEntitiesValues<ChangeSchemeEntities>(response);
            // All three accepted values map to the same toggle command, so any one of them flips
            // focus highlight tracking once. Since the list overload stops at the first hit,
            // several matching values still cause only one toggle.
            var cmds = new Dictionary<string, ExecuteCmds>
            {
                { ZoomTextSetting_Window, ExecuteCmds.ToggleFocusHighlightTracking },
                { "oneMonitor", ExecuteCmds.ToggleFocusHighlightTracking },
                { "multiMonitor", ExecuteCmds.ToggleFocusHighlightTracking },
            };

            // With no zoomtextSetting values, or none found in the map, the result is false.
            return await ExecuteAsync(cmds, helper, entities?[ChangeSchemeEntities.zoomtextSetting]).ConfigureAwait(false);
        }

        #endregion

        #region ChangeConfiguration Intent

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum ChangeConfigurationEntities
        {
            configurationAction,
            configurationType
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnChangeConfigurationIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // GetEntitiesFirstValue keeps one string per entity, so only the first
            // configurationType and configurationAction are considered.
            Dictionary<ChangeConfigurationEntities, string> entities = GetEntitiesFirstValue<ChangeConfigurationEntities>(response);
            // Only the user configuration type is handled. Any other or missing type returns false
            // before the action is even looked at.
            if (entities?[ChangeConfigurationEntities.configurationType] == "userConfiguration")
            {
                var cmds = new Dictionary<string, ExecuteCmds>
                {
                    { "restore", ExecuteCmds.LoadUserConfigurationFromFile },
                    { "save", ExecuteCmds.SaveUserConfigurationToFile },
                };

                // e.g. "save" sends SaveUserConfigurationToFile and returns true; an action such
                // as "delete" is not in the map and returns false.
                return await ExecuteAsync(cmds, helper, entities?[ChangeConfigurationEntities.configurationAction]).ConfigureAwait(false);
            }

            return false;
        }

        #endregion

        #region StartStopFeature Intent

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum StartCloseFeatureEntities
        {
            action,
            zoomtextFeature,
            appReaderMode
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnStartStopFeatureIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // Each entity has at most one value here, since this uses the first-value helper.
            Dictionary<StartCloseFeatureEntities, string> entities = GetEntitiesFirstValue<StartCloseFeatureEntities>(response);
            string action = entities?[StartCloseFeatureEntities.action];
            string zoomtextFeature = entities?[StartCloseFeatureEntities.zoomtextFeature];

            // default(AppReaderViews) is the enum's zero value. It stays that way unless
            // appReaderMode matches below, and in that case it is passed to LaunchAppReader
            // unchanged.
            AppReaderViews appReaderView = default(AppReaderViews);
            // A reader mode can stand in for the feature name: feature null with appReaderMode
            // "textView" becomes feature "appReader" with the text view. When the feature names
            // something else, the mode entity is ignored.
            if (zoomtextFeature == null || zoomtextFeature == "appReader")
            {
                switch (entities?[StartCloseFeatureEntities.appReaderMode])
                {
                    case "appView":
                        zoomtextFeature = "appReader";
                        appReaderView = AppReaderViews.AppReaderView_Application;
                        break;

                    case "textView":
                        zoomtextFeature = "appReader";
                        appReaderView = AppReaderViews.AppReaderView_Text;
                        break;

                    case "speakIt":
                        zoomtextFeature = "appReader";
                        appReaderView = AppReaderViews.SpeakIt;
                        break;

                    // An unknown or missing mode leaves both the feature and the view as they
                    // were, so the feature may still be null here.
                    default:
                        break;
                }
            }

            // "close" and "create" each use their own map and return its result directly. Any
            // other action, including no action at all, falls through to the launch switch below.
            if (action == "close")
            {
                // Several features in this map close through their toggle commands rather than a
                // dedicated close command. A feature missing from the map, such as "help", returns
                // false.
                var cmds = new Dictionary<string, ExecuteCmds>
                {
                    { "overviewMode", ExecuteCmds.CloseOverviewMode },
                    { "appReader", ExecuteCmds.CloseAppReader },
                    { "finder", ExecuteCmds.ToggleFinder },
                    { "camera", ExecuteCmds.ExitCamera },
                    { "backgroundReader", ExecuteCmds.ToggleBackgroundReader },
                    { "recorder", ExecuteCmds.ToggleVoiceRecorder },
                };

                return await ExecuteAsync(cmds, helper, zoomtextFeature).ConfigureAwait(false);
            }
            else if (action == "create")
            {
                // Only the freeze view can be created. Any other feature with the "create" action
                // returns false and is not launched.
                var cmds = new Dictionary<string, ExecuteCmds>
                {
                    { ZoomTextSetting_FreezeView, ExecuteCmds.CreateFreezeView },
                };

                return await ExecuteAsync(cmds, helper, zoomtextFeature).ConfigureAwait(false);
            }

            // Launch path: "appReader", "camera" and "help" call dedicated handler methods and
            // return true. Every other name goes through the map, e.g. "finder" shows the finder,
            // while an unknown or null feature returns false.
            switch (zoomtextFeature)
            {
                case "appReader":
                    if (helper != null)
                    {
                        // The label is the same for every view; only the view chosen above varies
                        // the actual call.
                        await helper.InvokeAsync("LaunchAppReaderAppView", () =>
                        {
                            _zoomTextEventHandler?.LaunchAppReader(appReaderView);
                        }).ConfigureAwait(false);
                    }
                    break;
                case "camera":
                    if (helper != null)
                    {
                        await helper.InvokeAsync("LaunchCamera", () =>
                        {
                            // The camera is launched in its normal mode only; no entity selects
                            // another mode.
                            _zoomTextEventHandler?.LaunchCamera(CameraModes.NormalCamera);
                        }).ConfigureAwait(false);
                    }
                    break;
                case "help":
                    if (helper != null)
                    {
                        await helper.InvokeAsync("SpeechControlHelp", () =>
                        {
                            _zoomTextEventHandler?.Help(HelpTopics.htMainHelpfile);
                        }).ConfigureAwait(false);
                    }
                    break;
                default:
                    var cmds = new Dictionary<string, ExecuteCmds>
                    {
                        { "userInterface", ExecuteCmds.ShowUserInterface },
                        { "quickAccessBar", ExecuteCmds.ToggleQuickAccessBar },
                        { "aboutDialog", ExecuteCmds.ShowAboutDialog },
                        { "overviewMode", ExecuteCmds.LaunchOverviewMode },
                        { "finder", ExecuteCmds.ShowFinder },
                        { "backgroundReader", ExecuteCmds.LaunchBackgroundReader },
                        { "recorder", ExecuteCmds.LaunchVoiceRecorder },
                    };

                    return await ExecuteAsync(cmds, helper, zoomtextFeature).ConfigureAwait(false);
            }

            // Reached only from the three dedicated launch cases, which report success even when
            // helper is null.
            return true;
        }

        #endregion

        #region MoveMagnifierWindow Intent

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum MoveMagnifierWindowEntities
        {
            magnificationMoveArea
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnMoveMagnifierWindowIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // Only the first magnificationMoveArea value is used. e.g. "left" moves the magnified
            // area left and "cursor" attaches it to the cursor; an unknown area returns false.
            Dictionary<MoveMagnifierWindowEntities, string> entities = GetEntitiesFirstValue<MoveMagnifierWindowEntities>(response);

            var cmds = new Dictionary<string, ExecuteCmds>
            {
                { "left", ExecuteCmds.MagnificationMoveLeft },
                { "up", ExecuteCmds.MagnificationMoveUp },
                { "right", ExecuteCmds.MagnificationMoveRight },
                { "down", ExecuteCmds.MagnificationMoveDown },
                { "center", ExecuteCmds.MagnificationCenter },
                { "cursor", ExecuteCmds.MagnificationAttachToCursor },
                { "focus", ExecuteCmds.MagnificationAttachToFocus },
                { "windowsSearch", ExecuteCmds.MagnificationGoToWindowsSearch },
                { "windowsNotification", ExecuteCmds.MagnificationGoToWindowsNotification },
            };

            return await ExecuteAsync(cmds, helper, entities?[MoveMagnifierWindowEntities.magnificationMoveArea]).ConfigureAwait(false);
        }

        #endregion

        #region ReadInformation Intent

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum ReadInformationEntities
        {
            informationType
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSayInformationIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // One informationType value is read; the map below turns it into a single command.
            Dictionary<ReadInformationEntities, string> entities = GetEntitiesFirstValue<ReadInformationEntities>(response);

            // "focus" maps to a screen narration toggle rather than a say command, so repeating it
            // switches that narration back.
            var cmds = new Dictionary<string, ExecuteCmds>
            {
                { "clipboard", ExecuteCmds.SayClipboard },
                { "windowTitle", ExecuteCmds.SayWindowTitle },
                { "selectedText", ExecuteCmds.SayHighlightedText },
                { "focus", ExecuteCmds.ScreenNarrationToggleCurrentFocus },
                { "userConfiguration", ExecuteCmds.SayUserConfiguration },
            };

            return await ExecuteAsync(cmds, helper, entities?[ReadInformationEntities.informationType]).ConfigureAwait(false);
        }

        #endregion

        #region ChangeSetting Intent

        /// <summary>
        /// number is shared by the three scheme-by-index paths, mode feeds ParseMode, and the
        /// remaining members are companions read by the combination handlers.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum ChangeSettingEntities
        {
            zoomtextSetting,
            mode,
            number,
            oneMonitor,
            multipleMonitors,
            colorScheme,
            pointerScheme,
            cursorScheme,
            focusScheme,
            verbosityLevel,
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnChangeSettingIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // All values per entity are kept, because one utterance may name several settings and
            // the loops below try each of them.
            IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities = GetEntitiesValues<ChangeSettingEntities>(response);
            IReadOnlyList<string> zoomTextSettingValues = entities?[ChangeSettingEntities.zoomtextSetting];
            // Without a zoomtextSetting there is nothing to change, so a mode or scheme given on
            // its own returns false.
            if (zoomTextSettingValues == null)
            {
                return false;
            }

            //
            // Handle ZoomText Setting combinations
            //
            foreach (string zoomTextSetting in zoomTextSettingValues)
            {
                // Pass one pairs each setting with its companion entity, and the first success
                // ends the intent. A setting whose companion is missing or unknown returns false
                // here and gets a second chance as a plain on, off or toggle in pass two. e.g.
                // ["colorEnhancement"] with colorScheme "invertColors" succeeds here with the
                // inverted-colors scheme.
                bool success = false;
                switch (zoomTextSetting)
                {
                    case ZoomTextSetting_Window:
                        success = await ChangeZoomWindows(helper, entities).ConfigureAwait(false);
                        break;
                    case ZoomTextSetting_ColorEnhancement:
                        success = await ChangeColorScheme(helper, entities).ConfigureAwait(false);
                        break;
                    case ZoomTextSetting_PointerEnhancement:
                        success = await ChangePointerScheme(helper, entities).ConfigureAwait(false);
                        break;
                    case ZoomTextSetting_CursorEnhancement:
                        success = await ChangeCursorScheme(helper, entities).ConfigureAwait(false);
                        break;
                    case ZoomTextSetting_FocusEnhancement:
                        success = await ChangeFocusScheme(helper, entities).ConfigureAwait(false);
                        break;
                    case ZoomTextSetting_Verbosity:
                        success = await ChangeVerbosity(helper, entities).ConfigureAwait(false);
                        break;
                    default:
                        break;
                }

                // Settings with no combination handler, such as "magnification", leave success
                // false and fall through to the next value.
                if (success)
                {
                    return true;
                }
            }

            //
            // Handle single ZoomText Settings
            //
            foreach (string zoomTextSetting in zoomTextSettingValues)
            {
                // e.g. ["colorEnhancement"] with mode "on" but no colorScheme or number fails pass
                // one, then ChangeSetting enables color enhancement with the normal scheme.
                if (await ChangeSetting(helper, zoomTextSetting, entities).ConfigureAwait(false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies a plain on, off or toggle to one setting name. An explicit on or off goes to the
        /// switch; no mode, or only "toggle", falls to the toggle map, e.g. "voice" with no mode
        /// sends ToggleSpeech. Names in neither place, such as "window" or "verbosity", return
        /// false.
        /// </summary>
        private async Task<bool> ChangeSetting(ActionHelper helper, string zoomTextSetting, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            // Conflicting words such as ["on", "off"] reject the whole request instead of guessing
            // which one was meant.
            if (!ParseMode(entities?[ChangeSettingEntities.mode], out bool toggle, out bool? modeValue))
            {
                return false;
            }

            if (modeValue.HasValue)
            {
                bool mode = modeValue.Value;
                ExecuteCmds action = ExecuteCmds.aInvalidCommand;
                switch (zoomTextSetting)
                {
                    // action is assigned before the await, and the lambda captures it, so the
                    // command that runs matches the requested mode.
                    case ZoomTextSetting_Magnification:
                        action = mode ? ExecuteCmds.EnableMagnification : ExecuteCmds.DisableMagnification;
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleMagnification", () =>
                            {
                                _zoomTextEventHandler?.ExecuteCommand(action);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    // 1x mode is the inverse of magnification: "1xMode on" disables magnification
                    // and "off" enables it.
                    case ZoomTextSetting_1xMode:
                        action = mode ? ExecuteCmds.DisableMagnification : ExecuteCmds.EnableMagnification;
                        if (helper != null)
                        {
                            await helper.InvokeAsync(action.ToString(), () =>
                            {
                                _zoomTextEventHandler?.ExecuteCommand(action);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    // The enhancement cases pass mode as 0 or 1 through Convert.ToInt32(bool),
                    // together with the normal scheme. Choosing a particular scheme is done by the
                    // Change*Scheme methods instead.
                    case ZoomTextSetting_ColorEnhancement:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleColorEnhancement", () =>
                            {
                                _zoomTextEventHandler?.EnableColorEnhancement(Convert.ToInt32(mode), ColorSchemes.ceNormalColors);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_PointerEnhancement:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("TogglePointerEnhancement", () =>
                            {
                                _zoomTextEventHandler?.EnablePointerEnhancement(Convert.ToInt32(mode), PointerSchemes.pseNormalPointer);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_CursorEnhancement:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleCursorEnhancement", () =>
                            {
                                _zoomTextEventHandler?.EnableCursorEnhancement(Convert.ToInt32(mode), CursorSchemes.cseNormalCursor);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_FocusEnhancement:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleFocusEnhancement", () =>
                            {
                                _zoomTextEventHandler?.EnableFocusEnhancement(Convert.ToInt32(mode), FocusSchemes.fseNormalFocus);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_Voice:
                        action = mode ? ExecuteCmds.EnableSpeech : ExecuteCmds.DisableSpeech;
                        if (helper != null)
                        {
                            await helper.InvokeAsync(action.ToString(), () =>
                            {
                                _zoomTextEventHandler?.ExecuteCommand(action);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_VoiceAssistant:
                        action = mode ? ExecuteCmds.EnableVoiceAssistant : ExecuteCmds.DisableVoiceAssistant;
                        if (helper != null)
                        {
                            await helper.InvokeAsync(action.ToString(), () =>
                            {
                                _zoomTextEventHandler?.ExecuteCommand(action);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_WakeWord:
                        action = mode ? ExecuteCmds.EnableWakeWord : ExecuteCmds.DisableWakeWord;
                        if (helper != null)
                        {
                            await helper.InvokeAsync(action.ToString(), () =>
                            {
                                _zoomTextEventHandler?.ExecuteCommand(action);
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_KeyboardEcho:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleKeyboardEcho", () =>
                            {
                                _zoomTextEventHandler?.EnableKeyboardEcho(Convert.ToInt32(mode));
                            }).ConfigureAwait(false);
                        }
                        return true;

                    case ZoomTextSetting_MouseEcho:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleMouseEcho", () =>
                            {
                                _zoomTextEventHandler?.EnableMouseEcho(Convert.ToInt32(mode));
                            }).ConfigureAwait(false);
                        }
                        return true;

                    // This is the only case that goes through the second interface, so it does
                    // nothing when the handler lacks IZoomTextEvents2, while the method still
                    // returns true.
                    case ZoomTextSetting_FreezeView:
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ToggleFreezeView", () =>
                            {
                                _zoomTextEventHandler2?.EnableFreezeView(Convert.ToInt32(mode));
                            }).ConfigureAwait(false);
                        }
                        return true;

                    // A setting with no enable or disable case leaves the switch and reaches the
                    // toggle map below.
                    default:
                        break;
                }
            }

            //
            // turn on/off setting or toggle setting if mode doesn't specify
            //
            var cmds = new Dictionary<string, ExecuteCmds>
            {
                { ZoomTextSetting_Magnification, ExecuteCmds.ToggleMagnifier },
                { ZoomTextSetting_1xMode, ExecuteCmds.ToggleMagnifier },
                { ZoomTextSetting_ColorEnhancement, ExecuteCmds.ToggleColorEnhancement },
                { ZoomTextSetting_PointerEnhancement, ExecuteCmds.TogglePointerEnhancement },
                { ZoomTextSetting_CursorEnhancement, ExecuteCmds.ToggleCursorEnhancement },
                { ZoomTextSetting_FocusEnhancement, ExecuteCmds.ToggleFocusEnhancement },
                { ZoomTextSetting_Voice, ExecuteCmds.ToggleSpeech },
                { ZoomTextSetting_KeyboardEcho, ExecuteCmds.ToggleKeyboardEcho },
                { ZoomTextSetting_MouseEcho, ExecuteCmds.ToggleMouseEcho },
                { ZoomTextSetting_VoiceAssistant, ExecuteCmds.ToggleVoiceAssistant },
                { ZoomTextSetting_WakeWord, ExecuteCmds.ToggleWakeWord },
                { ZoomTextSetting_FreezeView, ExecuteCmds.ToggleFreezeView },
            };

            // The toggle map holds the same twelve settings as the switch above, so it only
            // decides requests that gave no on or off; a name outside both still returns false.
            return await ExecuteAsync(cmds, helper, zoomTextSetting).ConfigureAwait(false);
        }

        /// <summary>
        /// A oneMonitor value takes precedence over multipleMonitors. If oneMonitor is present but
        /// unknown, the method returns false without looking at multipleMonitors. e.g. "lens" sets
        /// the screen lens mode.
        /// </summary>
        private async Task<bool> ChangeZoomWindows(ActionHelper helper, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            string oneMonitor = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.oneMonitor);
            if (oneMonitor != null)
            {
                var oneMonitorModes = new Dictionary<string, OneMonitorModes>
                {
                    { "full", OneMonitorModes.vtFullScreenMode },
                    { "overlay", OneMonitorModes.vtScreenOverlay },
                    { "lens", OneMonitorModes.vtScreenLens },
                    { "line", OneMonitorModes.vtScreenLine },
                    { "dockedTop", OneMonitorModes.vtDockedTop },
                    { "dockedBottom", OneMonitorModes.vtDockedBottom },
                    { "dockedLeft", OneMonitorModes.vtDockedLeft },
                    { "dockedRight", OneMonitorModes.vtDockedRight },
                };

                // The key check comes first so that an unknown mode returns false instead of
                // throwing KeyNotFoundException from the indexer inside the lambda.
                if (oneMonitorModes.ContainsKey(oneMonitor))
                {
                    if (helper != null)
                    {
                        await helper.InvokeAsync("FocusEnhancmentByIndex", () =>
                        {
                            _zoomTextEventHandler?.SetOneMonitorMode(oneMonitorModes[oneMonitor]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Reached only when no oneMonitor value was given; e.g. "clone" sets the clone mode
            // for multiple monitors.
            string multipleMonitors = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.multipleMonitors);
            if (multipleMonitors != null)
            {
                var multipleMonitorModes = new Dictionary<string, MultipleMonitorModes>
                {
                    { "span", MultipleMonitorModes.vtSpanAcrossMonitors },
                    { "clone", MultipleMonitorModes.vtClone },
                    { "zoomWith1x", MultipleMonitorModes.vtTwoMonitorsAutoSwitch },
                    { "multiViewLocal", MultipleMonitorModes.vtMultiViewLocal },
                    { "multiViewGlobal", MultipleMonitorModes.vtMultiViewGlobal },
                };

                if (multipleMonitorModes.ContainsKey(multipleMonitors))
                {
                    if (helper != null)
                    {
                        await helper.InvokeAsync("FocusEnhancmentByIndex", () =>
                        {
                            _zoomTextEventHandler?.SetMultipleMonitorMode(multipleMonitorModes[multipleMonitors]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries a scheme by name first and then by number. By name, "normalColors" sends enable 0,
        /// which turns color enhancement off, and any other name sends 1 with that scheme.
        /// </summary>
        private async Task<bool> ChangeColorScheme(ActionHelper helper, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            string colorScheme = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.colorScheme);
            if (colorScheme != null)
            {
                var colorSchemes = new Dictionary<string, ColorSchemes>
                {
                    { "normalColors", ColorSchemes.ceNormalColors },
                    { "customColors", ColorSchemes.ceCustomColors },
                    { "invertBrightness", ColorSchemes.ceInvertBrightness },
                    { "invertColors", ColorSchemes.ceInvertColors },
                    { "yellowOnBlack", ColorSchemes.ceYellowOnBlack },
                    { "blueDye", ColorSchemes.ceBlueDye },
                    { "blackAndWhite", ColorSchemes.ceBlackOnWhite },
                    { "whiteAndBlack", ColorSchemes.ceWhiteOnBlack },
                };

                // An unknown name does not end the method; it falls through, so a number given in
                // the same request can still select a scheme.
                if (colorSchemes.ContainsKey(colorScheme))
                {
                    bool enable = colorSchemes[colorScheme] != ColorSchemes.ceNormalColors;
                    if (helper != null)
                    {
                        await helper.InvokeAsync("ColorEnhancmentByName", () =>
                        {
                            _zoomTextEventHandler?.EnableColorEnhancement(Convert.ToInt32(enable), colorSchemes[colorScheme]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
            }

            //
            // enable a color scheme by index
            //
            {
                // The number entity is shared with the pointer, cursor and focus paths. The scheme
                // is used only when StringToEnum returns true, and this path sends the enable flag
                // 1.
                string indexValue = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.number);
                if (indexValue != null)
                {
                    ColorSchemes scheme = ColorSchemes.ceNormalColors;
                    if (StringToEnum<ColorSchemes>(indexValue, 1, int.MaxValue, 1, ref scheme))
                    {
                        if (helper != null)
                        {
                            await helper.InvokeAsync("ColorEnhancmentByIndex", () =>
                            {
                                _zoomTextEventHandler?.EnableColorEnhancement(1, scheme);
                            }).ConfigureAwait(false);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same structure as the color method: by name "normalPointer" turns pointer enhancement
        /// off, any other known name turns it on with that scheme, and an unknown name falls back
        /// to the number.
        /// </summary>
        private async Task<bool> ChangePointerScheme(ActionHelper helper, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            string pointerScheme = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.pointerScheme);
            if (pointerScheme != null)
            {
                var pointerSchemes = new Dictionary<string, PointerSchemes>
                {
                    { "normalPointer", PointerSchemes.pseNormalPointer },
                    { "customPointer", PointerSchemes.pseCustomPointer },
                    { "yellowWithFullCrosshairs", PointerSchemes.pseYellowWithFullCrosshairs },
                    { "redWithCircle", PointerSchemes.pseRedWithCircle },
                    { "giantGreen", PointerSchemes.pseGiantGreen },
                    { "controlKeyCrosshairs", PointerSchemes.pseControlKeyCrosshairs },
                    { "circleWhenMoving", PointerSchemes.pseCircleWhenMoving },
                    { "largeYellow", PointerSchemes.pseLargeYellow },
                };

                if (pointerSchemes.ContainsKey(pointerScheme))
                {
                    bool enable = pointerSchemes[pointerScheme] != PointerSchemes.pseNormalPointer;
                    if (helper != null)
                    {
                        await helper.InvokeAsync("PointerEnhancmentByName", () =>
                        {
                            _zoomTextEventHandler?.EnablePointerEnhancement(Convert.ToInt32(enable), pointerSchemes[pointerScheme]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
            }

            //
            // enable a pointer scheme by index
            //
            {
                // The same number entity serves here; the bounds passed to StringToEnum match the
                // other scheme-by-index paths.
                string indexValue = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.number);
                if (indexValue != null)
                {
                    PointerSchemes scheme = PointerSchemes.pseNormalPointer;
                    if (StringToEnum<PointerSchemes>(indexValue, 1, int.MaxValue, 1, ref scheme))
                    {
                        if (helper != null)
                        {
                            await helper.InvokeAsync("PointerEnhancmentByIndex", () =>
                            {
                                _zoomTextEventHandler?.EnablePointerEnhancement(1, scheme);
                            }).ConfigureAwait(false);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Cursor schemes follow the color pattern: by name "normalCursor" sends 0, any other known
        /// name sends 1, then the method falls back to a numbered scheme.
        /// </summary>
        private async Task<bool> ChangeCursorScheme(ActionHelper helper, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            string cursorScheme = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.cursorScheme);
            if (cursorScheme != null)
            {
                var cursorSchemes = new Dictionary<string, CursorSchemes>
                {
                    { "normalCursor", CursorSchemes.cseNormalCursor },
                    { "customCursor", CursorSchemes.cseCustomCursor },
                    { "blueWedge", CursorSchemes.cseBlueWedge },
                    { "greenCircle", CursorSchemes.cseGreenCircle },
                    { "redFrame", CursorSchemes.cseRedFrame },
                    { "thinMagentaFrame", CursorSchemes.cseThinMagentaFrame },
                };

                if (cursorSchemes.ContainsKey(cursorScheme))
                {
                    bool enable = cursorSchemes[cursorScheme] != CursorSchemes.cseNormalCursor;
                    if (helper != null)
                    {
                        await helper.InvokeAsync("CursorEnhancmentByName", () =>
                        {
                            _zoomTextEventHandler?.EnableCursorEnhancement(Convert.ToInt32(enable), cursorSchemes[cursorScheme]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
            }

            //
            // enable a cursor scheme by index
            //
            {
                // Falls back to the shared number entity when no cursor scheme name matched.
                string indexValue = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.number);
                if (indexValue != null)
                {
                    CursorSchemes scheme = CursorSchemes.cseNormalCursor;
                    if (StringToEnum<CursorSchemes>(indexValue, 1, int.MaxValue, 1, ref scheme))
                    {
                        if (helper != null)
                        {
                            await helper.InvokeAsync("CursorEnhancmentByIndex", () =>
                            {
                                _zoomTextEventHandler?.EnableCursorEnhancement(1, scheme);
                            }).ConfigureAwait(false);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Focus schemes follow the same pattern: "normalFocus" by name disables focus enhancement,
        /// any other known name enables it with that scheme, and a number is tried last.
        /// </summary>
        private async Task<bool> ChangeFocusScheme(ActionHelper helper, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            string focusScheme = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.focusScheme);
            if (focusScheme != null)
            {
                var focusSchemes = new Dictionary<string, FocusSchemes>
                {
                    { "normalFocus", FocusSchemes.fseNormalFocus },
                    { "customFocus", FocusSchemes.fseCustomFocus },
                    { "redRectangle", FocusSchemes.fseRedRectangle },
                    { "thickGreenUnderline", FocusSchemes.fseThickGreenUnderline },
                    { "yellowBlock", FocusSchemes.fseYellowBlock },
                    { "thinRedRectangle", FocusSchemes.fseThinRedRectangle },
                };

                if (focusSchemes.ContainsKey(focusScheme))
                {
                    bool enable = focusSchemes[focusScheme] != FocusSchemes.fseNormalFocus;
                    if (helper != null)
                    {
                        await helper.InvokeAsync("FocusEnhancmentByName", () =>
                        {
                            _zoomTextEventHandler?.EnableFocusEnhancement(Convert.ToInt32(enable), focusSchemes[focusScheme]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
            }

            //
            // enable a focus scheme by index
            //
            {
                // Falls back to the shared number entity when no focus scheme name matched.
                string indexValue = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.number);
                if (indexValue != null)
                {
                    FocusSchemes scheme = FocusSchemes.fseNormalFocus;
                    if (StringToEnum<FocusSchemes>(indexValue, 1, int.MaxValue, 1, ref scheme))
                    {
                        if (helper != null)
                        {
                            await helper.InvokeAsync("FocusEnhancmentByIndex", () =>
                            {
                                _zoomTextEventHandler?.EnableFocusEnhancement(1, scheme);
                            }).ConfigureAwait(false);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only "low", "medium" and "high" map to a verbosity. Matching is case-sensitive, and any
        /// other value returns false.
        /// </summary>
        private async Task<bool> ChangeVerbosity(ActionHelper helper, IReadOnlyDictionary<ChangeSettingEntities, IReadOnlyList<string>> entities)
        {
            IReadOnlyList<string> verbosityValue = entities?[ChangeSettingEntities.verbosityLevel];
            string verbosityLevel = GetFirstEntity<ChangeSettingEntities>(entities, ChangeSettingEntities.verbosityLevel);
            if (verbosityLevel != null)
            {
                var dict = new Dictionary<string, Verbosities>
                {
                    { "low", Verbosities.vtLow },
                    { "medium", Verbosities.vtMedium },
                    { "high", Verbosities.vtHigh },
                };

                if (dict.ContainsKey(verbosityLevel))
                {
                    if (helper != null)
                    {
                        await helper.InvokeAsync("SetVerbosity", () =>
                        {
                            _zoomTextEventHandler?.SetVerbosity(dict[verbosityLevel]);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the mode words into an on/off value and a toggle flag. Returns false only when
        /// both "on" and "off" appear, e.g. ["on", "off"]. ["on", "on"] gives on = true, ["toggle"]
        /// gives on = null with toggle = true, and null gives on = null.
        /// </summary>
        private bool ParseMode(IReadOnlyList<string> modeValues, out bool toggle, out bool? on)
        {
            toggle = false;
            on = null;

            // No mode entity is valid and leaves on null, which sends ChangeSetting to the toggle
            // map.
            if (modeValues == null)
            {
                return true;
            }

            foreach (string mode in modeValues)
            {
                switch (mode)
                {
                    case "on":
                        // While on is still null the lifted comparison is false, so the first "on"
                        // or "off" is accepted and repeating the same word is harmless.
                        if (on == false)
                        {
                            return false;
                        }
                        on = true;
                        break;
                    case "off":
                        if (on == true)
                        {
                            return false;
                        }
                        on = false;
                        break;
                    case "toggle":
                        toggle = true;
                        break;
                    // Unrecognized words are ignored, so ["please", "on"] still yields on = true.
                    default:
                        break;
                }
            }

            return true;
        }

        #endregion

        #region ChangeVoiceRate Intent

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum ToggleVoiceRateEntities
        {
            voiceRateAdjustment,
            number
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnChangeVoiceRateIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            IReadOnlyDictionary<ToggleVoiceRateEntities, IReadOnlyList<string>> entities = GetEntitiesValues<ToggleVoiceRateEntities>(response);
            // A parseable number beats any faster or slower word in the same request.
            string numberValue = GetLastEntity<ToggleVoiceRateEntities>(entities, ToggleVoiceRateEntities.number);
            if (numberValue != null)
            {
                int value = 0;
                // Int32.TryParse accepts integers only, so "1.5" fails here and falls through to
                // the faster/slower words. The parsed value is passed on with no range check in
                // this method.
                if (Int32.TryParse(numberValue, out value))
                {
                    if (helper != null)
                    {
                        await helper.InvokeAsync("SetSpeechRate", () =>
                        {
                            _zoomTextEventHandler?.SetSpeechRate(value);
                        }).ConfigureAwait(false);
                    }

                    return true;
                }
            }

            // Used only when there was no number or it did not parse; e.g. "faster" sends
            // IncreaseSpeechRate.
            string voiceRateAdjustment = GetFirstEntity<ToggleVoiceRateEntities>(entities, ToggleVoiceRateEntities.voiceRateAdjustment);
            if (voiceRateAdjustment != null)
            {
                var cmds = new Dictionary<string, ExecuteCmds>
                {
                    { "faster", ExecuteCmds.IncreaseSpeechRate },
                    { "slower", ExecuteCmds.DecreaseSpeechRate },
                };

                return await ExecuteAsync(cmds, helper, voiceRateAdjustment).ConfigureAwait(false);
            }

            return false;
        }

        #endregion

        #region ChangeZoomLevel Intent

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private enum ToggleZoomLevelEntities
        {
            zoomDirection,
            zoomLevel,
            number
        }

        [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnChangeZoomLevelIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            IReadOnlyDictionary<ToggleZoomLevelEntities, IReadOnlyList<string>> entities = GetEntitiesValues<ToggleZoomLevelEntities>(response);

            string numberValue = GetLastEntity<ToggleZoomLevelEntities>(entities, ToggleZoomLevelEntities.number);
            string zoomLevel = GetFirstEntity<ToggleZoomLevelEntities>(entities, ToggleZoomLevelEntities.zoomLevel);
            // An explicit level, as a number or as a zoomLevel, takes precedence over a zoom
            // direction. Once either is present, a level that cannot be read returns false without
            // trying the direction.
            if (numberValue != null || zoomLevel != null)
            {
                int value = -1;
                // The number is tried first, e.g. "3" gives 300; a null or unparseable number
                // moves on to the zoomLevel text.
                if (!NumberToZoomLevel(numberValue, ref value))
                {
                    // The blank check also guards the index below, which would be -1 on an empty
                    // string.
                    if (string.IsNullOrWhiteSpace(zoomLevel))
                    {
                        return false;
                    }

                    // A zoomLevel must end in x or X, e.g. "2.5x" becomes "2.5" and then 250,
                    // while "2.5" without the suffix returns false.
                    if (zoomLevel[zoomLevel.Length - 1] != 'x' && zoomLevel[zoomLevel.Length - 1] != 'X')
                    {
                        return false;
                    }
                    // A zoomLevel of just "x" becomes an empty string here, which then fails to
                    // parse and returns false.
                    numberValue = zoomLevel.Remove(zoomLevel.Length - 1);
                    if (!NumberToZoomLevel(numberValue, ref value))
                    {
                        return false;
                    }
                }
                if (helper != null)
                {
                    await helper.InvokeAsync("SetZoomLevel", () =>
                    {
                        _zoomTextEventHandler?.SetZoomLevel(value);
                    }).ConfigureAwait(false);
                }

                return true;
            }

            // Reached only when neither number nor zoomLevel was given; "in" and "out" step the
            // zoom.
            string zoomDirection = GetFirstEntity<ToggleZoomLevelEntities>(entities, ToggleZoomLevelEntities.zoomDirection);
            if (zoomDirection != null)
            {
                var cmds = new Dictionary<string, ExecuteCmds>
                {
                    { "out", ExecuteCmds.ZoomOut },
                    { "in", ExecuteCmds.ZoomIn },
                };

                return await ExecuteAsync(cmds, helper, zoomDirection).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Converts a magnification factor into hundredths, e.g. "1.25" gives 125. Double.TryParse
        /// uses the current culture, so the decimal separator follows it, and null or empty text
        /// returns false. Convert.ToInt32 rounds to the nearest integer, halves to even, and throws
        /// OverflowException beyond the int range or for NaN. The catch turns that into false and
        /// leaves value unchanged.
        /// </summary>
        private bool NumberToZoomLevel(string numberValue, ref int value)
        {
            if (!Double.TryParse(numberValue, out double number))
            {
                return false;
            }

            try
            {
                value = Convert.ToInt32(number * 100);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Entity value strings for settings, matched by exact case-sensitive equality in the
        /// switches and dictionary keys above; "window" is also a key in the change-scheme map.
        /// </summary>
        const string ZoomTextSetting_Magnification = "magnification";
        const string ZoomTextSetting_1xMode = "1xMode";
        const string ZoomTextSetting_Window = "window";
        const string ZoomTextSetting_ColorEnhancement = "colorEnhancement";
        const string ZoomTextSetting_PointerEnhancement = "pointerEnhancement";
        const string ZoomTextSetting_CursorEnhancement = "cursorEnhancement";
        const string ZoomTextSetting_FocusEnhancement = "focusEnhancement";
        const string ZoomTextSetting_Voice = "voice";
        const string ZoomTextSetting_KeyboardEcho = "keyboardEcho";
        const string ZoomTextSetting_MouseEcho = "mouseEcho";
        const string ZoomTextSetting_Verbosity = "verbosity";
        const string ZoomTextSetting_VoiceAssistant = "voiceAssistant";
        const string ZoomTextSetting_WakeWord = "wakeWord";
        const string ZoomTextSetting_FreezeView = "freezeView";

        /// <summary>
        /// May be null, for example when the public constructor is used, which is why every call on
        /// it uses ?.
        /// </summary>
        IZoomTextEvents _zoomTextEventHandler;
        /// <summary>
        /// The same object seen through the second interface, or null; read only by the freeze-view
        /// enable path.
        /// </summary>
        IZoomTextEvents2 _zoomTextEventHandler2;
    }
}
