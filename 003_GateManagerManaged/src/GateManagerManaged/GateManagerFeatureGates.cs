using System.Collections.Generic;

namespace GateManagerManaged
{
    internal sealed class GateManagerFeatureGates : System.IDisposable
    {
        const string GM_AllowSendFeedback_ID = "GateManager.AllowSendFeedback"; // Do we want to control feedback

        private readonly GateManager _gateManager;
        private const bool _allowSendFeedback = true;
        private static readonly List<FeatureGate> _featureGates;

        static GateManagerFeatureGates()
        {            
            var styles = FeatureStyles.UseRealTimeState | FeatureStyles.DefaultEnabled;
            _featureGates = new List<FeatureGate>() {
                                new FeatureGate(GM_AllowSendFeedback_ID, styles),
                            };
        }

        public GateManagerFeatureGates(bool isOnline, bool isInteractiveUser)
        {
            var config = new GateManagerConfig();
            config.Product = "GateManager";
            config.Version = new System.Version(1, 0);
            config.IsOnline = isOnline;        // Running on a machine that is connected to the Internet?
            config.FeatureGates = _featureGates; // List of new gates added for this product

            GateManager newGM = new GateManager(isInteractiveUser); // Interactive user can display UI to modify feature gates while not interactive user should not.
            if (newGM.Initialize(config))
            {
                _gateManager = newGM;
            }
        }

        public void Dispose()
        {
            _gateManager?.Dispose(); // Dispose is optional. Only need to dispose if interactive user space has been used. DLL default cleanup cannot dispose if multiple clients need it.
        }

        // Allow or not to Early Adopter Feedback feature
        public bool AllowSendFeedback { get => _gateManager?.IsFeatureEnabledExternal(GM_AllowSendFeedback_ID) ?? _allowSendFeedback; }
    }
}
