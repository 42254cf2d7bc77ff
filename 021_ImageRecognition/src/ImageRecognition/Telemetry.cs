/*
 * Turns name/value pairs into telemetry attributes and submits them as one data point. The
 * telemetry client is initialized for the JAWS product before each submit and uninitialized after
 * it.
 */
using System.Collections.Generic;
using ManagedTelemetryClient;
using TelemetryProduct;

namespace ImageRecognition
{
    /// <summary>Picture Smart's data points, submitted through the product's telemetry client as JAWS's.</summary>
    internal class Telemetry : ITelemetry
    {
        public void Submit(string dataPointName, IEnumerable<(string, string)> kvPairs)
        {
            var attributes = new List<TelemetryAttribute>();
            foreach ((string name, string value) in kvPairs)
                attributes.Add(new TelemetryAttribute(name, value));
            // The attribute list is built before Initialize, so a failing enumeration of kvPairs
            // leaves the client untouched.
            TelemetryClient.Instance.Initialize(Product.JAWSProduct);
            try
            {
                TelemetryDataPoint.Submit(dataPointName, attributes);
            }
            finally
            {
                // Runs even when Submit throws, so every Initialize is paired with an
                // Uninitialize.
                TelemetryClient.Instance.Uninitialize();
            }
        }
    }
}
