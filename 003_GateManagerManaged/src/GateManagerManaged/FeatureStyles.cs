/*
 * Bit flags describing how a feature gate behaves, with named combinations of them, and a separate
 * flag set for suppressing whole categories of features. The four style bits are independent, so
 * any mix is a valid value.
 */
using System;

namespace GateManagerManaged
{
    [Flags]
    public enum FeatureStyles : int
    {
        None = 0,
        UseRealTimeState = 1,
        EAPFeature = 2,
        DefaultEnabled = 4,
        DefaultHidden = 8,
    }

    public static class PredefinedFeatureStyles
    {
        /// <summary>
        /// Every EAP style carries bit 2 and adds real-time (1), default-enabled (4) or
        /// default-hidden (8); for example, the hidden enabled real-time style is 1|2|4|8 = 15.
        /// </summary>
        public const FeatureStyles EAPFeatureStyle = FeatureStyles.EAPFeature;
        public const FeatureStyles EAPRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature;
        public const FeatureStyles EAPEnabledFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled;
        public const FeatureStyles EAPEnabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled;
        public const FeatureStyles EAPHiddenFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultHidden;
        public const FeatureStyles EAPHiddenRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultHidden;
        public const FeatureStyles EAPHiddenEnabledFeatureStyle = FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled | FeatureStyles.DefaultHidden;
        public const FeatureStyles EAPHiddenEnabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.EAPFeature | FeatureStyles.DefaultEnabled | FeatureStyles.DefaultHidden;
        /// <summary>
        /// Production styles lack the EAP bit. The disabled style is 0, and HasFlag returns true
        /// for a zero flag on any value.
        /// </summary>
        public const FeatureStyles ProductionFeatureStyle = FeatureStyles.DefaultEnabled;
        public const FeatureStyles ProductionRealTimeFeatureStyle = FeatureStyles.UseRealTimeState | FeatureStyles.DefaultEnabled;
        public const FeatureStyles ProductionDisabledFeatureStyle = FeatureStyles.None;
        public const FeatureStyles ProductionDisabledRealTimeFeatureStyle = FeatureStyles.UseRealTimeState;
    }

    /// <summary>
    /// Each bit suppresses one category, so 3 suppresses both.
    /// </summary>
    [Flags]
    internal enum SuppressedCategories : int
    {
        None = 0,
        EAPFeatures = 1,
        ProductionFeatures = 2,
    }
}
