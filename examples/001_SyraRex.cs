/*
 * Example command that logs one message through SyraRex and echoes, in-process, the events its
 * event source emits. The listener has to exist before logging, since it enables the source when
 * it learns of it.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using AldeVik;
using SyraRex;

namespace Examples
{
    internal static partial class Program
    {
        [EventSource(Name = "Examples-Log")]
        private sealed class ExampleComponent : LogComponent
        {
            public static readonly ExampleComponent Instance = new ExampleComponent();
            public static readonly LogSubcomponent General = new LogSubcomponent(Instance, 0, "General");
        }

        private sealed class PrintingListener : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                // Enables only the source whose name equals the EventSource attribute above, at
                // every level and keyword.
                if (source.Name == "Examples-Log")
                    EnableEvents(source, EventLevel.Verbose, EventKeywords.All);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                Console.Write(e.EventName);
                // Only events named "$4" with a byte array in Payload[8] are decoded. For these,
                // the quoted Payload[6] is printed and as many values are read as Payload[7]
                // gives; other events print only their name.
                if (e.EventName == "$4" && e.Payload[8] is byte[] payload && LogPayloadReader.TryCreate(new MemoryStream(payload), out LogPayloadReader reader))
                {
                    Console.Write($" \"{e.Payload[6]}\":");
                    for (int i = 0; i < (int)e.Payload[7]; i++)
                        Console.Write(" " + reader.ReadValue());
                }
                Console.WriteLine();
            }
        }

        /// <summary>examples -- log &lt;message&gt; [args...]: logs the message at Information through SyraRex and prints the events.</summary>
        private static int Log(string[] input)
        {
            using var listener = new PrintingListener();
            Logging.FSLogInformation(ExampleComponent.General, input.Length > 0 ? input[0] : "hello", input.Length > 1 ? input[1..] : Array.Empty<object>());
            return 0;
        }
    }
}
