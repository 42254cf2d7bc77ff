/*
 * Tests the support report on Linux by pointing XDG_CONFIG_HOME, XDG_DATA_HOME and TMPDIR at
 * folders under a fresh temp root. The report then collects from those folders as the user's data
 * and temp locations. Each test writes fake logs, settings and dumps, and enables collectors by
 * name. It then runs Generate and Zip on a Report whose fixed ReportDateTime makes output names
 * predictable. Dispose puts the variables back, and because they are process-wide the collection
 * turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using CydaVan.ReportDetails;
using CydaVan.Settings;
using Xunit;

namespace Tests
{
    /// <summary>The report reads the user's folders and temp folder: these tests point them at a temp folder, so run alone.</summary>
    [CollectionDefinition("P024 user folders", DisableParallelization = true)]
    public class P024UserFolders { }

    [Collection("P024 user folders")]
    public class P024ReportTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these are the values from before
        /// the test; a null entry makes Dispose remove the variable again.
        /// </summary>
        private static readonly string[] Variables = { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "TMPDIR" };
        private readonly Dictionary<string, string> _saved = Variables.ToDictionary(v => v, Environment.GetEnvironmentVariable);
        /// <summary>
        /// Also created before TMPDIR is changed, so the root sits in the real temp folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("report").FullName;
        private readonly string _appData, _localAppData, _temp, _userTemp;
        private readonly Configuration _configuration = new();
        private readonly Report _report;

        /// <summary>
        /// Adds under a lock so that reports arriving concurrently, if any, are not lost; the test
        /// checks only count and maximum, not order.
        /// </summary>
        private sealed class Recorder : IProgress<int>
        {
            public readonly List<int> Values = new();
            public void Report(int value) { lock (Values) Values.Add(value); }
        }

        public P024ReportTests()
        {
            _appData = Folder("config");
            _localAppData = Folder("data");
            _temp = Folder("tmp");
            _userTemp = Folder("user");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _localAppData);
            Environment.SetEnvironmentVariable("TMPDIR", _temp + "/");
            // The fixed ReportDateTime gives RootPath and ZipDirPath the known names the
            // assertions expect.
            _report = new Report(_configuration, new DataCollectorFactory(), new Summary()) { ReportDateTime = "2026-01-02 03-04-05" };
        }

        public void Dispose()
        {
            foreach (var (name, value) in _saved)
                Environment.SetEnvironmentVariable(name, value);
            Directory.Delete(_root, true);
        }

        private string Folder(string path) => Directory.CreateDirectory(Path.Combine(_root, path)).FullName;

        private static string Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Bytes from a seeded Random are repeatable and practically incompressible, so a dump
        /// takes about its full size in the zip; the write time orders dumps from oldest to newest
        /// for trimming.
        /// </summary>
        private static void WriteDump(string path, int size, int seed, DateTime written)
        {
            var bytes = new byte[size];
            new Random(seed).NextBytes(bytes);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
            File.SetLastWriteTimeUtc(path, written);
        }

        /// <summary>
        /// Enables exactly the named collectors and disables all others; names must equal each
        /// setting's Name, case included.
        /// </summary>
        private void Initialize(params string[] collectors)
        {
            _report.Initialize(_userTemp);
            foreach (var setting in _configuration.CollectorSettingsList)
                setting.IsEnabled = collectors.Contains(setting.Name);
        }

        /// <summary>
        /// The archive is disposed before returning, so it is not held open while Zip goes on after
        /// its callback.
        /// </summary>
        private string[] ZipEntries()
        {
            using var zip = ZipFile.OpenRead(_report.ZipDirPath);
            return zip.Entries.Select(e => e.FullName).ToArray();
        }

        [Fact]
        public void GenerateRunsTheLinuxCollectorsToFullProgressAndWritesTheSummary()
        {
            // scratch.tmp is there to be dropped by IgnoreEntries, and Other2026 is there to show
            // only the J2026.1.2 setup folder is collected.
            Write(Path.Combine(_appData, "NordaVo", "Logging", "jfw.log"), "log");
            Write(Path.Combine(_appData, "NordaVo", "Logging", "scratch.tmp"), "ignored");
            Write(Path.Combine(_appData, "NordaVo", "JAWS", "2026", "Settings", "default.jcf"), "[Options]");
            Write(Path.Combine(_userTemp, "FS_LicenseActivator_7.log"), "activated");
            Write(Path.Combine(_temp, "J2026.1.2", "setup.log"), "installed");
            Write(Path.Combine(_temp, "Other2026", "setup.log"), "not ours");
            WriteDump(Path.Combine(_localAppData, "CrashDumps", "app.dmp"), 100, 1, DateTime.UtcNow);

            Initialize("Environment Variables", "Running Processes", "Installation Logs", "FS Logs", "User Settings",
                "Crash Dumps", "System Information", "License", "Windows Logs", "Process Details", "Camera Kernel Streaming Details");
            _configuration.CollectorSettingsList.Single(s => s.Name == "FS Logs").IgnoreEntries = new List<string> { ".tmp" };
            var progress = new Recorder();
            _report.Generate(progress);

            // The count of progress reports matches the eleven enabled collectors, and the last
            // one reaches 100.
            Assert.Equal(11, progress.Values.Count);
            Assert.Equal(100, progress.Values.Max());
            string root = _report.RootPath;
            Assert.Equal(Path.Combine(_userTemp, "FS Support Tool Report 2026-01-02 03-04-05"), root);
            // Output goes into one folder per collector: the license log from the user temp folder
            // lands under FS Logs, and dumps land under Third Party.
            foreach (var collected in new[] {
                         "Environment Variables/Environment Variables.json", "Running Processes/Running Processes.csv",
                         "Installation Logs/J2026.1.2/setup.log", "FS Logs/Logging/jfw.log",
                         "FS Logs/Portal Activator/FS_LicenseActivator_7.log", "User Settings/JAWS/2026/Settings/default.jcf",
                         "Crash Dumps/Third Party/app.dmp", "Process Details/ProcessDetails.txt",
                         "Camera Kernel Streaming Details/Details.json" })
                Assert.True(File.Exists(Path.Combine(root, collected)), collected);
            Assert.False(File.Exists(Path.Combine(root, "FS Logs/Logging/scratch.tmp")));
            Assert.False(Directory.Exists(Path.Combine(root, "Installation Logs/Other2026")));
            // The test's own process id must be in the list, showing it lists running processes.
            Assert.Contains(Environment.ProcessId.ToString(), File.ReadAllText(Path.Combine(root, "Running Processes/Running Processes.csv")));
            Assert.Contains("\"TMPDIR\"", File.ReadAllText(Path.Combine(root, "Environment Variables/Environment Variables.json")));

            var summary = File.ReadAllLines(Path.Combine(root, "Summary.txt"));
            Assert.Contains("System Information", summary);
            Assert.Contains(summary, line => line.StartsWith("Operating System - "));
            Assert.Contains("Display Information", summary);
        }

        [Fact]
        public void ZipLeavesOutExecutablesAndChangedFilesTrimsOldestDumpsAndAddsTheLogAfterStopLogging()
        {
            // Builds the minimal PE layout: MZ at offset 0, offset 0x3C pointing to 0x40, where PE
            // begins; helper.dll with this header must be left out of the zip.
            var pe = new byte[0x80];
            pe[0] = (byte)'M'; pe[1] = (byte)'Z'; pe[0x3C] = 0x40;
            pe[0x40] = (byte)'P'; pe[0x41] = (byte)'E';
            Directory.CreateDirectory(Path.Combine(_appData, "NordaVo", "Logging"));
            File.WriteAllBytes(Path.Combine(_appData, "NordaVo", "Logging", "helper.dll"), pe);
            Write(Path.Combine(_appData, "NordaVo", "Logging", "kept.log"), "kept");
            Write(Path.Combine(_appData, "NordaVo", "Logging", "changed.log"), "before");
            string dumps = Path.Combine(_localAppData, "CrashDumps");
            // Three incompressible 200,000-byte dumps against the 500,000 limit set below cannot
            // all fit. Dropping the oldest leaves about 400,000 plus small files, so old.dmp goes
            // and the other two stay.
            WriteDump(Path.Combine(dumps, "old.dmp"), 200_000, 1, new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            WriteDump(Path.Combine(dumps, "middle.dmp"), 200_000, 2, new DateTime(2026, 2, 1, 0, 0, 0, DateTimeKind.Utc));
            WriteDump(Path.Combine(dumps, "new.dmp"), 200_000, 3, new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc));

            Initialize("FS Logs", "Crash Dumps", "Environment Variables");
            _report.Generate(null);
            // Changing a collected file after Generate is what gets changed.log left out of the
            // zip.
            File.AppendAllText(Path.Combine(_report.RootPath, "FS Logs", "Logging", "changed.log"), " after");
            // MaximumZipSize is a private instance field; if it is renamed, GetField returns null
            // and SetValue throws.
            typeof(Report).GetField("MaximumZipSize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_report, 500_000L);
            string[] beforeStop = null;
            // The zip already exists when the callback runs: IxvaDor is absent from it there and
            // present in the final zip.
            _report.Zip(() =>
            {
                beforeStop = ZipEntries();
                Write(Path.Combine(_report.RootPath, _report.LogFileName), "support tool log");
            });

            Assert.Equal(Path.Combine(_userTemp, "Report 2026-01-02 03-04-05.zip"), _report.ZipDirPath);
            Assert.DoesNotContain("IxvaDor", beforeStop);
            var entries = ZipEntries();
            Assert.Contains("FS Logs/Logging/kept.log", entries);
            Assert.Contains("Environment Variables/Environment Variables.json", entries);
            Assert.DoesNotContain("FS Logs/Logging/helper.dll", entries);
            Assert.DoesNotContain("FS Logs/Logging/changed.log", entries);
            Assert.DoesNotContain("Crash Dumps/Third Party/old.dmp", entries);
            Assert.Contains("Crash Dumps/Third Party/middle.dmp", entries);
            Assert.Contains("Crash Dumps/Third Party/new.dmp", entries);
            Assert.Contains("IxvaDor", entries);
            // The final file stays within the lowered limit.
            Assert.True(new FileInfo(_report.ZipDirPath).Length <= 500_000);
        }

        [Fact]
        public void ZipFailsWhenTrimmingDumpsCannotBringItUnderTheLimit()
        {
            // One 50,000-byte dump against a 100-byte limit: even without the only dump the limit
            // cannot be met.
            WriteDump(Path.Combine(_localAppData, "CrashDumps", "only.dmp"), 50_000, 4, DateTime.UtcNow);
            Initialize("Crash Dumps", "Environment Variables");
            _report.Generate(null);
            typeof(Report).GetField("MaximumZipSize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_report, 100L);
            bool stopped = false;

            // Exactly Exception is thrown, with a message starting Trimming failed, and the
            // callback never runs.
            var error = Assert.Throws<Exception>(() => _report.Zip(() => stopped = true));

            Assert.StartsWith("Trimming failed", error.Message);
            Assert.False(stopped);
        }

        [Fact]
        public void WriteErrorFileAppendsEachMessageToErrorTxt()
        {
            // Initialize alone sets RootPath; WriteErrorFile needs no Generate.
            _report.Initialize(_userTemp);

            _report.WriteErrorFile("Upload failed: 503");
            // The empty message adds no line, so three calls leave two lines.
            _report.WriteErrorFile("");
            _report.WriteErrorFile("Retry failed");

            Assert.Equal(new[] { "Upload failed: 503", "Retry failed" }, File.ReadAllLines(Path.Combine(_report.RootPath, "Error.txt")));
        }
    }
}
