/*
 * Builds a conflict dialog from two device summaries and a list of differing settings files, then
 * exposes the user's choice through SelectedAction. The constructor localizes fixed texts, fills
 * empty fields and reformats dates in both summaries, fills the two summary boxes and the
 * differences grid, and sets the description for the starting Cancel choice. Four Is*Selected
 * properties map onto the single SelectedAction value. Each change updates the description and
 * raises PropertyChanged for all four. Keyboard handlers place the caret, pick a starting grid
 * cell, and route Tab out of the grid to the chosen option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using AccessibleUIFramework.Controls;

namespace CloudSyncUI;

/// <summary>
/// Shows how this device's settings differ from the cloud's copy and lets the user pick one of
/// <see cref="ConflictResolutionAction"/> values to resolve the conflict.
/// </summary>
public partial class CloudSyncConflictResolutionWindow : INotifyPropertyChanged
{
    public CloudSyncUI.Localization.CloudSyncConflictResolutionWindowLocalizedStrings LocalizedStrings { get; } = new();

    /// <summary>
    /// A format with one placeholder that FillDifferencesGrid fills with the difference count. The
    /// default text gives "Conflicting Files (3)" for three files.
    /// </summary>
    private readonly string _differencesLabelFormat;
    private readonly string _noFileDifferences;
    private readonly string _noLocalCopy;
    private readonly string _dateNotKnown;

    private ConflictResolutionAction _selectedAction = ConflictResolutionAction.Cancel;
    private string _selectedActionDescription = string.Empty;
    private string _thisDeviceName = string.Empty;

    public CloudSyncConflictResolutionWindow()
        : this(thisDevice: null, cloudSettings: null, fileDifferences: null)
    {
    }

    public CloudSyncConflictResolutionWindow(
        ConflictResolutionSummary? thisDevice,
        ConflictResolutionSummary? cloudSettings,
        IReadOnlyList<SettingsFileDifference>? fileDifferences)
    {
        LocalizedStrings.Initialize();
        _differencesLabelFormat = LocalizerDotNetAPI.Localizer.Localize("CloudSyncUI.CloudSyncConflictResolutionWindow.DifferencesHeader", "Conflicting Files ({0})");
        _noFileDifferences = LocalizerDotNetAPI.Localizer.Localize("CloudSyncUI.CloudSyncConflictResolutionWindow.NoFileDifferences", "No individual settings file differs. The overall record of the last sync does not match.");
        _noLocalCopy = LocalizerDotNetAPI.Localizer.Localize("CloudSyncUI.CloudSyncConflictResolutionWindow.NoLocalCopy", "Not on this computer");
        _dateNotKnown = LocalizerDotNetAPI.Localizer.Localize("CloudSyncUI.CloudSyncConflictResolutionWindow.DateNotKnown", "Not known");

        ConflictResolutionSummary normalizedThisDevice = NormalizeSummary(thisDevice);
        ConflictResolutionSummary normalizedCloudSettings = NormalizeSummary(cloudSettings);

        InitializeComponent();
        // Making the window its own data context lets bindings reach LocalizedStrings,
        // SelectedActionDescription and the Is*Selected properties.
        DataContext = this;

        _thisDeviceTextBox.Text = BuildSummaryText(normalizedThisDevice);
        _cloudSettingsTextBox.Text = BuildSummaryText(normalizedCloudSettings);
        _thisDeviceName = LocalizerDotNetAPI.Localizer.Localize("This Device");
        AutomationProperties.SetName(_cloudSettingsTextBox, LocalizerDotNetAPI.Localizer.Localize("Cloud Settings"));
        // The first accessible name is prefixed with the intro text, so a screen reader reads it
        // on the first visit to this box. The lost-focus handler later swaps in the plain device
        // name.
        AutomationProperties.SetName(_thisDeviceTextBox, _introTextBlock.Text + " " + _thisDeviceName);
        _thisDeviceTextBox.LostKeyboardFocus += OnDeviceFieldLostFocusDropTheMessage;

        // Uses the raw cloud date rather than the normalized summary's long form, and reformats it
        // short ("g") for the grid rows.
        FillDifferencesGrid(fileDifferences, NormalizeShortDate(cloudSettings?.LastUpdated ?? string.Empty));
        // This call is needed because the SelectedAction setter returns early when the value is
        // unchanged, and the field already starts at Cancel. Without it, the description would
        // stay empty.
        UpdateSelectedActionDescription();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ConflictResolutionAction SelectedAction
    {
        get => _selectedAction;
        private set
        {
            if (_selectedAction == value)
            {
                return;
            }

            // Only a real change reaches here. All four option properties are raised because both
            // the old and the new option change their state.
            _selectedAction = value;
            UpdateSelectedActionDescription();
            OnPropertyChanged(nameof(IsReplaceCloudSelected));
            OnPropertyChanged(nameof(IsReplaceLocalSelected));
            OnPropertyChanged(nameof(IsMergeSelected));
            OnPropertyChanged(nameof(IsCancelSelected));
        }
    }

    public string SelectedActionDescription
    {
        get => _selectedActionDescription;
        private set
        {
            // Ordinal comparison skips the notification when the text is identical.
            if (string.Equals(_selectedActionDescription, value, StringComparison.Ordinal))
            {
                return;
            }

            _selectedActionDescription = value;
            OnPropertyChanged(nameof(SelectedActionDescription));
        }
    }

    public bool IsReplaceCloudSelected
    {
        get => SelectedAction == ConflictResolutionAction.ReplaceCloudSettings;
        // Assigning false is ignored, so unchecking a bound option cannot clear the choice. Only
        // selecting another option changes SelectedAction.
        set
        {
            if (value)
            {
                SelectedAction = ConflictResolutionAction.ReplaceCloudSettings;
            }
        }
    }

    public bool IsReplaceLocalSelected
    {
        get => SelectedAction == ConflictResolutionAction.ReplaceLocalSettings;
        set
        {
            if (value)
            {
                SelectedAction = ConflictResolutionAction.ReplaceLocalSettings;
            }
        }
    }

    public bool IsMergeSelected
    {
        get => SelectedAction == ConflictResolutionAction.MergeSettings;
        set
        {
            if (value)
            {
                SelectedAction = ConflictResolutionAction.MergeSettings;
            }
        }
    }

    public bool IsCancelSelected
    {
        get => SelectedAction == ConflictResolutionAction.Cancel;
        set
        {
            if (value)
            {
                SelectedAction = ConflictResolutionAction.Cancel;
            }
        }
    }

    private void FillDifferencesGrid(IReadOnlyList<SettingsFileDifference>? fileDifferences, string cloudUpdated)
    {
        // Null and empty lists both count as zero differences. That case still adds one
        // placeholder row with the no-differences message, while the label reports 0.
        int differenceCount = fileDifferences?.Count ?? 0;
        if (differenceCount == 0)
        {
            _differencesGrid.Items.Add(MakeRow(_noFileDifferences, string.Empty, string.Empty));
        }
        else
        {
            foreach (SettingsFileDifference row in fileDifferences!)
            {
                // Every file row shows the same cloud date, the cloud summary's last update, or
                // the not-known text when that date is empty.
                _differencesGrid.Items.Add(MakeRow(row.DisplayName, DescribeLocalChange(row),
                    string.IsNullOrEmpty(cloudUpdated) ? _dateNotKnown : cloudUpdated));
            }
        }

        string differencesLabel = string.Format(CultureInfo.CurrentCulture, _differencesLabelFormat, differenceCount);
        _differencesLabel.Text = differencesLabel;
        AutomationProperties.SetName(_differencesGrid, differencesLabel);

        // Give keyboard focus a starting cell in the first row.
        if (_differencesGrid.Items.Count > 0 && _differencesGrid.Columns.Count > 0)
        {
            // The cell is set only when the grid has a row and a column. OnDifferencesGridLoaded
            // acts only when this cell is valid.
            _differencesGrid.CurrentCell = new DataGridCellInfo(_differencesGrid.Items[0], _differencesGrid.Columns[0]);
        }

        // Each accessible name pairs the column header with the cell value through NameCell.
        ConflictFileRow MakeRow(string fileName, string localChanged, string cloudUpdated) => new()
        {
            FileName = fileName,
            LocalChanged = localChanged,
            CloudUpdated = cloudUpdated,
            FileNameAccessible = NameCell(_fileNameColumn, fileName),
            LocalChangedAccessible = NameCell(_localChangedColumn, localChanged),
            CloudUpdatedAccessible = NameCell(_cloudUpdatedColumn, cloudUpdated),
        };
    }

    /// <summary>
    /// A non-string header gives an empty prefix, and an empty value adds nothing. For example, a
    /// header "Local Changed" with the value "Not known" gives "Local Changed, Not known", while an
    /// empty value gives only the header.
    /// </summary>
    private static string NameCell(DataGridColumn column, string value) => (column.Header as string ?? string.Empty)
        + (string.IsNullOrEmpty(value) ? string.Empty : ", " + value);

    /// <summary>
    /// Prefers the file's local write time. Without one, a file whose reason is missing locally or
    /// an unresolvable cloud path shows the no-local-copy text, and any other reason shows the
    /// not-known text.
    /// </summary>
    private string DescribeLocalChange(SettingsFileDifference difference)
    {
        string changed = difference.LocalChangedDisplay();
        return changed.Length > 0
            ? changed
            : difference.Reason == SettingsDifferenceReason.MissingLocally || difference.Reason == SettingsDifferenceReason.UnresolvableCloudPath
                ? _noLocalCopy
                : _dateNotKnown;
    }

    /// <summary>
    /// Replaces a null summary or null fields with empty strings and reformats LastUpdated in the
    /// long "F" pattern, so BuildSummaryText never receives null.
    /// </summary>
    private static ConflictResolutionSummary NormalizeSummary(ConflictResolutionSummary? value) => new()
    {
        DeviceId = value?.DeviceId ?? string.Empty,
        LastUpdated = NormalizeDate(value?.LastUpdated ?? string.Empty),
        ProductVersion = value?.ProductVersion ?? string.Empty,
        FileSize = value?.FileSize ?? string.Empty,
    };

    private static string BuildSummaryText(ConflictResolutionSummary summary) =>
        string.Join(
            Environment.NewLine,
            LocalizerDotNetAPI.Localizer.Localize("Device ID:") + " " + summary.DeviceId,
            LocalizerDotNetAPI.Localizer.Localize("Last Updated:") + " " + summary.LastUpdated,
            LocalizerDotNetAPI.Localizer.Localize("Product Version:") + " " + summary.ProductVersion,
            LocalizerDotNetAPI.Localizer.Localize("File Size:") + " " + summary.FileSize);

    private static string NormalizeDate(string date) => NormalizeDate(date, "F");

    private static string NormalizeShortDate(string date) => NormalizeDate(date, "g");

    /// <summary>
    /// Blank input is returned unchanged. The invariant culture is tried first and reads a string
    /// without an offset as UTC; if that fails, the current culture reads it as local time. A
    /// parsed value is shown in local time, so a UTC-stamped cloud time appears shifted into this
    /// machine's time zone.
    /// </summary>
    private static string NormalizeDate(string date, string format)
    {
        if (string.IsNullOrWhiteSpace(date))
        {
            return date;
        }

        if (!DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTimeOffset parsedDate) &&
            !DateTimeOffset.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out parsedDate))
        {
            // Keep unparseable date strings intact for display.
            return date;
        }

        return parsedDate.ToLocalTime().ToString(format, CultureInfo.CurrentCulture);
    }

    private void UpdateSelectedActionDescription()
    {
        string description = SelectedAction switch
        {
            ConflictResolutionAction.ReplaceCloudSettings => LocalizedStrings.ReplaceCloudDescription,
            ConflictResolutionAction.ReplaceLocalSettings => LocalizedStrings.ReplaceLocalDescription,
            ConflictResolutionAction.MergeSettings => LocalizedStrings.MergeSettingsDescription,
            _ => LocalizedStrings.CancelDescription,
        };
        SelectedActionDescription = description;
    }

    private void OnOkClicked(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Focusing this box first lets a screen reader read its intro-prefixed accessible name before
    /// the lost-focus handler shortens it.
    /// </summary>
    private void OnLoadedFocusTheDeviceField(object sender, RoutedEventArgs e)
    {
        _thisDeviceTextBox.Focus();
    }

    private void OnDeviceFieldLostFocusDropTheMessage(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Unsubscribing first makes this a one-time change, so the intro text is read only on the
        // first visit.
        _thisDeviceTextBox.LostKeyboardFocus -= OnDeviceFieldLostFocusDropTheMessage;
        AutomationProperties.SetName(_thisDeviceTextBox, _thisDeviceName);
    }

    private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Checking the most recent input device leaves mouse clicks to place the caret normally.
        if (sender is TextBox textBox && InputManager.Current.MostRecentInputDevice is KeyboardDevice)
        {
            // Arriving by keyboard puts the caret at the start instead of selecting the text.
            textBox.Select(0, 0);
        }
    }

    private void OnDifferencesGridLoaded(object sender, RoutedEventArgs e)
    {
        // Select the current cell so the grid shows it before it takes focus.
        if (_differencesGrid.CurrentCell.IsValid)
        {
            _differencesGrid.SelectedCells.Clear();
            _differencesGrid.SelectedCells.Add(_differencesGrid.CurrentCell);
        }
    }

    /// <summary>
    /// Tab is handled here because the grid would otherwise move focus from cell to cell. Other
    /// keys keep their default handling.
    /// </summary>
    private void OnDifferencesGridPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Tab)
        {
            return;
        }

        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
        {
            // Shift+Tab leaves the grid for the previous control.
            e.Handled = (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous)) ?? false;
        }
        else
        {
            // Tab leaves the grid and lands on the chosen option.
            RadioButton? checkedOption = _optionsPanel.Children.OfType<RadioButton>().FirstOrDefault(option => option.IsChecked ?? false);
            // If no option is checked or the focus call fails, Handled stays false and the grid
            // handles Tab itself.
            e.Handled = checkedOption?.Focus() ?? false;
        }
    }

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
