/*
 * Writes the output of powercfg -query to a text file in this collector's storage folder, then
 * records that folder's files in the report manifest. Collect first creates the storage and then
 * runs cmd.exe with the query redirected into the file. Only after that does it list the folder,
 * so the manifest records whatever reached the file within the wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class PowerSettings : DataCollector
    {
        public PowerSettings(CollectorSettings settings) : base(settings)
        {
        }

        public override void Collect(IReport report)
        {
            SyraRex.Logging.FSLogInformation(Logger.General,
                "Starting Power Settings Collection.");

            // If storage can't be created, nothing runs and no manifest entry is added.
            if (!CreateStorage(report.RootPath))
                return;

            CollectPowerSettings();

            var collectedFiles = DirectoryHelper.GetFilesCollected(StoragePath);
            report.CollectionManifest.Add(Name, new List<Tuple<byte[], string>>(collectedFiles));

            SyraRex.Logging.FSLogInformation(Logger.General,
                "Power Settings Collection Completed.");
        }

        private void CollectPowerSettings()
        {
            LaunchCmdProcess(GetPowerConfigProcessInfo());
        }

        private void LaunchCmdProcess(ProcessStartInfo process)
        {
            try
            {
                using (var exeProcess = Process.Start(process))
                {
                    // Waits at most 5000 ms. On timeout the process is neither killed nor
                    // reported, and collection goes on to list the folder.
                    exeProcess.WaitForExit(5000);
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General,
                    $"Unable to collect Power Settings:\nError Message: {e}");
            }
        }

        private ProcessStartInfo GetPowerConfigProcessInfo()
        {
            string fileName = Name + ".txt";

            // cmd.exe /C carries out the > redirection, which Process.Start does not do by itself.
            return new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/C powercfg -query > \"" + Path.Combine(StoragePath, fileName) + "\"",
                UseShellExecute = false,
                CreateNoWindow = true
            };
        }
    }
}
