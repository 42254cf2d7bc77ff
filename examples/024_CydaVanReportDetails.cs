/*
 * Generates a support report in a given folder and lists the resulting zip. Report initialises a
 * Report at the full path of the argument. On non-Windows hosts it switches off the collectors
 * named in WindowsOnlyCollectors. It then generates the report, printing percentages through
 * ProgressPrinter, zips it and opens the zip to list its entries. The order of steps is
 * Initialize, the enable switches, Generate, Zip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CydaVan.ReportDetails;
using CydaVan.Settings;

namespace Examples
{
    internal static partial class Program
    {
        /// <summary>Collectors that need Windows itself (registry, WMI, event logs, gpresult, powercfg, icacls): left out elsewhere.</summary>
        private static readonly string[] WindowsOnlyCollectors =
            { "Services", "Group Policies", "Registry Keys", "Power Settings", "Event Logs", "File Permissions", "Installed Products" };

        private sealed class ProgressPrinter : IProgress<int>
        {
            public void Report(int value) => Console.WriteLine($"progress {value}%");
        }

        /// <summary>examples -- report &lt;tempFolder&gt;: generates and zips a support report there, as the support tool does, and prints the zip's entries.</summary>
        private static int Report(string[] input)
        {
            var configuration = new Configuration();
            // The stamp uses hyphens in the time part, so it contains no colons.
            var report = new Report(configuration, new DataCollectorFactory(), new Summary())
            {
                ReportDateTime = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss")
            };
            report.Initialize(Path.GetFullPath(input[0]));
            if (!OperatingSystem.IsWindows())
                foreach (var setting in configuration.CollectorSettingsList)
                    setting.IsEnabled = !WindowsOnlyCollectors.Contains(setting.Name);

            report.Generate(new ProgressPrinter());
            // The callback writes a one-line log file into RootPath, replacing any existing file
            // with that name.
            report.Zip(() => File.WriteAllText(Path.Combine(report.RootPath, report.LogFileName), $"report {report.ReportDateTime} zipped\n"));

            Console.WriteLine(report.ZipDirPath);
            // The using declaration keeps the archive open until the method returns, after the
            // listing.
            using var zip = ZipFile.OpenRead(report.ZipDirPath);
            foreach (var entry in zip.Entries)
                Console.WriteLine($"  {entry.FullName} ({entry.Length} bytes)");
            return 0;
        }
    }
}
