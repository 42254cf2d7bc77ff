/*
 * Declares the "UserAccounts" event source and its "General" subcomponent (id 1), which the dialog
 * interop logs errors through.
 */
using System.Diagnostics.Tracing;
using SyraRex;

namespace UserAccountsUI
{
    [EventSource(Name = "UserAccounts")]
    internal class Logger : LogComponent
    {
        public static Logger Base = new();
        public static LogSubcomponent General = new LogSubcomponent(Base, 1, "General");
    }
}
