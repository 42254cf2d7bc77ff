/*
 * Writes the process's environment variables as an indented JSON object into a file in this
 * collector's folder under the report root. It then records the file's hash and path in the report
 * manifest so Zip can verify the file and include it. Any failure is logged and swallowed, leaving
 * the other collectors running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyraRex;
using CydaVan.Settings;
using Newtonsoft.Json;
using DirectoryHelper = CydaVan.Utilities.DirectoryHelper;

namespace CydaVan.ReportDetails.DataCollectors
{
  public class EnvironmentVariables : DataCollector
  {
    private readonly string FileName = "Environment Variables.json";

    public EnvironmentVariables(CollectorSettings settings) : base(settings) { }

    /// <inheritdoc />
    public override void Collect(IReport report)
    {
      try
      {
        Logging.FSLogInformation(Logger.General, "Starting Environment Variables Collection.");

        if (!CreateStorage(report.RootPath))
        {
          Logging.FSLogError(Logger.General,"Create Storage failed");
          return;
        }

        var filePath = Path.Combine(StoragePath, FileName);
        // Each DictionaryEntry has its key and value cast to string, giving a name-to-value map
        // such as {"TEMP": "C:\Tmp"}.
        var envVarsString = JsonConvert.SerializeObject(
          Environment.GetEnvironmentVariables().Cast<System.Collections.DictionaryEntry>().
          ToDictionary(entry => (string)entry.Key, entry => (string)entry.Value),
          Formatting.Indented);

        File.WriteAllText(filePath, envVarsString);

        // The hash is taken right after the write, so any later change to the file makes Zip leave
        // it out.
        report.CollectionManifest.Add(
          Name, new List<Tuple<byte[], string>> {
            new Tuple<byte[], string>(
              DirectoryHelper.GetHashFromFile(filePath), filePath)
          }
        );

        Logging.FSLogInformation(Logger.General, "Environment Variables Collection Completed.");
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, $"Collect exception\n{e}");
      }
    }
  }
}
