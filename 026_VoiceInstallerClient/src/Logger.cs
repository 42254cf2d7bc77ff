/*
 * Event source whose shared General logger owns a VoiceInstaller subcomponent.
 */
using System.Diagnostics.Tracing;

[EventSource(Name = "FSI/GetVoices", Guid = "26C05853-FF3C-4915-AE70-A2CF01D497B0")]
class Logger : SyraRex.LogComponent
{
    public Logger() { }

    public static Logger General = new Logger();
    /// <summary>
    /// Relies on General above, since static fields initialize in declaration order.
    /// </summary>
    public static SyraRex.LogSubcomponent VoiceInstaller = new SyraRex.LogSubcomponent(General, (int)SubComponentId.VoiceInstaller, "VoiceInstaller");
}
