/*
 * Modal prompt where the user turns sync on or off, or exits; after it closes, EnableSyncSelected
 * is true, false, or null when exited without a choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace CloudSyncUI;

public partial class NoSettingsStartupPromptWindow : CustomWindow
{
    public bool? EnableSyncSelected { get; private set; }

    public NoSettingsStartupPromptWindow()
    {
        InitializeComponent();
        EnableSyncSelected = null;
    }

    private void OnExitClick(object sender, RoutedEventArgs e)
    {
        // Exit leaves DialogResult unset, so ShowDialog also returns false; only
        // EnableSyncSelected being null tells exit apart from disable.
        Close();
    }

    private void OnEnableSyncClicked(object sender, RoutedEventArgs e)
    {
        EnableSyncSelected = true;
        DialogResult = true;
        Close();
    }

    private void OnDisableSyncClicked(object sender, RoutedEventArgs e)
    {
        EnableSyncSelected = false;
        DialogResult = false;
        Close();
    }
}
