/*
 * Drives the Voice Assistant server as a host would through IVoiceAssistant. Each test creates the
 * server, initializes it with init data and an event sink, enables it, then exercises settings,
 * wake words, typed commands routed to attached clients, feedback states and the session rules.
 * The static constructor writes the command patterns and wake words into AppContext before any
 * server exists. Each test instance redirects the settings and telemetry locations into a per-run
 * temporary folder and restores them in Dispose. Sink calls are recorded by name and polled, and
 * failures surface as COMException compared by HResult.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using VoiceAssistantServer = SpeechControl.VoiceAssistant;
using VoiceAssistantTypeLib;
using Xunit;

namespace Tests
{
    /// <summary>The Voice Assistant server driven as a host (JAWS, ZoomText) drives it through IVoiceAssistant.</summary>
    /// <remarks>One at a time with the gate manager tests: the telemetry client, the gate manager factory and
    /// VoiceAssistantClients.Instance are one per process, and the settings folders are process environment.</remarks>
    [Collection("FeatureGates")]
    public class P006SpeechControlTests : IDisposable
    {
        /// <summary>
        /// A new GUID per run keeps settings, history and diagnostics from earlier runs out of
        /// these tests.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "P006SpeechControl-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept in a static field so the named mutex stays open for the whole run.
        /// </summary>
        private static readonly Mutex ClientMutex;

        static P006SpeechControlTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            var patterns = Path.Combine(Root, "patterns.txt");
            // Each pattern line is an intent name, a tab and a regular expression whose named
            // group carries the value to the client. For example, "55" becomes SetVoiceRate(55)
            // and "2.5x" becomes SetZoomLevel(250).
            File.WriteAllLines(patterns, new[]
            {
                "# test patterns",
                "ChangeVoiceRate\tset the voice rate to (?<number>\\d+)",
                "ChangeZoomLevel\tzoom to (?<zoomLevel>[\\d.]+x)",
            });
            AppContext.SetData("Recognition.LanguagePatternsFile", patterns);
            // Wake words are separated by "; " and come back from GetAllWakeWords in this order.
            AppContext.SetData("Recognition.Keywords", "Hey JAWS; Hey Fusion");
            // A host holds the client mutex while it uses the server; without one the server ends its process.
            ClientMutex = new Mutex(false, SpeechControlConstants.SpeechControlConstants.ClientMutexName);
        }

        /// <summary>
        /// The caller's value is captured per test instance so Dispose can put it back.
        /// </summary>
        private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public P006SpeechControlTests()
        {
            // Settings, history and diagnostics go to ApplicationData (XDG_CONFIG_HOME here), telemetry to its file.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("MANAGED_TELEMETRY_FILE", Path.Combine(Root, "telemetry.jsonl"));
        }

        public void Dispose()
        {
            // Restores the caller's settings location. Setting the telemetry variable to null
            // removes it from the process environment.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            Environment.SetEnvironmentVariable("MANAGED_TELEMETRY_FILE", null);
        }

        /// <summary>
        /// Defaults describe a standalone JAWS host. IsAllWakeWordsSupported reports 1 only while
        /// SupportedWakeWords is null, so setting a list restricts which wake words the server
        /// accepts.
        /// </summary>
        private class InitData : IVoiceAssistantInitData
        {
            public VoiceAssistantProducts Product = VoiceAssistantProducts.VoiceAssistantProducts_JAWS_Standalone;
            public string[] SupportedWakeWords;

            public void GetProduct(out VoiceAssistantProducts product) => product = Product;
            public void GetProductVersion(out string productVersion) => productVersion = "2025.3";
            public void GetProductLanguage(out string productLanguage) => productLanguage = "en-US";
            /// <summary>
            /// The test's own process ID, which is the same ID later passed when attaching clients.
            /// </summary>
            public void GetProductProcessId(out uint processId) => processId = (uint)Environment.ProcessId;
            public void IsAllWakeWordsSupported(out int supported) => supported = SupportedWakeWords == null ? 1 : 0;
            public void GetSupportedWakeWords(out string[] wakeWords) => wakeWords = SupportedWakeWords;
            public void GetDefaultWakeWord(out string wakeWord) => wakeWord = "Hey JAWS";
        }

        private class Events : IVoiceAssistantEvents
        {
            /// <summary>
            /// A ConcurrentQueue is used because the server can call the sink from other threads.
            /// </summary>
            public ConcurrentQueue<string> Received { get; } = new();
            /// <summary>
            /// Spins for up to five seconds until the name has been received at any time, so an
            /// event seen earlier in the test also satisfies a later wait.
            /// </summary>
            public bool WaitFor(string name) => SpinWait.SpinUntil(() => Received.Contains(name), 5000);
            public void VoiceAssistantEnabledChanged(IEventArgs e) => Received.Enqueue(nameof(VoiceAssistantEnabledChanged));
            public void WakeWordEnabledChanged(IEventArgs e) => Received.Enqueue(nameof(WakeWordEnabledChanged));
            public void CurrentWakeWordChanged(IEventArgs e) => Received.Enqueue(nameof(CurrentWakeWordChanged));
            public void AudioFeedbackEnabledChanged(IEventArgs e) => Received.Enqueue(nameof(AudioFeedbackEnabledChanged));
            public void MicrophonesChanged(IEventArgs e) => Received.Enqueue(nameof(MicrophonesChanged));
            public void CurrentMicrophoneChanged(IEventArgs e) => Received.Enqueue(nameof(CurrentMicrophoneChanged));
            public void WakeWordRecognitionCanceled(IEventArgs e) => Received.Enqueue(nameof(WakeWordRecognitionCanceled));
            public void WakeWordRecognized(IWakeWordRecognizedEventArgs e) => Received.Enqueue(nameof(WakeWordRecognized));
            public void SpeechRecognitionSessionStarted(IEventArgs e) => Received.Enqueue(nameof(SpeechRecognitionSessionStarted));
            public void SpeechRecognitionSessionStopped(IEventArgs e) => Received.Enqueue(nameof(SpeechRecognitionSessionStopped));
            public void SpeechRecognitionCanceled(IEventArgs e) => Received.Enqueue(nameof(SpeechRecognitionCanceled));
            public void SpeechStartDetected(IEventArgs e) => Received.Enqueue(nameof(SpeechStartDetected));
            public void SpeechEndDetected(IEventArgs e) => Received.Enqueue(nameof(SpeechEndDetected));
            public void SpeechRecognizing(ISpeechRecognizingEventArgs e) => Received.Enqueue(nameof(SpeechRecognizing));
            public void SpeechRecognized(ISpeechRecognizedEventArgs e) => Received.Enqueue(nameof(SpeechRecognized));
            public void LanguageRecognitionStarted(IEventArgs e) => Received.Enqueue(nameof(LanguageRecognitionStarted));
            public void LanguageRecognitionStopped(IEventArgs e) => Received.Enqueue(nameof(LanguageRecognitionStopped));
            public void LanguageRecognitionCanceled(ICanceledEventArgs e) => Received.Enqueue(nameof(LanguageRecognitionCanceled));
        }

        /// <summary>
        /// The states are a mix of 0 and 1, so the round trip through SetFeedbackStates and
        /// GetFeedbackStates can tell a kept value from a default.
        /// </summary>
        private class FeedbackStates : IVoiceAssistantFeedbackStates
        {
            public void GetRecognitionStartVisualFeedbackEnabled(out int enabled) => enabled = 0;
            public void GetProcessingVisualFeedbackEnabled(out int enabled) => enabled = 1;
            public void GetRecognitionStartAudioFeedbackEnabled(out int enabled) => enabled = 1;
            public void GetRecognitionStopAudioFeedbackEnabled(out int enabled) => enabled = 0;
            public void GetRecognitionFailedAudioFeedbackEnabled(out int enabled) => enabled = 1;
            public void GetNoSpeechDetectedAudioFeedbackEnabled(out int enabled) => enabled = 0;
            public void GetProcessingAudioFeedbackEnabled(out int enabled) => enabled = 1;
            public void GetClientCallbackErrorFeedbackEnabled(out int enabled) => enabled = 0;
        }

        /// <summary>
        /// The settings file the tests read to check that changes were saved.
        /// </summary>
        private static string SettingsFile => Path.Combine(Root, "config", "NordaVo\\VoiceAssistant", "2025", "Settings", "Fusion.xml");

        /// <summary>
        /// The assistant is enabled right after Initialize because, once disabled, it refuses
        /// commands, as the first test shows.
        /// </summary>
        private static VoiceAssistantServer Open(Events events, InitData initData = null)
        {
            var voiceAssistant = new VoiceAssistantServer();
            voiceAssistant.Initialize(initData ?? new InitData(), events);
            voiceAssistant.SetVoiceAssistantEnabled(1);
            return voiceAssistant;
        }

        /// <summary>
        /// Fails unless the action throws a COMException or a subclass of it, and returns that
        /// exception's HRESULT.
        /// </summary>
        private static int HResult(Action action) => Assert.ThrowsAny<COMException>(action).HResult;

        [Fact]
        public void EnablingAndDisablingPersistsInTheSettingsAndReachesTheSink()
        {
            var events = new Events();
            var voiceAssistant = Open(events);
            voiceAssistant.IsInitialized(out int initialized);
            Assert.Equal(1, initialized);

            // Disabling does three things: it raises the sink event, changes the getter's value
            // and writes false into the settings XML.
            voiceAssistant.SetVoiceAssistantEnabled(0);
            Assert.True(events.WaitFor("VoiceAssistantEnabledChanged"));
            voiceAssistant.GetVoiceAssistantEnabled(out int enabled);
            Assert.Equal(0, enabled);
            Assert.Contains("<VoiceAssistantEnabled>false</VoiceAssistantEnabled>", File.ReadAllText(SettingsFile));
            voiceAssistant.Destroy();
            voiceAssistant.IsInitialized(out initialized);
            // After Destroy the session reports itself as not initialized.
            Assert.Equal(0, initialized);

            // A new session reads the setting back.
            voiceAssistant = new VoiceAssistantServer();
            // This session never calls SetVoiceAssistantEnabled, so the disabled state it reports
            // comes from the saved settings.
            voiceAssistant.Initialize(new InitData(), new Events());
            voiceAssistant.GetVoiceAssistantEnabled(out enabled);
            Assert.Equal(0, enabled);
            // While disabled, the assistant refuses typed commands with this HRESULT.
            Assert.Equal(unchecked((int)0x844F1008), HResult(() => voiceAssistant.RecognizeCommand("set the voice rate to 5")));
            voiceAssistant.Destroy();
        }

        [Fact]
        public void WakeWordsAreListedChosenAndEnabled()
        {
            var events = new Events();
            var voiceAssistant = Open(events);
            try
            {
                voiceAssistant.GetAllWakeWords(out string[] wakeWords);
                Assert.Equal(new[] { "Hey JAWS", "Hey Fusion" }, wakeWords);

                voiceAssistant.SetCurrentWakeWord("Hey Fusion");
                voiceAssistant.GetCurrentWakeWord(out string wakeWord);
                Assert.Equal("Hey Fusion", wakeWord);
                Assert.True(events.WaitFor("CurrentWakeWordChanged"));
                // A wake word that is not in the configured list is refused with this HRESULT.
                Assert.Equal(unchecked((int)0x844F1003), HResult(() => voiceAssistant.SetCurrentWakeWord("Hey Siri")));

                voiceAssistant.SetWakeWordEnabled(0);
                voiceAssistant.GetWakeWordEnabled(out int enabled);
                Assert.Equal(0, enabled);
                Assert.True(events.WaitFor("WakeWordEnabledChanged"));
                voiceAssistant.SetWakeWordEnabled(1);
            }
            finally
            {
                voiceAssistant.Destroy();
            }

            // A host that supports only some wake words: the others are refused.
            voiceAssistant = Open(new Events(), new InitData { SupportedWakeWords = new[] { "Hey JAWS" } });
            try
            {
                Assert.Equal(unchecked((int)0x844F1003), HResult(() => voiceAssistant.SetCurrentWakeWord("Hey Fusion")));
                // An empty wake word is accepted and read back as empty.
                voiceAssistant.SetCurrentWakeWord("");
                voiceAssistant.GetCurrentWakeWord(out string wakeWord);
                Assert.Equal("", wakeWord);
            }
            finally
            {
                voiceAssistant.Destroy();
            }
        }

        [Fact]
        public void ATypedCommandReachesTheAttachedJAWSClientAndIsLogged()
        {
            var events = new Events();
            var jaws = new RecordingJAWSClient2();
            var voiceAssistant = Open(events);
            try
            {
                // Switching wake word listening on gathers a diagnostic record.
                voiceAssistant.SetWakeWordEnabled(0);
                voiceAssistant.SetWakeWordEnabled(1);
                voiceAssistant.AttachJAWSClient((uint)Environment.ProcessId, jaws);
                // Leading capital and trailing period still match the lower-case pattern, and the
                // named group gives the client the value 55.
                voiceAssistant.RecognizeCommand("Set the voice rate to 55.");
                Assert.True(SpinWait.SpinUntil(() => jaws.Calls.Count > 0, 5000));
                Assert.Equal(new[] { "SetVoiceRate(55)" }, jaws.Calls);
                Assert.True(events.WaitFor("LanguageRecognitionStopped"));

                // The history entry names the client and the intent, and it keeps the text as
                // typed.
                var history = Path.Combine(Root, "config", "NordaVo\\VoiceAssistant", "2", "VoiceAssistantHistory.json");
                Assert.True(SpinWait.SpinUntil(() => File.Exists(history) && File.ReadAllText(history).Contains("JAWS.ChangeVoiceRate"), 5000));
                Assert.Contains("Set the voice rate to 55.", File.ReadAllText(history));
                var diagnostics = Path.Combine(Root, "config", "NordaVo\\VoiceAssistant", "2", "DiagnosticLog.json");
                Assert.True(SpinWait.SpinUntil(() => File.Exists(diagnostics) && File.ReadAllText(diagnostics).Contains("WakeWordEnabledChanged"), 5000));

                // Not understood: the None handler.
                voiceAssistant.RecognizeCommand("make me a sandwich");
                Assert.True(SpinWait.SpinUntil(() => jaws.Calls.Count > 1, 5000));
                Assert.Equal("None", jaws.Calls[1]);

                voiceAssistant.DetachJAWSClient(jaws);
                voiceAssistant.RecognizeCommand("set the voice rate to 60");
                // One LanguageRecognitionStopped arrives per command, so a count of three shows
                // the third command was handled. The sleep then leaves time for any late call to
                // the detached client before the count is checked.
                Assert.True(SpinWait.SpinUntil(() => events.Received.Count(name => name == "LanguageRecognitionStopped") == 3, 5000));
                Thread.Sleep(200);
                Assert.Equal(2, jaws.Calls.Count);
            }
            finally
            {
                voiceAssistant.Destroy();
            }
        }

        [Fact]
        public void AZoomTextClientGetsItsIntentsUntilTheSessionEnds()
        {
            var zoomText = new RecordingZoomTextClient();
            // A host that identifies as the ZoomText product, so the ZoomText client is the one
            // that gets the intent.
            var voiceAssistant = Open(new Events(), new InitData { Product = VoiceAssistantProducts.VoiceAssistantProducts_ZoomText_For_Fusion });
            voiceAssistant.AttachZoomTextClient((uint)Environment.ProcessId, zoomText);
            voiceAssistant.RecognizeCommand("zoom to 2.5x");
            Assert.True(SpinWait.SpinUntil(() => zoomText.Calls.Count > 0, 5000));
            // "2.5x" is passed to SetZoomLevel as 250.
            Assert.Equal(new[] { "SetZoomLevel(250)" }, zoomText.Calls);

            // Destroy detaches the session's clients.
            voiceAssistant.Destroy();
            // A new session handles a zoom command. The client attached to the destroyed session
            // must not receive it.
            var other = Open(new Events());
            try
            {
                other.RecognizeCommand("zoom to 3x");
                Thread.Sleep(300);
                Assert.Single(zoomText.Calls);
            }
            finally
            {
                other.Destroy();
            }
        }

        [Fact]
        public void FeedbackSettingsAndStatesAreKept()
        {
            var events = new Events();
            var voiceAssistant = Open(events);
            try
            {
                voiceAssistant.SetVisualFeedbackEnabled(0);
                voiceAssistant.GetVisualFeedbackEnabled(out int visual);
                Assert.Equal(0, visual);

                voiceAssistant.SetAudioFeedbackEnabled(0);
                voiceAssistant.GetAudioFeedbackEnabled(out int audio);
                Assert.Equal(0, audio);
                Assert.True(events.WaitFor("AudioFeedbackEnabledChanged"));
                Assert.Contains("<AudioFeedbackEnabled>false</AudioFeedbackEnabled>", File.ReadAllText(SettingsFile));
                voiceAssistant.SetAudioFeedbackEnabled(1);

                // Only four of the eight getters are compared, and the values were chosen to
                // differ among themselves.
                voiceAssistant.SetFeedbackStates(new FeedbackStates());
                voiceAssistant.GetFeedbackStates(out var states);
                var expected = new FeedbackStates();
                states.GetRecognitionStartVisualFeedbackEnabled(out int a); expected.GetRecognitionStartVisualFeedbackEnabled(out int b);
                states.GetRecognitionStopAudioFeedbackEnabled(out int c); expected.GetRecognitionStopAudioFeedbackEnabled(out int d);
                states.GetProcessingAudioFeedbackEnabled(out int e); expected.GetProcessingAudioFeedbackEnabled(out int f);
                states.GetClientCallbackErrorFeedbackEnabled(out int g); expected.GetClientCallbackErrorFeedbackEnabled(out int h);
                Assert.Equal(new[] { b, d, f, h }, new[] { a, c, e, g });
            }
            finally
            {
                voiceAssistant.Destroy();
            }
        }

        [Fact]
        public void ASessionMustBeOpenedOnceForAKnownProduct()
        {
            var voiceAssistant = new VoiceAssistantServer();
            // Before Initialize, both commands and client attachment fail with this HRESULT.
            Assert.Equal(unchecked((int)0x844F1006), HResult(() => voiceAssistant.RecognizeCommand("help")));
            Assert.Equal(unchecked((int)0x844F1006), HResult(() => voiceAssistant.AttachJAWSClient(0, new RecordingJAWSClient())));
            // An unknown product throws ArgumentException and leaves the session uninitialized,
            // which is why the Initialize call that follows succeeds.
            Assert.Throws<ArgumentException>(() => voiceAssistant.Initialize(new InitData { Product = VoiceAssistantProducts.VoiceAssistantProducts_Unknown }, new Events()));

            voiceAssistant.Initialize(new InitData(), new Events());
            try
            {
                // A second Initialize on a session that is already open fails with its own
                // HRESULT.
                Assert.Equal(unchecked((int)0x844F1005), HResult(() => voiceAssistant.Initialize(new InitData(), new Events())));
            }
            finally
            {
                voiceAssistant.Destroy();
            }
        }
    }
}
