/*
 * Reports each feature gate's state to the telemetry client for a reason such as startup or a
 * change made in the EAP dialog. SendTelemetryAsync returns early unless the configuration is
 * online, at least one gate exists, and both the product and the reason map to known values. The
 * work then runs on a thread pool thread under a static lock. Concurrent sends therefore take
 * turns initializing, submitting and uninitializing the shared client.
 */
using GateManagerManaged;
using ManagedTelemetryClient;
using System.Collections.Generic;
using System.Threading.Tasks;

#nullable enable

namespace GateManagerManaged
{
    /// <summary>
    /// Telemetry Management
    /// </summary>
    internal class GateManagerTelemetry
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private GateManagerTelemetry() { }

        /// <summary>
        /// Telemetry singleton
        /// </summary>
        public static GateManagerTelemetry Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Send telemetry
        /// </summary>
        public async Task SendTelemetryAsync(GateManagerTelemetryReasons reason, GateManagerConfig? gateManagerConfig, IReadOnlyDictionary<string, ComplexFeatureGate>? featureGates)
        {
            if (gateManagerConfig == null || !gateManagerConfig.IsOnline) { return; }
            if (featureGates == null || featureGates.Count <= 0) { return; }
            var telemetryProduct = GetTelemetryProduct(gateManagerConfig);
            if (telemetryProduct == TelemetryProduct.Product.UndefinedProduct) { return; }
            var reasonString = GetTelemetryReasonString(reason);
            if (string.IsNullOrWhiteSpace(reasonString)) { return;  }

            // Initialize telemetry asynchronously.
            await Task.Run(() =>
            {
                lock (_lock)
                {
                    var telemetryClient = TelemetryClient.Instance;

                    // A negative result is a failure code, logged in hexadecimal; returning here
                    // skips Uninitialize, which only follows a successful Initialize.
                    var hr = telemetryClient.Initialize(telemetryProduct, false);
                    if (hr < 0)
                    {
                        SyraRex.Logging.FSLogError(LogGateManager.General, "Telemetry was not initialized {0}.", hr.ToString("X"));
                        return;
                    }

                    // Send the telemetry data.
                    foreach (var item in featureGates)
                    {
                        var featureGate = item.Value;
                        var properties = new List<TelemetryAttribute>()
                        {
                            new TelemetryAttribute("Reason", reasonString),
                            new TelemetryAttribute("Product", gateManagerConfig.Product),
                            new TelemetryAttribute("Version", gateManagerConfig.Version.ToString()),
                            new TelemetryAttribute("Locale", gateManagerConfig.Locale.ToString()),
                            new TelemetryAttribute("FeatureId", featureGate.FeatureId),
                            new TelemetryAttribute("IsEAPFeature", featureGate.IsEAPFeature.ToString()),
                            new TelemetryAttribute("IsBetaFeature", featureGate.IsEAPFeature.ToString()),
                            new TelemetryAttribute("DefaultEnabled", featureGate.DefaultEnabled.ToString()),
                            new TelemetryAttribute("IsEnabled", featureGate.IsEnabledRealTime.ToString()),
                        };
                        TelemetryDataPoint.Submit("FeatureGate", properties);
                    }

                    // Stays inside the lock so the next send cannot initialize before this one
                    // releases the client.
                    telemetryClient.Uninitialize();
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Exact, case-sensitive match on the configured product name; anything else gives
        /// UndefinedProduct, which cancels the send.
        /// </summary>
        private TelemetryProduct.Product GetTelemetryProduct(GateManagerConfig gateManagerConfig)
         => gateManagerConfig.Product switch
         {
                "ZoomText" => TelemetryProduct.Product.ZoomTextProduct,
                "JAWS" => TelemetryProduct.Product.JAWSProduct,
                "Fusion" => TelemetryProduct.Product.FusionProduct,
                _ => TelemetryProduct.Product.UndefinedProduct
         };

        /// <summary>
        /// Unknown reasons give an empty string, which also cancels the send.
        /// </summary>
        private string GetTelemetryReasonString(GateManagerTelemetryReasons reason)
         => reason switch
         {
             GateManagerTelemetryReasons.Initialization => "Startup",
             GateManagerTelemetryReasons.EAPFeaturesStateChanged => "EAPDialog",
             _ => string.Empty
         };

        /// <summary>
        /// Telemetry singleton
        /// </summary>
        private static readonly GateManagerTelemetry _instance = new GateManagerTelemetry();
        private static readonly object _lock = new object();
    }
}
