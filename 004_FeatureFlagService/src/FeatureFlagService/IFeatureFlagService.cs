using System;

namespace FeatureFlagService
{
    public interface IFeatureFlagService
    {
        /// <summary>
        /// Event that fires when the FeatureFlagService has a change to the flag values.
        /// </summary>
        event EventHandler<FeatureStateChangedEventArgs> FeatureStateChanged;

        /// <summary>
        /// Initializes and connects the client with the LaunchDarkly server.
        /// </summary>
        /// <param name="jsonContext">Context for the LD client that will be passed in as a JSON string.</param>
        /// <returns>True if successful. False otherwise.</returns>
        bool Initialize(string jsonContext);
        
        /// <summary>
        /// Cleanup.
        /// </summary>
        void Destroy();

        /// <summary>
        /// Returns true if the client is successfully initialized.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Returns the feature flag state.
        /// </summary>
        /// <param name="featureId">Feature ID of the flag to query.</param>
        /// <returns>The name of the flag state ie. On, Off, NotDefined, or NotAbleToDetermine</returns>
        FeatureFlagStates GetFeatureFlagState(string featureId);
    }
}
