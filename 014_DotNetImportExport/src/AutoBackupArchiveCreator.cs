/*
 * Writes an automatic backup archive and then prunes older backups in the same folder.
 * CreateBackup checks the settings properties, creates the backup folder if needed, registers
 * three labelled roots with the archive writer, and builds a temporary XML metadata file for it.
 * It then adds the user Settings tree and two shared files, and commits the archive. The temporary
 * metadata file is deleted whether or not this succeeds. AutoBackupPruner picks which backups to
 * delete from a list of paths and write times, so it can be tested without touching the disk.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DotNetImportExport {
    internal class AutoBackupArchiveCreator {
        /// <summary>
        /// Built by CreateMetadataFile; CreateMetaDataElement needs it, because elements must be
        /// created by the same document they are appended to.
        /// </summary>
        private XmlDocument _metaDataDocument = null;
        /// <summary>
        /// Set only after the metadata has been saved; CreateBackup's finally block deletes this
        /// path.
        /// </summary>
        private string _tempMetaDataFileName = null;

        #region properties
        public string BackupFileName { get; set; }
        public string UserRoot { get; set; }
        public string SharedRoot { get; set; }
        public string VoiceAssistantRoot { get; set; }
        public string MachineName { get; set; }
        public string Application { get; set; }
        public string ApplicationVersion { get; set; }
        public string BackupDate { get; set; }
        public string SupportedLanguages { get; set; } // separated by ';', for example: eng;ger;spa
        public string ArchiveTriggeringAutoBackup { get; set; }
        #endregion
        /// <summary>
        /// Every failure path throws, so the only value this method returns is true.
        /// </summary>
        public bool CreateBackup() {
            // Thrown an Exception if any precondition isn't set
            if (BackupFileName == String.Empty ||
                Application == String.Empty ||
                UserRoot == String.Empty ||
                SharedRoot == String.Empty ||
                VoiceAssistantRoot == String.Empty ||
                MachineName == String.Empty ||
                Application == String.Empty ||
                ApplicationVersion == String.Empty ||
                BackupDate == String.Empty ||
                SupportedLanguages == null) {
                SyraRex.Logging.FSLogError(Logger.General, "Preconditions to create AutoBackup file are empty or incomplete.");
                throw new Exception("Preconditions are empty.");
            }

            string backupFileName = Utilities.RequiredSetting(BackupFileName, nameof(BackupFileName));
            string application = Utilities.RequiredSetting(Application, nameof(Application));
            string userRoot = Utilities.RequiredSetting(UserRoot, nameof(UserRoot));
            string sharedRoot = Utilities.RequiredSetting(SharedRoot, nameof(SharedRoot));
            string voiceAssistantRoot = Utilities.RequiredSetting(VoiceAssistantRoot, nameof(VoiceAssistantRoot));
            // The backup file's directory is both where the archive goes and the folder
            // RemoveOldBackups scans later.
            string backupFolder = Utilities.RequiredSetting(System.IO.Path.GetDirectoryName(backupFileName), nameof(BackupFileName) + " folder");
            //Create the archive
            try {
                using (AlnerelArchiveWriter archiver = new AlnerelArchiveWriter()) {
                    try {
                        if (!Directory.Exists(backupFolder)) {
                            Directory.CreateDirectory(backupFolder);
                        }
                    } catch (Exception ex) {
                        SyraRex.Logging.FSLogError(Logger.General, "Cannot create autobackup folder." + ex.Message);
                        throw new Exception("Cannot create autobackup folder." + ex.Message);
                    }
                    // The labels passed to AddRootPath are fixed strings that identify which root
                    // each archived path came from.
                    archiver.ArchivePath = backupFileName;
                    archiver.ProductName = application;
                    archiver.AddRootPath(userRoot, "UserRoot");
                    archiver.AddRootPath(sharedRoot, "SharedRoot");
                    archiver.AddRootPath(voiceAssistantRoot, "VoiceAssistantRoot");

                    SyraRex.Logging.FSLogInformation(Logger.General, "Creating metadata for autobackup.");
                    //Create metadata data needed for backup
                    CreateMetadataFile();
                    archiver.MetadataFile = _tempMetaDataFileName;

                    // Add the settings
                    string userSettingsFolder = System.IO.Path.Combine(userRoot, "Settings");
                    string sharedIniFile = System.IO.Path.Combine(sharedRoot, "Settings", "Init", "JFW.ini");
                    string sharedFusionFile = System.IO.Path.Combine(voiceAssistantRoot, "Fusion.xaml");

                    // Every file under the user Settings folder is added, at any depth; if that
                    // folder is missing, the enumeration throws and the outer catch reports an
                    // archive failure.
                    foreach (string file in Directory.EnumerateFiles(userSettingsFolder, "*.*", SearchOption.AllDirectories)) {
                        archiver.AddToArchive(file);
                    }
                    // These two shared files are added by explicit path rather than by enumerating
                    // a folder.
                    archiver.AddToArchive(sharedIniFile);
                    archiver.AddToArchive(sharedFusionFile);
                    //Commit archive
                    archiver.CreateArchive();
                }
            } catch (Exception ex) {
                SyraRex.Logging.FSLogError(Logger.General, "Cannot create autobackup folder." + ex.Message);
                throw new Exception("Cannot create autobackup archive." + ex.Message);
            } finally {
                // remove temporary metadata file
                if (_tempMetaDataFileName != null) {
                    // This runs on success and on failure, so a failed archive still removes the
                    // temporary metadata file.
                    File.Delete(_tempMetaDataFileName);
                }
            }
            SyraRex.Logging.FSLogInformation(Logger.General, "AutoBackup created succesfully: " + backupFileName);
            //Remove old backups
            RemoveOldBackups(backupFolder);
            return true;
        }
        private void RemoveOldBackups(string backupFolder) {
            try {
                // Gather names and write times of the backup files
                List<(string FilePath, DateTime WriteTimeUtc)> backups = new List<(string FilePath, DateTime WriteTimeUtc)>();
                // Only the top level of the backup folder is searched, and only files with the
                // backup extension.
                foreach (string file in Directory.EnumerateFiles(backupFolder, $"*{AutoBackupPruner.BackupExtension}")) {
                    // The tuples feed AutoBackupPruner, which decides from the write times alone.
                    backups.Add((file, File.GetLastWriteTimeUtc(file)));
                }
                // Delete extra files older than last month or older than 100 most recent backups.
                foreach (string toDelete in AutoBackupPruner.SelectBackupsToRemove(backups, DateTime.UtcNow)) {
                    // Each deletion has its own try, so one file that cannot be removed does not
                    // stop the rest.
                    try {
                        File.Delete(toDelete);
                        SyraRex.Logging.FSLogInformation(Logger.General, "Removed old autobackup: " + toDelete);
                    } catch (Exception ex) {
                        SyraRex.Logging.FSLogWarning(Logger.General, "Cannot remove old autobackup " + toDelete + ". " + ex.Message);
                    }
                }
            }
            catch(Exception ex) {
                // A folder that cannot be listed only produces a warning.
                SyraRex.Logging.FSLogWarning(Logger.General, "Cannot examine the autobackup folder. " + ex.Message);
            }
        }
        /// <summary>
        /// All six values come from the properties; ArchiveTriggeringAutoBackup is read here but
        /// not checked in CreateBackup's precondition test.
        /// </summary>
        private void CreateMetadataFile() {
            string machineName = Utilities.RequiredSetting(MachineName, nameof(MachineName));
            string application = Utilities.RequiredSetting(Application, nameof(Application));
            string applicationVersion = Utilities.RequiredSetting(ApplicationVersion, nameof(ApplicationVersion));
            string backupDate = Utilities.RequiredSetting(BackupDate, nameof(BackupDate));
            string archiveTriggeringAutoBackup = Utilities.RequiredSetting(ArchiveTriggeringAutoBackup, nameof(ArchiveTriggeringAutoBackup));
            string supportedLanguages = Utilities.RequiredSetting(SupportedLanguages, nameof(SupportedLanguages));
            _metaDataDocument = new XmlDocument();
            XmlDeclaration xmlDeclaration = _metaDataDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            XmlElement root = _metaDataDocument.DocumentElement;
            // DocumentElement is still null at this point, so InsertBefore with a null reference
            // appends the declaration as the first node.
            _metaDataDocument.InsertBefore(xmlDeclaration, root);

            XmlElement backupElem = (XmlElement)_metaDataDocument.AppendChild(_metaDataDocument.CreateElement("BackupInfo"));
            // Populate the info in backupInfo element
            //
            backupElem.AppendChild(CreateMetaDataElement("MachineName", machineName));
            backupElem.AppendChild(CreateMetaDataElement("Application", application));
            backupElem.AppendChild(CreateMetaDataElement("ApplicationVersion", applicationVersion));
            backupElem.AppendChild(CreateMetaDataElement("BackupDate", backupDate));
            // The backup type is always "AutoBackup" and Comments is always empty for this writer.
            backupElem.AppendChild(CreateMetaDataElement("BackupType", "AutoBackup"));
            backupElem.AppendChild(CreateMetaDataElement("Comments", ""));
            backupElem.AppendChild(CreateMetaDataElement("ArchiveTriggeringAutoBackup", archiveTriggeringAutoBackup));
            backupElem.AppendChild(CreateMetaDataElement("SupportedLanguages", supportedLanguages));
            // GetTempFileName creates an empty, uniquely named file; Save then overwrites it with
            // the XML.
            _tempMetaDataFileName = System.IO.Path.GetTempFileName();
            _metaDataDocument.Save(_tempMetaDataFileName);
            SyraRex.Logging.FSLogInformation(Logger.General, "Metadata for AutoBackUp created succesfully: " + _tempMetaDataFileName);
        }

        private XmlElement CreateMetaDataElement(string elemName, string elementValue) {
            if(_metaDataDocument == null) {
                throw new InvalidOperationException("CreateMetaDataElement requires _metaDataDocument to be initialized.");
            }
            XmlElement elem = _metaDataDocument.CreateElement(elemName);
            elem.InnerText = elementValue;
            return elem;
        }

    }

    /// <summary>
    /// A pure function of the backup list and the given time, so it has no file system access.
    /// </summary>
    internal static class AutoBackupPruner {
        public const string BackupExtension = ".sbak";
        public const int MaximumBackupCount = 100;
        /// <summary>
        /// File time zero is the earliest file time, which File.GetLastWriteTimeUtc reports for a
        /// file that does not exist; such entries are never deleted and never count toward the
        /// limit.
        /// </summary>
        private static readonly DateTime UnknownWriteTime = DateTime.FromFileTimeUtc(0);
        public static List<string> SelectBackupsToRemove(IEnumerable<(string FilePath, DateTime WriteTimeUtc)> backups, DateTime nowUtc) {
            // A backup is too old when its write time is more than one calendar month before
            // nowUtc.
            var oldestAllowedUtc = nowUtc.AddMonths(-1);
            return backups
                .Where(backup => backup.WriteTimeUtc > UnknownWriteTime) // Ignore files with an invalid last write time
                .OrderByDescending(backup => backup.WriteTimeUtc)
                .ThenByDescending(backup => backup.FilePath, StringComparer.OrdinalIgnoreCase)
                .Where((backup, position) => position >= MaximumBackupCount || backup.WriteTimeUtc < oldestAllowedUtc)
                .Select(backup => backup.FilePath)
                .ToList();
        }
    }
}
