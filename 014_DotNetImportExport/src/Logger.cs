/*
 * Declares the event source used for logging, with a shared General subcomponent that every
 * logging call in these files passes.
 */
using System;
using System.Diagnostics.Tracing;
using SyraRex;

namespace DotNetImportExport
{
    [EventSource(Name = "ImportExport", Guid = "68C77288-126A-4840-B000-22463EC0DBC3")]
    class Logger : LogComponent
    {
        public Logger() : base() { }
        public static Logger Base = new Logger();
        public static LogSubcomponent General = new LogSubcomponent(Base, (int)LogSubcomponentIds.General, "General");
    }
}
