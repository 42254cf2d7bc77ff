/*
 * Lets the user review sync settings as a checkable tree. The constructor reads the given XML into
 * the observable Settings list, and GetSettingsXml writes that list back out, so callers read the
 * result after the dialog closes. When the list is empty, the tree is hidden, a message shows in
 * its place and OK is disabled. After loading, keyboard focus goes to the first tree node, and
 * Space flips the selected node's check box.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AccessibleUIFramework.Controls;

namespace CloudSyncUI;

public partial class CloudSyncCustomizeWindow : CustomWindow
{
    public ObservableCollection<CloudSyncSettingItem> Settings { get; } = new();

    public CloudSyncCustomizeWindow(string settingsXml)
    {
        InitializeComponent();
        Loaded += OnWindowLoaded;
        // This runs after InitializeComponent because UpdateEmptyState sets the visibility of
        // named controls, which exist only once the XAML is loaded.
        LoadSettings(settingsXml);
    }

    public string GetSettingsXml()
    {
        return CloudSyncSettingsXmlSerializer.Write(Settings);
    }

    private void LoadSettings(string settingsXml)
    {
        Settings.Clear();
        foreach (CloudSyncSettingItem item in CloudSyncSettingsXmlSerializer.ReadOrCreateDefault(settingsXml))
        {
            Settings.Add(item);
        }

        UpdateEmptyState();
    }

    private void UpdateEmptyState()
    {
        bool hasSettings = Settings.Count > 0;
        SettingsTreeBorder.Visibility = hasSettings ? Visibility.Visible : Visibility.Collapsed;
        EmptyStateText.Visibility = hasSettings ? Visibility.Collapsed : Visibility.Visible;
        _okButton.IsEnabled = hasSettings;
    }

    private void OnWindowLoaded(object sender, RoutedEventArgs e)
    {
        // Defer until the tree's containers are realized so the first node can take focus.
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, FocusFirstSettingNode);
    }

    private void FocusFirstSettingNode()
    {
        if (Settings.Count == 0)
        {
            return;
        }

        // Forcing the template and a layout pass lets the generator create the first container
        // now. If it still returns null, nothing is selected or focused.
        SettingsTreeView.ApplyTemplate();
        SettingsTreeView.UpdateLayout();
        if (SettingsTreeView.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem firstNode)
        {
            firstNode.IsSelected = true;
            firstNode.Focus();
        }
    }

    private void OnOkClicked(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void OnCancelClicked(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void SettingsTreeView_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Space)
        {
            return;
        }

        if (SettingsTreeView.SelectedItem is not CloudSyncSettingItem selected)
        {
            return;
        }

        // Space toggles the checkbox of the selected node.
        selected.IsChecked = !(selected.IsChecked ?? false);
        // A null check state counts as unchecked, so it becomes true. Marking the key handled
        // keeps Space from going on to the tree's own key handling.
        e.Handled = true;
    }
}
