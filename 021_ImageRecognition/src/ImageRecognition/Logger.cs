using System.Diagnostics.Tracing;
using SyraRex;

namespace ImageRecognition
{
    /// <summary>Picture Smart's log component and the subcomponents its code logs under.</summary>
    [EventSource(Name = "ImageRecognition")]
    internal class Logger : LogComponent
    {
        public static Logger Base = new Logger();
        public static LogSubcomponent Controller = new LogSubcomponent(Base, 0, "Controller");
        public static LogSubcomponent Initialization = new LogSubcomponent(Base, 1, "Initialization");
    }

    /// <summary>Fixed ids logged in place of a source line where a notification to the screen reader fails.</summary>
    internal static class LogId
    {
        public const uint ProgressWebsocketNotificationFailure = 1;
        public const uint ChatApiNotificationFailure = 2;
    }
}
