/*
 * Lists the access-control entries of each directory under a SubPath subfolder of five special
 * folders by running icacls, and writes all results into one text file in the collector's storage.
 * Collect creates storage, fills m_search through AddSearchPaths, queries the paths in parallel
 * through GetPermissions, writes the results, and then adds the file with its hash to the report
 * manifest. m_search is the state these steps share: it must be filled before the parallel loop
 * reads it. Each step catches and logs its own exceptions, so a failure leaves a partial or empty
 * file rather than an error.
 */
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CydaVan.ReportDetails.DataCollectors
{
    public class FilePermissions : DataCollector
    {
        /// <summary>
        /// Milliseconds each icacls process is given to exit after its output has been read to the
        /// end.
        /// </summary>
        private readonly int TimeOut = 5000;
        private readonly string FileName = "FilePermissions.txt";
        /// <summary>
        /// Each root is combined with SubPath, so only folders such as ProgramFiles\SubPath are
        /// walked.
        /// </summary>
        private readonly Environment.SpecialFolder[] SearchFolders = new Environment.SpecialFolder[] {
            Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.ProgramFilesX86,
            Environment.SpecialFolder.ApplicationData,
            Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolder.CommonApplicationData
        };
        private readonly string SubPath = "NordaVo";
        /// <summary>
        /// A set, so a directory reached twice (for example when two special folders resolve to the
        /// same location) is queried once.
        /// </summary>
        readonly HashSet<string> m_search = new HashSet<string>();
        public FilePermissions(CollectorSettings settings)
            : base(settings)
        {
        }
        public override void Collect(IReport report)
        {
            try
            {
                Logging.FSLogInformation(Logger.General, "Starting File Permissions Collection.");
                // Without storage nothing is collected, and the manifest gets no entry for this
                // collector.
                if (!CreateStorage(report.RootPath))
                {
                    Logging.FSLogError(Logger.General, "Create Storage failed");
                    return;
                }
                AddSearchPaths();
                var output = GetPermissions();
                string file = Path.Combine(StoragePath, this.FileName);
                WritePermissions(output, file);
                report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>> { new Tuple<byte[], string>(file.GetHashFromFile(), file) });

                Logging.FSLogInformation(Logger.General, "File Permissions Collection Completed.");
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Collect exception\n{ex}");
            }
        }
        void AddSearchPaths()
        {
            try
            {
                // Roots are tried one by one, so a missing root only logs and the others still
                // run.
                foreach (var folder in this.SearchFolders)
                {
                    this.AddSearchPaths(folder);
                }
                // The paths are copied to an array first, because adding to a HashSet while
                // enumerating it throws InvalidOperationException.
                var folders = new string[m_search.Count];
                m_search.CopyTo(folders);
                foreach(var folder in folders)
                {
                    // Adds a wildcard twin for each directory, so icacls also lists the entries
                    // inside it: C:\Program Files\SubPath\Bin gives C:\Program
                    // Files\SubPath\Bin\*.
                    m_search.Add(Path.Combine(folder, "*"));
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"AddSearchPaths exception\n{ex}");
            }
        }
        void AddSearchPaths(Environment.SpecialFolder folder)
        {
            try
            {
                string root = Path.Combine(Environment.GetFolderPath(folder), SubPath);
                // EnumerateDirectories yields only descendants, so the root itself is not added;
                // because the enumeration is lazy, directories found before an access or
                // missing-folder exception stay in m_search.
                m_search.UnionWith(Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories));
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"AddSearchPaths exception\n{ex}");
            }
        }
        string[] GetPermissions()
        {
            // A ConcurrentBag, because up to 16 threads add at once; its order does not follow
            // m_search, so blocks appear in the file in no fixed order.
            var output = new ConcurrentBag<string>();
            try
            {
                ParallelOptions options = new ParallelOptions();
                options.MaxDegreeOfParallelism = 16;
                Parallel.ForEach(m_search, options, path =>
                {
                    string permissions = GetPermissions(path);
                    output.Add(permissions);
                });
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"GetPermissions exception\n{ex}");
            }
            return output.ToArray();
        }
        /// <summary>
        /// Returns the icacls output for one path, or an empty string when starting or reading
        /// fails, so that path adds nothing to the file.
        /// </summary>
        string GetPermissions(string folder)
        {
            string output = string.Empty;
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo()
                    {
                        FileName = "icacls.exe",
                        Arguments = $"\"{folder}\"",
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true
                    };
                    process.Start();
                    // Standard output is read to the end before waiting, so the child never blocks
                    // on a full pipe while this thread waits for it.
                    output += process.StandardOutput.ReadToEnd();
                    process.WaitForExit(TimeOut);
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"Collect exception\n{ex}");
            }
            return output;
        }
        void WritePermissions(string[] output, string file)
        {
            try
            {
                // File.Create replaces any earlier file; each block is written as returned, with
                // no separator added.
                using (FileStream stream = File.Create(file))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    foreach (string str in output)
                    {
                        writer.Write(str);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.FSLogError(Logger.General, $"WritePermissions exception\n{ex}");
            }
        }
    }
}
