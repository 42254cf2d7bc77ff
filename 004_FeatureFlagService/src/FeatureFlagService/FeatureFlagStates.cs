namespace FeatureFlagService
{
    // The feature flag states are all binary [for an item in the gating file] and there are four of them
    public enum FeatureFlagStates
    {
        NotAbleToDetermine, // = 0
        NotDefined,         // = 1
        On,                 // = 2
        Off                 // = 3
    }
}
