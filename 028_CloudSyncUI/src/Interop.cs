/*
 * Shows WPF dialogs for syncing settings with the cloud. Each is called with a native parent
 * window handle and a language, and the user's choices come back through out parameters. Each
 * public method passes a window factory to RunDialogOnStaThread, which sets up localization, the
 * owner window and text direction, shows the window modally, and returns the window with its
 * ShowDialog result, or two nulls if anything throws. Calls from a thread that is not STA block
 * until the dialog closes on a dedicated STA thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Globalization;
using SyraRex;

namespace CloudSyncUI;

public class Interop
{
    /// <summary>
    /// The factory runs inside the lambda, so the window is created on the same thread that shows
    /// it, which WPF requires.
    /// </summary>
    private static (WINDOW? window, bool? result) RunDialogOnStaThread<WINDOW>(nint parent, string language, Func<WINDOW> createWindow) where WINDOW : Window
    {
        Func<(WINDOW? window, bool? result)> InitializeAndShowDialog = () =>
        {
            try
            {
                CultureInfo culture = LocalizationInitializer.GetCultureInfoFromProductLanguage(language, false);
                LocalizationInitializer.InitializeLocalization(culture);

                WINDOW window = createWindow();

                // A zero handle means the dialog has no owner and opens unparented.
                if (parent != IntPtr.Zero)
                {
                    new WindowInteropHelper(window).Owner = parent;
                }

                // If culture is null, the null-conditional chain yields a value that is not true,
                // so the layout falls back to LeftToRight.
                window.FlowDirection = culture?.TextInfo?.IsRightToLeft == true ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

                bool? result = window.ShowDialog();

                return (window, result);
            }
            catch (Exception e)
            {
                // Returning two nulls here tells every caller to report the prompt as unanswered.
                Logging.FSLogError(Logger.General, $"Interop.RunDialogOnStaThread exception\n{e}");
                return (null, null);
            }
        };

        try
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                // already STA thread (probably from UI caller) just run directly
                return InitializeAndShowDialog();
            }
            else
            {
                // creates dedicated STA thread and then waits for its results
                (WINDOW? window, bool? result) dialogResult = new();
                // The lambda writes the captured tuple. Join below waits for the thread to end, so
                // the tuple is read only after that write.
                Thread thread = new Thread(() =>
                {
                    dialogResult = InitializeAndShowDialog();
                });
                // A background thread cannot keep the process alive if the host exits while the
                // dialog is open.
                thread.IsBackground = true;
                // The apartment state must be set before Start. WPF windows cannot run on an MTA
                // thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                return (dialogResult.window, dialogResult.result);
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, $"Interop.RunDialogOnStaThread failed to start thread\n{e}");
            return (null, null);
        }
    }

    public void ShowNoSettingsStartupPromptWindow(nint parentWindow, string language, out bool enableSyncSelected, out bool promptAnswered)
    {
        (NoSettingsStartupPromptWindow? window, bool? result) = RunDialogOnStaThread(parentWindow, language, () => new NoSettingsStartupPromptWindow());

        if (result != null && window != null)
        {
            enableSyncSelected = window.EnableSyncSelected ?? false;
            // The prompt counts as answered only if the window set a choice. If the window closes
            // with the choice still null, both outputs are false.
            promptAnswered = window.EnableSyncSelected != null;
        }
        else
        {
            enableSyncSelected = false;
            promptAnswered = false;
        }
    }

    public void ShowApplySettingsStartupPromptWindow(nint parentWindow, string language, out bool applyAndEnableSelected, out bool promptAnswered)
    {
        (ApplySettingsStartupPromptWindow? window, bool? result) = RunDialogOnStaThread(parentWindow, language, () => new ApplySettingsStartupPromptWindow());

        if (result != null && window != null)
        {
            applyAndEnableSelected = window.ApplyAndEnableSyncSelected ?? false; 
            promptAnswered = window.ApplyAndEnableSyncSelected != null;
        }
        else
        {
            applyAndEnableSelected = false;
            promptAnswered = false;
        }
    }

    public void ShowCloudSyncSettingsDialog(nint parent, string language, out bool deleteCloudSettings,
        string? cloudSettingsJson, out string? updatedCloudSettingsJson, string? customSettingsXml, out string? updatedCustomSettingsXml)
    {
        (CloudSyncSettingsDialog? window, bool? result) = RunDialogOnStaThread(parent, language,
            () => new CloudSyncSettingsDialog(cloudSettingsJson, customSettingsXml));

        // Only the window is checked, not result. Settings are read back even when the dialog was
        // cancelled.
        if (window != null)
        {
            deleteCloudSettings = window.ShallDeleteCloudSettings;
            (updatedCloudSettingsJson, updatedCustomSettingsXml) = window.GetSettings();
        }
        else
        {
            deleteCloudSettings = false;
            updatedCloudSettingsJson = null;
            updatedCustomSettingsXml = null;
        }
    }

    public void ShowConflictResolutionWindow(nint parentWindow, string language,
        ConflictResolutionSummary thisDevice, ConflictResolutionSummary cloudSettings, string? fileDifferences,
        out int selectedAction, out bool promptAnswered)
    {
        // Null summaries are replaced with default instances so the window always receives
        // objects.
        ConflictResolutionSummary thisDeviceSummary = thisDevice ?? new ConflictResolutionSummary();
        ConflictResolutionSummary cloudSettingsSummary = cloudSettings ?? new ConflictResolutionSummary();
        List<SettingsFileDifference> differences = SettingsFileDifference.Parse(fileDifferences);

        (CloudSyncConflictResolutionWindow? window, bool? result) = RunDialogOnStaThread(parentWindow, language,
            () => new CloudSyncConflictResolutionWindow(thisDeviceSummary, cloudSettingsSummary, differences));

        if (window != null)
        {
            selectedAction = (int)window.SelectedAction;
            // A null result appears only when the catch path returns a null window. So with a live
            // window this is effectively always true, while the action may still be Cancel.
            promptAnswered = result != null;
        }
        else
        {
            // Cancel is 3, which is the same value the host would receive if the user chose
            // Cancel.
            selectedAction = (int)ConflictResolutionAction.Cancel;
            promptAnswered = false;
        }
    }
}

/// <summary>
/// The values are cast to int and passed out to callers, so renumbering them changes what the host
/// receives.
/// </summary>
public enum ConflictResolutionAction
{
    ReplaceCloudSettings = 0,
    ReplaceLocalSettings = 1,
    MergeSettings = 2,
    Cancel = 3
}

public enum SettingsDifferenceReason
{
    HashMismatch = 0,
    MissingLocally = 1,
    UnreadableLocally = 2,
    NotInCloudSet = 3,
    UnresolvableCloudPath = 4
}
