using Microsoft.Win32;

namespace CydaVan.ReportDetails.DataCollectors
{
    /// <summary>
    /// A registry key to read: its opened root (hive and view), the subkey path, the hive's label and the architecture.
    /// </summary>
    public class RegistryKeyInfo
    {
        public RegistryKey RegistryKeyRoot { get; set; }

        public string SubKey { get; set; }

        public string Hive { get; set; }

        public string Architecture { get; set; }
    }
}
