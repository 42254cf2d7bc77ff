/*
 * Copies up to ten installation log folders from the temp directory into the collector's storage,
 * then adds every file in the storage folder to the report manifest. Folders are visited in the
 * order OrderDirectoriesByCreationTime returns, and only those whose names match m_logsDirRegex
 * are copied. LogsCollected is never reset, so the limit spans every Collect on one instance.
 */
using SyraRex;
using CydaVan.ReportDetails.Writers;
using CydaVan.Settings;
using CydaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class InstallationLogs : DataCollector
    {
        public int LogsCollected { get; set; }       
        /// <summary>
        /// Requires a prefix of I, ZT, J or Fusion, exactly four digits, then any number of
        /// dot-and-digits groups: ZT1234 and J0012.3.45 match, while ZT12 and I1234-a do not.
        /// </summary>
        const string m_logsDirRegex = @"^(I|ZT|J|Fusion)([0-9]{4})((?:\.[0-9]+)*)$";
        const int m_maxCountToCollect = 10;
        public InstallationLogs(CollectorSettings settings)
            :  base(settings)
        {
           
        }
        
        public override void Collect(IReport report)
        {
            Logging.FSLogInformation(Logger.General, "Starting Installation Logs Collection.");
            if (!CreateStorage(report.RootPath))
            {
                return;
            }                      
            CollectLogs();
            var output = DirectoryHelper.GetFilesCollected(StoragePath);
            report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(output));

            Logging.FSLogInformation(Logger.General, "Installation Logs Collection Completed.");
        }
         
        void CollectLogs()
        {
            try
            {
                var di = new DirectoryInfo(Path.GetTempPath());
                var sortedDirsOnCreationTime = DirectoryHelper.OrderDirectoriesByCreationTime(di.FullName);            
                var regExpr = new Regex(m_logsDirRegex);
                foreach (var element in sortedDirsOnCreationTime)
                {
                    // Checked before each folder, so at most m_maxCountToCollect copies are made;
                    // once the count reaches the limit, a later Collect copies nothing.
                    if (LogsCollected == m_maxCountToCollect)
                    {
                        break;
                    }
                    if (regExpr.IsMatch(element.Name))
                    {  
                        // Each folder keeps its own name under the storage path.
                        DirectoryHelper.CopyDirectory(element.FullName, Path.Combine(StoragePath, element.Name));
                        LogsCollected++;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop, but folders copied before it stay and are still
                // listed in the manifest.
                Logging.FSLogError(Logger.General, "Unable to collect installation logs.\nError Message: {0}", e);
            }
        }
    }
}
