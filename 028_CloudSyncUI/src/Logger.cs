/*
 * Sets up the CloudSync event source: a shared Base logger and a General subcomponent with id 1
 * built on it.
 */
using System.Diagnostics.Tracing;
using SyraRex;

namespace CloudSyncUI;

[EventSource(Name = "CloudSync", Guid = "B1A9C4E9-4F88-4B3F-A8A7-7E4ED374B5A1")]
class Logger : LogComponent
{
    public static Logger Base = new();
    /// <summary>
    /// Must stay below Base, since static fields initialize in declaration order and Base must
    /// already exist here.
    /// </summary>
    public static LogSubcomponent General = new LogSubcomponent(Base, 1, "General");
}
