/*
 * Defines a disposable telemetry sink that records named data points, either alone, with one
 * attribute name and value, or with a sequence of name-value pairs.
 */
using System;
using System.Collections.Generic;

namespace FaceInView;

public interface ITelemetry : IDisposable
{
    public void Submit(TelemetryDataPointName dataPointName);

    public void Submit(TelemetryDataPointName dataPointName, string attributeName, string attributeValue);

    public void Submit(TelemetryDataPointName dataPointName, IEnumerable<(string Name, string Value)> attributeNameValuePairs);
}

/// <summary>
/// Fixed set of data point names accepted by every Submit overload.
/// </summary>
public enum TelemetryDataPointName
{
    Session,
    AppExit,
    AppLaunch,
    BackgroundDescription,
    Cameras,
    CameraSelection,
    ConfidenceChanged,
    Crash
}
