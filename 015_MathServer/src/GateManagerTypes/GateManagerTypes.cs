using System;

namespace GateManagerTypes
{
    /// <summary>
    /// Defines the behavioral style of a feature gate.
    /// Can be combined using bitwise OR.
    /// </summary>
    [Flags]
    internal enum FeatureStyles
    {
        None = 0,
        UseRealTimeState = (1 << 0),
        EAPFeature = (1 << 1),
        DefaultEnabled = (1 << 2),
        DefaultHidden = (1 << 3) // Not exposed in UI
    }

    /// <summary>
    /// Defines the behavioral style of a feature gate via constants of flagged enums.
    /// </summary>
    internal static class PredefinedFeatureStyles
    {
        // EAP gate -> UI Controls Visible -> Disabled by default.
        public const FeatureStyles EAPFeatureStyle = FeatureStyles.EAPFeature;

        // EAP gate -> UI Controls Visible -> Disabled by default.
        // State refreshed before being sent to GateManager.
        public const FeatureStyles EAPRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature;

        // EAP gate -> UI Controls Visible -> Enabled by default.
        public const FeatureStyles EAPEnabledFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled;

        // EAP gate -> UI Controls Visible -> Enabled by default.
        // State refreshed before being sent to GateManager.
        public const FeatureStyles EAPEnabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled;

        // EAP gate -> UI Controls NOT VISIBLE -> Disabled by default.
        public const FeatureStyles EAPHiddenFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultHidden;

        // EAP gate -> UI Controls NOT VISIBLE -> Disabled by default.
        // State refreshed before being sent to GateManager.
        public const FeatureStyles EAPHiddenRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultHidden;

        // EAP gate -> UI Controls NOT VISIBLE -> Enabled by default.
        public const FeatureStyles EAPHiddenEnabledFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled | FeatureStyles.DefaultHidden;

        // EAP gate -> UI Controls NOT VISIBLE -> Enabled by default.
        // State refreshed before being sent to GateManager.
        public const FeatureStyles EAPHiddenEnabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled | FeatureStyles.DefaultHidden;

        // Production gate -> UI Controls Visible -> Enabled by default.
        public const FeatureStyles ProductionFeatureStyle = FeatureStyles.DefaultEnabled;

        // Production gate -> UI Controls Visible -> Enabled by default.
        // State refreshed before being sent to GateManager.
        public const FeatureStyles ProductionRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.DefaultEnabled;

        // Production gate -> UI Controls Visible -> Disabled by default.
        public const FeatureStyles ProductionDisabledFeatureStyle = FeatureStyles.None;

        // Production gate -> UI Controls Visible -> Disabled by default.
        // State refreshed before being sent to GateManager.
        public const FeatureStyles ProductionDisabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState;
    }

    internal interface IGateManagerCallback
    {
        void Restart();

        void OnInitializationFinished(bool success);

        void OnFeatureStateChanged(string featureId, bool isEnabled);

        void OnUIStateChanged(UIType uiType, IntPtr hWnd, bool visible);
    }

    internal enum UIType
    {
        None = 0,   // Sentinel
        EarlyAdopterProgram = 1,
        Diagnostics = 2,
        Warning = 3
    }
}
