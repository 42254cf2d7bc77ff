/*
 * Declares the report-details log component, reached through the static General instance.
 */
using System.Diagnostics.Tracing;
using SyraRex;

namespace CydaVan.ReportDetails
{
    [EventSource(Name = "CydaVan/ReportDetails")]
    internal class Logger : LogComponent
    {
        public static Logger General = new Logger();
    }
}
