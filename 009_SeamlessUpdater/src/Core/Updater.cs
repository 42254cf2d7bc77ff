/*
 * Brings a component's local files up to a target version from a file server. It reads a manifest
 * at the server root to find where the component lives, then walks revision, channel and file
 * directories under that location and version. It compares each remote file's hash with the local
 * copy, downloads the needed revisions into temporary staging directories, and copies them into
 * place inside one transaction. Update stores its arguments in properties that every private
 * helper reads, so the helpers only work after Update has set them and initialized Fetcher. The
 * client callback maps directories to local paths and hears when applying starts and ends.
 */
using SyraRex;
using SeamlessUpdater.ProxyStub.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace SeamlessUpdater.Core
{
    /// <summary>
    /// Exposed to COM under a fixed GUID. Per-call settings live in instance properties, so
    /// overlapping Update calls on one instance would share and overwrite that state.
    /// </summary>
    [ComVisible(true), Guid("D8E16611-7B83-48DA-8922-79E6612CD842")]
    public class Updater : IDisposable, IUpdater
    {
        /// <summary>
        /// Matched case-insensitively against the file names listed at the server root, so
        /// "manifest.xml" is also found.
        /// </summary>
        private readonly string ManifestFileName = "Manifest.xml";

        /// <summary>
        /// Created with the instance and released in Dispose, which also sets it to null; an Update
        /// after Dispose then throws inside the try block and returns false.
        /// </summary>
        private Fetcher Fetcher { get; set; } = new Fetcher();

        private string Component { get; set; } = string.Empty;

        private string Version { get; set; } = string.Empty;

        private IClientCallbacks Callback { get; set; }

        /// <summary>
        /// Milliseconds; used for the Fetcher, as the wait limit on each local file read and, cast
        /// to uint, as the transaction timeout.
        /// </summary>
        private int Timeout { get; set; }

        /// <summary>
        /// Passed to the Fetcher and echoed back in the completion callback.
        /// </summary>
        private int SegmentSize { get; set; }

        /// <param name="uri">File server address</param>
        /// <param name="component">Component</param>
        /// <param name="version">Target version</param>
        /// <param name="callback">.NET callbacks</param>
        /// <param name="timeout">Timeout in milliseconds</param>
        /// <param name="segmentSize">Segment size in bytes</param>
        public void Update(string uri, string component, string version, IClientCallbacks callback, int timeout = 300 * 1000, int segmentSize = 1 * 1024 * 1024)
        {
            // The string is parsed before the boolean overload runs, so a malformed address raises
            // UriFormatException here rather than the COMException below.
            if (!Update(new Uri(uri), component, version, callback, timeout, segmentSize))
            {
                // Every failure path of the boolean overload, including caught exceptions,
                // surfaces to COM callers as this single fixed HRESULT.
                throw new COMException("Update failed", unchecked((int)0x8000FFFF));
            }
        }

        /// <param name="uri">File server address</param>
        /// <param name="component">Component</param>
        /// <param name="version">Target version</param>
        /// <param name="callback">.NET callbacks</param>
        /// <param name="timeout">Timeout in milliseconds</param>
        /// <param name="segmentSize">Segment size in bytes</param>
        /// <returns>true on success</returns>
        public bool Update(Uri uri, string component, string version, IClientCallbacks callback, int timeout = 300 * 1000, int segmentSize = 1 * 1024 * 1024)
        {
            try
            {
                Logging.FSLog(Common.Logger.Base, "Updating");

                Component = component;
                Version = version;
                Callback = callback;
                Timeout = timeout;
                SegmentSize = segmentSize;

                // Taken before the Fetcher is initialized, so the reported duration covers
                // listing, hashing, downloading and applying.
                DateTime start = DateTime.Now;

                if (!Fetcher.Initialize(uri.Format(), Timeout, SegmentSize))
                {
                    Logging.FSLogError(Common.Logger.Base, "Initialize failed");
                    return false;
                }

                Location? manifest = GetManifest();
                if (manifest == null)
                {
                    Logging.FSLogError(Common.Logger.Base, "GetManifest failed " + Component);
                    return false;
                }

                // A null Components list or a missing name yields null, which the
                // IsNullOrWhiteSpace check below treats like an empty location.
                Location.Component? manifestComponent = manifest.Components?.Find(item => string.Compare(item?.Name, Component, StringComparison.InvariantCultureIgnoreCase) == 0);
                if (string.IsNullOrWhiteSpace(manifestComponent?.Location))
                {
                    Logging.FSLogError(Common.Logger.Base, "No location in manifest " + Component);
                    return false;
                }

                // Revision directories sit under server address, then manifest location, then
                // target version.
                Uri componentUri = uri.Append(manifestComponent.Location, Version).Format();
                List<Revision> componentRevisions = GetComponentRevisions(componentUri);
                // An empty revision list gives an empty string, so nothing is downloaded or
                // applied and the call still succeeds.
                string identifiers = string.Join(", ", componentRevisions.Select(revision => revision.Identifier));
                if (!string.IsNullOrWhiteSpace(identifiers))
                {
                    if (!DownloadUpdate(componentRevisions))
                    {
                        Logging.FSLogError(Common.Logger.Base, "DownloadUpdate failed");
                        return false;
                    }

                    // Only raised after every download succeeded; a failed download reports
                    // neither start nor completion.
                    Callback.UpdateStarting(Component);

                    bool updated = false;

                    try
                    {
                        updated = ApplyUpdate(componentRevisions);
                    }
                    finally
                    {
                        // Formatted with "c", e.g. 83.456 seconds becomes "00:01:23.4560000".
                        TimeSpan diff = new(DateTime.Now.Ticks - start.Ticks);
                        // Inside finally, so the client always hears the outcome; if ApplyUpdate
                        // throws, updated stays false, 0 is reported, and the outer catch returns
                        // false.
                        Callback.UpdateComplete(Component, Version, Fetcher.Uri.ToString(), SegmentSize, Timeout, diff.ToString("c"), identifiers, (sbyte)(updated ? 1 : 0));

                        // Runs whether applying succeeded or not, so staged copies never outlive
                        // the call.
                        Cleanup(componentRevisions);
                    }

                    if (!updated)
                    {
                        Logging.FSLogError(Common.Logger.Base, "ApplyUpdate failed");
                        return false;
                    }
                }

                Logging.FSLog(Common.Logger.Base, "Updated " + identifiers);

                return true;
            }
            catch (Exception exception)
            {
                Logging.FSLogError(Common.Logger.Base, $"Exception\n{exception}");
            }

            return false;
        }

        private Location? GetManifest()
        {
            try
            {
                // Only files at the root are listed; the manifest is not searched for in
                // subdirectories.
                IEnumerable<Fetcher.Item> items = Fetcher.Enumerate(Fetcher.RootPath, Fetcher.ItemType.File);
                if (items.Count() < 1)
                {
                    Logging.FSLogError(Common.Logger.Base, "Enumerate failed " + ManifestFileName);
                    return null;
                }

                foreach (Fetcher.Item item in items)
                {
                    if (string.Compare(item.Name, ManifestFileName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // The size from the listing tells the Fetcher how much to read into
                            // the in-memory stream.
                            if (!Fetcher.Download(ManifestFileName, item.Size, stream))
                            {
                                Logging.FSLogError(Common.Logger.Base, "Download failed " + ManifestFileName);
                                return null;
                            }

                            // Writing leaves the position at the end; without rewinding, the
                            // deserializer would read nothing and throw.
                            stream.Seek(0, SeekOrigin.Begin);

                            XmlSerializer? deserializer = new(typeof(Location));
                            // Malformed XML throws, is logged by the catch, and then also falls
                            // through to the "Not found" log and a null result.
                            return (Location?)deserializer.Deserialize(stream);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.FSLogError(Common.Logger.Base, $"Exception{exception}");
            }

            Logging.FSLogError(Common.Logger.Base, "Not found " + ManifestFileName);
            return null;
        }

        /// <summary>
        /// Builds the list of revisions that still carry files to install, in ascending identifier
        /// order. Revisions are scanned from the highest directory name down, and the scan stops at
        /// the first revision whose files all match locally; that revision and everything older are
        /// left out. The ordering is by string, so "9" is scanned before "10".
        /// </summary>
        private List<Revision> GetComponentRevisions(Uri uri)
        {
            List<Revision> revisions = new();

            List<string> revDirectories = Fetcher.GetDirectories(uri);
            revDirectories.Sort((left, right) => string.Compare(right, left, StringComparison.InvariantCultureIgnoreCase));
            foreach (string revDirectory in revDirectories)
            {
                Revision revision = new(revDirectory);
                Uri revUri = uri.Append(revDirectory);

                foreach (string channelDirectory in Fetcher.GetDirectories(revUri))
                {
                    List<Mapping> channelMapping = new();
                    Uri channelUri = revUri.Append(channelDirectory);

                    foreach (string fileDirectory in Fetcher.GetDirectories(channelUri))
                    {
                        string local = string.Empty;
                        // The callback fills local through the ref argument; a blank result means
                        // the client wants no files from this channel and file directory pair.
                        Callback.Resolve(Component, channelDirectory, fileDirectory, ref local);

                        if (!string.IsNullOrWhiteSpace(local))
                        {
                            Uri remote = channelUri.Append(fileDirectory);
                            channelMapping.Add(new Mapping(remote, local));
                        }
                    }

                    foreach (Mapping mapping in channelMapping)
                    {
                        UpdateSet updateSet = GetUpdateSet(mapping);
                        // Remote directories with no files are dropped so they never get a staging
                        // directory.
                        if (updateSet.Files.Count > 0)
                        {
                            revision.Path.Add(new Revision.Location(mapping.Remote, mapping.Local, updateSet));
                        }
                    }
                }

                if (revision.Path.Count > 0)
                {
                    // Every file of this revision already matches its local hash, so it and older
                    // revisions are treated as installed.
                    if (revision.Path.All(location => location.UpdateSet.Files.All(file => file.Applied)))
                    {
                        break;
                    }
                }

                if (revision.Path.Count > 0)
                {
                    revisions.Add(revision);
                }
            }

            // Ascending order makes downloads and copies run oldest first, so a file present in
            // several revisions ends up with the newest copy.
            revisions.Sort((left, right) => string.Compare(left.Identifier, right.Identifier, StringComparison.InvariantCultureIgnoreCase));
            return revisions;
        }

        private UpdateSet GetUpdateSet(Mapping mapping)
        {
            string path = Uri.UnescapeDataString(Fetcher.Uri.MakeRelativeUri(mapping.Remote).ToString() ?? string.Empty);

            IEnumerable<Fetcher.Item> items = Fetcher.Enumerate(path, Fetcher.ItemType.File);
            if (items.Count() < 1)
            {
                return new UpdateSet(new List<FileStatus>());
            }

            UpdateSet updateSet = new(new List<FileStatus>());
            foreach (Fetcher.Item item in items)
            {
                // Applied starts false and stays false when the local file is missing, empty, slow
                // to read or unreadable, so such files count as needing an update.
                FileStatus fileStatus = new(item.Name, item.Size);

                string file = Path.Combine(mapping.Local, item.Name);
                if (File.Exists(file))
                {
                    FileInfo info = new(file);
                    // The whole file is buffered in memory to hash it in one call.
                    byte[] data = new byte[info.Length];

                    if (info.Length > 0)
                    {
                        try
                        {
                            using (Stream? stream = File.OpenRead(file))
                            {
                                // The read is bounded by Timeout; on expiry the file is logged and
                                // left unapplied rather than failing the update.
                                if (!stream.ReadAsync(data, 0, data.Length).Wait(Timeout))
                                {
                                    Logging.FSLogError(Common.Logger.Base, "ReadAsync timeout " + file);
                                }
                                else
                                {
                                    string hash = Convert.ToHexString(MD5.Create().ComputeHash(data));
                                    // ToHexString produces uppercase digits, so the comparison
                                    // ignores case to accept lowercase hashes from the listing.
                                    fileStatus.Applied = string.Compare(item.Hash, hash, StringComparison.CurrentCultureIgnoreCase) == 0;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Logging.FSLogError(Common.Logger.Base, $"Exception {file}\n{exception}");
                        }
                    }
                }

                updateSet.Files.Add(fileStatus);
            }

            return updateSet;
        }

        /// <summary>
        /// Creates a staging directory for every location first, so a creation failure aborts
        /// before any file is transferred. It then downloads, per location, every file in its set
        /// into that directory, including files whose local hash already matched.
        /// </summary>
        private bool DownloadUpdate(List<Revision> componentRevisions)
        {
            if (componentRevisions.Count < 1)
            {
                return true;
            }

            foreach (Revision revision in componentRevisions)
            {
                foreach (Revision.Location location in revision.Path)
                {
                    location.Staging = CreateTemporaryDirectory();
                    // CreateTemporaryDirectory returns an empty string on failure, and
                    // Directory.Exists is false for it.
                    if (!Directory.Exists(location.Staging))
                    {
                        Logging.FSLogError(Common.Logger.Base, "CreateTemporaryDirectory failed");
                        return false;
                    }
                }
            }

            // Download files into staging directories
            foreach (Revision revision in componentRevisions)
            {
                foreach (Revision.Location location in revision.Path)
                {
                    List<Tuple<string, long>> files = new();

                    foreach (var (Name, Size) in location.UpdateSet.Files)
                    {
                        // Same conversion to a root-relative, unescaped path as in GetUpdateSet,
                        // with the file name added.
                        string name = Uri.UnescapeDataString(Fetcher.Uri.MakeRelativeUri(location.Remote.Append(Name)).ToString() ?? string.Empty);
                        files.Add(new Tuple<string, long>(name, Size));
                    }

                    if (!Fetcher.Download(files, location.Staging ?? string.Empty))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private string CreateTemporaryDirectory()
        {
            try
            {
                // A random name under the user's temp directory keeps concurrent stagings apart.
                string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                Directory.CreateDirectory(directory);
                return directory;
            }
            catch (Exception exception)
            {
                Logging.FSLogError(Common.Logger.Base, $"Exception\n{exception}");
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies every staged file over its local target within one transaction and commits only
        /// after all copies and directory checks succeed. Any early return leaves the transaction
        /// uncommitted when the using block disposes it.
        /// </summary>
        private bool ApplyUpdate(List<Revision> revisions)
        {
            if (revisions.Count < 1)
            {
                return true;
            }

            // Seamless operation
            using (Transaction? transaction = Transaction.Create((uint)Timeout))
            {
                if (transaction == null)
                {
                    Logging.FSLogError(Common.Logger.Base, "Transaction.Create failed");
                    return false;
                }

                foreach (Revision revision in revisions)
                {
                    foreach (Revision.Location location in revision.Path)
                    {
                        // Local is set from the callback result, which was checked to be
                        // non-blank, so the null-forgiving operator holds.
                        if (!transaction.EnsureDirectory(location.Local!))
                        {
                            Logging.FSLogError(Common.Logger.Base, "Transaction.EnsureDirectory failed");
                            return false;
                        }

                        foreach (var (Name, _) in location.UpdateSet.Files)
                        {
                            string from = Path.Combine(location.Staging ?? string.Empty, Name);
                            string to = Path.Combine(location.Local ?? string.Empty, Name);

                            if (!transaction.CopyFileWithOverwrite(from, to))
                            {
                                Logging.FSLogError(Common.Logger.Base, "Transaction.CopyFileWithOverwrite failed");
                                return false;
                            }
                        }
                    }
                }

                // Nothing is reported as applied until this commit returns true.
                if (!transaction.Commit())
                {
                    Logging.FSLogError(Common.Logger.Base, "Transaction.Commit failed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes each staged file before its directory because Directory.Delete without the
        /// recursive flag needs an empty directory. Each delete has its own try, so one failure is
        /// logged and the remaining files and directories are still attempted.
        /// </summary>
        private void Cleanup(List<Revision> revisions)
        {
            try
            {
                foreach (Revision revision in revisions)
                {
                    foreach (Revision.Location location in revision.Path)
                    {
                        // Delete staged files
                        foreach (FileStatus file in location.UpdateSet.Files)
                        {
                            string name = Path.Combine(location.Staging ?? string.Empty, file.Name);
                            try
                            {
                                File.Delete(name);
                            }
                            catch (Exception exception)
                            {
                                Logging.FSLogError(Common.Logger.Base, $"File.Delete({name}) failed {exception}");
                            }
                        }

                        // Delete staging directory
                        try
                        {
                            Directory.Delete(location.Staging ?? string.Empty);
                        }
                        catch (Exception exception)
                        {
                            Logging.FSLogError(Common.Logger.Base, $"Directory.Delete({location.Staging}) failed {exception}");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.FSLogError(Common.Logger.Base, $"Cleanup failed {exception}");
            }
        }

        /// <summary>
        /// The null-conditional call makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            Fetcher?.Dispose();
            Fetcher = null;
        }

        /// <summary>
        /// Pairs a remote file directory with the local directory the callback resolved for it.
        /// </summary>
        private record Mapping(Uri Remote, string Local);

        private record UpdateSet(List<FileStatus> Files);

        /// <summary>
        /// Name and size come from the server listing; Applied records whether the local copy's MD5
        /// matched the listed hash.
        /// </summary>
        public record FileStatus(string Name, long Size)
        {
            public bool Applied { get; set; }
        }

        /// <summary>
        /// Identifier is the revision directory name, used for ordering and in the completion
        /// report.
        /// </summary>
        private record Revision(string Identifier)
        {
            public List<Location> Path { get; } = new();

            /// <summary>
            /// Staging is filled in by DownloadUpdate and read by ApplyUpdate and Cleanup.
            /// </summary>
            public record Location(Uri Remote, string Local, UpdateSet UpdateSet) : Mapping(Remote, Local)
            {
                public long Size { get; set; }
                public string? Staging { get; set; } = string.Empty;
            }
        }
    }
}
