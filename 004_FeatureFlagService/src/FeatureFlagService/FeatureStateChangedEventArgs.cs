using System;
namespace FeatureFlagService
{
    // The custom eventargs class, that allow the communicator to send information to listeners
    // about a feature-change [for a gating item]
    public class FeatureStateChangedEventArgs : EventArgs
    {
        public FeatureStateChangedEventArgs(string featureId, bool? isEnabled)
        {
            FeatureId = featureId;
            IsEnabled = isEnabled;
        }

        public string FeatureId { get; private set; }
        public bool? IsEnabled { get; private set; }
    }
}
