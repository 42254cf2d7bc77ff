/*
 * An event-source log component for the viewer, with one subcomponent, General, at id 1.
 */
using System.Diagnostics.Tracing;
using SyraRex;

namespace NotificationViewer
{
    [EventSource(Name = "NotificationViewer", Guid = "D7F2ADD6-A46B-4E9D-96ED-647039C04483")]
    internal class Logger : LogComponent
    {
        public static Logger Base = new();
        public static LogSubcomponent General = new LogSubcomponent(Base, 1, "General");
    }
}
