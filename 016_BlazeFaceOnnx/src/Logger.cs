/*
 * Declares the FaceInView event source, used through the shared static Base instance.
 */
using System.Diagnostics.Tracing;
using SyraRex;
// ReSharper disable InconsistentNaming

namespace BlazeFaceOnnx;

[EventSource(Name = "FaceInView", Guid = "F6DC77AE-3313-4B07-A53F-E6B5723F77D1")]
class Logger : LogComponent {
  public static Logger Base = new Logger();
}
