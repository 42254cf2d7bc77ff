/*
 * Takes a snapshot of the running processes and writes one CSV row per process with identity,
 * memory, time and handle figures. It then records the storage folder's files in the report
 * manifest. CollectRunningProcesses takes the snapshot, stores its size in ProcessesCount and
 * writes the header, and Parse builds each row in the header's column order. Most properties are
 * read through PropertyToString, so a property that throws becomes "(Unavailable)" instead of
 * ending the row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class RunningProcesses : DataCollector
    {
        #region Public Properties
        /// <summary>
        /// Number of processes in the last snapshot. It stays 0 until a call to GetProcesses
        /// succeeds.
        /// </summary>
        public int ProcessesCount { get; private set; }
        #endregion

        #region Constructor
        public RunningProcesses(CollectorSettings settings) : base(settings)
        {
        }
        #endregion

        #region Public Methods
        public override void Collect(IReport report)
        {
            SyraRex.Logging.FSLogInformation(Logger.General,
                "Starting Running Processes Collection.");

            if (!CreateStorage(report.RootPath))
                return;

            CollectRunningProcesses();
            var collectedFiles = DirectoryHelper.GetFilesCollected(StoragePath);
            report.CollectionManifest.Add(Name, new List<Tuple<byte[], string>>(collectedFiles));
            SyraRex.Logging.FSLogInformation(Logger.General,
                "Running Processes Collection Completed.");
        }
        #endregion

        #region Private Methods
        private void CollectRunningProcesses()
        {
            try
            {
                // GetProcesses returns a snapshot. A process that exits afterwards still gets a
                // row, with its unreadable fields marked unavailable.
                var processArray = Process.GetProcesses();
                ProcessesCount = processArray.Length;
                var filepath = Path.Combine(StoragePath, "Running Processes.csv");
                // Opened in append mode, so if the file already exists, a second header and
                // another set of rows follow the old content.
                using (System.IO.StreamWriter fileWriter = new System.IO.StreamWriter(filepath, true))
                {
                    fileWriter.WriteLine("\"Name\",\"PID\",\"Responding\",\"Session Id\",\"Private Memory Size\",\"Total Processor Time(seconds)\",\"CPU Usage(%)\",\"Working Set\",\"Version\",\"Full Path\",\"Thread Count\",\"Virtual Memory Size\",\"Paged Memory Size\",\"Paged System Memory Size\",\"Non-Paged System Memory Size\",\"Peak Working Set\",\"Peak Virtual Memory\",\"Peak Paged Memory Size\",\"User Processor Time(seconds)\",\"Privileged Processor Time(seconds)\",\"Handle Count\"");

                    foreach (Process process in processArray)
                    {
                        var entry = Parse(process);
                        // Each row is written as soon as it is built. If an exception escapes
                        // Parse, the rows already written remain and the outer catch logs the
                        // error.
                        fileWriter.WriteLine(entry);
                    }
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General,
                    $"Unable to collect running processes.\nError Message: {e}");
            }
        }

        /// <summary>
        /// Emits 21 quoted fields in the header's order, each followed by a comma, so the row ends
        /// with a comma. Numbers use ToString with the current culture; for example, a TotalSeconds
        /// of 12.5 is written as "12.5" where the decimal separator is a dot.
        /// </summary>
        private string Parse(Process process)
        {
            var builder = new StringBuilder();
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.ProcessName)));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.Id.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.Responding.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.SessionId.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.PrivateMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() =>
                process.TotalProcessorTime.TotalSeconds.ToString())));
            builder.Append(",");
            // The CPU value comes from the shared ProcessesPerformanceWatch instance, looked up by
            // process id. It is read directly rather than through PropertyToString.
            builder.Append(
                WrapStringInQuotes(ProcessesPerformanceWatch.Instance.GetProcessCpuUsage(process.Id).ToString()));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.WorkingSet64.ToString())));
            builder.Append(",");
            // MainModule throws when the process can't be opened, and those fields become
            // "(Unavailable)". A null ProductVersion is written as an empty pair of quotes,
            // because string concatenation treats null as empty.
            builder.Append(
                WrapStringInQuotes(PropertyToString(() => process.MainModule.FileVersionInfo.ProductVersion)));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.MainModule.FileName)));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.Threads.Count.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.VirtualMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.PagedMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.PagedSystemMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() =>
                process.NonpagedSystemMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.PeakWorkingSet64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() =>
                process.PeakVirtualMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() =>
                process.PeakPagedMemorySize64.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() =>
                process.UserProcessorTime.TotalSeconds.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() =>
                process.PrivilegedProcessorTime.TotalSeconds.ToString())));
            builder.Append(",");
            builder.Append(WrapStringInQuotes(PropertyToString(() => process.HandleCount.ToString())));
            builder.Append(",");
            return builder.ToString();
        }

        /// <summary>
        /// Catches every exception from the getter and substitutes "(Unavailable)", so one failing
        /// property affects only its own column.
        /// </summary>
        private string PropertyToString(System.Func<string> action)
        {
            try
            {
                return action.Invoke();
            }
            catch
            {
                return "(Unavailable)";
            }
        }

        /// <summary>
        /// A null entry yields an empty quoted value, "".
        /// </summary>
        private string WrapStringInQuotes(string entry)
        {
            return "\"" + entry + "\"";
        }
        #endregion
    }
}
