/*
 * Gathers diagnostic log files from several per-user and Program Files folders into this
 * collector's storage area, then records what was gathered in the report's manifest. Collect first
 * ensures storage exists, then runs a fixed sequence of per-source helpers. Each helper catches
 * and logs its own exceptions, so one missing or unreadable source does not stop the others. Whole
 * folders are copied recursively with the inherited ignore list applied, while product folders
 * contribute at most a capped number of .etl files per product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyraRex;
using CydaVan.ReportDetails.Writers;
using CydaVan.Settings;
using CydaVan.Utilities;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class FSLogs : DataCollector
    {
        /// <summary>
        /// Set true once every helper has returned, and reset to false if listing the stored files
        /// or adding them to the manifest throws afterwards.
        /// </summary>
        public bool FSLogsCollected { get; set; }
        const string m_keyboardManagerDir = @"NordaVo\Keyboard Manager\1\Logging";
        const string m_loggingDir = @"NordaVo\Logging";
        const string m_ImportExportDir = @"NordaVo\Reports\ImportExportLogs";
        const string m_jawsDir = @"NordaVo\JAWS";
        const string m_zoomTextDir = @"NordaVo\ZoomText";
        const string m_voiceAssistantDir = @"NordaVo\VoiceAssistant";
        const string m_InspectDir = @"NordaVo\Inspect\Logging";
        const string m_RemoteSupportDir = @"NordaVo\Shared\RemoteSupport";
        const string m_gateManagerDir = @"NordaVo\GateManager";
        /// <summary>
        /// Only successful copies count toward this cap, and it applies separately to each product
        /// subfolder.
        /// </summary>
        const int m_maxFSLogsPerDirToCollect = 5;

        public FSLogs(CollectorSettings settings)
            : base(settings)
        {
        }

        public override void Collect(IReport report)
        {
            Logging.FSLogInformation(Logger.General, "Starting FS Logs Collection.");

            // If storage cannot be created, nothing is collected, the manifest gets no entry and
            // the completion message is not logged.
            if (!CreateStorage(report.RootPath))
            {
                return;
            }

            try
            {
                CollectAppDataLogs("Keyboard Manager", m_keyboardManagerDir);
                CollectAppDataLogs("Logging", m_loggingDir);
                CollectAppDataLogs("Import Export", m_ImportExportDir);
                CollectAppDataLogs("VoiceAssistant", m_voiceAssistantDir);
                CollectAppDataLogs("Inspect", m_InspectDir);
                CollectAppDataLogs("Remote Support", m_RemoteSupportDir);

                CollectProductLogs("JAWS", m_jawsDir);
                CollectProductLogs("ZoomText", m_zoomTextDir);

                CollectLocalAppDataLogs("GateManager", m_gateManagerDir);
                CollectPortalActivatorLogs(report);
                
                FSLogsCollected = true;
                // The manifest is built from whatever actually ended up under StoragePath, not
                // from the list of sources attempted.
                var output = DirectoryHelper.GetFilesCollected(this.StoragePath);
                report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(output));
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Unable to collect FS Logs.\nError Message: {0}", e);
                FSLogsCollected = false;
            }

            Logging.FSLogInformation(Logger.General, "FS Logs Collection Completed.");
        }
        /// <summary>
        /// Collects the support logs of the installed products.
        /// </summary>
        void CollectProductLogs(string storageName,  string sourceProduct)
        {
            try
            {
                var dirPath = Path.Combine(StoragePath, storageName);
                Directory.CreateDirectory(dirPath);
                // A missing product folder returns early, leaving behind the empty storage
                // subfolder created just above.
                string sysLogs = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ProgramFiles, sourceProduct);
                if (!Directory.Exists(sysLogs))
                {
                    return;
                }
                // For Product like ZT, Fusion etc.
                var productDirectories = Directory.GetDirectories(sysLogs);
                foreach (var path in productDirectories)
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    // Each immediate subfolder gets a matching destination folder even when it has
                    // no Support folder to copy from.
                    var currentDirPath = Path.Combine(dirPath, di.Name);
                    Directory.CreateDirectory(currentDirPath);
                    var currentDir = Path.Combine(path, "Support");
                    if (Directory.Exists(currentDir))
                    {
                        // Which files survive the cap depends on the order this helper returns
                        // them in.
                        var sortedFilesOnCreationTime = DirectoryHelper.OrderFilesByCreationTime(currentDir);
                        CollectLogFiles(sortedFilesOnCreationTime, currentDirPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Exception\n{ex}");
            }
        }
        /// <summary>
        /// Copies a folder tree found relative to a special folder into a named subfolder of
        /// storage. A missing source is skipped without creating that subfolder.
        /// </summary>
        void CollectLogsInSpecialFolder(Environment.SpecialFolder specialFolder, string storageName, string sourceDirectory)
        {
            try
            {
                var storage = Path.Combine(StoragePath, storageName);
                string logsSource = DirectoryHelper.AttachSpecialFolderPath(specialFolder, sourceDirectory);
                if (!Directory.Exists(logsSource))
                {
                    return;
                }
                // Entries for which ShouldIgnore returns true are left out of the copy.
                DirectoryHelper.CopyDirectory(logsSource, storage, ShouldIgnore);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Exception\n{ex}");
            }
        }
        /// <summary>
        /// Resolves the source relative to the roaming application data folder.
        /// </summary>
        void CollectAppDataLogs(string storageName, string sourceDirectory)
        {
            CollectLogsInSpecialFolder(Environment.SpecialFolder.ApplicationData, storageName, sourceDirectory);
        }
        /// <summary>
        /// Resolves the source relative to the local application data folder.
        /// </summary>
        void CollectLocalAppDataLogs(string storageName, string sourceDirectory)
        {
            CollectLogsInSpecialFolder(Environment.SpecialFolder.LocalApplicationData, storageName, sourceDirectory);
        }
        void CollectLogFiles(System.Collections.Generic.IReadOnlyCollection<System.IO.FileInfo> orderedFiles, string storageDestination)
        {
            // The count check is not required for correctness, since an empty collection would
            // also end the loop below.
            if (orderedFiles.Count == 0)
            {
                return;
            }
            int fileCounter = 0;
            foreach (var fInfo in orderedFiles)
            {
                // Example: with eight .etl files and three .txt files, copying stops after the
                // fifth .etl file is copied. The .txt files are skipped without being counted, and
                // a failed copy is not counted either, so a later file can take its place.
                if (fileCounter == m_maxFSLogsPerDirToCollect)
                {
                    return;
                }
                // The extension comparison is case-sensitive, so files ending in ".ETL" are
                // skipped.
                if (fInfo.Extension == ".etl")
                {
                    try
                    {
                        // CopyTo without overwrite throws if the destination file already exists.
                        // That exception is caught below, and the loop moves on to the next file.
                        fInfo.CopyTo(Path.Combine(storageDestination, fInfo.Name));
                        fileCounter++;
                    }
                    catch (Exception ex)
                    {
                        Logging.FSLogError(Logger.General, $"Exception\n{ex}");
                    }
                }
            }
        }
        // Copies license activator log * LicenseActivator*.log
        void CollectPortalActivatorLogs(IReport report)
        {
            try
            {
                const string storageName = "Portal Activator";
                // Despite its name, this holds a file-name search pattern that is matched against
                // files in the report's user temp path.
                const string fileExtension = "*LicenseActivator*.log";
                var userTemp = report.UserTempPath;
                var destination = Path.Combine(StoragePath, storageName);
                Directory.CreateDirectory(destination);
                DirectoryHelper.CopyFiles(userTemp, destination, fileExtension);
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Exception\n{ex}");
            }
        }
        bool ShouldIgnore(FileSystemInfo fileSystemInfo)
        {
            // Matching is by extension, including the leading dot, against the IgnoreEntries
            // collection inherited from the base class.
            return IgnoreEntries.Contains(fileSystemInfo.Extension);
        }
    }
}
