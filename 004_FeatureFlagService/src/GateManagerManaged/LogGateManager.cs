using SyraRex;
using System.Diagnostics.Tracing;

// Put the class in the GateManagerManaged namespace to prevent name collisions
namespace GateManagerManaged
{
    [EventSource(Name = "GateManager", Guid = "EE30A3E4-20F4-4E8D-8CBE-F7901D72F36E")]
    public class LogGateManager : LogComponent
    {
        private LogGateManager() { }

        public static LogGateManager General = new LogGateManager();
    }
}
