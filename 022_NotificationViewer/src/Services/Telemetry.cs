/*
 * Wraps the shared TelemetryClient: the constructor initializes it and Dispose uninitializes it.
 * Every Submit overload funnels into the one taking value-tuple pairs, which converts them to
 * TelemetryAttribute objects and submits them under the enum member's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedTelemetryClient;

namespace NotificationViewer.Services
{
    // Submits the viewer's data points through the product's telemetry client, in a JAWS session open while the viewer runs.
    public class Telemetry : ITelemetry, IDisposable
    {
        public Telemetry()
        {
            int hr = TelemetryClient.Instance.Initialize(TelemetryProduct.Product.JAWSProduct, false);
            // A negative result is a failure code. It is logged in hex (for example, -1 prints as
            // FFFFFFFF), and construction carries on.
            if (hr < 0)
            {
                SyraRex.Logging.FSLogError(Logger.General, "Telemetry was not initialized {0}.", hr.ToString("X"));
            }
        }

        public void Dispose()
        {
            TelemetryClient.Instance.Uninitialize();
        }

        public void Submit(TelemetryDataPointName dataPointName)
        {
            Submit(dataPointName, Enumerable.Empty<(string, string)>());
        }

        public void Submit(TelemetryDataPointName dataPointName, string attributeName, string attributeValue)
        {
            Submit(dataPointName, (attributeName, attributeValue));
        }

        public void Submit(TelemetryDataPointName dataPointName, params IEnumerable<(string attributeName, string attributeValue)> attributeNameValuePairs)
        {
            TelemetryDataPoint.Submit(dataPointName.ToString(), attributeNameValuePairs.Select(p => new TelemetryAttribute(p.attributeName, p.attributeValue)).ToList());
        }

        public void Submit(TelemetryDataPointName dataPointName, IEnumerable<Tuple<string, string>> attributeNameValuePairs)
        {
            // Reference tuples are turned into value tuples so they reach the same overload as the
            // others.
            Submit(dataPointName, attributeNameValuePairs.Select(t => (t.Item1, t.Item2)));
        }
    }
}
