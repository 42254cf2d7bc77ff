/*
 * Builds a diagnostics report through three calls made in order. Initialize creates a folder named
 * from RootName and ReportDateTime under the caller's path, along with the summary file. Generate
 * runs every enabled collector in parallel; each collector writes into its own subfolder and
 * records file hashes in CollectionManifest. Zip packs the recorded files into an archive beside
 * that folder, dropping crash-dump entries oldest first when it exceeds 250 MiB. m_lock guards the
 * paths and progress, and the manifest is a concurrent dictionary because collector threads write
 * to it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using SyraRex;
using CydaVan.Utilities;
using CydaVan.ReportDetails.DataCollectors;

namespace CydaVan.ReportDetails
{
  public class Report : IReport
  {
    /// <summary>
    /// Amount that progress will be incremented per data collector.
    /// </summary>
    private double ProgressAmount;

    /// <summary>
    /// Path of the current zip file.
    /// </summary>
    public string ZipDirPath
    {
      get
      {
        lock (m_lock)
        {
          return _ZipDirPath;
        }
      }
      private set
      {
        lock (m_lock)
        {
          _ZipDirPath = value;
        }
      }
    }

    /// <summary>
    /// Path of the root directory, this will contain all miscellaneous files.
    /// </summary>
    public string RootPath
    {
      get
      {
        lock (m_lock)
        {
          return _RootPath;
        }
      }
      private set
      {
        lock (m_lock)
        {
          _RootPath = value;
        }
      }
    }

    /// <summary>
    /// The name of the root directory, also what the output file will be named.
    /// </summary>
    public string RootName
    {
      get
      {
        lock (m_lock)
        {
          return _RootName;
        }
      }
      set
      {
        lock (m_lock)
        {
          _RootName = value;
        }
      }
    }
    private string _RootName { get; set; } = "FS Support Tool Report";

    /// <summary>
    /// User provided path where the report will be generated.
    /// </summary>
    public string UserTempPath
    {
      get
      {
        lock (m_lock)
        {
          return _UserTempPath;
        }
      }
      private set
      {
        lock (m_lock)
        {
          _UserTempPath = value;
        }
      }
    }

    /// <summary>
    /// Date time stamp of the report.
    /// </summary>
    public string ReportDateTime
    {
      get
      {
        lock (m_lock)
        {
          return _ReportDateTime;
        }
      }
      set
      {
        lock (m_lock)
        {
          _ReportDateTime = value;
        }
      }
    }

    public string LogFileName
    {
      get
      {
        lock (m_lock)
        {
          return _LogFileName;
        }
      }
      set
      {
        lock (m_lock)
        {
          _LogFileName = value;
        }
      }
    }
    private string _LogFileName { get; set; } = "IxvaDor";

    /// <summary>
    /// Hold the path the zip file.
    /// </summary>
    private string _ZipDirPath { get; set; }

    /// <summary>
    /// Hold the path the root directory.
    /// </summary>
    private string _RootPath { get; set; }

    /// <summary>
    /// Hold the user provided path.
    /// </summary>
    private string _UserTempPath { get; set; }

    /// <summary>
    /// Hold the date time stamp for the report.
    /// </summary>
    private string _ReportDateTime { get; set; }

    /// <summary>
    /// The progress of data collection activity.
    /// </summary>
    private IProgress<int> ProgressCallback { get; set; }

    /// <summary>
    /// Get the size of the zip file.
    /// </summary>
    private long ZipSize => new FileInfo(ZipDirPath).Length;

    /// <summary>
    /// The summary object part of the report.
    /// </summary>
    public ISummary Summary { get; } = new Summary();

    /// <summary>
    /// Keyed by collector Name, each value lists (hash, full path) pairs taken when the file was
    /// written. It is concurrent because collectors add to it from parallel threads. Zip rehashes
    /// each file and skips those whose hash differs.
    /// </summary>
    public IDictionary<string, IList<Tuple<byte[], string>>> CollectionManifest { get; } =
      new ConcurrentDictionary<string, IList<Tuple<byte[], string>>>();

    /// <summary>
    /// Configuration containing data collectors.
    /// </summary>
    private readonly Settings.IConfiguration m_configuration = new Settings.Configuration();

    /// <summary>
    /// Data collecting factory.
    /// </summary>
    private readonly IDataCollectorFactory m_factory = new DataCollectorFactory();

    /// <summary>
    /// Object responsible for enforcing exclusive access.
    /// </summary>
    private readonly object m_lock = new object();

    /// <summary>
    /// Maximum size of archive before we start removing things.
    /// </summary>
    private readonly long MaximumZipSize = 250 * 1024 * 1024;

    /// <summary>
    /// Initializes the report.
    /// </summary>
    public Report()
    {



    }

    /// <summary>
    /// Initializes the report.
    /// </summary>
    public Report(Settings.IConfiguration configuration, IDataCollectorFactory factory, ISummary summary)
    {
      // Replaces the defaults from the field initializers. Summary is get-only, so a constructor
      // is the only place it can be swapped.
      m_configuration = configuration;
      m_factory = factory;
      Summary = summary;
    }

    public bool CollectionListInitialized()
    {
      lock (m_lock)
      {
        return m_configuration.CollectorSettingsList != null;
      }
    }

    public void WriteErrorFile(string errorMessage)
    {
      lock (m_lock)
      {
        // Null or empty messages write nothing; otherwise the message is appended as a line to
        // Error.txt, which is created on first use. RootPath is set by Initialize, and before that
        // Path.Combine throws on the null root.
        if (string.IsNullOrEmpty(errorMessage)) return;

        using (var writer = new StreamWriter(Path.Combine(RootPath, "Error.txt"), true))
        {
          writer.WriteLine(errorMessage);
        }
      }
    }

    public void Zip(Action stopLogging)
    {
      lock (m_lock)
      {
        Logging.FSLogInformation(Logger.General, "Starting zipping Report");

        var fileName = $"Report {ReportDateTime}.zip";

        // Zip the files.
        try
        {
          ZipDirPath = Path.Combine(UserTempPath, fileName);

          List<FileInfo> trimmingFilesList = new List<FileInfo>();
          // Create mode opens the file as new, so an existing zip with the same ReportDateTime in
          // UserTempPath makes this throw.
          using (var zip = ZipFile.Open(ZipDirPath, ZipArchiveMode.Create))
          {
            foreach (var entry in CollectionManifest)
            {
              foreach (var file in entry.Value)
              {
                var fileType = DirectoryHelper.IsExecutableImage(file.Item2);
                if (fileType == DirectoryHelper.FileType.Error)
                {
                  Logging.FSLogInformation(Logger.General, $"IsExecutableImage failed, skipping {file.Item2}");
                  continue;
                }
                if (DirectoryHelper.FileType.Executable == fileType)
                {
                  Logging.FSLogInformation(Logger.General, $"Skipping file with executable PE header {file.Item2}.");
                  continue;
                }

                // Compares the file's current hash with the one stored at collection time; a
                // mismatch drops the file.
                if (!DirectoryHelper.IsSameFileHash(file))
                {
                  Logging.FSLogInformation(Logger.General, "Skipping modified file {0}.", file.Item2);
                  continue;
                }

                var collectedFile = string.Empty;

                // Entry names are made relative to RootPath: with RootPath C:\Out\R, the file
                // C:\Out\R\Env\Env.json becomes the entry Env\Env.json. Regex.Escape is needed
                // because backslashes and dots in paths are regex metacharacters.
                if (file.Item2.StartsWith(RootPath, StringComparison.OrdinalIgnoreCase))
                  collectedFile = Regex.Replace(file.Item2, Regex.Escape(RootPath + Path.DirectorySeparatorChar), "", RegexOptions.IgnoreCase);

                zip.CreateEntryFromFile(file.Item2, collectedFile, CompressionLevel.SmallestSize);

                // Only entries whose relative name starts with CrashDumps.Identifier become
                // trimming candidates; everything else stays in the archive whatever its size.
                if (collectedFile.StartsWith(CrashDumps.Identifier, StringComparison.InvariantCultureIgnoreCase))
                {
                  trimmingFilesList.Add(new FileInfo(file.Item2));
                }
              }
            }
          }
          // Trimming runs after the create-mode archive is disposed, so its central directory is
          // written and the file length is final. A trimming exception skips stopLogging and the
          // log entry, and is logged and rethrown below.
          TrimArchive(trimmingFilesList);
          Logging.FSLogInformation(Logger.General, "Zipping Report Completed.");
          // The caller's stopLogging runs after the completion message is logged. Afterwards the
          // log file is added by reopening the archive in Update mode.
          stopLogging();

          string logFilePath = Path.Combine(RootPath, LogFileName);
          if (File.Exists(logFilePath))
          {
            using (var zip = ZipFile.Open(ZipDirPath, ZipArchiveMode.Update))
            {
              zip.CreateEntryFromFile(logFilePath, LogFileName, CompressionLevel.SmallestSize);
            }
          }
        }
        catch (Exception e)
        {
          Logging.FSLogError(Logger.General, "Unable to zip the report.\nError Message: {0}", e);
          throw;
        }
      }
    }

    /// <inheritdoc />
    public void Initialize(string userTempPath)
    {
      lock (m_lock)
      {
        try
        {
          ProcessesPerformanceWatch.Instance.Initialize();
          // CreateReportStorage must run first because it sets RootPath, which Summary.Create uses
          // as the folder for the summary file.
          CreateReportStorage(userTempPath);
          Summary.Create(RootPath);
          m_configuration.Initialize();
        }
        catch (Exception e)
        {
          Logging.FSLogError(Logger.General, "Unable to initialize the report.\nError Message: {0}", e);
          throw;
        }
      }
    }

    /// <inheritdoc />
    public void Generate(IProgress<int> progress)
    {
      try
      {
        SetProgress(progress);
        CollectReportContents();
        lock (m_lock)
        {
          ProcessesPerformanceWatch.Instance.Dispose();
          DirectoryHelper.Cleanup(RootPath);
        }
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, "Unable to generate report.\nError Message: {0}", e);
        throw;
      }
      finally
      {
        // Clears the callback and zeroes the running total whether generation succeeded or threw,
        // so a later Generate starts from 0.
        SetProgress(null);
      }
    }

    /// <summary>
    /// Collect the diagnostics and save to storage.
    /// </summary>
    private void CollectReportContents()
    {
      var collectors = new List<DataCollector>();

      lock (m_lock)
      {
        Logging.FSLogInformation(Logger.General, "Starting collection process.");

        if (m_configuration.CollectorSettingsList == null)
        {
          Logging.FSLogWarning(Logger.General,"The collector's settings list is empty.");
          return;
        }

        // Add collectors.
        foreach (var setting in m_configuration.CollectorSettingsList)
        {
          if (setting.IsEnabled)
          {
            // Only enabled settings get a collector. IncrementProgress divides by the same enabled
            // count, so the total reaches 100 once every collector has run.
            collectors.Add(m_factory.MakeDataCollector(setting));
          }
        }
      }

      // Collectors are built under m_lock but run outside it. Each one calls back into RootPath
      // and IncrementProgress, which take m_lock on worker threads, so holding the lock here would
      // block them while this thread waits for them.
      var options = new ParallelOptions
      {
        MaxDegreeOfParallelism = 16
      };

      Parallel.ForEach(collectors, options, collector =>
      {
        try
        {
          collector.Collect(this);
        }
        catch (Exception e)
        {
          // A failing collector is logged and skipped so the others still run, and the finally
          // still counts it toward progress.
          Logging.FSLogError(Logger.General, "Unable to collect {0}.\nError Message: {1}", collector.Name, e);
        }
        finally
        {
          IncrementProgress();
        }
      });
    }

    /// <summary>
    /// Generate a path to the report root.
    /// </summary>
    private void CreateReportStorage(string userTempPath)
    {
      lock (m_lock)
      {
        // The folder is named RootName, a space and ReportDateTime, placed under userTempPath.
        // UserTempPath is kept because Zip writes the archive there, beside this folder.
        var reportName = RootName + " " + ReportDateTime;
        RootPath = Path.Combine(userTempPath, reportName);
        UserTempPath = userTempPath;

        Logging.FSLogInformation(Logger.General, "Creating report at {0}", RootPath);
        Directory.CreateDirectory(RootPath);
      }
    }

    /// <summary>
    /// Sets the callback that reports on progress.
    /// </summary>
    /// <param name="progress"> Progress function callback to be wired up. </param>
    private void SetProgress(IProgress<int> progress)
    {
      lock (m_lock)
      {
        ProgressAmount = 0.0;
        ProgressCallback = progress;
      }
    }

    /// <summary>
    /// Increases the progress report according to number of collector settings.
    /// </summary>
    private void IncrementProgress()
    {
      lock (m_lock)
      {
        // Each call adds 100 divided by the number of enabled settings. With 3 enabled, the totals
        // are 33.3, 66.7 and 100, reported as 33, 67 and 100.
        ProgressAmount += 1.0 / m_configuration.CollectorSettingsList.Count(setting => setting.IsEnabled) * 100.0;
        ProgressCallback?.Report((int)Math.Round(ProgressAmount));
      }
    }

    /// <summary>
    /// Acts only when the archive on disk exceeds MaximumZipSize (262,144,000 bytes). It first
    /// estimates savings from the compressed lengths of the candidates and throws, without touching
    /// the archive, if that is not enough. Otherwise it deletes the chosen entries and then checks
    /// the real size.
    /// </summary>
    private void TrimArchive(List<FileInfo> toRemoveCandidates)
    {
      var currentZipSize = ZipSize;
      if (currentZipSize <= MaximumZipSize) return;

      Logging.FSLogInformation(Logger.General, $"Archive too large to upload {currentZipSize} vs {MaximumZipSize}");

      // Ascending LastWriteTimeUtc puts the oldest files first, so newer crash dumps are kept
      // whenever possible.
      toRemoveCandidates.Sort((left, right) => left.LastWriteTimeUtc.CompareTo(right.LastWriteTimeUtc));

      List<string> toRemoveList = new List<string>();
      using (var zip = ZipFile.Open(ZipDirPath, ZipArchiveMode.Read))
      {
        foreach (var file in toRemoveCandidates)
        {
          foreach (var entry in zip.Entries)
          {
            if (entry.IsEntryNamed(CrashDumps.Identifier, file.Name))
            {
              Logging.FSLogInformation(Logger.General, $"Found {entry.CompressedLength}: {file.FullName}");
              toRemoveList.Add(file.Name);
              // With a 300 MB archive and candidates of 30 MB then 40 MB, the estimate drops to
              // 270 MB, which is still over the limit, then to 230 MB. The loop stops there with
              // both entries chosen.
              currentZipSize = currentZipSize - entry.CompressedLength;
              break;
            }
          }
          if (currentZipSize <= MaximumZipSize)
            break;
        }
      }

      if (currentZipSize > MaximumZipSize)
      {
        throw new Exception(
          $"Trimming failed {currentZipSize} vs {MaximumZipSize}");
      }

      using (var zip = ZipFile.Open(ZipDirPath, ZipArchiveMode.Update))
      {
        foreach (var file in toRemoveList)
        {
          foreach (var entry in zip.Entries)
          {
            if (entry.IsEntryNamed(CrashDumps.Identifier, file))
            {
              Logging.FSLogInformation(Logger.General, $"Removing {file}");
              // Deleting changes zip.Entries, so the inner loop breaks right away instead of
              // continuing to enumerate it.
              entry.Delete();
              break;
            }
          }
        }
      }

      // After the deletions are written, the size on disk is read again, and exceeding the limit
      // still throws.
      if (ZipSize > MaximumZipSize)
      {
        throw new Exception(
          $"Archive too large after removal {currentZipSize} vs {MaximumZipSize}");
      }
    }
  }
}
