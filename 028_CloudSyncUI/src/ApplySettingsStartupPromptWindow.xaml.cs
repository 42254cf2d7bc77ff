/*
 * Modal prompt that records whether the user chose Yes, No or simply exited, and exposes that
 * answer through a nullable flag once the window closes.
 */
using System.Windows;

namespace CloudSyncUI
{
    public partial class ApplySettingsStartupPromptWindow : CustomWindow
    {
        /// <summary>
        /// Stays null when the window is closed through exit, so callers can tell that apart from
        /// an explicit No.
        /// </summary>
        public bool? ApplyAndEnableSyncSelected { get; private set; }

        public ApplySettingsStartupPromptWindow()
        {
            InitializeComponent();
            ApplyAndEnableSyncSelected = null;
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnYesButtonClicked(object sender, RoutedEventArgs e)
        {
            ApplyAndEnableSyncSelected = true;
            DialogResult = true;
            Close();
        }

        private void OnNoButtonClicked(object sender, RoutedEventArgs e)
        {
            ApplyAndEnableSyncSelected = false;
            DialogResult = false;
            Close();
        }
    }
}
