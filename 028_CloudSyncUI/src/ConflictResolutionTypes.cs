using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace CloudSyncUI;

/// <summary>
/// The strings shown for one device in <see cref="CloudSyncConflictResolutionWindow"/>.
/// </summary>
public sealed class ConflictResolutionSummary
{
    public string DeviceId { get; set; } = string.Empty;

    public string LastUpdated { get; set; } = string.Empty;

    public string ProductVersion { get; set; } = string.Empty;

    public string FileSize { get; set; } = string.Empty;
}

/// <summary>
/// The two summaries passed to the conflict resolution dialog.
/// </summary>
public sealed class ConflictResolutionDialogInput
{
    public ConflictResolutionSummary? ThisDevice { get; set; }

    public ConflictResolutionSummary? CloudSettings { get; set; }
}

/// <summary>
/// What the conflict resolution dialog returns.
/// </summary>
public sealed class ConflictResolutionDialogResult
{
    public bool PromptAnswered { get; set; }

    public ConflictResolutionAction SelectedAction { get; set; } = ConflictResolutionAction.Cancel;
}

/// <summary>
/// One row of the differences grid in <see cref="CloudSyncConflictResolutionWindow"/>. The accessible
/// names repeat the visible cells with their column headings, so a screen reader says what each value means.
/// </summary>
public sealed class ConflictFileRow
{
    public string FileName { get; set; } = string.Empty;

    public string LocalChanged { get; set; } = string.Empty;

    public string CloudUpdated { get; set; } = string.Empty;

    public string FileNameAccessible { get; set; } = string.Empty;

    public string LocalChangedAccessible { get; set; } = string.Empty;

    public string CloudUpdatedAccessible { get; set; } = string.Empty;

    public override string ToString() => FileName;
}

/// <summary>
/// One settings file that differs between this device and the cloud, read from a JSON payload.
/// </summary>
public sealed class SettingsFileDifference
{
    private const string SettingsFolderName = "Settings";

    /// <summary>The language code of the settings file, taken from its containing folder.</summary>
    public string Language => ExtractLanguage(Path);

    /// <summary>The settings file name, for example "FileManager.xml".</summary>
    public string FileName => System.IO.Path.GetFileName(Path);

    /// <summary>"FileManager.xml (ENU)"</summary>
    public string DisplayName => Language.Length > 0 ? FileName + " (" + Language + ")" : FileName;

    /// <summary>
    /// The file's last write time on this device, or <see cref="string.Empty"/> when the file is
    /// missing or its path cannot be checked.
    /// </summary>
    public string LocalChangedDisplay()
    {
        try
        {
            return Path.Length == 0 || !File.Exists(Path)
                ? string.Empty
                : File.GetLastWriteTime(Path).ToString("g", CultureInfo.CurrentCulture);
        }
        catch (Exception)
        {
            // Checking the path or reading its time has failed, so there is nothing to show.
            return string.Empty;
        }
    }

    public string Path { get; set; } = string.Empty;

    public SettingsDifferenceReason Reason { get; set; }

    /// <summary>
    /// Parses a JSON list of differences. Malformed or empty input gives an empty list rather than
    /// an exception; entries without a path or with an unknown reason are dropped.
    /// </summary>
    public static List<SettingsFileDifference> Parse(string? payload)
    {
        if (string.IsNullOrWhiteSpace(payload))
        {
            return [];
        }

        List<SettingsFileDifference>? differences;
        try
        {
            differences = JsonSerializer.Deserialize<List<SettingsFileDifference>>(payload);
        }
        catch (JsonException exception)
        {
            SyraRex.Logging.FSLogError(Logger.General, $"SettingsFileDifference.Parse exception\n{exception}");
            return [];
        }

        return (differences ?? [])
            .Where(difference => !string.IsNullOrEmpty(difference.Path) && Enum.IsDefined(typeof(SettingsDifferenceReason), difference.Reason))
            .ToList();
    }

    /// <summary>
    /// Reads the three-letter language code out of a path like <c>Settings/ENU/FileManager.xml</c>,
    /// where the code is the folder directly after a folder named "Settings". Gives an empty string
    /// when no such folder is found.
    /// </summary>
    private static string ExtractLanguage(string path)
    {
        string[] segments = path.Split('\\', '/');
        for (int index = 0; index + 2 < segments.Length; index++)
        {
            if (string.Equals(segments[index], SettingsFolderName, StringComparison.OrdinalIgnoreCase) &&
                IsLanguageCode(segments[index + 1]))
            {
                return segments[index + 1].ToUpperInvariant();
            }
        }

        return string.Empty;
    }

    private static bool IsLanguageCode(string segment) =>
        segment.Length == 3 && segment.All(char.IsLetter);
}
