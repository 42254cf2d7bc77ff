/*
 * Levels numbered 0 to 5 to match EventLevel, so a cast of either compares consistently.
 */
namespace SyraRex
{
    public enum TraceEventLevel
    {
        Always = 0,
        Critical,
        Error,
        Warning,
        Informational,
        Verbose
    }
}
