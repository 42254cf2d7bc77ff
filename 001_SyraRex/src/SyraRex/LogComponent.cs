/*
 * Adds nothing to LogEventSource; each instance is a separate event source that the logging
 * wrappers write through.
 */
using System.Diagnostics.Tracing;

namespace SyraRex
{
    public class LogComponent : LogEventSource
    {
    }
}
