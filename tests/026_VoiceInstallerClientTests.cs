/*
 * Calls the voice installer's server exchange and checks, through an in-process event listener,
 * that the message "Failed to establish connection." was written as an event.
 */
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using VoiceInstallerClient;
using Xunit;

namespace Tests
{
    public class P026VoiceInstallerClientTests
    {
        /// <summary>
        /// Keeps the seventh payload item, as a string, of each event named "$4" from the one
        /// source it enables.
        /// </summary>
        private sealed class Listener : EventListener
        {
            public readonly List<string> Messages = new();

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "FSI/GetVoices")
                    EnableEvents(source, EventLevel.Verbose, EventKeywords.All);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "$4")
                    lock (Messages) Messages.Add((string)e.Payload[6]);
            }
        }

        [Fact]
        public void WithoutTheGetVoicesPipeTheInstallerLogsAndReturns()
        {
            // Created before the call, since events written before the source is enabled are not
            // delivered; disposing it at the end stops listening.
            using var listener = new Listener();

            new VoiceInstaller().CommunicateWithTheServer();

            lock (listener.Messages)
                Assert.Contains("Failed to establish connection.", listener.Messages);
        }
    }
}
