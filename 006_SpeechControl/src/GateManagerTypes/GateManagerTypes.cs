using System;

namespace GateManagerTypes
{
    [Flags]
    internal enum FeatureStyles
    {
        //no flags
        None = 0,

        //feature file is authority on current state
        UseRealTimeState = 0x01,

        //is EAP specific feature
        EAPFeature = 0x02,

        // A very capable user may also need to always default enable a feature and
        // always re-enable when a user updates, depending on schedule, but this style
        // should be avoided if at all possible.
        DefaultEnabled = 0x04,

        //default to hidden for this feature
        DefaultHidden = 0x08

    }

    internal static class PredefinedFeatureStyles
    {
        public const FeatureStyles EAPFeatureStyle = FeatureStyles.EAPFeature;
        public const FeatureStyles EAPRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature;
        public const FeatureStyles EAPEnabledFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled;
        public const FeatureStyles EAPEnabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled;
        public const FeatureStyles EAPHiddenFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultHidden;
        public const FeatureStyles EAPHiddenRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultHidden;
        public const FeatureStyles EAPHiddenEnabledFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled | FeatureStyles.DefaultHidden;
        public const FeatureStyles EAPHiddenEnabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled | FeatureStyles.DefaultHidden;
        public const FeatureStyles ProductionFeatureStyle = FeatureStyles.DefaultEnabled;
        public const FeatureStyles ProductionRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.DefaultEnabled;
        public const FeatureStyles ProductionDisabledFeatureStyle = FeatureStyles.None;
        public const FeatureStyles ProductionDisabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState;
    }

    internal enum UIType
    {
        None,
        EarlyAdopterProgram,
        Diagnostics,
        Warning,
    }

    /// <summary>
    /// Gate Manager callback interface. The Save and Load functions will not call this to keep
    /// things thread safe and atomic. A currently running implementation should be aware of
    /// a File change going on somewhere and must handle it outside the scope of these interface calls.
    /// </summary>
    internal interface IGateManagerCallback
    {
        /// <summary>
        /// Could be big or little, but the EAP interface will terminate the application.
        /// IOPC does not.
        /// Primarily used when a user takes some action on an EAP feature and download.
        /// </summary>
        void Restart();

        /// <summary>
        /// The GateManager can now be fully dependent on external Feature Files that can be downloaded
        /// after the application loads. OnLoad is called every time Feature Files are Loaded. 
        /// </summary>
        /// <param name="success">true if callback, and no further immediate restart is required.
        /// false if the callback indicates that further startup, or a restart, is required.</param>
        void OnInitializationFinished(bool success);

        /// <summary>
        /// Feature state changed during a manager configuration update. Provides an opportunity for an integration
        /// to configure itself for the new state of the feature. Leave the method empty if your integration does not need this callback.
        /// </summary>
        /// <param name="featureId">ID of the feature that changed state.</param>
        /// <param name="isEnabled">Flag indicating if the feature is now enabled or not.</param>
        void OnFeatureStateChanged(string featureId, bool isEnabled);
        void OnUIStateChanged(UIType uiType, IntPtr hWnd, bool visible);
    }
}

[Flags]
internal enum DiagUIFlags
{
    None = 0x00
}

[Flags]
internal enum UIFlags
{
    //no flags
    None            = 0x00,

    NoAutoRestart   = 0x01,

    //show message to send feedback/support
    //will be overridden if feature set to default hidden
    NoSendFeedback  = 0x02
}
