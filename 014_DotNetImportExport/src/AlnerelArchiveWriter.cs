/*
 * Builds a zip backup from queued files, storing each under a product-named folder chosen by the
 * first root path that prefixes it, and adds an XML manifest that records every entry. Callers set
 * ArchivePath, MetadataFile and ProductName, register at least one root path with AddRootPath,
 * queue files with AddToArchive, then call CreateArchive. CreateArchive deletes any earlier
 * archive and compresses each file. It hashes each file with the shared SHA256 instance and
 * collects the entry name, digest and length. Those records, a canonical content hash, the machine
 * GUID when found and the Name value are written into the XML loaded from MetadataFile, which is
 * saved back to disk and stored as BackupMetaData.txt. Dispose releases the hash object, and a
 * later CreateArchive then fails with ObjectDisposedException once the zip is open.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IO.Compression;
using SyraRex;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using DotNetImportExport.Import;
using System.Text;
using System.Globalization;
using Microsoft.Win32;
using System.Xml;

namespace DotNetImportExport
{
    class AlnerelArchiveWriter : IDisposable
    {
        /// <summary>
        /// Pairs a directory prefix with the folder name that files under it are stored beneath;
        /// Type becomes the middle segment of the entry path.
        /// </summary>
        public class RootPathAttributes
        {
            public required string Path { get; set; }
            public required string Type { get; set; }
        }

        /// <summary>
        /// Checked in insertion order and the first entry whose Path prefixes a file wins, so a
        /// more specific root must be added before a broader root that contains it.
        /// </summary>
        public List<RootPathAttributes> RootPaths { get; set; } = new List<RootPathAttributes>();

        public String ArchivePath { get; set; }
        public String MetadataFile { get; set; }
        public String ProductName { get; set; }
        /// <summary>
        /// Written into the metadata root's Name element on every CreateArchive call; the empty
        /// default means the element is still set when this is never assigned.
        /// </summary>
        public String Name { get; set; } = string.Empty;

        private readonly String NameTag = "Name";
        readonly String FilesTag = "Files";
        readonly String FileTag = "File";
        readonly String EntryTag = "Entry";
        readonly String HashTag = "Hash";
        readonly String SizeTag = "Size";
        readonly String ContentHashTag = "ContentHash";
        readonly String MachineGuidTag = "MachineGuid";

        #region IDisposable
        public void Dispose()
        {
            m_hash?.Dispose();
            m_hash = null;
        }

        #endregion

        // Keeps track of files selected to be backed
        IList<string> _backupFilesList = new List<string>();
        /// <summary>
        /// Returns the live list, so callers can change it directly without the existence check
        /// that AddToArchive makes.
        /// </summary>
        public IList<string> BackupFilesList
        {
            get { return _backupFilesList; }
        }

        /// <summary>
        /// One instance is reused for every file hashed in CreateArchive; Dispose sets it to null.
        /// </summary>
        SHA256 m_hash = SHA256.Create();


        /// <summary>
        /// Only files that exist at this moment are queued, and nothing filters duplicates, so
        /// adding a path twice processes that file twice.
        /// </summary>
        public bool AddToArchive(String sourcePath)
        {
            if (File.Exists(sourcePath))
            {
                _backupFilesList.Add(sourcePath);
                return true;
            }

            return false;
        }

        public void AddRootPath(String rootPath, String pathType)
        {
            RootPaths.Add(new RootPathAttributes() { Path = rootPath, Type = pathType});
        }

        /// <summary>
        /// Returns false without touching the old archive if a queued file has disappeared since it
        /// was queued; other failures surface as exceptions.
        /// </summary>
        public bool CreateArchive()
        {
            // check argument fields first
            if ( ArchivePath == string.Empty ||
                MetadataFile == string.Empty ||
                ProductName == string.Empty ||
                RootPaths.Count == 0 )
            {
                Logging.FSLogError(Logger.General, "Preconditions to create archive were empty or incomplete.");
                
                throw new Exception("Preconditions are empty");
            }

            // Check of any filed necessary to create the archive are empty
            var archive_path = Utilities.RequiredSetting(ArchivePath, nameof(ArchivePath));
            var metadata_file = Utilities.RequiredSetting(MetadataFile, nameof(MetadataFile));
            var product_name = Utilities.RequiredSetting(ProductName, nameof(ProductName));

            foreach(var path in BackupFilesList)
            {
                if(!File.Exists(path))
                {
                    // File does not exist
                    return false;
                }
            }

            // archive has to be created fresh each time
            if ( File.Exists(archive_path))
            {
                File.Delete(archive_path);
            }

            // Throw an exception early if lock files are detected. This would likely result in an invalid archive
            // if we catch it late into writing the zip archive.
            FileLockChecker.CheckForLockFilesAndThrow(BackupFilesList);
            // Used only for the case-insensitive prefix test of file paths against root paths.
            var culture = new CultureInfo("en-US");

            using (ZipArchive archive = ZipFile.Open(archive_path, ZipArchiveMode.Create))
            {
                // Gather file hashes and compute
                
                // 1a) List of all files included in the backup
                // 1b) SHA256 including hash + length for each file added
                var hashAlgorithm = m_hash ?? throw new System.ObjectDisposedException(nameof(AlnerelArchiveWriter));
                // Each tuple holds the entry name inside the zip, the SHA256 digest of the source
                // file, and its length in bytes.
                var file_hashes = new List< Tuple< String, byte[], long >>();

                // Iterate through all the listed files and create the manifest for verification
                foreach (var file in BackupFilesList)
                {
                    string? relative_path = null;
                    string? path_sub_dir = null;

                    // Match files based on the root paths and their keys. For example, something to user root
                    foreach (var root_path in RootPaths)
                    {
                        var path = root_path.Path;
                        if (file.StartsWith(path, true, culture))
                        {
                            // Removes the root plus one separator, ignoring case; for example,
                            // root C:\Data and file C:\Data\Sub\a.txt give Sub\a.txt, and escaping
                            // makes the backslashes and dots in the root match literally.
                            relative_path = Regex.Replace(file, Regex.Escape(path + System.IO.Path.DirectorySeparatorChar), "", RegexOptions.IgnoreCase);
                            path_sub_dir = root_path.Type;
                            break;
                        }
                    }

                    // if not found, just add the file to the user root
                    if (string.IsNullOrEmpty(relative_path))
                    {
                        // With product name P, an unmatched D:\x\a.txt becomes P\UserRoot\a.txt;
                        // only the file name is kept, so unmatched files with the same name get
                        // the same entry name.
                        relative_path = product_name + Path.DirectorySeparatorChar + "UserRoot" + Path.DirectorySeparatorChar + Path.GetFileName(file);
                    }
                    else
                    {
                        // For example, root type Docs and relative path Sub\a.txt give
                        // P\Docs\Sub\a.txt.
                        relative_path = product_name + Path.DirectorySeparatorChar + path_sub_dir + Path.DirectorySeparatorChar + relative_path;
                    }

                    archive.CreateEntryFromFile(file, relative_path, CompressionLevel.SmallestSize);
                    // The source file is opened again for hashing, so the digest and length
                    // describe the uncompressed file on disk, not the zip entry.
                    using (FileStream file_stream = File.OpenRead(file))
                    {
                        file_hashes.Add(new Tuple<string, byte[], long>(relative_path, hashAlgorithm.ComputeHash(file_stream), file_stream.Length));
                    }
                }

                // 2) Add file list and hashes to metaData file
                {
                    // The metadata file on disk is modified and saved before it is copied into the
                    // zip, so after the call it also contains this archive's manifest.
                    var xml_document = XDocument.Load(metadata_file);
                    // Must run before the Files element is built, because computing the content
                    // hash sorts file_hashes in place; the Files list therefore follows ordinal
                    // entry-name order, not the order in which files were queued.
                    ApplyCloudSyncMetadata(xml_document, file_hashes);

                    var root = Utilities.RequiredElement(xml_document.Root, "root");

                    SetOrAddElementValue(root, NameTag, Name);

                    var files_element = new XElement(FilesTag);
                    foreach (var record in file_hashes)
                    {
                        files_element.Add(
                            new XElement(FileTag,
                                new XElement(EntryTag, record.Item1),
                                new XElement(HashTag, Convert.ToHexString(record.Item2)),
                                new XElement(SizeTag, record.Item3)
                            )
                        );
                    }

                    // Appended rather than replaced, unlike Name, so reusing one metadata file
                    // across calls leaves one Files element per archive.
                    root.Add(files_element);
                    xml_document.Save(metadata_file);

                    // AlnerelArchiveExtractor.OpenArchive looks for this fixed entry name to
                    // recognise an archive.
                    archive.CreateEntryFromFile(metadata_file, "BackupMetaData.txt", CompressionLevel.SmallestSize);
                }
            }

            Logging.FSLogInformation(Logger.General, $"Archive created succesfully in {archive_path}");
            return true;
        }

        private void ApplyCloudSyncMetadata(XDocument xmlDocument, List<Tuple<string, byte[], long>> hashes)
        {
            XElement root = xmlDocument.Root
                ?? throw new XmlException("Metadata file did not contain a root element.");

            SetOrAddElementValue(root, ContentHashTag, BuildCanonicalContentHash(hashes));

            // A missing machine GUID only logs a warning, and the archive is still completed
            // without that element.
            var machineGuid = GetMachineGuid();
            if (!string.IsNullOrWhiteSpace(machineGuid))
            {
                SetOrAddElementValue(root, MachineGuidTag, machineGuid);
                return;
            }

            Logging.FSLogWarning(Logger.General, "Unable to resolve machine GUID while creating archive metadata.");
        }

        /// <summary>
        /// Updates the first child with that name or appends one when there is none, so repeated
        /// runs overwrite the value rather than duplicate it.
        /// </summary>
        private static void SetOrAddElementValue(XElement root, string elementName, string value)
        {
            var element = root.Element(elementName);
            if (element == null)
            {
                root.Add(new XElement(elementName, value));
                return;
            }

            element.Value = value;
        }

        /// <summary>
        /// For each file, appends the entry name, its uppercase hex digest and its decimal length,
        /// each followed by a newline, e.g. "P\UserRoot\a.txt\n" then 64 hex characters, "\n12\n".
        /// It hashes the UTF-8 bytes of the whole text and returns that digest as uppercase hex.
        /// </summary>
        private static string BuildCanonicalContentHash(List<Tuple<string, byte[], long>> hashes)
        {
            // Ordinal sorting makes the result independent of queue order and culture; it reorders
            // the caller's list, not a copy.
            hashes.Sort((left, right) => StringComparer.Ordinal.Compare(left.Item1, right.Item1));

            var canonicalContent = new StringBuilder();
            foreach (var file in hashes)
            {
                canonicalContent.Append(file.Item1);
                canonicalContent.Append('\n');
                canonicalContent.Append(Convert.ToHexString(file.Item2));
                canonicalContent.Append('\n');
                canonicalContent.Append(file.Item3.ToString(CultureInfo.InvariantCulture));
                canonicalContent.Append('\n');
            }

            var canonicalBytes = Encoding.UTF8.GetBytes(canonicalContent.ToString());
            return Convert.ToHexString(SHA256.HashData(canonicalBytes));
        }

        /// <summary>
        /// Returns an empty string when the key or value is absent or the value is not a string,
        /// which the caller treats as unresolved.
        /// </summary>
        private static string GetMachineGuid()
        {
            return Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography",
                "MachineGuid",
                null
            ) as string ?? string.Empty;
        }
    }
}
