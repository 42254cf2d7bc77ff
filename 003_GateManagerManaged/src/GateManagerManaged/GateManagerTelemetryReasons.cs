/*
 * Reasons for sending telemetry, each mapped to a report string.
 */
namespace GateManagerManaged
{
    internal enum GateManagerTelemetryReasons : int
    {
        Initialization = 0,
        EAPFeaturesStateChanged = 1,
    }
}
