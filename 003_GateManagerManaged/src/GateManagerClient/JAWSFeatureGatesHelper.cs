using System.Diagnostics;
using System.Globalization;
using GateManagerManaged;

namespace GateManagerClient
{
    /// <summary>
    /// Asks the JAWS Gate Manager whether a JAWS feature is on (used by Picture Smart, 021): gets the shared JAWS
    /// Gate Manager from GateManagerFactory with the JAWS feature gates, and releases it on Dispose.
    /// </summary>
    public sealed class JAWSFeatureGatesHelper : IDisposable
    {
        private GateManager _gateManager;

        public JAWSFeatureGatesHelper()
        {
            var config = new GateManagerConfig()
            {
                Product = "JAWS",
                Version = GetHostVersion(),
                IsOnline = true,
                Locale = CultureInfo.CurrentUICulture,
                FeatureGates = new List<FeatureGate>()
                {
                    new FeatureGate(FeatureGateIDs.J_PictureSmartAI_ID, PredefinedFeatureStyles.EAPEnabledFeatureStyle),
                    new FeatureGate(FeatureGateIDs.J_PictureSmartChat_ID, PredefinedFeatureStyles.EAPEnabledFeatureStyle),
                    new FeatureGate(FeatureGateIDs.J_PictureSmartGeminiChat_ID, PredefinedFeatureStyles.EAPEnabledFeatureStyle),
                },
            };
            _gateManager = GateManagerFactory.Instance.CreateInstance(config, Environment.UserInteractive);
        }

        public bool IsFeatureEnabled(string featureId) => _gateManager?.IsFeatureEnabledExternal(featureId) ?? false;

        public void Dispose()
        {
            GateManagerFactory.Instance.ReleaseInstance(_gateManager);
            _gateManager = null;
        }

        /// <summary>The version of the JAWS program that hosts this library (1.0 when it has none).</summary>
        private static Version GetHostVersion()
        {
            try
            {
                var versionInfo = Process.GetCurrentProcess().MainModule?.FileVersionInfo;
                if (versionInfo != null && versionInfo.FileMajorPart > 0)
                {
                    return new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart);
                }
            }
            catch (Exception)
            {
            }
            return new Version(1, 0);
        }
    }
}
