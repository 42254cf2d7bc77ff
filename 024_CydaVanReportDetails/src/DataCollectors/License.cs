/*
 * Copies the license files matching FilePattern from the Licenses folder under
 * CommonApplicationData into storage, then lists every file in the storage folder in the report
 * manifest. When storage cannot be created it returns without logging. An exception during the
 * copy or the listing is logged, and both the manifest entry and the completion message are
 * skipped.
 */
using SyraRex;
using CydaVan.ReportDetails.Writers;
using CydaVan.Settings;
using CydaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class License : DataCollector
    {
        readonly string SourceSubPath = $@"NordaVo\Licenses";
        readonly string FilePattern = "lservrc";
        public License(CollectorSettings settings)
        : base(settings)
        {
        }
        public override void Collect(IReport report)
        {
            Logging.FSLogInformation(Logger.General, "Starting License Collection.");
            if (!CreateStorage(report.RootPath))
            {
                return;
            }
            try
            {
                var source = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), SourceSubPath);
                // FilePattern is passed to CopyFiles as its filter argument.
                DirectoryHelper.CopyFiles(source, this.StoragePath, FilePattern);

                var output = DirectoryHelper.GetFilesCollected(StoragePath);
                report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(output));
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Exception: {ex}");
                return;
            }
            Logging.FSLogInformation(Logger.General, "License Collection Completed.");
        }
    }
}
