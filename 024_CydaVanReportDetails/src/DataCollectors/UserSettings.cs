/*
 * Copies JAWS and ZoomText settings, both per-user and machine-wide, plus FSOcr strategy files,
 * into this collector's storage folder, then records what was stored in the report's manifest.
 * Collect creates the storage under the report's root path and runs the three copy steps in a
 * fixed order. It lists the stored files only after all of them, so every step must finish writing
 * before the manifest is built. The JAWS and ZoomText steps catch their own failures and clear a
 * matching completion flag; the strategy step logs failures per architecture without touching any
 * flag.
 */
namespace CydaVan.ReportDetails.DataCollectors;

using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

public class UserSettings : DataCollector
{
    /// <summary>
    /// Starts true and turns false only when the JAWS copy throws; a missing source folder leaves
    /// it true.
    /// </summary>
    public bool JawsExecutionPathCompleted { get; private set; } = true;

    public bool ZoomTextExecutionPathCompleted { get; private set; } = true;

    /// <summary>
    /// Relative to the roaming application data folder; CollectJaws replaces it with the absolute
    /// path, which its error message then reports.
    /// </summary>
    private string m_jawsUserSettingsDir = @"NordaVo\JAWS";

    private string m_zoomTextUserSettingsDir = @"NordaVo\ZoomText";

    /// <summary>
    /// Relative to both program files folders, one per architecture.
    /// </summary>
    private string m_fsOcrStrategies = @"NordaVo\Shared\FSOcr\Strategies";

    public UserSettings(CollectorSettings settings)
        : base(settings)
    {
    }

    public override void Collect(IReport report)
    {
        Logging.FSLogInformation(Logger.General, "Starting User Settings Collection.");
        // If storage can't be created, nothing is copied and no manifest entry is added.
        if (!this.CreateStorage(report.RootPath))
        {
            return;
        }

        this.CollectJaws();
        this.CollectZoomText();
        this.CollectFSOcrStrategies();

        // Runs after all copy steps so the manifest entry, keyed by Name, covers every file they
        // stored.
        var fileData = DirectoryHelper.GetFilesCollected(this.StoragePath);
        report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(fileData));
        Logging.FSLogInformation(Logger.General, "User Settings Collection Completed.");
    }

    private void CollectJaws()
    {
        try
        {
            Predicate<FileSystemInfo> shouldIgnore = new Predicate<FileSystemInfo>((item) => this.ShouldIgnore(item));
            this.m_jawsUserSettingsDir = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ApplicationData, this.m_jawsUserSettingsDir);
            // An absent JAWS folder is not an error: the method returns with the flag still true.
            if (!Directory.Exists(this.m_jawsUserSettingsDir))
            {
                return;
            }

            string jawsTargetDir = Path.Combine(this.StoragePath, "JAWS");
            // Copies the whole tree into StoragePath\JAWS, skipping entries that ShouldIgnore
            // matches.
            DirectoryHelper.CopyDirectory(this.m_jawsUserSettingsDir, jawsTargetDir, shouldIgnore);
        }
        catch (Exception e)
        {
            Logging.FSLogError(
                Logger.General,
                "Unable to collect Jaws User Settings from {0} to {1}.\nError Message: {2}",
                this.m_jawsUserSettingsDir,
                this.StoragePath,
                e);
            this.JawsExecutionPathCompleted = false;
        }
    }

    private void CollectZoomText()
    {
        try
        {
            Predicate<FileSystemInfo> shouldIgnore = new Predicate<FileSystemInfo>((item) => this.ShouldIgnore(item));
            string zoomTextSourceDir = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ApplicationData, this.m_zoomTextUserSettingsDir);
            if (!Directory.Exists(zoomTextSourceDir))
            {
                return;
            }

            var sourceDir = new DirectoryInfo(zoomTextSourceDir);
            // Each subfolder of the user ZoomText folder is treated as one version and handled in
            // turn; an exception in any of them stops the remaining versions and clears the flag.
            var versions = sourceDir.GetDirectories();
            foreach (DirectoryInfo versionDirectory in versions)
            {
                string zoomTextTargetDir = Path.Combine(this.StoragePath, "ZoomText", versionDirectory.Name);
                string sourcePathUser = Path.Combine(zoomTextSourceDir, versionDirectory.Name);

                DirectoryHelper.CopyDirectory(sourcePathUser, zoomTextTargetDir, shouldIgnore);

                // The machine-wide source uses the same relative path under the common application
                // data folder, so the user's ZoomText\V1 pairs with ZoomText\V1 there.
                var sourcePathMachine = DirectoryHelper.AttachSpecialFolderPath(
                    Environment.SpecialFolder.CommonApplicationData,
                    Path.Combine(this.m_zoomTextUserSettingsDir, versionDirectory.Name));

                if (Directory.Exists(sourcePathMachine))
                {
                    // Top-level machine files go to ...\ZoomText\<version>\Config, beside the user
                    // copy.
                    zoomTextTargetDir = Path.Combine(zoomTextTargetDir, "Config");

                    DirectoryHelper.CopyFiles(sourcePathMachine, zoomTextTargetDir, "*", shouldIgnore);
                    sourcePathMachine = Path.Combine(sourcePathMachine, "AppSupport");
                    if (Directory.Exists(sourcePathMachine))
                    {
                        // The target is rebuilt from StoragePath, so AppSupport lands at
                        // ...\ZoomText\<version>\AppSupport, not inside Config.
                        zoomTextTargetDir = Path.Combine(this.StoragePath, "ZoomText", versionDirectory.Name, "AppSupport");
                        DirectoryHelper.CopyDirectory(sourcePathMachine, zoomTextTargetDir, shouldIgnore);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(
                Logger.General,
                "Unable to collect ZoomText User Settings from {0}.\nError Message: {1}",
                this.m_zoomTextUserSettingsDir,
                e);
            this.ZoomTextExecutionPathCompleted = false;
        }
    }

    private void CollectFSOcrStrategies()
    {
        // The FSOcrStrategies folder is created even when neither source exists, and this call
        // sits outside any try, so a failure here propagates out of Collect.
        var target = Directory.CreateDirectory(Path.Combine(this.StoragePath, "FSOcrStrategies"));
        // The 64-bit program files source is copied into an X64 subfolder and the x86 one into
        // X86.
        this.CollectStrategies(DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ProgramFiles, this.m_fsOcrStrategies), target.FullName, "X64");
        this.CollectStrategies(DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ProgramFilesX86, this.m_fsOcrStrategies), target.FullName, "X86");
    }

    private void CollectStrategies(string sourcePath, string storage, string architecture)
    {
        // A missing source folder is skipped silently, so no architecture subfolder is made for
        // it.
        if (!Directory.Exists(sourcePath))
        {
            return;
        }

        try
        {
            var target = Directory.CreateDirectory(Path.Combine(storage, architecture));
            // Only *.strat files are copied, and no ignore predicate is passed.
            DirectoryHelper.CopyFiles(sourcePath, target.FullName, "*.strat", null);
        }
        catch (Exception e)
        {
            Logging.FSLogError(
                Logger.General,
                "Unable to collect FSOcr Strategies from {0}.\nError Message: {1}",
                sourcePath,
                e);
        }
    }

    /// <summary>
    /// Checks IgnoreEntries for either the full name or the extension with its dot: for
    /// settings.bak it looks up both "settings.bak" and ".bak".
    /// </summary>
    private bool ShouldIgnore(FileSystemInfo fileSystemInfo)
        => this.IgnoreEntries.Contains(fileSystemInfo.Name) ||
            this.IgnoreEntries.Contains(fileSystemInfo.Extension);
}
