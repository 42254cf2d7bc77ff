using System;
using System.Collections.Generic;
using System.IO;
using CydaVan.Settings;
using SyraRex;

namespace CydaVan.ReportDetails.DataCollectors
{
  public abstract class DataCollector
  {
    public string Name { get; set; }
    public string StoragePath { get; set; }
    public IList<string> IgnoreEntries { get; set; }

    /// <summary>
    /// Copy information from setting arguments.
    /// </summary>
    protected DataCollector(CollectorSettings settings)
    {
      Name = settings.Name;
      IgnoreEntries = settings.IgnoreEntries;
    }

    /// <summary>
    /// Collect information.
    /// </summary>
    /// <param name="report"> report itself to access summary, zipDirPath and zipSize if needed. </param>
    public abstract void Collect(IReport report);

    /// <summary>
    /// Create the storage directory for the data collector.
    /// </summary>
    protected bool CreateStorage(string storagePath)
    {
      try
      {
        StoragePath = Path.Combine(storagePath, Name);
        Directory.CreateDirectory(StoragePath);
        return true;
      }
      catch (Exception e)
      {
        Logging.FSLogError(
          Logger.General,
          "Unable to create storage for {0}.\n {1}", Name, e);
        return false;
      }
    }

  }
}
