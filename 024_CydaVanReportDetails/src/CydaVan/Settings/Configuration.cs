/*
 * Builds the default collector list. Initialize must run before CollectorSettingsList is read,
 * because the list stays null until then.
 */
using System.Collections.Generic;
using CydaVan.ReportDetails.DataCollectors;

namespace CydaVan.Settings
{
    /// <summary>
    /// The collectors of a report, each enabled, named as the DataCollectorFactory knows them.
    /// </summary>
    public class Configuration : IConfiguration
    {
        public IList<CollectorSettings> CollectorSettingsList { get; set; }

        public void Initialize()
        {
            // Each entry keeps its defaults, enabled and ignoring nothing. Its name must equal a
            // case of the DataCollectorFactory switch exactly, since that factory throws
            // ArgumentException for any other name. Calling Initialize again replaces the list and
            // drops any changes made to the old one.
            CollectorSettingsList = new List<CollectorSettings>
            {
                new CollectorSettings { Name = "FS Logs" },
                new CollectorSettings { Name = "Services" },
                new CollectorSettings { Name = "Group Policies" },
                new CollectorSettings { Name = "Camera Kernel Streaming Details" },
                new CollectorSettings { Name = "Registry Keys" },
                new CollectorSettings { Name = "User Settings" },
                new CollectorSettings { Name = "Power Settings" },
                new CollectorSettings { Name = CrashDumps.Identifier },
                new CollectorSettings { Name = "Running Processes" },
                new CollectorSettings { Name = "Process Details" },
                new CollectorSettings { Name = "Event Logs" },
                new CollectorSettings { Name = "System Information" },
                new CollectorSettings { Name = "License" },
                new CollectorSettings { Name = "File Permissions" },
                new CollectorSettings { Name = "Installed Products" },
                new CollectorSettings { Name = "Windows Logs" },
                new CollectorSettings { Name = "Environment Variables" },
                new CollectorSettings { Name = "Installation Logs" },
            };
        }
    }
}
