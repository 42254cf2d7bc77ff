/*
 * Records a named telemetry data point, either bare or with string name/value attributes given
 * singly, as params value tuples, or as Tuple objects.
 */
using System;
using System.Collections.Generic;

namespace NotificationViewer.Services
{
    public interface ITelemetry
    {
        void Submit(TelemetryDataPointName dataPointName);

        void Submit(TelemetryDataPointName dataPointName, string attributeName, string attributeValue);

        void Submit(TelemetryDataPointName dataPointName, params IEnumerable<(string attributeName, string attributeValue)> attributeNameValuePairs);

        void Submit(TelemetryDataPointName dataPointName, IEnumerable<Tuple<string, string>> attributeNameValuePairs);
    }
}
