/*
 * Calls Native.GatherKernelStreamingDetails with a Details.json path inside this collector's
 * folder under the report root. It then records that file's hash and path in the report manifest,
 * where Zip checks them again. Any failure is logged and swallowed, so the other collectors keep
 * running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CydaVan.Settings;
using Logging = SyraRex.Logging;
using CydaVan.Utilities;

namespace CydaVan.ReportDetails.DataCollectors
{
  public class CameraKernelStreamingDetails : DataCollector
  {
    private readonly string FileName = "Details.json";

    public CameraKernelStreamingDetails(CollectorSettings settings) : base(settings) { }

    /// <inheritdoc />
    public override void Collect(IReport report)
    {
      try
      {
        Logging.FSLogInformation(Logger.General, "Starting Camera Kernel Streaming Details Collection.");

        // CreateStorage sets StoragePath. On failure nothing is written and nothing is added to
        // the manifest.
        if (!CreateStorage(report.RootPath))
        {
          Logging.FSLogError(Logger.General,"Create Storage failed");
          return;
        }

        var filePath = Path.Combine(StoragePath, FileName);

        Native.GatherKernelStreamingDetails(filePath);

        // Adding through IDictionary throws if this collector's Name is already a key; the catch
        // below logs that.
        report.CollectionManifest.Add(
          Name, new List<Tuple<byte[], string>> {
            new Tuple<byte[], string>(
              DirectoryHelper.GetHashFromFile(filePath), filePath)
          }
        );

        Logging.FSLogInformation(Logger.General, "Camera Kernel Streaming Details Completed.");
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, $"Collect exception\n{e}");
      }
    }
  }
}
