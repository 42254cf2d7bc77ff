/*
 * Declares the configuration contract: an initialization call and a read-write list of
 * per-collector settings.
 */
using System.Collections.Generic;

namespace CydaVan.Settings
{
    using CydaVan.ReportDetails.DataCollectors;

    public interface IConfiguration
    {
        void Initialize();

        IList<CollectorSettings> CollectorSettingsList { get; set; }
    }
}
