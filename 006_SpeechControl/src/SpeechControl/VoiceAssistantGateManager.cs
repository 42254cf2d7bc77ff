using System;
using System.Collections.Generic;
using GateManagerManaged;
using VoiceAssistant.Shared;

namespace SpeechControl
{
    /// <summary>
    /// The Voice Assistant's feature gates, from the shared gate manager of 003 (product "VoiceAssistant").
    /// </summary>
    internal class VoiceAssistantGateManager
    {
        internal const string FloatingNumberWorkaround_ID = "VoiceAssistant.FloatingNumberWorkaround";

        private GateManager _gateManager;

        public void Initialize()
        {
            try
            {
                NetworkHelper.GetIsConnectedToInternet(out bool isOnline);
                var config = new GateManagerConfig()
                {
                    Product = "VoiceAssistant",
                    Version = new Version(VoiceAssistantVersion.Major, 0),
                    IsOnline = isOnline,
                    FeatureGates = new List<FeatureGate>()
                    {
                        new FeatureGate(FloatingNumberWorkaround_ID, PredefinedFeatureStyles.EAPFeatureStyle),
                    },
                };
                // The COM server has no user interface of its own.
                _gateManager = GateManagerFactory.Instance.CreateInstance(config, false);
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log("VoiceAssistantGateManager.Initialize", ex);
            }
        }

        public bool IsFloatingNumberWorkaroundEnabled()
        {
            return _gateManager?.IsFeatureEnabledExternal(FloatingNumberWorkaround_ID) ?? false;
        }

        public void Destroy()
        {
            try
            {
                GateManagerFactory.Instance.ReleaseInstance(_gateManager);
            }
            catch (Exception ex)
            {
                // GateManager.Destroy also closes its WPF windows: without the WPF runtime (not Windows) it cannot run.
                ExceptionLogging.Log("VoiceAssistantGateManager.Destroy", ex);
            }
            _gateManager = null;
        }
    }
}
