using System;
using System.Collections.Generic;
using System.IO;
using CydaVan.Settings;
using CydaVan.Utilities;
using Logging = SyraRex.Logging;

namespace CydaVan.ReportDetails.DataCollectors
{
  public class CrashDumps : DataCollector
  {
    /// <summary>
    /// These folders are resolved under ApplicationData, with Root, Sent and User Hold read beneath
    /// each one.
    /// </summary>
    private const string m_jawsDumpsDir = @"NordaVo\Reports\jfw";
    private const string m_fsSynthDumpsDir = @"NordaVo\Reports\fsSynth32";
    private const string m_fsOcrServerDumpsDir = @"NordaVo\Reports\fsOcrServer";
    private const string m_ztDumpsDir = @"NordaVo\Reports\Zt";
    private const string m_ztUiDumpsDir = @"NordaVo\Reports\EvlaTra.ZoomText.UI";
    private const string m_thirdPartyDumpsDir = @"CrashDumps";
    private const string m_ztDumpFile = "ZtCrash.dmp";
    private const string m_magnifierDumpsDir = @"ZoomTextCrashDumps";
    private const string m_rootDumpsDir = @".";
    private const string m_sentDumpsDir = @"Sent";
    private const string m_userHoldDumpsDir = "User Hold";
    /// <summary>
    /// Applied per source directory. JAWS reads six directories, so it can store up to 30 dumps.
    /// </summary>
    private const int m_maxDumpsPerDirToCollect = 5;

    /// <summary>
    /// Each flag starts true and is set false only when that product's collector throws.
    /// </summary>
    public bool JawsExecutionPathCompleted { get; private set; } = true;
    public bool ZoomTextExecutionPathCompleted { get; private set; } = true;
    public bool ThirdPartyExecutionPathCompleted { get; private set; } = true;
    public bool FsOcrExecutionPathCompleted { get; private set; } = true;

    public CrashDumps(CollectorSettings settings) : base(settings)
    { }

    /// <inheritdoc />
    public override void Collect(IReport report)
    {
      Logging.FSLogInformation(Logger.General, "Starting Crash Dumps Collection.");

      // If the storage folder cannot be created, nothing is collected and this collector adds no
      // manifest entry.
      if (!CreateStorage(report.RootPath))
      {
        return;
      }

      // Collect the dumps.
      CollectJaws();
      // Each product collector catches its own exceptions, so a failure in one does not stop the
      // ones after it.
      CollectFsOcr();
      CollectZoomText();
      CollectThirdParty();

      // The manifest is built from whatever reached StoragePath, including partial results from
      // collectors that failed.
      var files = DirectoryHelper.GetFilesCollected(StoragePath);
      report.CollectionManifest.Add(Name, new List<Tuple<byte[], string>>(files));

      Logging.FSLogInformation(Logger.General, "Crash Dumps Collection Completed.");
    }

    private void CollectThirdParty()
    {
      try
      {
        var storagePath = Path.Combine(StoragePath, "Third Party");
        Directory.CreateDirectory(storagePath);
        // This path is under LocalApplicationData, unlike the other dump folders, which are under
        // ApplicationData.
        var dumpLocation = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData, m_thirdPartyDumpsDir);

        if (!Directory.Exists(dumpLocation))
          return;

        var dumps = DirectoryHelper.OrderFilesByCreationTime(dumpLocation);

        CollectDumps(dumps, storagePath);
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, "Unable to collect 3rd party crash dumps.\nError Message: {0}", e);
        ThirdPartyExecutionPathCompleted = false;
      }
    }

    /// <summary>
    /// Collects the ZoomText crash dumps from all directories.
    /// </summary>
    private void CollectZoomText()
    {
      try
      {
        var storagePath = Path.Combine(StoragePath, "ZoomText");
        Directory.CreateDirectory(storagePath);
        // An exception in any step here skips the remaining ZoomText steps and clears the flag.
        // File.Copy throws if ZtCrash.dmp already exists in the destination.
        CollectZtDumpFile(storagePath);
        // Magnifier dumps go straight into the ZoomText folder with no subfolder. The same
        // per-directory limit applies.
        CollectMagnifierDumps(storagePath);
        CollectSpecifiedDumps(storagePath, m_ztDumpsDir, m_rootDumpsDir);
        CollectSpecifiedDumps(storagePath, m_ztDumpsDir, m_sentDumpsDir);
        CollectSpecifiedDumps(storagePath, m_ztDumpsDir, m_userHoldDumpsDir);
        CollectSpecifiedDumps(storagePath, m_ztUiDumpsDir, m_rootDumpsDir);
        CollectSpecifiedDumps(storagePath, m_ztUiDumpsDir, m_sentDumpsDir);
        CollectSpecifiedDumps(storagePath, m_ztUiDumpsDir, m_userHoldDumpsDir);
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, "Unable to collect ZoomText crash dumps.\nError Message: {0}", e);
        ZoomTextExecutionPathCompleted = false;
      }
    }

    /// <summary>
    /// Collects the Jaws crash dumps from all directories.
    /// </summary>
    private void CollectJaws()
    {
      try
      {
        var storagePath = Path.Combine(StoragePath, "JAWS");
        Directory.CreateDirectory(storagePath);
        CollectSpecifiedDumps(storagePath, m_jawsDumpsDir, m_rootDumpsDir);
        CollectSpecifiedDumps(storagePath, m_jawsDumpsDir, m_sentDumpsDir);
        CollectSpecifiedDumps(storagePath, m_jawsDumpsDir, m_userHoldDumpsDir);
        CollectSpecifiedDumps(storagePath, m_fsSynthDumpsDir, m_rootDumpsDir);
        CollectSpecifiedDumps(storagePath, m_fsSynthDumpsDir, m_sentDumpsDir);
        CollectSpecifiedDumps(storagePath, m_fsSynthDumpsDir, m_userHoldDumpsDir);
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, "Unable to collect Jaws crash dumps.\nError Message: {0}", e);
        JawsExecutionPathCompleted = false;
      }
    }

    /// <summary>
    /// Collects the Fs Ocr crash dumps from all directories.
    /// </summary>
    private void CollectFsOcr()
    {
      try
      {
        var storagePath = Path.Combine(StoragePath, "FSOcr");
        Directory.CreateDirectory(storagePath);
        CollectSpecifiedDumps(storagePath, m_fsOcrServerDumpsDir, m_rootDumpsDir);
        CollectSpecifiedDumps(storagePath, m_fsOcrServerDumpsDir, m_sentDumpsDir);
        CollectSpecifiedDumps(storagePath, m_fsOcrServerDumpsDir, m_userHoldDumpsDir);
      }
      catch (Exception e)
      {
        Logging.FSLogError(Logger.General, "Unable to collect FsOcr crash dumps.\nError Message: {0}", e);
        FsOcrExecutionPathCompleted = false;
      }
    }

    /// <summary>
    /// Collects the file at a specific path.
    /// </summary>
    /// <param name="storageDir"> The directory the dumps will be stored to. </param>
    private void CollectMagnifierDumps(string storageDir)
    {
      var dumpLocation = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ApplicationData, m_magnifierDumpsDir);

      if (!Directory.Exists(dumpLocation))
        return;

      var dumps = DirectoryHelper.OrderFilesByCreationTime(dumpLocation);      

      CollectDumps(dumps, storageDir);
    }

    /// <summary>
    /// Collects the ZoomText crash dump file.
    /// </summary>
    /// <param name="storageDir"> Directory to store the ZoomText dump file. </param>
    private void CollectZtDumpFile(string storageDir)
    {
      // This single file on the desktop is copied without the per-directory limit.
      var dumpFileLocation = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.DesktopDirectory, m_ztDumpFile);

      if (!File.Exists(dumpFileLocation))
        return;

      var dumpCollectLocation = Path.Combine(storageDir, m_ztDumpFile);
      File.Copy(dumpFileLocation, dumpCollectLocation);
    }

    /// <summary>
    /// Collect the specified crash dump directory of files.
    /// The function will create a directory structure of baseStorage\dumpDirectory\dumpType\*.
    /// If an error occurs the function will return without throwing any exceptions.
    /// </summary>
    /// <param name="baseStorage">The base directory the dump files will be stored.</param>
    /// <param name="dumpDirectory">Directory where the intended dump type is located.</param>
    /// <param name="dumpType">The type of dump we are collecting.</param>
    private void CollectSpecifiedDumps(string baseStorage, string dumpDirectory, string dumpType)
    {
      // Only the last path segment is kept, so "NordaVo\Reports\jfw" stores under "jfw".
      var dumpDirectoryName = new DirectoryInfo(dumpDirectory).Name;
      // With dumpType "." this resolves to the product folder itself, so root dumps sit beside the
      // "Sent" and "User Hold" subfolders.
      var destinationDirectory = Path.Combine(baseStorage, dumpDirectoryName, dumpType);
      // The destination is created before the source check, so empty folders appear for sources
      // that do not exist.
      Directory.CreateDirectory(destinationDirectory);
      var sourceDirectoryPath = DirectoryHelper.AttachSpecialFolderPath(Environment.SpecialFolder.ApplicationData, Path.Combine(dumpDirectory, dumpType));
      if (!Directory.Exists(sourceDirectoryPath))
        return;
      FileInfo[] dumpsOrdered = DirectoryHelper.OrderFilesByCreationTime(sourceDirectoryPath);
      CollectDumps(dumpsOrdered, destinationDirectory);
    }

    /// <summary>
    /// Collect the specified crash dump directory of files.
    /// If an error occurs the function will skip the file and continue attempting to read the others.
    /// </summary>
    /// <param name="dumpFiles">Files that we intend to collect in the specified destination directory.</param>
    /// <param name="destinationDirectory">Directory we intend to store the files.</param>
    private void CollectDumps(IReadOnlyCollection<FileInfo> dumpFiles, string destinationDirectory)
    {
      if (dumpFiles.Count == 0) return;

      // The limit counts successful copies only. For example, with 8 files where the first 2 fail,
      // files 3 to 7 are copied.
      var collectTo = dumpFiles.Count < m_maxDumpsPerDirToCollect ?
        dumpFiles.Count :
        m_maxDumpsPerDirToCollect;

      var collectedCount = 0;

      foreach (var file in dumpFiles)
      {
        // Checked before copying so the loop stops once the limit is reached. Files are taken in
        // the order OrderFilesByCreationTime returns.
        if (collectedCount == collectTo) return;

        try
        {
          // CopyTo does not overwrite. A name already present in the destination throws, and that
          // file is logged and not counted.
          file.CopyTo(Path.Combine(destinationDirectory, file.Name));
          collectedCount++;
        }
        catch (Exception e)
        {
          Logging.FSLogWarning(Logger.General, "Unable to collect dump {0}.\nError Message: {1}", file.Name, e);
        }
      }
    }

    public static readonly string Identifier = "Crash Dumps";
  }
}
