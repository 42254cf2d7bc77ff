/*
 * Copies Windows setup log files from the INF folder under the Windows directory into this
 * collector's storage, then records them in the report's manifest under the collector's name.
 * Creating storage gates the whole run, and the manifest is built only after copying ends.
 */
namespace CydaVan.ReportDetails.DataCollectors;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;

public class WindowsLogs : DataCollector
{
    private const string m_windowsInfDir = "INF";
    /// <summary>
    /// Anchored at the start of the name; the unescaped dot matches any one character, so both
    /// setupapi.dev.log and setupapi_x match.
    /// </summary>
    private const string m_logsDirRegex = "^(setupapi.)";

    public WindowsLogs(CollectorSettings settings)
        : base(settings)
    {
    }

    public override void Collect(IReport report)
    {
        Logging.FSLogInformation(Logger.General, "Starting Windows Logs Collection.");
        if (!this.CreateStorage(report.RootPath))
        {
            return;
        }

        this.CollectLogs();

        var fileData = DirectoryHelper.GetFilesCollected(this.StoragePath);
        report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(fileData));
        Logging.FSLogInformation(Logger.General, "Windows Logs Collection Completed.");
    }

    private void CollectLogs()
    {
        try
        {
            string windowsLogsDir = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.Windows, m_windowsInfDir);
            // If INF isn't found, the lowercase name inf is tried before giving up.
            if (!Directory.Exists(windowsLogsDir))
            {
                windowsLogsDir = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.Windows, m_windowsInfDir.ToLower());
            }

            if (!Directory.Exists(windowsLogsDir))
            {
                return;
            }

            var sourceDir = new DirectoryInfo(windowsLogsDir);
            FileInfo[] files = sourceDir.GetFiles();
            Regex re = new Regex(m_logsDirRegex);
            foreach (var file in files)
            {
                if (re.IsMatch(file.Name))
                {
                    // File.Copy doesn't overwrite, so an existing file of the same name throws,
                    // and the catch below ends the loop, leaving later logs uncopied.
                    System.IO.File.Copy(Path.Combine(windowsLogsDir, file.Name), Path.Combine(this.StoragePath, file.Name));
                }
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(
                Logger.General,
                "Unable to collect Windows Logs.\nError Message: {0}",
                e);
        }
    }
}
