/*
 * Gathers a system snapshot for a report. It runs dxdiag to write a text dump into the collector's
 * storage folder, then writes operating system, processor, memory, video card and monitor details
 * into the report summary, read from the registry and WMI. Installed updates are dumped by a wmic
 * command into the report root. Collect fixes the order: storage must exist before dxdiag writes
 * there, and the summary and updates files are hashed only after they are written. Files in
 * storage go into the manifest under the collector's name, while the two root-level files gather
 * in extraItems and go under the report's root name.
 */
namespace CydaVan.ReportDetails.DataCollectors;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;
using Microsoft.Management.Infrastructure;
using Microsoft.Win32;

public class SystemInformation : DataCollector
{
    private readonly string WMINamespace = @"root\cimv2";
    private readonly string WMIQueryDialect = "WQL";
    /// <summary>
    /// Maps the string form of the numeric Availability code of Win32_DesktopMonitor to readable
    /// text; only codes 1 to 13 are present.
    /// </summary>
    private readonly Dictionary<string, string> availabilityMap;
    /// <summary>
    /// Hash and path pairs for files written to the report root rather than StoragePath, namely
    /// Summary.txt and InstalledUpdates.txt; filled during WriteSummaryData and added to the
    /// manifest at the end of Collect. Being a field, it keeps its entries from one call to the
    /// next.
    /// </summary>
    private IList<Tuple<byte[], string>> extraItems = new List<Tuple<byte[], string>>();

    public SystemInformation(CollectorSettings settings)
        : base(settings)
    {
        this.availabilityMap = new Dictionary<string, string>()
        {
            { "1", "Other" },
            { "2", "Unknown" },
            { "3", "Running or Full Power" },
            { "4", "Warning" },
            { "5", "In Test" },
            { "6", "Not Applicable" },
            { "7", "Power Off" },
            { "8", "Off Line" },
            { "9", "Off Duty" },
            { "10", "Degraded" },
            { "11", "Not Installed" },
            { "12", "Install Error" },
            { "13", "Power Save - Unknown" },
        };
    }

    public override void Collect(IReport report)
    {
        Logging.FSLogInformation(Logger.General, "Starting System Information Collection.");
        // If storage can't be created, collection stops here and nothing is added to the manifest.
        if (!this.CreateStorage(report.RootPath))
        {
            return;
        }

        // dxdiag runs first and is waited on for up to two minutes so its text file is in
        // StoragePath before the folder is listed below.
        this.CollectDxDiagData();
        this.WriteSummaryData(report);

        // Lists and hashes whatever is now in StoragePath; the result is copied into a new list
        // before being filed under this collector's name.
        var fileData = DirectoryHelper.GetFilesCollected(this.StoragePath);
        report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>(fileData));
        // The root-level files are filed under the report's root name, not under this collector's
        // name.
        report.CollectionManifest.Add(report.RootName, this.extraItems);
        Logging.FSLogInformation(Logger.General, "System Information Collection Completed.");
    }

    private void WriteSummaryData(IReport report)
    {
        report.Summary.Write("System Information");
        report.Summary.WriteLine();

        // Returns "Error" or an empty string instead of throwing, so the Operating System line is
        // always written.
        string windowsVersion = this.ConstructWindowsVersionString();
        report.Summary.Write("Operating System - " + windowsVersion);

        this.WriteProcessorInfo(report);
        this.WriteMemoryInfo(report);

        report.Summary.WriteLine();
        this.WriteInstalledUpdatesInfo(report);

        report.Summary.Write("Video Card Information");
        report.Summary.WriteLine();
        this.WriteVideoCardInfo(report);

        report.Summary.Write("Display Information");
        report.Summary.WriteLine();
        this.WriteDisplayInfo(report);

        // Summary.txt is hashed here, after every section above has written to it.
        string filePath = Path.Combine(report.RootPath, "Summary.txt");
        byte[] hash = DirectoryHelper.GetHashFromFile(filePath);
        this.extraItems.Add(new Tuple<byte[], string>(hash, filePath));
    }

    private void WriteMemoryInfo(IReport report)
    {
        try
        {
            // CimSession.Create(null) opens a session to the local computer. Win32_OperatingSystem
            // gives TotalVisibleMemorySize in kilobytes, hence the "Kilobytes" unit below:
            // 16777216 KB becomes 16384 MB.
            foreach (CimInstance cimInstance in CimSession.Create(null).QueryInstances(this.WMINamespace, this.WMIQueryDialect, "SELECT * FROM Win32_OperatingSystem"))
            {
                double memorySize = Convert.ToDouble(cimInstance.CimInstanceProperties["TotalVisibleMemorySize"].Value);
                report.Summary.Write($"Memory Size - {memorySize}");
                report.Summary.Write($"Parsed Memory Size - {this.ParseToMegabytes(memorySize, "Kilobytes")} MB");
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Exception\n Error Message: {0}", e);
        }
    }

    private void WriteProcessorInfo(IReport report)
    {
        try
        {
            // One line is written per Win32_Processor instance, so a machine with two processor
            // sockets yields two Processor lines.
            foreach (CimInstance cimInstance in CimSession.Create(null).QueryInstances(this.WMINamespace, this.WMIQueryDialect, "SELECT * FROM Win32_Processor"))
            {
                report.Summary.Write($"Processor - {cimInstance.CimInstanceProperties["Name"].Value}");
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Exception\n Error Message: {0}", e);
        }
    }

    private void WriteDisplayInfo(IReport report)
    {
        try
        {
            foreach (CimInstance cimInstance in CimSession.Create(null).QueryInstances(this.WMINamespace, this.WMIQueryDialect, "SELECT * FROM Win32_DesktopMonitor"))
            {
                report.Summary.Write($"Name - {cimInstance.CimInstanceProperties["Name"].Value}");
                report.Summary.Write($"PNPDeviceID - {cimInstance.CimInstanceProperties["PNPDeviceID"].Value}");
                report.Summary.Write($"DeviceID - {cimInstance.CimInstanceProperties["DeviceID"].Value}");
                report.Summary.Write($"IsLocked - {cimInstance.CimInstanceProperties["IsLocked"].Value}");
                report.Summary.Write($"DisplayType - {cimInstance.CimInstanceProperties["DisplayType"].Value}");
                // The Availability value is turned into its string form to look up
                // availabilityMap, so a code of 3 reads "Running or Full Power". A null value or a
                // code outside 1 to 13 throws, and the catch below then ends output for this
                // monitor and any later ones.
                report.Summary.Write("Availability - " + this.availabilityMap[cimInstance.CimInstanceProperties["Availability"].Value.ToString()]);
                report.Summary.Write($"Caption - {cimInstance.CimInstanceProperties["Caption"].Value}");
                report.Summary.Write($"Description - {cimInstance.CimInstanceProperties["Description"].Value}");
                report.Summary.Write($"InstallDate - {cimInstance.CimInstanceProperties["InstallDate"].Value}");
                report.Summary.Write($"MonitorManufacturer - {cimInstance.CimInstanceProperties["MonitorManufacturer"].Value}");
                report.Summary.Write($"MonitorType - {cimInstance.CimInstanceProperties["MonitorType"].Value}");
                report.Summary.Write($"PixelsPerXLogicalInch - {cimInstance.CimInstanceProperties["PixelsPerXLogicalInch"].Value}");
                report.Summary.Write($"PixelsPerYLogicalInch  - {cimInstance.CimInstanceProperties["PixelsPerYLogicalInch"].Value}");
                report.Summary.Write($"PowerManagementSupported  - {cimInstance.CimInstanceProperties["PowerManagementSupported"].Value}");
                report.Summary.Write($"ScreenHeight  - {cimInstance.CimInstanceProperties["ScreenHeight"].Value}");
                report.Summary.Write($"ScreenWidth  - {cimInstance.CimInstanceProperties["ScreenWidth"].Value}");
                report.Summary.WriteLine();
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Exception\n Error Message: {0}", e);
        }
    }

    private void WriteVideoCardInfo(IReport report)
    {
        try
        {
            foreach (CimInstance cimInstance in CimSession.Create(null).QueryInstances(this.WMINamespace, this.WMIQueryDialect, "SELECT * FROM Win32_VideoController"))
            {
                // Controllers whose CurrentBitsPerPixel has no value are read but not written to
                // the summary.
                CimProperty currentBitsPerPixel = cimInstance.CimInstanceProperties["CurrentBitsPerPixel"];
                // AdapterRam is in bytes, and a null value converts to 0. It is read before the
                // filter below, so an exception here also ends the loop for later controllers.
                double adapterRam = Convert.ToDouble(cimInstance.CimInstanceProperties["AdapterRam"].Value);
                if (currentBitsPerPixel.Value != null)
                {
                    report.Summary.Write($"Name - {cimInstance.CimInstanceProperties["Name"].Value}");
                    report.Summary.Write($"DeviceID - {cimInstance.CimInstanceProperties["DeviceID"].Value}");
                    report.Summary.Write($"AdapterRAM - {adapterRam}");
                    // For example, 4294967296 bytes divided by 1048576 gives 4096 MB.
                    report.Summary.Write($"Parsed AdapterRAM - {this.ParseToMegabytes(adapterRam, "Bytes")} MB");
                    report.Summary.Write($"AdapterDACType - {cimInstance.CimInstanceProperties["AdapterDACType"].Value}");
                    report.Summary.Write($"Monochrome - {cimInstance.CimInstanceProperties["Monochrome"].Value}");
                    report.Summary.Write($"DriverVersion - {cimInstance.CimInstanceProperties["DriverVersion"].Value}");
                    report.Summary.Write($"DriverDate - {cimInstance.CimInstanceProperties["DriverDate"].Value}");
                    report.Summary.Write($"VideoProcessor - {cimInstance.CimInstanceProperties["VideoProcessor"].Value}");
                    report.Summary.Write($"VideoArchitecture  - {cimInstance.CimInstanceProperties["VideoArchitecture"].Value}");
                    report.Summary.Write($"VideoMemoryType  - {cimInstance.CimInstanceProperties["VideoMemoryType"].Value}");
                    report.Summary.Write($"ConfigManagerErrorCode  - {cimInstance.CimInstanceProperties["ConfigManagerErrorCode"].Value}");
                    report.Summary.Write($"LastErrorCode  - {cimInstance.CimInstanceProperties["LastErrorCode"].Value}");
                    report.Summary.Write($"ErrorCleared  - {cimInstance.CimInstanceProperties["ErrorCleared"].Value}");
                    report.Summary.Write($"ErrorDescription  - {cimInstance.CimInstanceProperties["ErrorDescription"].Value}");
                    report.Summary.Write($"Status  - {cimInstance.CimInstanceProperties["Status"].Value}");
                    report.Summary.Write($"StatusInfo  - {cimInstance.CimInstanceProperties["StatusInfo"].Value}");
                    report.Summary.Write($"VideoModeDescription  - {cimInstance.CimInstanceProperties["VideoModeDescription"].Value}");
                    report.Summary.WriteLine();
                }
            }
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Exception\n Error Message: {0}", e);
        }
    }

    /// <summary>
    /// Divides by 1048576 for "Bytes" or 1024 for "Kilobytes"; the match is exact and
    /// case-sensitive, and any other unit string leaves the divisor at 1 and returns the value
    /// unchanged.
    /// </summary>
    private double ParseToMegabytes(double value, string unit)
    {
        int divisor = 1;
        if (unit.Equals("Bytes"))
        {
            divisor = 1048576;
        }

        if (unit.Equals("Kilobytes"))
        {
            divisor = 1024;
        }

        return value / divisor;
    }

    private void WriteInstalledUpdatesInfo(IReport report)
    {
        // cmd.exe is started because the > redirection into InstalledUpdates.txt is a shell
        // feature; the target path is quoted so spaces in the report root don't split it.
        ProcessStartInfo psi = new ProcessStartInfo
        {
            FileName = "cmd.exe",
            Arguments = @"/C wmic qfe list full /format:table > """ + Path.Combine(report.RootPath, "InstalledUpdates.txt") + "\"",
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        try
        {
            using Process? process = Process.Start(psi);
            // Waits at most five seconds. After that the method carries on whether or not wmic has
            // finished, and disposing the Process object does not stop it.
            process?.WaitForExit(5000);
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Unable to collect Installed Updates:\nError Message: {0}", e);
        }

        // The file is hashed and recorded whether or not the command above started or finished.
        string filePath = Path.Combine(report.RootPath, "InstalledUpdates.txt");
        byte[] hash = DirectoryHelper.GetHashFromFile(filePath);
        this.extraItems.Add(new Tuple<byte[], string>(hash, filePath));
    }

    /// <summary>
    /// Builds text of the form "&lt;ProductName&gt; &lt;x64|x86&gt; Version &lt;ReleaseId&gt;
    /// Build(&lt;major&gt;.&lt;minor&gt;.&lt;build&gt;.&lt;UBR&gt;) &lt;lang&gt;", where lang is
    /// the current culture's three-letter Windows language name, such as ENU. If ReleaseId or
    /// ProductName is missing, only the language name is returned. If the key can't be opened, an
    /// empty string is returned. Any exception is logged and "Error" is returned.
    /// </summary>
    private string ConstructWindowsVersionString()
    {
        try
        {
            StringBuilder windowsVersionInfo = new StringBuilder();
            // Reflects the bitness of the operating system, not of this process.
            string architecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            using RegistryKey? key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            if (key is null)
            {
                return windowsVersionInfo.ToString();
            }

            if (key.GetValue("ReleaseId") is not null && key.GetValue("ProductName") is not null)
            {
                windowsVersionInfo.Append(key.GetValue("ProductName"));
                windowsVersionInfo.Append(" ");
                windowsVersionInfo.Append(architecture);
                windowsVersionInfo.Append(" ");
                windowsVersionInfo.Append("Version ");
                windowsVersionInfo.Append(key.GetValue("ReleaseId"));
                windowsVersionInfo.Append(" ");
                windowsVersionInfo.Append("Build(");
                windowsVersionInfo.Append(key.GetValue("CurrentMajorVersionNumber"));
                windowsVersionInfo.Append(".");
                windowsVersionInfo.Append(key.GetValue("CurrentMinorVersionNumber"));
                windowsVersionInfo.Append(".");
                windowsVersionInfo.Append(key.GetValue("CurrentBuildNumber"));
                windowsVersionInfo.Append(".");
                windowsVersionInfo.Append(key.GetValue("UBR"));
                windowsVersionInfo.Append(") ");
            }

            // The key isn't needed past this point; the using declaration also disposes it when
            // the method returns.
            key.Close();
            string? windowsLanguage = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName;
            windowsVersionInfo.Append(windowsLanguage);
            return windowsVersionInfo.ToString();
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Exception\n Error Message: {0}", e);
        }

        return "Error";
    }

    private void LaunchDxDiagCollection(ProcessStartInfo psi)
    {
        try
        {
            using Process? process = Process.Start(psi);
            // After two minutes, Collect goes on to the summary whether or not dxdiag has
            // finished.
            const int timeoutMilliseconds = 120000;
            process?.WaitForExit(timeoutMilliseconds);
        }
        catch (Exception e)
        {
            // Failures to start or wait are only logged, so Collect goes on to write the summary.
            Logging.FSLogError(Logger.General, "Unable to collect System Information:\nError Message: {0}", e);
        }
    }

    private void CollectDxDiagData() => this.LaunchDxDiagCollection(this.GetDxDiagProcessInfo());

    private ProcessStartInfo GetDxDiagProcessInfo()
    {
        string dxDiagFileName = this.Name + ".txt";
        // On a 64-bit OS, the dxdiag in the SystemX86 folder is chosen; otherwise the one in
        // System is used. /t saves the diagnostics as text to the quoted path in StoragePath,
        // /whql:off turns off the WHQL signature check, and /dontskip keeps diagnostics from being
        // bypassed.
        ProcessStartInfo psi = new ProcessStartInfo
        {
            FileName = Environment.Is64BitOperatingSystem
                ? this.GetDxDiagExecutable(Environment.SpecialFolder.SystemX86)
                : this.GetDxDiagExecutable(Environment.SpecialFolder.System),
            Arguments =
                    "/dontskip" + " " +
                    "/whql:off" + " " +
                    "/t" + " " + "\"" + Path.Combine(this.StoragePath, dxDiagFileName) + "\"",
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        return psi;
    }

    /// <summary>
    /// Only joins the special folder path with dxdiag.exe, without checking that the file exists;
    /// if it is missing, Process.Start throws, and LaunchDxDiagCollection logs it.
    /// </summary>
    private string GetDxDiagExecutable(Environment.SpecialFolder folderType) => Path.Combine(Environment.GetFolderPath(folderType), "dxdiag.exe");
}
