/*
 * Sends a message, an exception and a trace point through Logging under a test EventSource,
 * catches them with an in-process EventListener and decodes their argument bytes with
 * LogPayloadReader. A second test raises the listener's level, and a third round-trips values
 * through LogPayloadWriter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using AldeVik;
using SyraRex;
using Xunit;

namespace Tests
{
    public class P001SyraRexTests
    {
        [EventSource(Name = "Tests-SyraRex")]
        private sealed class TestComponent : LogComponent
        {
            public static readonly TestComponent Instance = new TestComponent();
            public static readonly LogSubcomponent General = new LogSubcomponent(Instance, 2, "General");
        }

        private sealed class Listener : EventListener
        {
            public readonly List<EventWrittenEventArgs> Events = new List<EventWrittenEventArgs>();
            public EventLevel Level = EventLevel.Verbose;

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "Tests-SyraRex")
                    EnableEvents(source, Level, EventKeywords.All);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                // Added under the same lock the tests take to copy or search the list.
                lock (Events) Events.Add(e);
            }
        }

        /// <summary>
        /// Decodes count values in order; the assertion fails the test if the reader refuses the
        /// bytes.
        /// </summary>
        private static List<object> Read(byte[] payload, int count)
        {
            Assert.True(LogPayloadReader.TryCreate(new MemoryStream(payload), out LogPayloadReader reader));
            var values = new List<object>();
            for (int i = 0; i < count; i++)
                values.Add(reader.ReadValue());
            return values;
        }

        [Fact]
        public void MessageExceptionAndTracePointReachAListener()
        {
            using var listener = new Listener();
            var id = Guid.NewGuid();

            Logging.FSLogInformation(TestComponent.General, "user {0} id {1}", "anna", id, 42);
            Logging.FSLogError(TestComponent.General, new InvalidOperationException("broken"));
            Logging.FSLog(TestComponent.General);

            List<EventWrittenEventArgs> events;
            lock (listener.Events) events = new List<EventWrittenEventArgs>(listener.Events);

            // The message is expected as a "$4" event: caller assembly location at index 0,
            // unformatted text at 6, argument count at 7, encoded arguments at 8 and subcomponent
            // name at 9. Here a count of 3 decodes to "anna", the Guid and 42.
            var message = events.Find(e => e.EventName == "$4");
            Assert.NotNull(message);
            Assert.Equal("user {0} id {1}", message.Payload[6]);
            Assert.Equal("General", message.Payload[9]);
            Assert.Equal(typeof(P001SyraRexTests).Assembly.Location, message.Payload[0]);
            Assert.Equal(new object[] { "anna", id, 42 }, Read((byte[])message.Payload[8], (int)message.Payload[7]));

            var piece = events.Find(e => e.EventName == "$$expiece");
            Assert.NotNull(piece);
            var report = Read((byte[])piece.Payload[8], 3);
            // The piece's first three values are the exception type's full name, its message and
            // the HResult that a fresh InvalidOperationException has.
            Assert.Equal(new object[] { typeof(InvalidOperationException).FullName, "broken", new InvalidOperationException().HResult }, report);
            Assert.Contains(events, e => e.EventName == "$$exception");
            Assert.Contains(events, e => e.EventName == "$3" && (string)e.Payload[6] == "General");
        }

        [Fact]
        public void LevelsBelowTheListenersAreNotWritten()
        {
            // With Level at Warning, the test expects the informational message to be absent and
            // the warning to be present, both named "$4" with their text at index 6.
            using var listener = new Listener { Level = EventLevel.Warning };
            Logging.FSLogInformation(TestComponent.General, "not seen");
            Logging.FSLogWarning(TestComponent.General, "seen");

            lock (listener.Events)
            {
                Assert.DoesNotContain(listener.Events, e => e.EventName == "$4" && (string)e.Payload[6] == "not seen");
                Assert.Contains(listener.Events, e => e.EventName == "$4" && (string)e.Payload[6] == "seen");
            }
        }

        [Fact]
        public void PayloadRoundTripsValuesAndRefusesForeignBytes()
        {
            var stream = new MemoryStream();
            using (var writer = new LogPayloadWriter(stream))
            {
                writer.WriteValue(12.5m);
                writer.WriteValue(null);
                writer.WriteValue(DayOfWeek.Friday);
            }
            // The enum comes back as its name "Friday", while the decimal and the null come back
            // as written. The bytes are taken only after the writer's using block has ended.
            Assert.Equal(new object[] { 12.5m, null, "Friday" }, Read(stream.ToArray(), 3));
            // Five arbitrary bytes make TryCreate return false.
            Assert.False(LogPayloadReader.TryCreate(new MemoryStream(new byte[] { 1, 2, 3, 4, 5 }), out _));
        }
    }
}
