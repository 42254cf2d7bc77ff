/*
 * Submits one named telemetry data point with a sequence of string key-value pairs.
 */
namespace ImageRecognition;

using Interop.ImageRecognition;
using System.Collections.Generic;

public interface ITelemetry
{
    void Submit(string dataPointName, IEnumerable<(string, string)> kvPairs);
}
