/*
 * Queries Win32_Service through a CIM session on the local machine and writes one row per service
 * to Services.csv. Each row holds the display name, process id, description, type, status and
 * state. The collector then records the storage folder's files in the report manifest.
 * CollectServices runs the WQL query and writes the header, and Parse turns each returned instance
 * into one quoted row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;
using Microsoft.Management.Infrastructure;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class Services : DataCollector
    {
        /// <summary>
        /// Namespace and dialect used only by the query in CollectServices.
        /// </summary>
        private readonly string WMINamespace = @"root\cimv2";
        private readonly string WMIQueryDialect = @"WQL";
        
        public Services(CollectorSettings settings) : base(settings)
        {
        }

        public override void Collect(IReport report)
        {
            SyraRex.Logging.FSLogInformation(Logger.General,
                "Starting Services Collection.");

            if (!CreateStorage(report.RootPath))
                return;

            CollectServices();

            var collectedFiles = DirectoryHelper.GetFilesCollected(StoragePath);
            report.CollectionManifest.Add(Name, new List<Tuple<byte[], string>>(collectedFiles));

            SyraRex.Logging.FSLogInformation(Logger.General,
                "Running Services Completed.");
        }

        private void CollectServices()
        {
            var filePath = Path.Combine(StoragePath, "Services.csv");
            // Passing null to CimSession.Create opens a session on the local computer.
            var services = CimSession.Create(null).QueryInstances(WMINamespace, WMIQueryDialect,"SELECT * FROM Win32_Service");
            
            try
            {
                // Append mode: running again into the same folder adds a second header and more
                // rows after the existing content.
                using (var fileWriter = new StreamWriter(filePath, true))
                {
                    fileWriter.WriteLine("\"DisplayName\",\"ProcessId\",\"Description\",\"ServiceType\",\"Status\",\"State\"");

                    foreach (var service in services)
                    {
                        var entry = Parse(service);
                        fileWriter.WriteLine(entry);
                    }
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General,
                    $"Unable to collect services.\nError Message: {e}");
            }
        }

        /// <summary>
        /// Writes the six property values in the header's order, each in quotes and followed by a
        /// comma. A null Value interpolates as empty, giving "".
        /// </summary>
        private string Parse(CimInstance service)
        {
            var builder = new StringBuilder();
            builder.Append($"\"{service.CimInstanceProperties[@"DisplayName"].Value}\"");
            builder.Append(",");
            builder.Append($"\"{service.CimInstanceProperties[@"ProcessId"].Value}\"");
            builder.Append(",");
            builder.Append($"\"{service.CimInstanceProperties[@"Description"].Value}\"");
            builder.Append(",");
            builder.Append($"\"{service.CimInstanceProperties[@"ServiceType"].Value}\"");
            builder.Append(",");
            builder.Append($"\"{service.CimInstanceProperties[@"Status"].Value}\"");
            builder.Append(",");
            builder.Append($"\"{service.CimInstanceProperties[@"State"].Value}\"");
            builder.Append(",");
            return builder.ToString();
        }
    }
}
