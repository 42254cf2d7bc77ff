/*
 * Turns XML export and import requests into archive operations and reports each outcome as a
 * result string from Utilities.ReturnResult or ReturnArchiveMetadataResult. CreateArchive runs in
 * stages: it picks the selected files, writes a pruned copy of the control block to a temporary
 * metadata file, configures an AlnerelArchiveWriter from the full control block, adds the files
 * and builds the archive. Each stage returns its own error code as soon as it fails. The temporary
 * file path is kept in a field that createMetadataFile sets, CreateArchive hands to the writer and
 * the finalizer deletes. GetArchiveMetadata reads the single BackupInfo block from an existing
 * archive, and ImportArchive passes its arguments to ImportArchiveRequestParser.
 */
using System.Linq;
using System.IO;
using System.Xml.Linq;
using DotNetImportExport.Import;
using System.Collections.Generic;
using System;
using SyraRex;

namespace DotNetImportExport.Export
{
    // Class wrapper around the functionality to Create and Restore archive that is 
    // Callable 
    public class ArchiveRequestParser
    {
        /// <summary>
        /// Error codes passed as the first argument to Utilities.ReturnResult; each value is the
        /// same text as its field name.
        /// </summary>
        private static class ExportErrors
        {
            public static string Success = "Success";
            public static string ArchiveRequestEmpty = "ArchiveRequestEmpty";
            public static string ArchiveRequestParsingError = "ArchiveRequestParsingError";
            public static string MetadataFileCreationError = "MetadataFileCreationError";
            public static string FileInRequestDoesNotExist = "FileInRequestDoesNotExist";
            public static string ArchiveRequestCreationError = "ArchiveRequestCreationError";
            public static string ArchiveRequestLockFiles = "ArchiveRequestLockFiles";
        };

        /// <summary>
        /// Added to the metadata copy when the control block's root has no direct child of this
        /// name, so older control blocks are stamped with version "3".
        /// </summary>
        private const string SchemaVersionElementName = "SchemaVersion";
        private const string SchemaVersionValue = "3";
        /// <summary>
        /// Holds the path of the most recent metadata temp file; null until createMetadataFile
        /// reaches GetTempFileName.
        /// </summary>
        string ? _tempMetaDataFileName = null;
        /// <summary>
        /// Whenever it returns, it returns true; malformed XML makes it throw instead, and
        /// CreateArchive reports that as MetadataFileCreationError.
        /// </summary>
        private bool createMetadataFile(string controlBlock)
        {
            var root = XDocument.Parse(controlBlock);

            //Prune non-alnerel entries //
            root.Descendants().Where(e => e.Name == "UserRoot" || e.Name == "BackupFile" || e.Name == "SharedRoot" || e.Name == "VoiceAssistantRoot").Remove();

            // Only direct children of the root are checked. For example,
            // <Root><Application>X</Application></Root> is saved as
            // <Root><SchemaVersion>3</SchemaVersion><Application>X</Application></Root>.
            if (root.Root != null && root.Root.Element(SchemaVersionElementName) == null)
            {
                root.Root.AddFirst(new XElement(SchemaVersionElementName, SchemaVersionValue));
            }

            // GetTempFileName creates an empty, uniquely named file, and Save then overwrites it.
            _tempMetaDataFileName = Path.GetTempFileName();
            root.Save(_tempMetaDataFileName);

            return true;
        }

        // Garbage Collector Destructor 
        ~ArchiveRequestParser()
        {
            try
            { // If temp file exisits delete it //
                // Skips the delete when no metadata file was ever created for this instance.
                if (!String.IsNullOrEmpty(_tempMetaDataFileName))
                {
                    File.Delete(_tempMetaDataFileName);
                }
            }
            catch (IOException)
            {
            }
        }

        // Main function to create an archive
        // File selection is an XML string
        // Control Block is an XML String

        public String CreateArchive(string fileSelection, string controlBlock, string name)
        {
            SyraRex.Logging.FSLogInformation(Logger.General, "Creating archive.");

            IEnumerable<XElement> selectThisFile;

            try
            {
                SyraRex.Logging.FSLogInformation(Logger.General, "Parsing file selection:" + fileSelection);

                // XDocument.Parse runs here, but the where clause is deferred. It first runs at
                // Any() below, inside this try, and runs again in the foreach later. The
                // comparison is case-sensitive, so "Yes" or "TRUE" does not select a file. File
                // elements are matched at any depth.
                selectThisFile = from file in XDocument.Parse(fileSelection).Descendants("File")
                                 where
                                      Utilities.RequiredValue(file.Attribute("selected"), "selected") == "yes" ||
                                      Utilities.RequiredValue(file.Attribute("selected"), "selected") == "true" ||
                                      Utilities.RequiredValue(file.Attribute("selected"), "selected") == "1"
                                 select file;

                if (!selectThisFile.Any())
                {
                    SyraRex.Logging.FSLogError(Logger.General, "No files selected to add in the archive.");
                    return Utilities.ReturnResult(ExportErrors.ArchiveRequestEmpty, "No files selected to add in the archive.");
                }
            }
            catch (Exception e)
            {
                // Unable to parse file selection
                SyraRex.Logging.FSLogError(Logger.General, "Cannot parse file selection." + e.Message);
                return Utilities.ReturnResult(ExportErrors.ArchiveRequestParsingError, "Cannot parse file selection." + e.Message, e);
            }

            SyraRex.Logging.FSLogInformation(Logger.General, "File selection parsed successfully.");

            // Copied out of the writer so the path can still be returned after the using block
            // disposes it.
            string? archivePath = default;

            // The using block disposes the writer on every early error return as well as on
            // success.
            using (DotNetImportExport.AlnerelArchiveWriter archive = new AlnerelArchiveWriter())
            {
                try
                {
                    SyraRex.Logging.FSLogInformation(Logger.General, "Creating Metadata file:" + controlBlock);

                    // Runs before the control block is checked for its required elements, so a
                    // control block that later fails still leaves a temp file behind.
                    createMetadataFile(controlBlock);
                }
                catch (Exception e)
                {
                    // Unable to parse control block and extract data in the control block. 
                    SyraRex.Logging.FSLogError(Logger.General, "Cannot create Metadata file." + e.Message);

                    return Utilities.ReturnResult(ExportErrors.MetadataFileCreationError, "Cannot create Metadata file." + e.Message, e);
                }
                SyraRex.Logging.FSLogInformation(Logger.General, "Metadata file created succesfully: "+ _tempMetaDataFileName);

                try
                {
                    SyraRex.Logging.FSLogInformation(Logger.General, "Parsing file selection's control block:" + controlBlock);

                    // Parses the original control block again, because the metadata copy has
                    // UserRoot, BackupFile, SharedRoot and VoiceAssistantRoot removed. Any
                    // exception thrown while reading these elements or their path attributes is
                    // reported as ArchiveRequestParsingError.
                    var controlBlockDoc = XDocument.Parse(controlBlock);
                    var controlBlockRootEl = Utilities.RequiredElement(controlBlockDoc.Root, "Root");
                    archive.ProductName = Utilities.RequiredElement(controlBlockRootEl.Element("Application"), "Application").Value;
                    archive.ArchivePath = Utilities.RequiredElement(controlBlockRootEl.Element("BackupFile"), "BackupFile").Value;

                    archivePath = archive.ArchivePath;

                    // Each root is registered under a label equal to its element name.
                    archive.AddRootPath(
                        Utilities.RequiredValue(Utilities.RequiredElement(controlBlockRootEl.Element("UserRoot"), "UserRoot").Attribute("path"), "path"),
                        "UserRoot");

                    archive.AddRootPath(
                        Utilities.RequiredValue(Utilities.RequiredElement(controlBlockRootEl.Element("SharedRoot"), "SharedRoot").Attribute("path"), "path"),
                        "SharedRoot");

                    archive.AddRootPath(
                        Utilities.RequiredValue(Utilities.RequiredElement(controlBlockRootEl.Element("VoiceAssistantRoot"), "VoiceAssistantRoot").Attribute("path"), "path"),
                        "VoiceAssistantRoot");


                    // The writer gets the pruned copy, so the metadata holds no root paths and no
                    // backup file location.
                    archive.MetadataFile = _tempMetaDataFileName;
                    archive.Name = name;
                }
                catch (Exception e)
                {
                    // Unable to parse control block and extract data in the control block. 
                    SyraRex.Logging.FSLogError(Logger.General, "Cannot parse file selection's Control Block." + e.Message);
                    return Utilities.ReturnResult(ExportErrors.ArchiveRequestParsingError, "Cannot parse file selection's Control Block." + e.Message, e);
                }
                SyraRex.Logging.FSLogInformation(Logger.General, "File selection's control block parsed successfully.");

                // Now Add all files to archive list
                try
                {
                    SyraRex.Logging.FSLogInformation(Logger.General, "Adding selected files to archive.");

                    // Counts selected entries that were skipped; the count is only logged.
                    int missingCount = 0;
                    foreach (var selectFile in selectThisFile)
                    {
                        // A missing path attribute gives null and is treated the same as a blank
                        // path.
                        string? filePath = selectFile.Attribute("path")?.Value;

                        if (string.IsNullOrWhiteSpace(filePath))
                        {
                            missingCount++;
                            SyraRex.Logging.FSLogWarning(Logger.General, "Skipping selected file with empty path.");
                            continue;
                        }

                        // A false result is treated as a missing file: it is skipped and does not
                        // fail the request.
                        if (!archive.AddToArchive(filePath))
                        {
                            missingCount++;
                            SyraRex.Logging.FSLogWarning(Logger.General, "Skipping missing selected file: " + filePath);
                        }
                    }

                    // The request fails only when nothing was added. For example, if 3 files are
                    // selected and 2 are missing, the archive is built with 1 file. When all are
                    // missing it returns ArchiveRequestEmpty, the same code as an empty selection.
                    if (!archive.BackupFilesList.Any())
                    {
                        SyraRex.Logging.FSLogError(Logger.General, "None of the selected files exist. missingCount=" + missingCount);
                        return Utilities.ReturnResult(ExportErrors.ArchiveRequestEmpty, "No existing files selected to add in the archive.");
                    }
                }
                catch (Exception e)
                {
                    SyraRex.Logging.FSLogError(Logger.General, "Archive Request cannot be created." + e.Message);
                    return Utilities.ReturnResult(ExportErrors.ArchiveRequestCreationError, "Archive Request cannot be created." + e.Message, e);
                }
                SyraRex.Logging.FSLogInformation(Logger.General, "Selected files added to archive successfully.");


                // Now creates the Archive
                try
                {
                    SyraRex.Logging.FSLogInformation(Logger.General, "Creating archive file.");

                    // The IOException catch must come before the general one, or it would never be
                    // reached. Subclasses such as FileNotFoundException are also reported as
                    // ArchiveRequestLockFiles.
                    archive.CreateArchive();
                }
                catch (IOException e)
                {
                    SyraRex.Logging.FSLogError(Logger.General, "Archive Request cannot be created because one or more files are locked." + e.Message);
                    return Utilities.ReturnResult(ExportErrors.ArchiveRequestLockFiles, "Archive Request cannot be created." + e.Message, e);
                }
                catch (Exception e)
                {
                    SyraRex.Logging.FSLogError(Logger.General, "Archive Request cannot be created." + e.Message);
                    return Utilities.ReturnResult(ExportErrors.ArchiveRequestCreationError, "Archive Request cannot be created." + e.Message, e);
                }
            }

            SyraRex.Logging.FSLogInformation(Logger.General, "Export was successful.");

            // The archive path from the control block is returned only on success.
            return Utilities.ReturnResult(ExportErrors.Success, "Archive created successfully", null, archivePath);
        }

        /// <summary>
        /// Only the message is escaped; metadata is inserted as it stands because it is XML. For
        /// example, success false with message "a&lt;b" gives &lt;result success="no"
        /// message="a&amp;lt;b"&gt;&lt;/result&gt;.
        /// </summary>
        static string ReturnArchiveMetadataResult(string metadata, bool success = true, string message = "Metadata available")
        {
            String ResultTemplate = @"<result success=""%1"" message=""%2"">%3</result>";

            return ResultTemplate.Replace("%1", success ? "yes" : "no").Replace("%2", System.Security.SecurityElement.Escape(message)).Replace("%3", metadata);
        }


        /// <summary>
        /// The archive must open, its metadata must parse as XML, and it must hold exactly one
        /// BackupInfo element at any depth; that element is returned as text inside the result
        /// wrapper.
        /// </summary>
        public String GetArchiveMetadata(String archivePath)
        {
            using (AlnerelArchiveExtractor archive = new AlnerelArchiveExtractor())
            {
                archive.ArchivePath = archivePath;
                try
                {
                    archive.OpenArchive();
                }
                catch (Exception e)
                {
                    Logging.FSLogError(Logger.General, "Unable to open the archive." + e.Message);

                    // The result has an empty body with success="no" and the exception message.
                    return ReturnArchiveMetadataResult("", false, e.Message);
                }

                // Close the achive
                archive.CloseArchive();

                if (!Utilities.IsValidXML(archive.MetadataFileData))
                {
                    Logging.FSLogError(Logger.General, "Metadata file is corrupted and is not a valid XML.");
                    return ReturnArchiveMetadataResult("", false, "Metadata file is corrupted and is not a valid XML.");
                };

                var articleDetails = from x in XDocument.Parse(archive.MetadataFileData).Descendants("BackupInfo")
                                     select x;

                // Zero or two or more BackupInfo elements fail in the same way; Count() and
                // First() each enumerate the query separately.
                if (articleDetails.Count() != 1)
                {
                    Logging.FSLogError(Logger.General, "Metadata file does not have a BackupInfo block or has more than one block.");
                    return ReturnArchiveMetadataResult("", false, "Metadata file does not have a BackupInfo block or has more than one block.");
                }

                return ReturnArchiveMetadataResult(articleDetails.First().ToString());
            }
        }

        // Pass the selation/section file as string to decode and restore an archive // 
        public String ImportArchive(string restoreInfo, string settingsXml, bool updateDatabaseSchema)
        {

            // A new parser is made for each call, so no import state is kept on this instance.
            ImportArchiveRequestParser parser = new ImportArchiveRequestParser();
            return parser.ImportArchive(restoreInfo, settingsXml, updateDatabaseSchema);
        }

    }
}
