/*
 * Turns recognized voice-assistant intents into JAWS actions. Each On...Intent handler reads
 * entity strings from the recognition response with GetEntitiesValues and GetFirstEntity. It maps
 * them to JAWS enums through small dictionaries built on each call or through EntityConverter.
 * When an ActionHelper is given, the handler runs the matching IJAWSEvents call through
 * helper.InvokeAsync. Handlers return true when the request was understood and false when a needed
 * entity is missing or unmapped. With a null helper they still return that result but run nothing.
 * Many single-command paths go through ExecuteAsync, whose lookups are exact and case-sensitive,
 * unlike EntityConverter's lowercasing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistantTypeLib;

namespace SpeechControl.Clients.JAWS
{
    public class JAWSClient : ClientBase
    {
        /// <summary>
        /// Every JAWS action is sent here. It is null when the client is built through the public
        /// constructor. Every call site uses ?., so in that case actions do nothing while handlers
        /// still report success.
        /// </summary>
        private IJAWSEvents _eventHandler = null;

        /// <summary>
        /// An explicit number wins over a slower/faster word: "150" calls SetVoiceRate(150). Input
        /// such as "fast", "-5" or a missing number fails UInt32.TryParse and falls through to the
        /// SlowerFaster entity. Returns false when the number does not parse and the SlowerFaster
        /// word is blank or not in the mapping.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnChangeVoiceRateIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<ChangeVoiceRateEntities>(response);

            string numberEntity = GetFirstEntity<ChangeVoiceRateEntities>(entitiesValues, ChangeVoiceRateEntities.number);
            uint numberValue = 0;
            if (UInt32.TryParse(numberEntity, out numberValue))
            {
                // number to rate
                if (helper != null)
                {
                    await helper.InvokeAsync("SetVoiceRate", () => _eventHandler?.SetVoiceRate(numberValue)).ConfigureAwait(false);
                }
                return true;
            }

            var firstIntent = GetFirstEntity<ChangeVoiceRateEntities>(entitiesValues, ChangeVoiceRateEntities.SlowerFaster);
            if (!String.IsNullOrWhiteSpace(firstIntent))
            {
                return await ChangeVoiceRateMapping(helper, firstIntent).ConfigureAwait(false);
            }
            return false;
        }

        /// <summary>
        /// Only the exact lowercase words "faster" and "slower" map to a step change. Any other
        /// word makes ExecuteAsync return false.
        /// </summary>
        private async Task<bool> ChangeVoiceRateMapping(ActionHelper helper, string slowerFaster)
        {
            var Mapping = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "faster", JAWSExecuteCmds.JAWS_INCREASE_VOICE_RATE},
                { "slower", JAWSExecuteCmds.JAWS_DECREASE_VOICE_RATE},
            };
            return await ExecuteAsync(Mapping, helper, slowerFaster).ConfigureAwait(false);
        }

        /// <summary>
        /// Requires a Feature entity but not an EnableDisable one. A missing enable word reaches
        /// EnableFeature as JAWS_ENABLE_None. A feature word not in EntityConverter's table is
        /// still sent, as JAWS_FEATURE_None, and the handler returns true.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnEnableFeatureIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<EnableFeatureEntities>(response);

            string enableEntity = GetFirstEntity<EnableFeatureEntities>(entitiesValues, EnableFeatureEntities.EnableDisable);
            string featureEntity = GetFirstEntity<EnableFeatureEntities>(entitiesValues, EnableFeatureEntities.Feature);

            if (String.IsNullOrWhiteSpace(featureEntity))
            {
                return false;
            }

            JAWSFeature featureEnum = EntityConverter.GetJAWSFeature(featureEntity);
            JAWSEnable enableEnum = EntityConverter.GetEnable(enableEntity);

            if (helper != null)
            {
                await helper.InvokeAsync("EnableFeature", () => _eventHandler?.EnableFeature(enableEnum, featureEnum)).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Proceeds when the WordObject entity is absent or exactly "comment"; the comparison is
        /// case-sensitive. Any other Word object returns false without inserting anything.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnInsertCommentIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<InsertCommentEntities>(response);

            string wordObjectEntity = GetFirstEntity<InsertCommentEntities>(entitiesValues, InsertCommentEntities.WordObject);

            if (!String.IsNullOrWhiteSpace(wordObjectEntity) && wordObjectEntity != "comment")
            {
                return false;
            }

            const JAWSExecuteCmds action = JAWSExecuteCmds.JAWS_INSERT_COMMENT;

            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () => _eventHandler?.ExecuteCommand(action)).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Builds a client with no event handler and passes a zero intent score threshold to
        /// ClientBase.
        /// </summary>
        public JAWSClient(CultureInfo culture)
            : this(null, culture, 0.0)
        {
        }

        /// <summary>
        /// Supplies, from within the assembly, the IJAWSEvents sink that every action goes to,
        /// along with the threshold handed to ClientBase under the client name "JAWS".
        /// </summary>
        internal JAWSClient(IJAWSEvents eventHandler, CultureInfo culture, double intentScoreThreshold)
            : base("JAWS", culture, intentScoreThreshold)
        {
            _eventHandler = eventHandler;
        }

        /// <summary>
        /// Shared last step for table-driven commands. JAWS_VOICE_ASST_NONE marks "no match". A
        /// null table, a null name, or a name that is not an exact key leaves it in place and
        /// returns false before any call. The lookup is ordinal and case-sensitive, so "settings"
        /// does not find the "Settings" key. On a match, the command's ToString() text is the name
        /// passed to InvokeAsync.
        /// </summary>
        async Task<bool> ExecuteAsync(Dictionary<string, JAWSExecuteCmds> cmds, ActionHelper helper, string cmdName)
        {
            JAWSExecuteCmds action = JAWSExecuteCmds.JAWS_VOICE_ASST_NONE;
            if (cmds != null && cmdName != null)
            {
                if (cmds.ContainsKey(cmdName))
                {
                    action = cmds[cmdName];
                }
            }
            if (action == JAWSExecuteCmds.JAWS_VOICE_ASST_NONE)
                return false;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () => _eventHandler?.ExecuteCommand(action)).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// Overrides ClientBase's None-intent handler. It always reports success and, when a helper
        /// is given, forwards to IJAWSEvents.None.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private protected override async Task<bool> OnNoneIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            if (helper != null)
            {
                await helper.InvokeAsync("None", () => _eventHandler?.None()).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// Ignores the response entirely, so the joke command runs for any utterance classified as
        /// this intent.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnTellAJokeIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            const JAWSExecuteCmds action = JAWSExecuteCmds.JAWS_TELL_A_JOKE;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () => _eventHandler?.ExecuteCommand(action)).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// Always requests GET_START_HELP. The response is not read, so no help topic can be chosen
        /// by voice.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnHelpInformationIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            const HelpTopics helpTopics = HelpTopics.GET_START_HELP;
            if (helper != null)
            {
                await helper.InvokeAsync("HelpInformation", () => _eventHandler?.Help(helpTopics)).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// Ignores the response and always issues JAWS_CREATE_PROMPT.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnCreatePromptIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            const JAWSExecuteCmds action = JAWSExecuteCmds.JAWS_CREATE_PROMPT;
            if (helper != null)
            {
                await helper.InvokeAsync(action.ToString(), () => _eventHandler?.ExecuteCommand(action)).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// Entities are checked in a fixed order: Manager, OutlookObject, WordObject, then
        /// HTMLObject. The first non-blank one decides the outcome. An unmapped Manager word
        /// therefore returns false even if a later entity would have matched.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnLaunchWindowIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<LaunchWindowEntities>(response);

            string firstIntent = GetFirstEntity<LaunchWindowEntities>(entitiesValues, LaunchWindowEntities.Manager);
            if (!String.IsNullOrWhiteSpace(firstIntent))
            {
                return await LaunchManagerCommand(helper, firstIntent).ConfigureAwait(false);
            }

            firstIntent = GetFirstEntity<LaunchWindowEntities>(entitiesValues, LaunchWindowEntities.OutlookObject);
            if (!String.IsNullOrWhiteSpace(firstIntent))
            {
                return await LaunchOutlookCommand(helper, firstIntent).ConfigureAwait(false);
            }

            firstIntent = GetFirstEntity<LaunchWindowEntities>(entitiesValues, LaunchWindowEntities.WordObject);
            if (!String.IsNullOrWhiteSpace(firstIntent))
            {
                return await LaunchWordCommand(helper, firstIntent).ConfigureAwait(false);
            }

            firstIntent = GetFirstEntity<LaunchWindowEntities>(entitiesValues, LaunchWindowEntities.HTMLObject);
            if (!String.IsNullOrWhiteSpace(firstIntent))
            {
                return await LaunchHTMLCommand(helper, firstIntent).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Keys mix letter cases ("Command Search", "Settings", "mathEditor"). ExecuteAsync matches
        /// them exactly, so the entity text must arrive in the same case.
        /// </summary>
        private async Task<bool> LaunchManagerCommand(ActionHelper helper, string firstIntent)
        {
            var Mapping = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "window list", JAWSExecuteCmds.JAWS_TOGGLE_WINDOW_LIST},
                { "Command Search", JAWSExecuteCmds.JAWS_TOGGLE_COMMAND_SEARCH},
                { "Dictionary manager", JAWSExecuteCmds.JAWS_TOGGLE_DICTIONARY_MANAGER},
                { "keyboard manager", JAWSExecuteCmds.JAWS_TOGGLE_KEYBOARD_MANAGER},
                { "quick settings", JAWSExecuteCmds.JAWS_TOGGLE_QUICK_SETTINGS},
                { "Settings", JAWSExecuteCmds.JAWS_TOGGLE_SETTINGS_CENTER},
                { "system tray", JAWSExecuteCmds.JAWS_TOGGLE_SYSTEM_TRAY},
                { "voice profile", JAWSExecuteCmds.JAWS_TOGGLE_VOICE_PROFILE_MANAGER},
                { "mathEditor", JAWSExecuteCmds.JAWS_DUMMY_CMD_3},
                { "mathViewer", JAWSExecuteCmds.JAWS_DUMMY_CMD_2},
            };

            return await ExecuteAsync(Mapping, helper, firstIntent).ConfigureAwait(false);
        }

        /// <summary>
        /// "AttachmentsList" toggles the attachments list; the other five keys each maximize an
        /// Outlook view.
        /// </summary>
        private async Task<bool> LaunchOutlookCommand(ActionHelper helper, string firstIntent)
        {
            var Mapping = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "calendarview", JAWSExecuteCmds.JAWS_MAXIMIZE_OUTLOOK_CALENDAR_VIEW},
                { "messagesview", JAWSExecuteCmds.JAWS_MAXIMIZE_OUTLOOK_MESSAGES_VIEW},
                { "contactsview", JAWSExecuteCmds.JAWS_MAXIMIZE_OUTLOOK_CONTACTS_VIEW},
                { "taskview", JAWSExecuteCmds.JAWS_MAXIMIZE_OUTLOOK_TASKS_VIEW},
                { "notesview", JAWSExecuteCmds.JAWS_MAXIMIZE_OUTLOOK_NOTES_VIEW},
                { "AttachmentsList", JAWSExecuteCmds.JAWS_TOGGLE_OUTLOOK_ATTACHMENTS_LIST},
            };

            return await ExecuteAsync(Mapping, helper, firstIntent).ConfigureAwait(false);
        }

        private async Task<bool> LaunchHTMLCommand(ActionHelper helper, string firstIntent)
        {
            var Mapping = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "formField", JAWSExecuteCmds.JAWS_FIRST_FORMFIELD},
                { "graphic", JAWSExecuteCmds.JAWS_FIRST_GRAPHIC},
                { "heading", JAWSExecuteCmds.JAWS_FIRST_HEADING},
                { "link", JAWSExecuteCmds.JAWS_FIRST_LINK},
                { "table", JAWSExecuteCmds.JAWS_FIRST_TABLE},
            };

            return await ExecuteAsync(Mapping, helper, firstIntent).ConfigureAwait(false);
        }

        /// <summary>
        /// Several targets are shared with the HTML table. Word's "field" and HTML's "formField"
        /// both map to JAWS_FIRST_FORMFIELD, and "table", "heading" and "graphic" map to the same
        /// commands in both.
        /// </summary>
        private async Task<bool> LaunchWordCommand(ActionHelper helper, string firstIntent)
        {
            var Mapping = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "comment", JAWSExecuteCmds.JAWS_FIRST_COMMENT},
                { "field", JAWSExecuteCmds.JAWS_FIRST_FORMFIELD},
                { "heading", JAWSExecuteCmds.JAWS_FIRST_HEADING},
                { "grammatical error", JAWSExecuteCmds.JAWS_FIRST_GRAMMATICAL_ERROR},
                { "spelling error", JAWSExecuteCmds.JAWS_FIRST_SPELLING_ERROR},
                { "table", JAWSExecuteCmds.JAWS_FIRST_TABLE},
                { "graphic", JAWSExecuteCmds.JAWS_FIRST_GRAPHIC},
            };

            return await ExecuteAsync(Mapping, helper, firstIntent).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves one element and one direction, then calls Navigate. The element comes from the
        /// Word or Outlook object entity and the direction from moveDirection. Either may be
        /// absent, in which case it stays at its *_START value. IsDirectionSupported is checked on
        /// the raw pair first. Only if that passes does a missing direction default to NEXT.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnNavigationIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var MappingWordElement = new Dictionary<string, JAWSNavigateElement>()
            {
                { "comment", JAWSNavigateElement.COMMENT},
                { "grammatical error", JAWSNavigateElement.GRAMMAR_ERROR},
                { "spelling error", JAWSNavigateElement.SPELL_ERROR},
                { "field", JAWSNavigateElement.FORM_FIELD},
                { "section", JAWSNavigateElement.SECTION},
                { "table", JAWSNavigateElement.TABLE},
                { "page", JAWSNavigateElement.PAGE},
                { "heading", JAWSNavigateElement.HEADING},
            };
            var MappingOutlookElement = new Dictionary<string, JAWSNavigateElement>()
            {
                { "reply", JAWSNavigateElement.BUTTON},
            };

            var MappingDirection = new Dictionary<string, JAWSNavigateDirection>()
            {
                { "first", JAWSNavigateDirection.NAVIGATE_DIRECTION_FIRST},
                { "last", JAWSNavigateDirection.NAVIGATE_DIRECTION_LAST},
                { "prior", JAWSNavigateDirection.NAVIGATE_DIRECTION_PREVIOUS},
                { "next", JAWSNavigateDirection.NAVIGATE_DIRECTION_NEXT},
            };

            var entitiesValues = GetEntitiesValues<NavigationEntities>(response);

            string moveDirectionValue = GetFirstEntity<NavigationEntities>(entitiesValues, NavigationEntities.moveDirection);
            string WordObjectValue = GetFirstEntity<NavigationEntities>(entitiesValues, NavigationEntities.WordObject);
            string OutlookObjectValue = GetFirstEntity<NavigationEntities>(entitiesValues, NavigationEntities.OutlookObject);

            // Pairs each element table with the entity word to look up in it; the tables
            // themselves are the keys. The loop takes the first pair, in enumeration order, whose
            // non-blank word is an exact key, so at most one element is chosen.
            var entities = new Dictionary<Dictionary<string, JAWSNavigateElement>, string>();

            entities.Add(MappingWordElement, WordObjectValue);
            entities.Add(MappingOutlookElement, OutlookObjectValue);

            // Stays NAVIGATE_ELEMENT_START when neither word maps, for example an Outlook word
            // other than "reply".
            JAWSNavigateElement elementValue = JAWSNavigateElement.NAVIGATE_ELEMENT_START;
            foreach (var entity in entities)
            {
                string word = entity.Value;
                Dictionary<string, JAWSNavigateElement> map = entity.Key;

                if (!string.IsNullOrWhiteSpace(word) && map.ContainsKey(word))
                {
                    elementValue = map[word];
                    break;
                }
            }

            JAWSNavigateDirection directionValue = JAWSNavigateDirection.NAVIGATE_DIRECTION_START;
            if (!String.IsNullOrWhiteSpace(moveDirectionValue) && MappingDirection.ContainsKey(moveDirectionValue))
            {
                directionValue = MappingDirection[moveDirectionValue];
            }
            // Worked cases: "next heading" passes, since HEADING allows any direction. "heading"
            // alone passes with START and then becomes NEXT. "spelling error" alone passes and
            // becomes NEXT, but "first spelling error" fails. "comment" or "reply" without a
            // direction fails here, because COMMENT rejects START and BUTTON accepts only NEXT or
            // PREVIOUS. "next" with no element passes and navigates with NAVIGATE_ELEMENT_START.
            if (!IsDirectionSupported(directionValue, elementValue))
            {
                return false;
            }

            // A missing direction means NEXT, and the substituted direction is checked against the
            // element's rules again.
            if (directionValue == JAWSNavigateDirection.NAVIGATE_DIRECTION_START)
            {
                directionValue = JAWSNavigateDirection.NAVIGATE_DIRECTION_NEXT;
                if (!IsDirectionSupported(directionValue, elementValue))
                {
                    return false;
                }
            }

            if (helper != null)
            {
                await helper.InvokeAsync("Navigate", () => _eventHandler?.Navigate(directionValue, elementValue)).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// A START direction means no direction was spoken. Returning true for START lets the
        /// caller substitute NEXT, while false refuses the request outright. No element accepts
        /// only NEXT; grammar and spelling errors reject FIRST and LAST; BUTTON accepts only NEXT
        /// and PREVIOUS; COMMENT requires an explicit direction; every other element accepts
        /// anything.
        /// </summary>
        private bool IsDirectionSupported(JAWSNavigateDirection direction, JAWSNavigateElement element)
        {
            switch (element)
            {
                case JAWSNavigateElement.NAVIGATE_ELEMENT_START:
                    return direction == JAWSNavigateDirection.NAVIGATE_DIRECTION_NEXT;
                case JAWSNavigateElement.GRAMMAR_ERROR:
                case JAWSNavigateElement.SPELL_ERROR:
                    return direction != JAWSNavigateDirection.NAVIGATE_DIRECTION_FIRST && direction != JAWSNavigateDirection.NAVIGATE_DIRECTION_LAST;
                case JAWSNavigateElement.BUTTON:
                    return direction == JAWSNavigateDirection.NAVIGATE_DIRECTION_NEXT || direction == JAWSNavigateDirection.NAVIGATE_DIRECTION_PREVIOUS;
                case JAWSNavigateElement.COMMENT:
                    return direction != JAWSNavigateDirection.NAVIGATE_DIRECTION_START;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Starts or stops a feature's processing on a target. The request starts unless the
        /// EnableDisable word resolves to disable or toggle; a missing or unrecognized word leaves
        /// it starting. The Feature must map to a known JAWSFeature. A target is required only when
        /// starting: "disable ocr" goes through with JAWS_FEATURE_NONE as the target and 0 as the
        /// flag, whereas "ocr" alone returns false.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnProcessTargetIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<ProcessTargetEntities>(response);

            string enableEntity = GetFirstEntity<ProcessTargetEntities>(entitiesValues, ProcessTargetEntities.EnableDisable);
            string featureEntity = GetFirstEntity<ProcessTargetEntities>(entitiesValues, ProcessTargetEntities.Feature);
            string featureTargetEntity = GetFirstEntity<ProcessTargetEntities>(entitiesValues, ProcessTargetEntities.FeatureTarget);

            Dictionary<string, JAWSFeatureTarget> FeatureTargetMapping = new Dictionary<string, JAWSFeatureTarget>()
            {
                { "camera", JAWSFeatureTarget.JAWS_OCR_CAMERA },
                { "file", JAWSFeatureTarget.JAWS_OCR_FILE },
                { "pdf", JAWSFeatureTarget.JAWS_OCR_PDF },
                { "scanner", JAWSFeatureTarget.JAWS_OCR_SCANNER },
                { "screen", JAWSFeatureTarget.JAWS_OCR_SCREEN },
                { "window", JAWSFeatureTarget.JAWS_OCR_WINDOW },
                { "control", JAWSFeatureTarget.JAWS_OCR_SCREEN_CONTROL }
            };

            bool startProcessing = true;
            if (!String.IsNullOrEmpty(enableEntity))
            {
                JAWSEnable enableEnum = EntityConverter.GetEnable(enableEntity);
                if (enableEnum != JAWSEnable.JAWS_ENABLE && enableEnum != JAWSEnable.JAWS_ENABLE_None)
                {
                    startProcessing = false;
                }
            }

            JAWSFeature featureEnum = EntityConverter.GetJAWSFeature(featureEntity);
            if (featureEnum == JAWSFeature.JAWS_FEATURE_None)
            {
                return false;
            }
            // Uses the shared lookup, so the target word is lowercased first and "PDF" matches
            // "pdf".
            JAWSFeatureTarget featureTargetEnum = EntityConverter.GetEnumValue(featureTargetEntity, ref FeatureTargetMapping, JAWSFeatureTarget.JAWS_FEATURE_NONE);
            if (featureTargetEnum == JAWSFeatureTarget.JAWS_FEATURE_NONE)
            {
                if (startProcessing)
                {
                    return false;
                }
            }

            if (helper != null)
            {
                // The start flag is passed as an int: 1 to start, 0 to stop.
                await helper.InvokeAsync("ProcessTarget", () => _eventHandler?.ProcessTarget(featureEnum, featureTargetEnum, (startProcessing) ? 1 : 0)).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Two-level lookup: the TextAction word picks a table in intent2Map, and the TextData word
        /// picks the command within it. For example, "copy version" gives
        /// JAWS_COPY_VERSION_INFORMATION and "show speechhistory" gives JAWS_SHOW_SPEECH_HISTORY.
        /// "show version" finds no key and returns false.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnProcessTextIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            // intent, control word, value to execute
            Dictionary<string, JAWSExecuteCmds> virtualizeMap = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "version", JAWSExecuteCmds.JAWS_VIRTUALIZE_VERSION },
                { "control", JAWSExecuteCmds.JAWS_VIRTUALIZE_CONTROL},
                { "window", JAWSExecuteCmds.JAWS_VIRTUALIZE_WINDOW },
            };

            Dictionary<string, JAWSExecuteCmds> showMap = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "speechhistory", JAWSExecuteCmds.JAWS_SHOW_SPEECH_HISTORY},
            };

            Dictionary<string, JAWSExecuteCmds> copyMap = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "speechhistory", JAWSExecuteCmds.JAWS_COPY_SPEECH_HISTORY },
                { "version", JAWSExecuteCmds.JAWS_COPY_VERSION_INFORMATION },
                { "control", JAWSExecuteCmds.JAWS_COPY_CONTROL},
                { "window", JAWSExecuteCmds.JAWS_COPY_WINDOW },
            };

            Dictionary<string, JAWSExecuteCmds> clearMap = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "speechhistory", JAWSExecuteCmds.JAWS_CLEAR_SPEECH_HISTORY },
            };

            var intent2Map = new Dictionary<string, Dictionary<string, JAWSExecuteCmds>>()
            {
                { "virtualize", virtualizeMap},
                { "show", showMap},
                { "copy", copyMap},
                { "clear", clearMap},
            };

            var entitiesValues = GetEntitiesValues<ProcessTextEntities>(response);

            var intents = entitiesValues?[ProcessTextEntities.TextAction];
            // A null entity set or an empty TextAction list means no action word was recognized.
            if (intents == null || intents.Count <= 0)
            {
                return false;
            }

            // If several actions were recognized, "copy" takes priority; otherwise the first is
            // used. With ["show", "copy"] and TextData "speechhistory", the result is
            // JAWS_COPY_SPEECH_HISTORY.
            string intent = intents[0];
            if (intents.Contains("copy"))
            {
                intent = "copy";
            }
            if (string.IsNullOrWhiteSpace(intent))
            {
                return false;
            }

            string controlWord = GetFirstEntity<ProcessTextEntities>(entitiesValues, ProcessTextEntities.TextData);
            // Only virtualize has a default object: "virtualize" alone acts on the control. Every
            // other action needs a TextData word.
            if (string.IsNullOrWhiteSpace(controlWord))
            {
                if (intent == "virtualize")
                {
                    controlWord = "control";
                }
                else
                {
                    return false;
                }
            }

            // An action word outside the four tables, such as "paste", ends here with false.
            if (!intent2Map.ContainsKey(intent))
            {
                return false;
            }

            return await ExecuteAsync(intent2Map[intent], helper, controlWord).ConfigureAwait(false);
        }

        /// <summary>
        /// Needs a non-blank InformationToSay word. Only "date", "time", "battery" and
        /// "notification", matched exactly, produce a command.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSayInformationIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<SayInformationEntities>(response);
            string infoToSay = GetFirstEntity<SayInformationEntities>(entitiesValues, SayInformationEntities.InformationToSay);
            if (String.IsNullOrWhiteSpace(infoToSay))
            {
                return false;
            }

            Dictionary<string, JAWSExecuteCmds> Mapping = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "date", JAWSExecuteCmds.JAWS_SAY_DATE },
                { "time", JAWSExecuteCmds.JAWS_SAY_TIME },
                { "battery", JAWSExecuteCmds.JAWS_BATTERY_LEVEL },
                { "notification", JAWSExecuteCmds.JAWS_NOTIFICATION_LIST },
            };

            return await ExecuteAsync(Mapping, helper, infoToSay).ConfigureAwait(false);
        }

        /// <summary>
        /// Handle Selections like Direct Quotation mode started, finished etc..
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="response"></param>
        [Obfuscation(Exclude = false, Feature = "-rename")]
        private async Task<bool> OnSelectionIntent(ActionHelper helper, Recognition.Interfaces.ILanguageRecognitionResponse response)
        {
            var entitiesValues = GetEntitiesValues<SelectionEntities>(response);
            String selectionAction = GetFirstEntity<SelectionEntities>(entitiesValues, SelectionEntities.SelectionAction);
            if (String.IsNullOrWhiteSpace(selectionAction))
            {
                return false;
            }

            // Quote mode is started or finished only by the exact lowercase words "start" and
            // "finish". Any other word returns false via ExecuteAsync.
            Dictionary<string, JAWSExecuteCmds> selectionMap = new Dictionary<string, JAWSExecuteCmds>()
            {
                { "start", JAWSExecuteCmds.JAWS_QUOTE_MODE_START},
                { "finish", JAWSExecuteCmds.JAWS_QUOTE_MODE_FINISH },
            };
            return await ExecuteAsync(selectionMap, helper, selectionAction).ConfigureAwait(false);
        }
        /// <summary>
        /// Each handler has its own enum of the entity keys it passes to GetEntitiesValues and
        /// GetFirstEntity, so each lookup is typed to that intent.
        /// </summary>
        private enum ChangeVoiceRateEntities
        {
            number = 0,
            SlowerFaster,
        }
        private enum EnableFeatureEntities
        {
            EnableDisable = 0,
            Feature,
        }
        private enum InsertCommentEntities
        {
            WordObject = 0,
        }
        private enum LaunchWindowEntities
        {
            HTMLObject = 0,
            Manager,
            OutlookObject,
            WordObject,
        }
        private enum NavigationEntities
        {
            moveDirection = 0,
            WordObject,
            OutlookObject,
        }
        private enum ProcessTargetEntities
        {
            EnableDisable = 0,
            Feature,
            FeatureTarget,
        }
        private enum ProcessTextEntities
        {
            TextAction = 0,
            TextData,
        }
        private enum SayInformationEntities
        {
            InformationToSay = 0,
        }

        private enum SelectionEntities
        {
            SelectionAction = 0,
        }
    }
}
