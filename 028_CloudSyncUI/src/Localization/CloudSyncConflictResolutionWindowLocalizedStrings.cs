/*
 * Holds the four description texts for the conflict resolution window's choices, each looked up
 * through Localizer with a key and an English string. The properties start empty and get text only
 * when Initialize runs, so it must be called before they are read; their setters are private, so
 * Initialize is their only writer.
 */
using LocalizerDotNetAPI;

namespace CloudSyncUI.Localization;

public class CloudSyncConflictResolutionWindowLocalizedStrings
{
    public string ReplaceCloudDescription { get; private set; } = string.Empty;
    public string ReplaceLocalDescription { get; private set; } = string.Empty;
    public string MergeSettingsDescription { get; private set; } = string.Empty;
    public string CancelDescription { get; private set; } = string.Empty;

    public void Initialize()
    {
        // Replacing the cloud copy means keeping this device's settings, which is why this
        // property reads the UseDeviceSettings key.
        ReplaceCloudDescription = Localizer.Localize(
            "CloudSyncUI.CloudSyncConflictResolutionWindow.UseDeviceSettingsDescription",
            "The existing cloud settings will be permanently deleted and replaced with the settings on this computer.");
        ReplaceLocalDescription = Localizer.Localize(
            "CloudSyncUI.CloudSyncConflictResolutionWindow.UseCloudSettingsDescription",
            "The current settings on this computer will be deleted and replaced with the cloud settings.");
        MergeSettingsDescription = Localizer.Localize(
            "CloudSyncUI.CloudSyncConflictResolutionWindow.MergeSettingsDescription",
            "Opens a wizard where you can review both sets of settings and decide what you want to keep. The merged settings will be saved back to the cloud.");
        // Cancel maps to the NoChanges key.
        CancelDescription = Localizer.Localize(
            "CloudSyncUI.CloudSyncConflictResolutionWindow.NoChangesDescription",
            "Both cloud and device settings will remain as they are, and Cloud Sync will stay turned on.");
    }
}
