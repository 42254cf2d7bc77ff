/*
 * Declares the app's event-source log component with a shared General instance.
 */
using System.Diagnostics.Tracing;
using SyraRex;

namespace FaceInView;

[EventSource(Name = "FaceInView/App", Guid = "0F3E4B5A-8C21-4D7E-9A61-5B2C3D4E6F70")]
internal class Logger : LogComponent
{
    public static Logger General = new Logger();
}
