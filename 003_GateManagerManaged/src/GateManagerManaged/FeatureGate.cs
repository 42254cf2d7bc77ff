/*
 * Holds one declared feature gate. Its ID and style are fixed at construction, its name and
 * description stay settable, and its default behaviour is read from the style's flags.
 */
namespace GateManagerManaged
{
    /// <summary>
    /// A feature gate as a product declares it: its ID, style and localized name and description.
    /// </summary>
    public class FeatureGate
    {
        public FeatureGate(string featureId, FeatureStyles featureStyle)
        {
            FeatureId = featureId;
            FeatureStyle = featureStyle;
        }

        /// <summary>
        /// Copies all four values, so a caller can change the copy's name or description without
        /// touching the original.
        /// </summary>
        public FeatureGate(FeatureGate featureGate)
        {
            FeatureId = featureGate.FeatureId;
            FeatureStyle = featureGate.FeatureStyle;
            DisplayName = featureGate.DisplayName;
            Description = featureGate.Description;
        }

        public string FeatureId { get; }

        public FeatureStyles FeatureStyle { get; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Each of these properties tests a single flag, and one style may combine several.
        /// </summary>
        public bool IsEAPFeature => FeatureStyle.HasFlag(FeatureStyles.EAPFeature);

        public bool DefaultEnabled => FeatureStyle.HasFlag(FeatureStyles.DefaultEnabled);

        public bool DefaultHidden => FeatureStyle.HasFlag(FeatureStyles.DefaultHidden);

        public bool UseRealTimeState => FeatureStyle.HasFlag(FeatureStyles.UseRealTimeState);
    }
}
