using System;
using System.Collections.Generic;
using System.Globalization;
using GateManagerManaged;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>
        /// examples -- gates &lt;product&gt; &lt;featureId&gt;: the product (version 1.0) declares the feature as an early-adopter
        /// feature that is on by default, gets its Gate Manager and asks whether the feature is on. The flag service
        /// reads LAUNCHDARKLY_FLAG_FILE and SERVICE_DEFINITIONS_FILE; telemetry goes to MANAGED_TELEMETRY_FILE.
        /// </summary>
        private static int Gates(string[] input)
        {
            var config = new GateManagerConfig()
            {
                Product = input[0],
                Version = new Version(1, 0),
                IsOnline = true,
                Locale = CultureInfo.CurrentUICulture,
                FeatureGates = new List<FeatureGate>() { new FeatureGate(input[1], PredefinedFeatureStyles.EAPEnabledFeatureStyle) },
            };
            GateManager gateManager = GateManagerFactory.Instance.CreateInstance(config, isInteractiveUser: true);
            if (gateManager == null)
            {
                Console.Error.WriteLine("no gate manager");
                return 1;
            }
            Console.WriteLine($"{config.Product} {config.Version} {input[1]}: {(gateManager.IsFeatureEnabledExternal(input[1]) ? "on" : "off")}");
            GateManagerFactory.Instance.ReleaseInstance(gateManager);
            return 0;
        }
    }
}
