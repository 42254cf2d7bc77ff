/*
 * Maps a collector name from the settings to a new collector object, handing that collector the
 * same settings object it was given.
 */
namespace CydaVan.ReportDetails;

using System;
using CydaVan.ReportDetails.DataCollectors;
using CydaVan.Settings;

/// <summary>
/// Makes the data collector that the settings name.
/// </summary>
public class DataCollectorFactory : IDataCollectorFactory
{
    /// <summary>
    /// The string switch is an ordinal, case-sensitive match. "Services" builds a Services
    /// collector, but "services" or a name with extra spaces falls to the last arm and throws
    /// ArgumentException naming it. Each call returns a new instance, so collectors are not shared
    /// between calls.
    /// </summary>
    public DataCollector MakeDataCollector(CollectorSettings dataCollectorSettings) =>
        dataCollectorSettings.Name switch
        {
            "FS Logs" => new FSLogs(dataCollectorSettings),
            "Services" => new Services(dataCollectorSettings),
            "Group Policies" => new GroupPolicies(dataCollectorSettings),
            "Camera Kernel Streaming Details" => new CameraKernelStreamingDetails(dataCollectorSettings),
            "Registry Keys" => new RegistryKeys(dataCollectorSettings),
            "User Settings" => new UserSettings(dataCollectorSettings),
            "Power Settings" => new PowerSettings(dataCollectorSettings),
            "Crash Dumps" => new CrashDumps(dataCollectorSettings),
            "Running Processes" => new RunningProcesses(dataCollectorSettings),
            "Process Details" => new ProcessDetails(dataCollectorSettings),
            "Event Logs" => new EventLogs(dataCollectorSettings),
            "System Information" => new SystemInformation(dataCollectorSettings),
            "License" => new License(dataCollectorSettings),
            "File Permissions" => new FilePermissions(dataCollectorSettings),
            "Installed Products" => new InstalledProducts(dataCollectorSettings),
            "Windows Logs" => new WindowsLogs(dataCollectorSettings),
            "Environment Variables" => new EnvironmentVariables(dataCollectorSettings),
            "Installation Logs" => new InstallationLogs(dataCollectorSettings),
            _ => throw new ArgumentException($"Unknown data collector {dataCollectorSettings.Name}.")
        };
}
