using System.Collections.Generic;

namespace CydaVan.Settings
{
    /// <summary>
    /// Settings of one data collector: its name (also its folder in the report), the entries it skips, and whether it runs.
    /// </summary>
    public class CollectorSettings
    {
        public string Name { get; set; }

        public IList<string> IgnoreEntries { get; set; } = new List<string>();

        public bool IsEnabled { get; set; } = true;
    }
}
