using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Reflection;

namespace AldeVik.Internals
{
    /// <summary>Payload of the "$$processes" event: an FSLP buffer.</summary>
    [EventData]
    public class LogSerialized
    {
        public byte[] _0 { get; set; } = Array.Empty<byte>();
    }

    /// <summary>Payload of the "$3" trace-point event.</summary>
    [EventData]
    public class LogData3
    {
        public string? _0 { get; set; }
        public Guid _1 { get; set; }
        public uint _2 { get; set; }
        public int _3 { get; set; }
        public int _4 { get; set; }
        public uint _5 { get; set; }
        public string? _6 { get; set; }
    }

    /// <summary>Payload of the "$4", "$$exception" and "$$expiece" events.</summary>
    [EventData]
    public class LogData4
    {
        public string? _0 { get; set; }
        public Guid _1 { get; set; }
        public uint _2 { get; set; }
        public int _3 { get; set; }
        public int _4 { get; set; }
        public uint _5 { get; set; }
        public string? _6 { get; set; }
        public int _7 { get; set; }
        public byte[] _8 { get; set; } = Array.Empty<byte>();
        public string? _9 { get; set; }
    }

    /// <summary>Where the symbols of a method's module are found: its path, module version id and age.</summary>
    public class AssemblyDebugInfo
    {
        public string? Path { get; set; }
        public Guid Guid { get; set; }
        public uint Age { get; set; }
    }

    public static class Management
    {
        public static AssemblyDebugInfo? GetAssemblyInfo(MethodBase? method)
        {
            if (method == null)
                return null;
            Module module = method.Module;
            return new AssemblyDebugInfo { Path = module.Assembly.Location, Guid = module.ModuleVersionId, Age = 1 };
        }
    }

    public static class ExceptionReporting
    {
        /// <summary>The exception and its inner exceptions as an FSLP buffer: type, message, HResult (and stack trace) each.</summary>
        public static byte[] GetExceptionReport(Exception ex, bool withStackTrace)
        {
            using MemoryStream payload = new MemoryStream();
            using (var writer = new LogPayloadWriter(payload))
            {
                for (Exception? current = ex; current != null; current = current.InnerException)
                {
                    writer.WriteValue(current.GetType().FullName);
                    writer.WriteValue(current.Message);
                    writer.WriteValue(current.HResult);
                    if (withStackTrace)
                        writer.WriteValue(current.StackTrace);
                }
            }
            return payload.ToArray();
        }
    }
}
