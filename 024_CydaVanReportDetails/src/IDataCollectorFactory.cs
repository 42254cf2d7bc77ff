/*
 * Builds a DataCollector from one collector's settings.
 */
namespace CydaVan.ReportDetails;

using CydaVan.ReportDetails.DataCollectors;
using CydaVan.Settings;
 
public interface IDataCollectorFactory
{
    DataCollector MakeDataCollector(CollectorSettings dataCollectorSettings);
}
