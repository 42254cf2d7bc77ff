/*
 * Opens a zip backup for reading, checks that it contains a non-empty BackupMetaData.txt entry,
 * and keeps that text for the caller. OpenArchive must succeed before ExtractToFolder does
 * anything. It keeps the file stream and the ZipArchive in fields, which CloseArchive and Dispose
 * release. Every failure in OpenArchive is raised as an AlnerelArchiveExtractorException whose
 * ErrorType separates a missing or unopenable file, a file that is not a zip, and a zip without
 * usable metadata.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SyraRex;
using System.Runtime.CompilerServices;

namespace DotNetImportExport.Import
{
    /// <summary>
    /// Carries an AlnerelArchiveExtractorError code so callers can branch on the kind of failure
    /// instead of parsing the message text.
    /// </summary>
    public class AlnerelArchiveExtractorException : Exception
    {
        private readonly AlnerelArchiveExtractorError _errorType;
        public AlnerelArchiveExtractorError ErrorType
        {
            get { return _errorType; }
        }

        public AlnerelArchiveExtractorException(AlnerelArchiveExtractorError errorType, string message)
            : base(message)
        {
            _errorType = errorType;
        }
    }

    public class AlnerelArchiveExtractor : IDisposable
    {
        public string ArchivePath { get; set; }
        /// <summary>
        /// Holds the text read by the last successful OpenArchive and is empty before one;
        /// CloseArchive does not clear it.
        /// </summary>
        public string MetadataFileData
        {
            get { return _MetadataFileData; }
        }

        /// <summary>
        /// Destination folder to copy archive files
        /// </summary>
        public string UserFolder { get; set; }

        #region IDisposable
        public void Dispose()
        {
            CloseArchive();
        }

        #endregion


        /// <summary>
        /// Decodes the entry with StreamReader defaults: UTF-8 unless a byte-order mark indicates
        /// another encoding.
        /// </summary>
        private string GetZipFileAsString(ZipArchiveEntry entry)
        {
            using (var stream = new StreamReader(entry.Open()))
            {
                return stream.ReadToEnd();
            }
        }

        /// <summary>
        /// Writes all archive files under a folder
        /// </summary>
        public bool ExtractToFolder(string folder)
        {
            // Returns false instead of throwing when no archive is open; the extraction itself
            // throws if a target file already exists.
            if (_archive != null)
            {
                _archive.ExtractToDirectory(folder);
                return true;
            }

            return false;
        }

        private ZipArchive? _archive = null;
        private FileStream? _zipToOpen = null;
        private String _MetadataFileData = "";

        /// <summary>
        /// Closes the archive
        /// </summary>
        public bool CloseArchive()
        {
            // The archive is disposed before the stream it reads, and both fields are set to null,
            // so later calls, including through Dispose, do nothing.
            if (_archive != null)
            {
                _archive.Dispose();
                _archive = null;
            }

            // force method to close the zipfile too
            if (_zipToOpen != null)
            {
                // Covers the case where the stream opened but the ZipArchive constructor failed,
                // leaving _archive null.
                _zipToOpen.Dispose();
                _zipToOpen = null;
            }

            return true;
        }

        /// <summary>
        /// Opens an archive to parse from
        /// </summary>
        public bool OpenArchive(Boolean bNeedMetadata = true)
        {
            // An empty path and a nonexistent file both map to ArchiveDoesNotExist.
            if (string.IsNullOrEmpty(ArchivePath))
            {
                throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveDoesNotExist, "Error");
            }

            if (!File.Exists(ArchivePath))
            {
                throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveDoesNotExist, "Error");
            }

            try
            {
                // Read access with FileShare.Read lets other readers open the file while it is
                // held but blocks writers until CloseArchive.
                _zipToOpen = new FileStream(ArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e)
            {
                Logging.FSLogError(Logger.General, "Error Opening the archive." + e.Message);
                // A permission or I/O failure while opening is also reported as
                // ArchiveDoesNotExist.
                throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveDoesNotExist, "Error Opening the archive." + e.Message);
            }

            try
            {
                _archive = new ZipArchive(_zipToOpen, ZipArchiveMode.Read);
            }
            catch (Exception e)
            {
                CloseArchive();
                Logging.FSLogError(Logger.General, "Not a zip file." + e.Message);
                throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveDoesNotExist, "Not a zip file." + e.Message);
            }

            ZipArchiveEntry? MetadataFileEntry = null;
            try
            {
                MetadataFileEntry = _archive.GetEntry("BackupMetaData.txt"); ;
                if (MetadataFileEntry == null)
                {
                    CloseArchive();
                    throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveNotAlnerelArchive, "Not a ALNEREL zip file. Does not contain BackupMetaData.txt");
                }
            }
            catch (AlnerelArchiveExtractorException)
            {
                // Rethrown unchanged so the missing-entry error is not rewrapped as
                // ArchiveNotAValidArchive by the general handler below.
                throw;
            }
            catch (Exception e)
            {
                CloseArchive();
                Logging.FSLogError(Logger.General, "Not a valid zip file." + e.Message);
                throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveNotAValidArchive, "Not a valid zip file." + e.Message);
            }

            _MetadataFileData = GetZipFileAsString(MetadataFileEntry);
            // An entry that exists but reads as empty text is rejected with the same error type as
            // a missing entry.
            if (string.IsNullOrEmpty(_MetadataFileData))
            {
                CloseArchive();
                Logging.FSLogError(Logger.General, "Not a ALNEREL zip file. Empty ALNEREL data");
                throw new AlnerelArchiveExtractorException(AlnerelArchiveExtractorError.ArchiveNotAlnerelArchive, "Not a ALNEREL zip file. Empty ALNEREL data");
            }

          // On success the archive stays open for ExtractToFolder until CloseArchive or Dispose.
          return true;
        }
    }
}
