using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;

namespace CydaVan.ReportDetails.DataCollectors
{
  public class EventLogs : DataCollector
  {
    public EventLogs(CollectorSettings settings) : base(settings)
    { }

    /// <inheritdoc />
    public override void Collect(IReport report)
    {
      Logging.FSLogInformation(Logger.General, "Starting Event Logs Collection.");

      if (!CreateStorage(report.RootPath))
        return;

      CollectEventLogs();

      var files = DirectoryHelper.GetFilesCollected(StoragePath);
      report.CollectionManifest.Add(Name, new List<Tuple<byte[], string>>(files));

      Logging.FSLogInformation(Logger.General, "Event Logs Collection Completed.");
    }

    /// <summary>
    /// Collect the system Event logs.
    /// </summary>
    private void CollectEventLogs()
    {
      // Grab all event logs on the system
      var logs = EventLog.GetEventLogs();
      var session = new EventLogSession();
      string logName = string.Empty;

      // Pull all entries for each Event Log and save to their own file.
      foreach (var log in logs)
      {
        try {
          logName = log.Log;
        }
        catch (Exception e) {
          Logging.FSLogWarning(Logger.General, "Unable to get Event Log display name.\nError Message: {0}", e);
          continue;
        }

        // XPath query to look for Critical, Error, and Warning messages in the past 7 days.
        var xpath = string.Format("<QueryList><Query Id=\"0\" Path=\"{0}\"><Select Path=\"{0}\">*[System[(Level=1 or Level=2 or Level=3)and TimeCreated[timediff(@SystemTime) &lt;= 604800000]]]</Select></Query></QueryList>", logName);

        try
        {
          session.ExportLogAndMessages(logName, PathType.LogName, xpath, StoragePath + @"\" + logName + ".evt");
        }
        catch (Exception e)
        {
          Logging.FSLogError(Logger.General, "Unable to collect Event Log: {0}.\nError Message: {1}", logName, e);
        }
      }
    }
  }
}
