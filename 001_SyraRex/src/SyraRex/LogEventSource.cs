/*
 * Emits structured log events through EventSource and tags each one with the caller's location,
 * found by walking the stack. Each Write overload first checks IsEnabled. It then takes the first
 * frame outside this module and looks up assembly debug info for that frame's method through
 * Management.GetAssemblyInfo. Finally it writes a named event carrying path, Guid, age, metadata
 * token, IL offset and line with its payload. Exceptions are serialized by ExceptionReporting and
 * sent as $$expiece chunk events before the event that records them, and process information is
 * written whenever a session enables the source. The public methods that emit events catch and
 * discard every exception, so logging does not throw into the caller.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Reflection;
using AldeVik;
using AldeVik.Internals;

namespace SyraRex
{
    public class LogEventSource : EventSource
    {
        /// <summary>
        /// Largest number of serialized exception bytes carried by one $$expiece event; longer
        /// reports are split into pieces of this size.
        /// </summary>
        private const int maxMessageSize = 2000;

        public LogEventSource() : base(EventSourceSettings.EtwManifestEventFormat)
        {
        }

        /// <summary>
        /// Checks the stack to see who else in the callstack is not this logging code
        /// That normaly will be the frame we are interested in to have "Located" for us
        /// </summary>
        /// <returns>StackFrame of your code.</returns>
        private StackFrame? FindReleventFrame()
        {
            // Skipping one frame drops this method, so the trace starts at the Write method that
            // called it.
            StackTrace stack = new StackTrace(1, true);

            int index = 0;
            while (index < stack.GetFrames().Length)
            {
                // Pre-increment means the first frame examined is index 1; frame 0 is the calling
                // Write method, which lies in this module anyway.
                StackFrame? frame = stack.GetFrame(++index);
                MethodBase? method = frame?.GetMethod();

                // Frames whose method cannot be resolved are passed over rather than ending the
                // search.
                if (method == null)
                    continue;

                // Frames from this library's own module are skipped, so nested calls inside the
                // logging code report the outer caller.
                if (method.Module == typeof(LogEventSource).Module)
                    continue;

                return frame;
            }
            // Null when no frame qualifies; callers then log with empty location fields.
            return null;
        }


        /// <summary>
        /// When a session sends Enable, a $$processes event describing the current process is
        /// written; other commands do nothing here.
        /// </summary>
        protected override void OnEventCommand(EventCommandEventArgs command)
        {
            if (command.Command == EventCommand.Enable)
            {
                WriteCurrentProcessInformation();
            }
        }


        /// <summary>
        /// [NonEvent] keeps EventSource from treating these public methods as manifest events. This
        /// one writes the process id followed by its name, the per-process record inside
        /// $$processes payloads.
        /// </summary>
        [NonEvent]
        public void WriteInformation(LogPayloadWriter writer, Process process)
        {
            writer.WriteValue(process.Id);
            writer.WriteValue(process.ProcessName);
        }

        [NonEvent]
        public void WriteSystemProcessInformation()
        {
            // Payload is a process count followed by one id/name record per process; any failure,
            // such as a process exiting while its name is read, drops the whole event.
            try
            {
                using (MemoryStream payload = new MemoryStream())
                {
                    Process[] allProcess = Process.GetProcesses();
                    using (var destination = new LogPayloadWriter(payload))
                    {
                        destination.WriteValue(allProcess.Length);
                        foreach (var process in allProcess)
                        {
                            WriteInformation(destination, process);
                        }
                    }

                    // Written only after the writer's using block ends, so the writer has been
                    // disposed before the stream's bytes are copied.
                    Write("$$processes",
                        new EventSourceOptions { Level = EventLevel.LogAlways, Keywords = EventKeywords.None },
                        new LogSerialized { _0 = payload.ToArray() });
                }
            } catch (Exception) { }
        }

        [NonEvent]
        public void WriteCurrentProcessInformation()
        {
            try
            {
                using (MemoryStream payload = new MemoryStream())
                {
                    Process process = Process.GetCurrentProcess();
                    using (var destination = new LogPayloadWriter(payload))
                    {
                        // A count of 1 keeps the same layout as WriteSystemProcessInformation, so
                        // both produce identical $$processes records.
                        destination.WriteValue(1);
                        WriteInformation(destination, process);
                    }

                    Write("$$processes",
                        new EventSourceOptions { Level = EventLevel.LogAlways, Keywords = EventKeywords.None },
                        new LogSerialized { _0 = payload.ToArray() });
                }
            } catch (Exception) { }
        }

        [NonEvent]
        public void Write(EventLevel level, EventKeywords keywords, string subComponentName, uint sourceLineNumber = 0)
        {
            try
            {
                if (IsEnabled(level, keywords))
                {
                    MethodBase? method = null;
                    // A nonzero caller-supplied line, as passed by the CallerLineNumber wrappers,
                    // takes precedence; otherwise the frame's line is used, which is 0 when no
                    // symbol file is available.
                    uint line = sourceLineNumber;

                    StackFrame? frame = FindReleventFrame();
                    if (frame != null)
                    {
                        method = frame.GetMethod();
                        if (line == 0)
                            line = (uint)frame.GetFileLineNumber();
                    }

                    // With no frame the method stays null; when no info is found the event carries
                    // a null path, Guid.Empty and age 0.
                    AssemblyDebugInfo? info = Management.GetAssemblyInfo(method);

                    Write("$3",
                        new EventSourceOptions { Level = level, Keywords = keywords },
                        new LogData3
                        {
                            _0 = info?.Path,
                            _1 = info?.Guid ?? Guid.Empty,
                            _2 = info?.Age ?? 0,
                            _3 = method?.MetadataToken ?? 0,
                            _4 = frame?.GetILOffset() ?? 0,
                            _5 = line,
                            _6 = subComponentName
                        });
                }
            } catch (Exception) { }
        }

        [NonEvent]
        private void WriteException(EventLevel level, EventKeywords keywords, string componentName, Exception ex, bool withStackTrace)
        {
            // A null exception emits nothing.
            if (ex == null) return;

            // Serialization runs outside the try, so an exception thrown here reaches the caller,
            // whose own catch then discards it.
            byte[] serializedException = ExceptionReporting.GetExceptionReport(ex, withStackTrace);

            try
            {
                // Worked example for a 4500-byte report: pieces of 2000, 2000 and 500 bytes,
                // numbered 1, 2, 3. _3 is 2000, 4000 and 4500, the offset just past each piece,
                // and _5 is 4500 in each.
                uint current = 0;
                int offset = 0;
                int remaining = serializedException.Length;

                while (remaining > 0)
                {
                    int transmittableSize = maxMessageSize;
                    if (remaining < maxMessageSize)
                        transmittableSize = remaining;

                    byte[] partialException = new byte[transmittableSize];

                    Array.Copy(serializedException, offset, partialException, 0, transmittableSize);

                    remaining -= transmittableSize;
                    offset += transmittableSize;
                    current++;

                    // Pieces carry only number, end offset, size, total length, bytes and
                    // component name; the location fields stay unset.
                    Write("$$expiece",
                        new EventSourceOptions { Level = level, Keywords = keywords },
                        new LogData4
                        {
                            _2 = current,
                            _3 = offset,
                            _4 = transmittableSize,
                            _5 = (uint)serializedException.Length,
                            _8 = partialException,
                            _9 = componentName
                        });
                }
            } catch (Exception) { }
        }

        [NonEvent]
        public void Write(EventLevel level, EventKeywords keywords, string subComponentName, string message, params object[] args)
        {
            try
            {
                if (IsEnabled(level, keywords))
                {
                    int lineNumber = 0;
                    MethodBase? method = null;

                    StackFrame? frame = FindReleventFrame();
                    if (frame != null)
                    {
                        lineNumber = frame.GetFileLineNumber();
                        method = frame.GetMethod();
                    }

                    using (MemoryStream payload = new MemoryStream())
                    {
                        using (var destination = new LogPayloadWriter(payload))
                        {
                            // Arguments are serialized in order, and _7 records args.Length so the
                            // value count is known. A null args array makes the loop throw, and
                            // the catch drops the event.
                            foreach (var arg in args)
                            {
                                // A null argument is written as the string "null", so each
                                // argument still yields one value.
                                if (arg == null) { destination.WriteValue("null"); continue; }

                                if (arg is Exception ex)
                                {
                                    // The full report goes out first as $$expiece events, with a
                                    // stack trace only for Error, Critical and LogAlways, whose
                                    // numeric value is 2 or less; the payload keeps only the
                                    // exception's message.
                                    WriteException(level, keywords, subComponentName, ex, ((int)level <= (int)TraceEventLevel.Error));
                                    destination.WriteValue(ex.Message);
                                }
                                else
                                {
                                    destination.WriteValue(arg);
                                }
                            }
                        }


                        AssemblyDebugInfo? info = Management.GetAssemblyInfo(method);

                        // Written after any $$expiece pieces produced by exception arguments.
                        Write("$4",
                            new EventSourceOptions { Level = level, Keywords = keywords },
                            new LogData4
                            {
                                _0 = info?.Path,
                                _1 = info?.Guid ?? Guid.Empty,
                                _2 = info?.Age ?? 0,
                                _3 = method?.MetadataToken ?? 0,
                                _4 = frame?.GetILOffset() ?? 0,
                                _5 = (uint)lineNumber,
                                _6 = message,
                                _7 = args.Length,
                                _8 = payload.ToArray(),
                                _9 = subComponentName
                            });
                    }
                }
            } catch (Exception) { }
        }


        [NonEvent]
        public void Write(EventLevel level, EventKeywords keywords, string subComponentName, Exception ex, uint sourceLineNumber = 0)
        {
            try
            {
                if (IsEnabled(level, keywords))
                {
                    // Same line precedence as the location-only Write: a nonzero caller line wins
                    // over the frame's line.
                    uint line = sourceLineNumber;
                    MethodBase? method = null;

                    StackFrame? frame = FindReleventFrame();
                    if (frame != null)
                    {
                        if (line == 0)
                            line = (uint)frame.GetFileLineNumber();
                        method = frame.GetMethod();
                    }

                    // Pieces always include the stack trace and are emitted before $$exception;
                    // with a null exception no pieces are sent, but $$exception is still written.
                    WriteException(level, keywords, subComponentName, ex, true);

                    AssemblyDebugInfo? info = Management.GetAssemblyInfo(method);

                    // Carries location and the subcomponent name in _6; message, count and payload
                    // bytes are left unset.
                    Write("$$exception",
                        new EventSourceOptions { Level = level, Keywords = keywords },
                        new LogData4
                        {
                            _0 = info?.Path,
                            _1 = info?.Guid ?? Guid.Empty,
                            _2 = info?.Age ?? 0,
                            _3 = method?.MetadataToken ?? 0,
                            _4 = frame?.GetILOffset() ?? 0,
                            _5 = line,
                            _6 = subComponentName
                        });
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Used by the IsSoldaTorInformationEnabled and IsSoldaTorVerboseEnabled helpers in
        /// Logging; gives the same result as IsEnabled.
        /// </summary>
        [NonEvent]
        public bool IsLogEnabled(EventLevel level, EventKeywords keywords)
        {
            return IsEnabled(level, keywords);
        }
    }
}
