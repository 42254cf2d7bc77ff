/*
 * Routes recognized voice intents to ZoomText event sinks. Each concrete intent handler reads
 * entity values from the language recognition response, maps them to a command or setting, and
 * calls one of the protected helpers in the shared base class. Each helper that reaches ZoomText
 * passes an operation name and a lambda to CallClientsAsync on the ZoomText client collection,
 * then returns that call's bool result unchanged. The command-name helpers first translate a
 * spoken name into an ExecuteCmds value through a dictionary built by each intent, so a missing or
 * unknown name ends with false before any client is called.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VoiceAssistant;
using VoiceAssistantTypeLib;

namespace VoiceAssistant.Clients.ZoomText
{
    /// <summary>
    /// Shared base for the ZoomText intents; it wraps each IZoomTextEvents call in a helper that
    /// the concrete intents call from OnIntentInternal.
    /// </summary>
    internal abstract class IntentHandlerBase : VoiceAssistant.Clients.IntentHandlerBase
    {
        public IntentHandlerBase(String name) : base(name)
        {
        }
        /// <summary>
        /// Reads the shared client collection on every access. When the shared
        /// VoiceAssistantClients instance or its ZoomTextClients is null, the getter returns a new,
        /// empty collection instead, so callers never dereference null. That fallback is rebuilt on
        /// each read, so nothing kept on it outlives the call.
        /// </summary>
        private VoiceAssistantClients<VoiceAssistantTypeLib.IZoomTextEvents> ZoomTextClients
        {
            get
            {
                return VoiceAssistantClients.Instance?.ZoomTextClients ?? new VoiceAssistantClients<VoiceAssistantTypeLib.IZoomTextEvents>();
            }
        }

        protected bool IsZoomTextVoiceAssistant(VoiceAssistantTypeLib.IVoiceAssistant voiceAssistant)
        {
            return this.ZoomTextClients.ContainsClient(voiceAssistant);
        }

        /// <summary>
        /// The string passed to CallClientsAsync only names the operation; the lambda holds the
        /// actual sink call, and the null-conditional skips a null sink.
        /// </summary>
        protected async Task<bool> NoneAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "None", ztEvents =>
            {
                ztEvents?.None();
            }).ConfigureAwait(false);
        }

        protected async Task<bool> HelpAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.HelpTopics helpTopics)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "Help", ztEvents =>
            {
                ztEvents?.Help(helpTopics);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Convert.ToInt32 turns the flag into the integer the sink method takes: true becomes 1
        /// and false becomes 0, so enabling with a given scheme sends (1, colorScheme).
        /// </summary>
        protected async Task<bool> EnableColorEnhancement(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable, VoiceAssistantTypeLib.ColorSchemes colorScheme)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableColorEnhancements", ztEvents =>
            {
                ztEvents?.EnableColorEnhancement(Convert.ToInt32(enable), colorScheme);
            }).ConfigureAwait(false);
        }

        protected async Task<bool> EnablePointerEnhancement(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable, VoiceAssistantTypeLib.PointerSchemes pointerScheme)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnablePointerEnhancements", ztEvents =>
            {
                ztEvents?.EnablePointerEnhancement(Convert.ToInt32(enable), pointerScheme);
            }).ConfigureAwait(false);
        }

        protected async Task<bool> EnableFocusEnhancement(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable, VoiceAssistantTypeLib.FocusSchemes focusScheme)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableFocusEnhancements", ztEvents =>
            {
                ztEvents?.EnableFocusEnhancement(Convert.ToInt32(enable), focusScheme);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same bool-to-int conversion as the enhancement helpers, but with no scheme argument.
        /// </summary>
        protected async Task<bool> EnableKeyboardEcho(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableKeyboardEcho", ztEvents =>
            {
                ztEvents?.EnableKeyboardEcho(Convert.ToInt32(enable));
            }).ConfigureAwait(false);
        }
        protected async Task<bool> EnableMouseEcho(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableMouseEcho", ztEvents =>
            {
                ztEvents?.EnableMouseEcho(Convert.ToInt32(enable));
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Sinks that also implement IZoomTextEvents2 get the indexed EnableFreezeView2 call. Older
        /// sinks get EnableFreezeView with only the flag, so freezeViewIndex is dropped for them.
        /// </summary>
        protected async Task<bool> EnableFreezeView(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable, int freezeViewIndex)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableFreezeView", ztEvents =>
            {
                if (ztEvents is IZoomTextEvents2 ztEvents2)
                    ztEvents2.EnableFreezeView2(Convert.ToInt32(enable), freezeViewIndex);
                else
                    ztEvents?.EnableFreezeView(Convert.ToInt32(enable));
            }).ConfigureAwait(false);
        }
        protected async Task<bool> ToggleFreezeView(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, int freezeViewIndex)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "ToggleFreezeView", ztEvents =>
            {
                // A sink with IZoomTextEvents2 toggles the given freeze view directly. Otherwise
                // the toggle is sent as the generic ExecuteCmds_ToggleFreezeView command, which
                // carries no index.
                if (ztEvents is IZoomTextEvents2 ztEvents2)
                    ztEvents2.ToggleFreezeView(freezeViewIndex);
                else
                    ztEvents?.ExecuteCommand(ExecuteCmds.ExecuteCmds_ToggleFreezeView);
            }).ConfigureAwait(false);
        }
        protected async Task<bool> EnableCursorEnhancement(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, bool enable, VoiceAssistantTypeLib.CursorSchemes cursorScheme)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "EnableCursorEnhancements", ztEvents =>
            {
                ztEvents?.EnableCursorEnhancement(Convert.ToInt32(enable), cursorScheme);
            }).ConfigureAwait(false);
        }

        protected async Task<bool> SetOneMonitorMode(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.OneMonitorModes oneMonitorMode)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "SetOneMonitorMode", ztEvents =>
            {
                ztEvents.SetOneMonitorMode(oneMonitorMode);
            }).ConfigureAwait(false);
        }

        protected async Task<bool> SetMultipleMonitorMode(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.MultipleMonitorModes MultipleMonitorMode)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "SetMultipleMonitorMode", ztEvents =>
            {
                ztEvents.SetMultipleMonitorMode(MultipleMonitorMode);
            }).ConfigureAwait(false);
        }
        protected async Task<bool> SetVerbosity(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.Verbosities verbositiy)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "SetVerbosity", ztEvents =>
            {
                ztEvents?.SetVerbosity(verbositiy);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The rate is passed through unchanged, with no range check here.
        /// </summary>
        protected async Task<bool> SetSpeechRate(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, int speechRate)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "SetSpeechRate", ztEvents =>
            {
                ztEvents?.SetSpeechRate(speechRate);
            }).ConfigureAwait(false);
        }
        protected async Task<bool> SetZoomLevel(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, int zoomLevel)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "SetZoomLevel", ztEvents =>
            {
                ztEvents?.SetZoomLevel(zoomLevel);
            }).ConfigureAwait(false);
        }

        protected async Task<bool> LaunchAppReader(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.AppReaderViews appReaderView)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "LaunchAppReader", ztEvents =>
            {
                ztEvents?.LaunchAppReader(appReaderView);
            }).ConfigureAwait(false);
        }
        protected async Task<bool> LaunchCamera(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.CameraModes cameraMode)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, "LaunchCamera", ztEvents =>
            {
                ztEvents?.LaunchCamera(cameraMode);
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// The operation name is the enum member name from Enum.ToString, for example
        /// "ExecuteCmds_JumpLeft" for ExecuteCmds_JumpLeft.
        /// </summary>
        protected async Task<bool> ExecuteCommandAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, VoiceAssistantTypeLib.ExecuteCmds cmd)
        {
            return await this.ZoomTextClients.CallClientsAsync(voiceCommandInfo, targetClientOnly, cmd.ToString(), ztEvents =>
             {
                 ztEvents?.ExecuteCommand(cmd);
             }).ConfigureAwait(false);
        }
        /// <summary>
        /// Resolves a spoken command name through the dictionary supplied by the intent and
        /// dispatches it. When cmds or cmdName is null, or the name is not a key, the method
        /// returns false and no client is called.
        /// </summary>
        protected async Task<bool> ExecuteCommandAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks, Dictionary<String /*cmd name*/, VoiceAssistantTypeLib.ExecuteCmds> cmds, String cmdName)
        {
            // ExecuteCmds_None acts as the "not resolved" marker. A dictionary entry that maps to
            // ExecuteCmds_None is therefore treated the same as an unknown name.
            var cmd = ExecuteCmds.ExecuteCmds_None;
            if ((cmds != null) && (cmdName != null))
            {
                // The lookup uses the dictionary's default comparer, which is ordinal and
                // case-sensitive: "up" resolves to ExecuteCmds_JumpUp, but "Up" does not.
                if (cmds.ContainsKey(cmdName))
                    cmd = cmds[cmdName];
                else if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    // The diagnostic text is built only when diagnostic output is on, so the
                    // string work costs nothing otherwise.
                    var diagnosticOutput = string.Format("{0} is not one of the supported commands: ", cmdName);
                    // Each entry is appended with the KeyValuePair formatting, such as "[left,
                    // ExecuteCmds_JumpLeft]", so the message lists every accepted name together
                    // with its command.
                    foreach (var kvp in cmds)
                        diagnosticOutput = string.Format("{0}, {1}", diagnosticOutput, kvp);

                    intentHandlerCallbacks?.DiagnosticOutput(diagnosticOutput);
                }
            }

            // The result is the client dispatch result for a resolved command, and false without
            // dispatch otherwise.
            return (cmd == ExecuteCmds.ExecuteCmds_None) ? false : (await this.ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, cmd)); 
        }
        /// <summary>
        /// Tries each name in list order and stops at the first one whose resolution and dispatch
        /// return true. An unknown name, or a known name whose dispatch returns false, moves on to
        /// the next name. A null or empty list returns false.
        /// </summary>
        protected async Task<bool> ExecuteCommandAsync(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks, Dictionary<String /*cmd name*/, VoiceAssistantTypeLib.ExecuteCmds> cmds, IReadOnlyList<String> cmdNames)
        {
            if (cmdNames != null)
            {
                foreach (var cmdName in cmdNames)
                {
                    if (await this.ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, cmds, cmdName).ConfigureAwait(false))
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Maps the magnificationMoveArea entity to a jump or view command. For example, "center"
    /// resolves to ExecuteCmds_JumpCenter, and "focus" resolves to ExecuteCmds_ViewToFocus.
    /// </summary>
    internal class MoveMagnifierWindowIntent : IntentHandlerBase
    {
        public MoveMagnifierWindowIntent() : base("ZT.MoveMagnifierWindow") { }

        public override IReadOnlyList<String> Entities => EnumToStrings(typeof(MoveMagnifierWindowEntities));
        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            // Takes the first value recognized for each entity of MoveMagnifierWindowEntities. The
            // enum member names are the entity names that are looked up.
            var entities = EntityHelper.GetEntitiesFirstValue<MoveMagnifierWindowEntities>(voiceCommandInfo.LanguageRecognitionResponse);

            // The keys are the exact entity values the recognizer must return, and they are
            // matched case-sensitively.
            var cmds = new Dictionary<String /*cmd name*/, VoiceAssistantTypeLib.ExecuteCmds>()
            {
                { "left", ExecuteCmds.ExecuteCmds_JumpLeft },
                { "up", ExecuteCmds.ExecuteCmds_JumpUp },
                { "right", ExecuteCmds.ExecuteCmds_JumpRight },
                { "down", ExecuteCmds.ExecuteCmds_JumpDown },
                { "center", ExecuteCmds.ExecuteCmds_JumpCenter },
                { "cursor", ExecuteCmds.ExecuteCmds_ViewToMouse },
                { "focus", ExecuteCmds.ExecuteCmds_ViewToFocus },
                { "windowsSearch", ExecuteCmds.ExecuteCmds_OpenWindowsSearch },
                { "windowsNotification", ExecuteCmds.ExecuteCmds_JumpWindowsNotification },
            };

            // When no entities were returned, the null-conditional index passes null as the name,
            // and the ExecuteCommandAsync overloads for names return false for null. Neither case
            // needs its own check here.
            return await this.ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, cmds, entities?[MoveMagnifierWindowEntities.magnificationMoveArea]).ConfigureAwait(false);
        }

        [Obfuscation(Exclude = false, Feature = "-rename")] // Need to be able to check for entities using the name string
        private enum MoveMagnifierWindowEntities
        {
            magnificationMoveArea,
        }
    }

    /// <summary>
    /// Forwards the intent with no entities to the sinks' None call and returns that dispatch
    /// result.
    /// </summary>
    internal class NoneIntent : IntentHandlerBase
    {
        public NoneIntent() : base("ZT.None") { }

        public override IReadOnlyList<String> Entities => EnumToStrings(null);
        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            return await this.NoneAsync(voiceCommandInfo, targetClientOnly).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Maps the InformationToSay entity to one of the ExecuteCmds say commands. For example, "date"
    /// resolves to ExecuteCmds_SayDate, and "windowTitle" resolves to ExecuteCmds_SayWindowTitle.
    /// </summary>
    internal class SayInformationIntent : IntentHandlerBase
    {
        public SayInformationIntent() : base("ZT.SayInformation") { }

        public override IReadOnlyList<String> Entities => EnumToStrings(typeof(SayInformationEntities));
        protected override async Task<bool> OnIntentInternal(VoiceCommandInfo voiceCommandInfo, bool targetClientOnly, IIntentHandlerCallbacks intentHandlerCallbacks)
        {
            // Collects all values per entity, then keeps only the first InformationToSay value, so
            // any later values for that entity are ignored.
            var entities = EntityHelper.GetEntitiesValues<SayInformationEntities>(voiceCommandInfo.LanguageRecognitionResponse);
            var value = EntityHelper.GetFirstEntity<SayInformationEntities>(entities, SayInformationEntities.InformationToSay);
            // A missing, empty or whitespace-only value stops here with false. Without this check,
            // the name would only fail later in the dictionary lookup, and that diagnostic would
            // list the supported commands instead of naming the missing entity.
            if (String.IsNullOrWhiteSpace(value))
            {
                if (intentHandlerCallbacks?.EnableDiagnosticOutput == true)
                {
                    var diagnosticOutput = $"Cannot find entity: {SayInformationEntities.InformationToSay}";
                    intentHandlerCallbacks?.DiagnosticOutput(diagnosticOutput);
                }

                return false;
            }

            // A value that is not one of these keys returns false from ExecuteCommandAsync. That
            // call also writes the list of accepted names when diagnostics are enabled.
            var cmds = new Dictionary<String /*cmd name*/, VoiceAssistantTypeLib.ExecuteCmds>()
            {
                { "date", ExecuteCmds.ExecuteCmds_SayDate },
                { "time", ExecuteCmds.ExecuteCmds_SayTime },
                { "clipboard", ExecuteCmds.ExecuteCmds_SayClipboard },
                { "windowTitle", ExecuteCmds.ExecuteCmds_SayWindowTitle },
                { "selectedText", ExecuteCmds.ExecuteCmds_SaySelectedText },
                { "focus", ExecuteCmds.ExecuteCmds_SayFocus },
                { "userConfiguration", ExecuteCmds.ExecuteCmds_SayUserConfiguration },
            };

            return await this.ExecuteCommandAsync(voiceCommandInfo, targetClientOnly, intentHandlerCallbacks, cmds, value).ConfigureAwait(false);
        }

        [Obfuscation(Exclude = false, Feature = "-rename")] // Need to be able to check for entities using the name string
        private enum SayInformationEntities
        {
            InformationToSay,
        }
    }
}
