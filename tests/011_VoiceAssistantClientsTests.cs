/*
 * Drives the process-wide VoiceAssistantClients singleton with canned recognition results and
 * checks which client gets which call. TestLanguageResponse turns an intent name and a
 * "name=value;name=value" string into a recognition result. The recording clients turn every
 * interface call into a text line such as "SetZoomLevel(250)", so each test compares lists of
 * strings. Each test that registers clients through AddClient fires through Fire and then removes
 * them again, because the singleton keeps its client list between tests. Casting to IJAWSEvents or
 * IZoomTextEvents picks the AddClient/RemoveClient overload, and the same interface is used for
 * both calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Recognition.Interfaces;
using VoiceAssistant;
using VoiceAssistant.Clients;
using VoiceAssistantTypeLib;
using Xunit;

namespace Tests
{
    /// <summary>A language response made from "intent" and "entity=value;entity=value".</summary>
    internal class TestLanguageResponse : ILanguageRecognitionResponse
    {
        private readonly string _intent;
        /// <summary>
        /// Score reported for the one intent. The default 0.9 lets an intent be acted on, while the
        /// fallback test passes 0.2 to make a known intent end as None.
        /// </summary>
        private readonly double? _score;
        /// <summary>
        /// Maps each entity name to its values, with one EntityInfo per "name=value" pair and one
        /// value in each.
        /// </summary>
        private readonly Dictionary<string, IReadOnlyList<EntityInfo>> _entities = new();

        public TestLanguageResponse(string intent, string entities = "", double? score = 0.9)
        {
            _intent = intent;
            _score = score;
            // Empty pieces are dropped, so the default "" yields no entities. Example:
            // "Feature=sound;SoundChannel=left" gives Feature -> [sound] and SoundChannel ->
            // [left].
            foreach (var pair in entities.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                // parts[0] is the name and parts[1] the value. Any further '='-separated text is
                // dropped, and a pair with no '=' throws IndexOutOfRangeException at the next use
                // of parts[1].
                var parts = pair.Split('=');
                var info = new EntityInfo();
                info.Values.Add(parts[1]);
                // A repeated name adds to its list instead of replacing it: "a=1;a=2" gives a ->
                // two EntityInfo. Append builds a new list, which is stored back under the same
                // key.
                _entities[parts[0]] = _entities.TryGetValue(parts[0], out var list) ? list.Append(info).ToList() : new List<EntityInfo> { info };
            }
        }

        public string GetTopIntent() => _intent;
        /// <summary>
        /// A one-entry map, so the handlers only see the chosen intent and its score.
        /// </summary>
        public IReadOnlyDictionary<string, double?> GetIntents() => new Dictionary<string, double?> { { _intent, _score } };
        public IReadOnlyDictionary<string, IReadOnlyList<EntityInfo>> GetEntities() => _entities;
    }

    /// <summary>A JAWS intent sink that records its calls (IJAWSEvents only, or IJAWSEvents2).</summary>
    public class RecordingJAWSClient : IJAWSEvents
    {
        /// <summary>
        /// Every call appends one line built from the enum member names, so tests match exact text
        /// such as "Navigate(JAWSNavigateDirection_Prior, JAWSNavigateElement_Heading)".
        /// </summary>
        public List<string> Calls { get; } = new();
        public void None() => Calls.Add("None");
        public void Help(HelpTopics helpTopic) => Calls.Add($"Help({helpTopic})");
        public void SetVoiceRate(uint rate) => Calls.Add($"SetVoiceRate({rate})");
        public void ExecuteCommand(JAWSExecuteCmds cmd) => Calls.Add($"ExecuteCommand({cmd})");
        public void EnableFeature(JAWSEnable enable, JAWSFeature feature) => Calls.Add($"EnableFeature({enable}, {feature})");
        public void Navigate(JAWSNavigateDirection direction, JAWSNavigateElement element) => Calls.Add($"Navigate({direction}, {element})");
        /// <summary>
        /// The start argument is recorded too; the older-client test expects it as 0.
        /// </summary>
        public void ProcessTarget(JAWSFeature feature, JAWSFeatureTarget target, int start) => Calls.Add($"ProcessTarget({feature}, {target}, {start})");
    }

    /// <summary>
    /// Adds IJAWSEvents2 so ProcessTarget2 can be reached. The ProcessTarget theory row expects
    /// that call, while a plain RecordingJAWSClient gets ProcessTarget instead.
    /// </summary>
    public class RecordingJAWSClient2 : RecordingJAWSClient, IJAWSEvents2
    {
        /// <summary>
        /// Empty body, so nothing is added to Calls.
        /// </summary>
        public void _VtblGap1_7() { }
        public void ProcessTarget2(JAWSProcessTargetAction action, JAWSFeatureTarget target) => Calls.Add($"ProcessTarget2({action}, {target})");
    }

    /// <summary>
    /// Records ZoomText calls the same way. The int enable flags show as 1 or 0, e.g.
    /// EnableKeyboardEcho(0) for mode=off.
    /// </summary>
    public class RecordingZoomTextClient : IZoomTextEvents2
    {
        public List<string> Calls { get; } = new();
        public void None() => Calls.Add("None");
        public void Help(HelpTopics helpTopic) => Calls.Add($"Help({helpTopic})");
        public void ExecuteCommand(ExecuteCmds cmd) => Calls.Add($"ExecuteCommand({cmd})");
        public void EnableColorEnhancement(int enable, ColorSchemes colorScheme) => Calls.Add($"EnableColorEnhancement({enable}, {colorScheme})");
        public void EnablePointerEnhancement(int enable, PointerSchemes pointerScheme) => Calls.Add($"EnablePointerEnhancement({enable}, {pointerScheme})");
        public void EnableFocusEnhancement(int enable, FocusSchemes focusScheme) => Calls.Add($"EnableFocusEnhancement({enable}, {focusScheme})");
        public void EnableKeyboardEcho(int enable) => Calls.Add($"EnableKeyboardEcho({enable})");
        public void EnableMouseEcho(int enable) => Calls.Add($"EnableMouseEcho({enable})");
        public void EnableFreezeView(int enable) => Calls.Add($"EnableFreezeView({enable})");
        public void EnableCursorEnhancement(int enable, CursorSchemes cursorScheme) => Calls.Add($"EnableCursorEnhancement({enable}, {cursorScheme})");
        public void SetOneMonitorMode(OneMonitorModes oneMonitorMode) => Calls.Add($"SetOneMonitorMode({oneMonitorMode})");
        public void SetMultipleMonitorMode(MultipleMonitorModes multipleMonitorMode) => Calls.Add($"SetMultipleMonitorMode({multipleMonitorMode})");
        public void SetVerbosity(Verbosities verbosity) => Calls.Add($"SetVerbosity({verbosity})");
        public void SetSpeechRate(int speechRate) => Calls.Add($"SetSpeechRate({speechRate})");
        public void SetZoomLevel(int zoomLevel) => Calls.Add($"SetZoomLevel({zoomLevel})");
        public void LaunchAppReader(AppReaderViews appReaderView) => Calls.Add($"LaunchAppReader({appReaderView})");
        public void LaunchCamera(CameraModes cameraMode) => Calls.Add($"LaunchCamera({cameraMode})");
        /// <summary>
        /// Empty body, not recorded.
        /// </summary>
        public void _VtblGap1_17() { }
        public void EnableFreezeView2(int enable, int freezeViewIndex) => Calls.Add($"EnableFreezeView2({enable}, {freezeViewIndex})");
        /// <summary>
        /// The index is the number entity as given: number=2 gives ToggleFreezeView(2).
        /// </summary>
        public void ToggleFreezeView(int freezeViewIndex) => Calls.Add($"ToggleFreezeView({freezeViewIndex})");
    }

    /// <summary>VoiceAssistantClients.Instance is one per process: its tests run one at a time with 006's (in the gate manager tests' collection).</summary>
    [Collection("FeatureGates")]
    public class P011VoiceAssistantClientsTests
    {
        /// <summary>
        /// Collects the names of called handlers and the diagnostic text. EnableDiagnosticOutput is
        /// true, and the fallback test expects "The value of Feature is coffee" among Messages.
        /// </summary>
        private class Callbacks : IIntentHandlerCallbacks
        {
            public List<string> Handlers { get; } = new();
            public List<string> Messages { get; } = new();
            public void IntentHandlerCalled(IIntentHandlerBase intentHandler) => Handlers.Add(intentHandler.Name);
            public bool EnableDiagnosticOutput => true;
            public void DiagnosticOutput(string message) => Messages.Add(message);
        }

        /// <summary>
        /// Wraps the response in a VoiceCommandInfo (text "test", application "JAWS") and blocks on
        /// the async dispatch. The tests read the returned string as the intent acted on, e.g.
        /// "SayInformation" or "None". callbacks may stay null.
        /// </summary>
        private static string Fire(ILanguageRecognitionResponse response, Callbacks callbacks = null) =>
            VoiceAssistantClients.Instance.FireIntentEventAsync(new VoiceCommandInfo("test", response, null, "JAWS", false, new ActionHelper()), callbacks).GetAwaiter().GetResult();

        private static List<string> FireToJAWS(RecordingJAWSClient jaws, ILanguageRecognitionResponse response)
        {
            // The finally removes the client even if Fire throws, so the singleton does not keep
            // calling this recorder in later tests.
            VoiceAssistantClients.Instance.AddClient(null, (IJAWSEvents)jaws, 0);
            try { Fire(response); }
            finally { VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws); }
            return jaws.Calls;
        }

        /// <summary>
        /// Each row gives the intent, its entities and the single line the JAWS client should
        /// record. ChangeVoiceRate with number=55 passes 55 to SetVoiceRate, while
        /// SlowerFaster=faster becomes a command instead of a rate.
        /// </summary>
        [Theory]
        [InlineData("ChangeVoiceRate", "number=55", "SetVoiceRate(55)")]
        [InlineData("ChangeVoiceRate", "SlowerFaster=faster", "ExecuteCommand(JAWSExecuteCmds_IncreaseVoiceRate)")]
        [InlineData("SayInformation", "InformationToSay=time", "ExecuteCommand(JAWSExecuteCmds_SayTime)")]
        [InlineData("ChangeSetting", "Feature=screenshade;EnableDisable=enable", "EnableFeature(JAWSEnable_Enable, JAWSFeature_ScreenShade)")]
        [InlineData("ChangeSetting", "Feature=sound;SoundChannel=left", "ExecuteCommand(JAWSExecuteCmds_RouteJAWSSoundLeft)")]
        [InlineData("Navigation", "moveDirection=prior;WordObject=heading", "Navigate(JAWSNavigateDirection_Prior, JAWSNavigateElement_Heading)")]
        [InlineData("ProcessTarget", "ProcessTargetAction=ocr;FeatureTarget=screen", "ProcessTarget2(JAWSProcessTargetAction_StartOCR, JAWSFeatureTarget_Screen)")]
        [InlineData("Help", "", "Help(HelpTopics_VoiceAssistant)")]
        [InlineData("None", "", "None")]
        public void JAWSIntentReachesTheJAWSClient(string intent, string entities, string expected)
        {
            // RecordingJAWSClient2 lets the ProcessTarget row reach ProcessTarget2. Exactly one
            // recorded call is expected per fired intent.
            Assert.Equal(new[] { expected }, FireToJAWS(new RecordingJAWSClient2(), new TestLanguageResponse(intent, entities)));
        }

        [Fact]
        public void ProcessTargetOnAnOlderJAWSClientUsesProcessTarget()
        {
            // The same intent on a client without IJAWSEvents2 lands in ProcessTarget with feature
            // OCR and target Window. EnableDisable=disable leaves no trace in the call.
            var calls = FireToJAWS(new RecordingJAWSClient(), new TestLanguageResponse("ProcessTarget", "ProcessTargetAction=ocr;EnableDisable=disable;FeatureTarget=window"));
            Assert.Equal(new[] { "ProcessTarget(JAWSFeature_OCR, JAWSFeatureTarget_Window, 0)" }, calls);
        }

        /// <summary>
        /// Zoom levels are sent times 100: zoomLevel=2.5x gives 250, and ChangeNumber with number=3
        /// gives 300. Schemes send enable 1, except normalFocus, which sends 0 with
        /// FocusSchemes_Current.
        /// </summary>
        [Theory]
        [InlineData("ChangeZoomLevel", "zoomLevel=2.5x", "SetZoomLevel(250)")]
        [InlineData("ChangeNumber", "number=3", "SetZoomLevel(300)")]
        [InlineData("ChangeScheme", "colorScheme=yellowOnBlack", "EnableColorEnhancement(1, ColorSchemes_YellowOnBlack)")]
        [InlineData("ChangeScheme", "zoomtextSetting=pointerEnhancement;number=2", "EnablePointerEnhancement(1, PointerSchemes_RedWithCircle)")]
        [InlineData("ChangeScheme", "focusScheme=normalFocus", "EnableFocusEnhancement(0, FocusSchemes_Current)")]
        [InlineData("ChangeSetting", "zoomtextSetting=keyboardEcho;mode=off", "EnableKeyboardEcho(0)")]
        [InlineData("ChangeSetting", "zoomtextSetting=window;oneMonitor=lens", "SetOneMonitorMode(OneMonitorModes_Lens)")]
        [InlineData("ChangeSetting", "zoomtextSetting=freezeView;number=2", "ToggleFreezeView(2)")]
        [InlineData("ChangeSetting", "zoomtextSetting=verbosity;verbosityLevel=high", "SetVerbosity(Verbosities_High)")]
        [InlineData("ChangeVoiceRate", "number=7", "SetSpeechRate(7)")]
        [InlineData("StartStopFeature", "action=start;appReaderMode=textView", "LaunchAppReader(AppReaderViews_TextView)")]
        [InlineData("StartStopFeature", "action=close;zoomtextFeature=finder", "ExecuteCommand(ExecuteCmds_CloseFinder)")]
        [InlineData("CaptureScreen", "", "ExecuteCommand(ExecuteCmds_CaptureScreen)")]
        [InlineData("SwitchApplication", "", "ExecuteCommand(ExecuteCmds_SwitchApplication)")]
        [InlineData("SwitchScreen", "", "ExecuteCommand(ExecuteCmds_SwitchActiveView)")]
        [InlineData("Help", "", "Help(HelpTopics_VoiceAssistant)")]
        public void ZoomTextIntentReachesTheZoomTextClient(string intent, string entities, string expected)
        {
            var zt = new RecordingZoomTextClient();
            // With ZoomText as the only client, ChangeNumber and ChangeVoiceRate go to it. It is
            // removed in a finally, as in FireToJAWS.
            VoiceAssistantClients.Instance.AddClient(null, (IZoomTextEvents)zt, 0);
            try { Fire(new TestLanguageResponse(intent, entities)); }
            finally { VoiceAssistantClients.Instance.RemoveClient((IZoomTextEvents)zt); }
            Assert.Equal(new[] { expected }, zt.Calls);
        }

        [Fact]
        public void ARemovedClientGetsNoMoreIntents()
        {
            // TellAJoke reaches JAWS as an ExecuteCommand. After RemoveClient, the second fire
            // must add nothing to Calls.
            var jaws = new RecordingJAWSClient2();
            VoiceAssistantClients.Instance.AddClient(null, (IJAWSEvents)jaws, 0);
            Fire(new TestLanguageResponse("TellAJoke"));
            VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws);
            Fire(new TestLanguageResponse("TellAJoke"));
            Assert.Equal(new[] { "ExecuteCommand(JAWSExecuteCmds_TellAJoke)" }, jaws.Calls);
        }

        [Fact]
        public void AnIntentNoHandlerTakesFallsToNone()
        {
            var callbacks = new Callbacks();
            var jaws = new RecordingJAWSClient2();
            VoiceAssistantClients.Instance.AddClient(null, (IJAWSEvents)jaws, 0);
            try
            {
                // An intent name no handler knows gives None.
                Assert.Equal("None", Fire(new TestLanguageResponse("OrderPizza"), callbacks));
                // A known intent with score 0.2 also gives None, so acceptance depends on the
                // score (the default 0.9 passes).
                Assert.Equal("None", Fire(new TestLanguageResponse("TellAJoke", score: 0.2), callbacks));
                // A known intent with an unknown Feature value still calls the JAWS.ChangeSetting
                // handler, which logs the value, and the result is None.
                Assert.Equal("None", Fire(new TestLanguageResponse("ChangeSetting", "Feature=coffee"), callbacks));
            }
            finally { VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws); }
            // Each of the three fallbacks still reaches the client as a None call.
            Assert.Equal(new[] { "None", "None", "None" }, jaws.Calls);
            Assert.Contains("The value of Feature is coffee", callbacks.Messages);
            Assert.Contains("JAWS.ChangeSetting", callbacks.Handlers);
        }

        [Fact]
        public void ChangeNumberGoesToZoomTextFirstThenToJAWS()
        {
            var jaws = new RecordingJAWSClient2();
            var zt = new RecordingZoomTextClient();
            VoiceAssistantClients.Instance.AddClient(null, (IJAWSEvents)jaws, 0);
            try
            {
                // With only JAWS registered, number=40 becomes SetVoiceRate(40).
                Fire(new TestLanguageResponse("ChangeNumber", "number=40"));
                // Once ZoomText is present, number=4 goes to it as SetZoomLevel(400), and JAWS
                // records nothing more.
                VoiceAssistantClients.Instance.AddClient(null, (IZoomTextEvents)zt, 0);
                Fire(new TestLanguageResponse("ChangeNumber", "number=4"));
            }
            finally
            {
                VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws);
                VoiceAssistantClients.Instance.RemoveClient((IZoomTextEvents)zt);
            }
            Assert.Equal(new[] { "SetVoiceRate(40)" }, jaws.Calls);
            Assert.Equal(new[] { "SetZoomLevel(400)" }, zt.Calls);
        }

        /// <summary>
        /// Re-implements IJAWSEvents explicitly, so a call through the interface gets the throwing
        /// ExecuteCommand. Every other member stays the recorder's.
        /// </summary>
        private class ThrowingJAWSClient : RecordingJAWSClient2, IJAWSEvents
        {
            void IJAWSEvents.ExecuteCommand(JAWSExecuteCmds cmd) => throw new InvalidOperationException("client gone");
        }

        [Fact]
        public void AClientThatThrowsDoesNotStopTheOthers()
        {
            // The throwing client is added before the recording one. The dispatch must still reach
            // the second client and return SayInformation.
            var failing = new ThrowingJAWSClient();
            var jaws = new RecordingJAWSClient2();
            VoiceAssistantClients.Instance.AddClient(null, (IJAWSEvents)failing, 0);
            VoiceAssistantClients.Instance.AddClient(null, (IJAWSEvents)jaws, 0);
            try { Assert.Equal("SayInformation", Fire(new TestLanguageResponse("SayInformation", "InformationToSay=date"))); }
            finally
            {
                VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)failing);
                VoiceAssistantClients.Instance.RemoveClient((IJAWSEvents)jaws);
            }
            Assert.Equal(new[] { "ExecuteCommand(JAWSExecuteCmds_SayDate)" }, jaws.Calls);
            // unchecked turns the hex literal, too large for int, into its negative int form. That
            // lets it compare with the int ActionHelper.Invoke returns when its action throws
            // InvalidOperationException.
            Assert.Equal(unchecked((int)0x80131509), new ActionHelper().Invoke("x", () => throw new InvalidOperationException()));
        }
    }
}
