/*
 * Counts telemetry client sessions across the hosts that start and end Voice Assistant sessions.
 * InitializeForProduct maps the host to a telemetry product and counts each successful Initialize.
 * UninitializeForProduct calls Uninitialize only while that count is positive, so it never makes
 * more calls than there were successes. Submit sends the given attributes as one data point named
 * by DataPointName.
 */
using System.Collections.Generic;
using ManagedTelemetryClient;
using TelemetryProduct;

namespace SpeechControl
{
    /// <summary>
    /// Voice Assistant data points through the telemetry client, in a session per product (Fusion for both products in Fusion).
    /// </summary>
    internal static class VoiceAssistantTelemetry
    {
        private const string DataPointName = "VoiceAssistant";
        private static readonly object _lock = new object();
        private static int _sessions;

        public static void InitializeForProduct(string productName, bool isFusion)
        {
            // Fusion takes precedence over the name: with isFusion true, even "JAWS" maps to
            // FusionProduct. Names other than "JAWS" and "ZoomText" map to UndefinedProduct.
            var product = isFusion ? Product.FusionProduct
                : productName == "JAWS" ? Product.JAWSProduct
                : productName == "ZoomText" ? Product.ZoomTextProduct
                : Product.UndefinedProduct;
            lock (_lock)
            {
                // Only a non-negative result is counted, so a failed Initialize is never followed
                // by an Uninitialize.
                if (TelemetryClient.Instance.Initialize(product, false) >= 0)
                {
                    _sessions++;
                }
            }
        }

        public static void UninitializeForProduct(string productName, bool isFusion)
        {
            lock (_lock)
            {
                // A null product name leaves the count and the client untouched.
                if (productName != null && _sessions > 0)
                {
                    _sessions--;
                    TelemetryClient.Instance.Uninitialize();
                }
            }
        }

        public static void Submit(string name, string value)
        {
            Submit(new List<TelemetryAttribute> { new TelemetryAttribute(name, value) });
        }

        public static void Submit(List<TelemetryAttribute> attributes)
        {
            TelemetryDataPoint.Submit(DataPointName, attributes);
        }
    }
}
