/*
 * Lets the user edit cloud sync options and a separately edited settings XML, then hands back only
 * what changed. The constructor deserializes the JSON options, falling back to defaults, copies
 * them into the check box and radio buttons, and wires the three buttons. OK may ask twice whether
 * to delete the cloud copy, then copies the controls back into the options, while Customize
 * replaces the held XML with the child window's result. Once the dialog closes, the caller reads
 * GetSettings and ShallDeleteCloudSettings, where a null part means nothing to apply.
 */
using System;
using System.Text.Json;
using System.Windows;
using AccessibleUIFramework.Controls;
using SyraRex;
using LocalizerDotNetAPI;

namespace CloudSyncUI
{
    public partial class CloudSyncSettingsDialog : CustomWindow
    {
        /// <summary>
        /// No converter is passed to JsonSerializer, so this is stored as its numeric value, and
        /// reordering the members changes what already saved JSON means.
        /// </summary>
        private enum SyncType
        {
            SyncAllSettings,
            SyncSpecificSettings,
        }

        private class CloudSyncSettings
        {
            public bool EnableCloudSync { get; set; } = false;
            public SyncType SyncType { get; set; } = SyncType.SyncAllSettings;
        }

        /// <summary>
        /// Holds the values passed in until OK copies the controls over it; OnOKButtonClick relies
        /// on it still holding the original state when its check runs.
        /// </summary>
        private CloudSyncSettings _cloudSyncSettings;
        private string _customSettingsXml;
        /// <summary>
        /// Set only by ReadSettingsFromUI, so the JSON is returned only after OK.
        /// </summary>
        private bool _cloudSyncSettingsUpdated = false;
        /// <summary>
        /// Set by an accepted Customize window and cleared again by Cancel.
        /// </summary>
        private bool _customSettingsUpdated = false;

        public CloudSyncSettingsDialog(string jsonCloudSyncSettings, string customSettingsXml)
        {
            InitializeComponent();

            _customSettingsXml = customSettingsXml;

            try
            {
                // A JSON literal null yields null and is replaced by defaults; malformed JSON or a
                // null string throws and is caught below, which also uses defaults, so the dialog
                // still opens.
                _cloudSyncSettings = JsonSerializer.Deserialize<CloudSyncSettings>(jsonCloudSyncSettings) ?? new CloudSyncSettings();
            }
            catch (Exception exception)
            {
                Logging.FSLogError(Logger.General, $"AboutInfoParser.Parse exception\n{exception}");
                _cloudSyncSettings = new CloudSyncSettings();
            }

            PopulateWithSettings();

            _customizeButton.Click += OnCustomizeButtonClick;
            _okButton.Click += OnOKButtonClick;
            _cancelButton.Click += OnCancelButtonClick;
        }

        /// <summary>
        /// Either part is null when it was not changed, letting the caller skip it; after Cancel
        /// both parts are null.
        /// </summary>
        public (string? cloudSyncSettings, string? settingsXML) GetSettings()
        {
            string? cloudSyncSettingsJSON = null;
            string? settingsXML = null;

            try
            {
                if (_cloudSyncSettingsUpdated)
                {
                    cloudSyncSettingsJSON = JsonSerializer.Serialize(_cloudSyncSettings);
                }
            }
            catch (Exception exception)
            {
                Logging.FSLogError(Logger.General, $"AboutInfoParser.Parse exception\n{exception}");
            }

            if (_customSettingsUpdated)
            {
                settingsXML = _customSettingsXml;
            }

            return (cloudSyncSettingsJSON, settingsXML);
        }

        private void PopulateWithSettings()
        {
            _enableCloudSyncCheckBox.IsChecked = _cloudSyncSettings.EnableCloudSync;
            // A SyncType outside both cases, such as an unknown number in the JSON, leaves both
            // radio buttons as the markup sets them.
            switch (_cloudSyncSettings.SyncType)
            {
                case SyncType.SyncAllSettings:
                    _syncAllSettingsRadioButton.IsChecked = true;
                    break;
                case SyncType.SyncSpecificSettings:
                    _syncSpecificSettingsRadioButton.IsChecked = true;
                    break;
            }
        }

        public bool ShallDeleteCloudSettings { get; private set; } = false;

        private void ReadSettingsFromUI()
        {
            // An indeterminate (null) check box counts as off.
            _cloudSyncSettings.EnableCloudSync = _enableCloudSyncCheckBox.IsChecked.GetValueOrDefault();

            // If neither radio button is checked, SyncType keeps its previous value.
            if (_syncAllSettingsRadioButton.IsChecked.GetValueOrDefault())
            {
                _cloudSyncSettings.SyncType = SyncType.SyncAllSettings;
            }
            else if (_syncSpecificSettingsRadioButton.IsChecked.GetValueOrDefault())
            {
                _cloudSyncSettings.SyncType = SyncType.SyncSpecificSettings;
            }

            // Marked as updated even when nothing differs, so OK always returns JSON.
            _cloudSyncSettingsUpdated = true;
        }

        private void OnCustomizeButtonClick(object sender, RoutedEventArgs e)
        {
            var customizeWindow = new CloudSyncCustomizeWindow(_customSettingsXml)
            {
                Owner = this,
                FlowDirection = FlowDirection
            };

            // ShowDialog returns bool?; a null or false result drops the child window's edits.
            if (customizeWindow.ShowDialog()!.GetValueOrDefault())
            {
                _customSettingsXml = customizeWindow.GetSettingsXml();
                _customSettingsUpdated = true;
            }
        }

        private void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            // Compares the stored, still original value with the check box, so the prompts appear
            // only when sync was on and is being turned off. This must run before
            // ReadSettingsFromUI, which would overwrite the stored value.
            if (_cloudSyncSettings.EnableCloudSync && _enableCloudSyncCheckBox.IsChecked == false)
            {
                // Right-to-left windows get message boxes that are right aligned and read right to
                // left.
                var messageBoxOptions = FlowDirection == FlowDirection.RightToLeft
                    ? MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading
                    : MessageBoxOptions.None;

                // Are you sure want to delete cloud setting? NO is default button
                var message = Localizer.Localize("Do you want to delete cloud settings?", "Cloud Settings Sync will be turned off.\nWould you also like to delete your saved cloud settings?\nIf you choose No, your settings will stay safely stored but won’t be used or updated.\nChoosing Yes will permanently delete them and can’t be undone.");
                if (MessageBoxResult.Yes == MessageBox.Show(this, message, Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, messageBoxOptions))
                {
                    // Are you sure want to delete from cloud? NO is default button
                    message = Localizer.Localize("Confirm removal of the settings from cloud.", "Delete cloud settings?\nThis will permanently remove your saved settings from the cloud and can’t be undone.\nSettings on this computer will not be effected.");
                    if (MessageBoxResult.Yes == MessageBox.Show(this, message, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No, messageBoxOptions))
                    {
                        // Set only when both questions get Yes; the options are still read and the
                        // dialog closes whatever the answers.
                        ShallDeleteCloudSettings = true;
                    }
                }
            }

            ReadSettingsFromUI();
            Close();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Drops any accepted customization so GetSettings returns null for the XML.
            _customSettingsUpdated = false;
            Close();
        }
    }
}
