/*
 * Provides Base, the shared event-source logger instance used by Fetcher's error logging.
 */
using SyraRex;
using System.Diagnostics.Tracing;

namespace SeamlessUpdater.Common
{
    [EventSource(Name = "SeamlessUpdater", Guid = "FCCB34B2-64D5-497B-96EE-C50705E13F67")]
    internal class Logger : LogComponent
    {
        public static Logger Base = new();
    }
}
