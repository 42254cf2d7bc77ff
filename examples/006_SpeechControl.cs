/*
 * Example command that drives the Voice Assistant server in-process as a host would. It
 * initializes a session with fixed host data and a printing events sink, attaches a client under
 * this process id, submits typed text as a command and waits for the client to be called. The
 * order matters: Initialize comes before attaching and detaching comes before Destroy. The exit
 * code reports whether the call came within ten seconds.
 */
using System;
using System.Threading;
using VoiceAssistantTypeLib;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>
        /// examples -- voice "&lt;typed command&gt;": does what JAWS does with the Voice Assistant server: opens a session,
        /// attaches a printing JAWS client, has the command recognized (RecognizeCommand) and prints the events and the
        /// intent the client receives.
        /// </summary>
        private static int Voice(string[] input)
        {
            // A host holds the client mutex while it uses the server (the server ends when no host holds it).
            using var clientMutex = new Mutex(true, SpeechControlConstants.SpeechControlConstants.ClientMutexName);

            var voiceAssistant = new SpeechControl.VoiceAssistant();
            var events = new PrintingVoiceAssistantEvents();
            // The host data and the events sink are handed over together, and every event from
            // then on prints through the sink.
            voiceAssistant.Initialize(new HostInitData(VoiceAssistantProducts.VoiceAssistantProducts_JAWS_Standalone), events);

            var jaws = new PrintingJAWSClient();
            // The client is registered under this process's id, the same id that HostInitData
            // reports.
            voiceAssistant.AttachJAWSClient((uint)Environment.ProcessId, jaws);
            // Arguments are joined with single spaces, so voice open my mail and voice "open my
            // mail" send the same text.
            voiceAssistant.RecognizeCommand(string.Join(" ", input));
            // Wait returns false after ten seconds without a call, which makes the command exit
            // with 1.
            bool called = jaws.Called.Wait(TimeSpan.FromSeconds(10));

            // The client is detached before the session is destroyed, the reverse of the order
            // they were set up in.
            voiceAssistant.DetachJAWSClient(jaws);
            voiceAssistant.Destroy();
            Thread.Sleep(1000); // the last events are delivered on their own tasks
            return called ? 0 : 1;
        }

        /// <summary>What a host tells the server when it opens a session.</summary>
        internal class HostInitData : IVoiceAssistantInitData
        {
            private readonly VoiceAssistantProducts _product;

            public HostInitData(VoiceAssistantProducts product)
            {
                _product = product;
            }

            /// <summary>
            /// Each answer is a fixed value: the product from the constructor, plus the version,
            /// language and process id of this run.
            /// </summary>
            public void GetProduct(out VoiceAssistantProducts product) => product = _product;
            public void GetProductVersion(out string productVersion) => productVersion = "2025.1";
            public void GetProductLanguage(out string productLanguage) => productLanguage = "en-US";
            public void GetProductProcessId(out uint processId) => processId = (uint)Environment.ProcessId;
            /// <summary>
            /// The flag is an int, 1 for yes, as the interface's out parameter types it.
            /// </summary>
            public void IsAllWakeWordsSupported(out int supported) => supported = 1;
            /// <summary>
            /// No wake words are listed and the default is empty.
            /// </summary>
            public void GetSupportedWakeWords(out string[] wakeWords) => wakeWords = Array.Empty<string>();
            public void GetDefaultWakeWord(out string wakeWord) => wakeWord = string.Empty;
        }

        /// <summary>The host's events sink: prints each event.</summary>
        internal class PrintingVoiceAssistantEvents : IVoiceAssistantEvents
        {
            /// <summary>
            /// Each handler passes its own name through nameof, so output lines read like "event
            /// SpeechRecognized" and follow any rename.
            /// </summary>
            private static void Print(string name) => Console.WriteLine("event " + name);

            public void VoiceAssistantEnabledChanged(IEventArgs eventArgs) => Print(nameof(VoiceAssistantEnabledChanged));
            public void WakeWordEnabledChanged(IEventArgs eventArgs) => Print(nameof(WakeWordEnabledChanged));
            public void CurrentWakeWordChanged(IEventArgs eventArgs) => Print(nameof(CurrentWakeWordChanged));
            public void AudioFeedbackEnabledChanged(IEventArgs eventArgs) => Print(nameof(AudioFeedbackEnabledChanged));
            public void MicrophonesChanged(IEventArgs eventArgs) => Print(nameof(MicrophonesChanged));
            public void CurrentMicrophoneChanged(IEventArgs eventArgs) => Print(nameof(CurrentMicrophoneChanged));
            public void WakeWordRecognitionCanceled(IEventArgs eventArgs) => Print(nameof(WakeWordRecognitionCanceled));
            public void WakeWordRecognized(IWakeWordRecognizedEventArgs eventArgs) => Print(nameof(WakeWordRecognized));
            public void SpeechRecognitionSessionStarted(IEventArgs eventArgs) => Print(nameof(SpeechRecognitionSessionStarted));
            public void SpeechRecognitionSessionStopped(IEventArgs eventArgs) => Print(nameof(SpeechRecognitionSessionStopped));
            public void SpeechRecognitionCanceled(IEventArgs eventArgs) => Print(nameof(SpeechRecognitionCanceled));
            public void SpeechStartDetected(IEventArgs eventArgs) => Print(nameof(SpeechStartDetected));
            public void SpeechEndDetected(IEventArgs eventArgs) => Print(nameof(SpeechEndDetected));
            public void SpeechRecognizing(ISpeechRecognizingEventArgs eventArgs) => Print(nameof(SpeechRecognizing));
            public void SpeechRecognized(ISpeechRecognizedEventArgs eventArgs) => Print(nameof(SpeechRecognized));
            public void LanguageRecognitionStarted(IEventArgs eventArgs) => Print(nameof(LanguageRecognitionStarted));
            public void LanguageRecognitionStopped(IEventArgs eventArgs) => Print(nameof(LanguageRecognitionStopped));
            public void LanguageRecognitionCanceled(ICanceledEventArgs eventArgs) => Print(nameof(LanguageRecognitionCanceled));
        }
    }
}
