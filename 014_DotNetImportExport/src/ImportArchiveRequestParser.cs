/*
 * Restores settings from a backup archive described by an XML restore request, in one fixed
 * sequence inside ImportArchive. It parses the request and the optional file selection and checks
 * the roots. It then extracts the archive into a randomly named folder under the user root, prunes
 * retired settings and upgrades voice profiles for older archives, and drops deselected files.
 * Optional merge, database update and auto backup follow, then lock checks, clearing of user
 * settings for overwrite, and copying of each root's extracted content into place. The parsed
 * request lives in _restoreInfo and is read again and again through GetElement and GetAttribute,
 * so ImportArchive must parse it before any helper runs. Success and most handled failures come
 * back as an XML string from ReturnResult.
 */
using DotNetImportExport.Import;
using SyraRex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Linq;
using static DotNetImportExport.Constants;
using static System.Environment;
using static System.IO.Directory;
using static System.IO.DirectoryInfo;
using static System.IO.FileInfo;
using static System.IO.Path;
using File = System.IO.File;


namespace DotNetImportExport
{
    /// <summary>
    /// Parses an import request, extracts the requested archive and restores its settings.<br/>
    /// Also contains ReturnResult to return the result as an xelement and CopyDirectory to copy the contents of a folder into another folder.
    /// </summary>
    class ImportArchiveRequestParser
    {
        /// <summary>
        /// Restore request info.
        /// </summary>
        private XDocument _restoreInfo;
        /// <summary>
        /// User root.
        /// </summary>
        private string _userRoot;
        /// <summary>
        /// Shared root.
        /// </summary>
        private string _sharedRoot;
        /// <summary>
        /// The directory containing the Voice assistant settings.
        /// </summary>
        private string _voiceAssistantDirectory;
        /// <summary>
        /// Archive to restore.
        /// </summary>
        private string _backupFileName;
        /// <summary>
        /// Temporary folder the archive is extracted into.
        /// </summary>
        private string _reconcilliationFolder;
        /// <summary>
        /// Reconcilliation options from the requesting program.
        /// </summary>
        private string _reconcillationOption;
        /// <summary>
        /// Settings type.
        /// </summary>
        private string _backupType;
        /// <summary>
        /// Reconcilliation type information.
        /// </summary>
        private ReconcilliationTypeInformation _reconcillationTypeInfo;
        /// <summary>
        /// Retired and ignored settings remover object.
        /// </summary>
        private RetiredAndIgnoredSettingsRemover _retiredAndIgnoredSettingsRemover;

        private string GetElement(string elementName)
        {
            // Searches the whole request at any depth and takes the first matching element in
            // document order. If ImportArchive has not yet filled _restoreInfo, it throws
            // InvalidOperationException. The Select is an identity projection and changes nothing.
            var elements = (_restoreInfo ?? throw new InvalidOperationException("_restoreInfo must be parsed before this operation runs.")).Descendants(elementName).Select(element => element);

            // A missing element is reported as the sentinel string "NoElement" rather than null.
            // Callers compare against that literal, so an element whose text is really "NoElement"
            // would look absent.
            if(elements.Any())
            {
                return elements.First().Value;
            }

            return "NoElement";
        }

        private string GetAttribute(string elementName, string attributeName)
        {
            // The sentinel "NoElementAttribute" is returned only when no element of that name
            // exists. Callers test for this literal to decide that a root path was not supplied.
            var attributes = (_restoreInfo ?? throw new InvalidOperationException("_restoreInfo must be parsed before this operation runs.")).Descendants(elementName).Select(element =>  element.Attribute(attributeName));

            if(attributes.Any())
            {
                return attributes.First().Value;
            }

            return "NoElementAttribute";
        }

        /// <summary>
        /// Imports settings from a supported archive.
        /// </summary>
        /// <param name="restoreInfo">Parameters for the import process.</param>
        /// <param name="settingsXml">File selection for the restore.</param>
        /// <param name="updateDatabaseSchmea">TRUE to update the database file, FALSE otherwise.</param>
        /// <returns>Returns xelement containing the result.</returns>
        public string ImportArchive(string restoreInfo, string settingsXml, bool updateDatabaseSchmea)
        {
            // Each handled failure below logs first and then returns an error code string. The
            // caller receives a result document instead of an exception.
            Logging.FSLogInformation(Logger.General, "Starting importing process.");
            try
            {
                Logging.FSLogInformation(Logger.General, "Parsing restore data:" + restoreInfo);
                // Any malformed request XML, including null input, ends here with
                // RestoreInfoBlockParseError. Nothing else has run at that point, so there is no
                // folder to clean up.
                _restoreInfo = XDocument.Parse(restoreInfo);
            }
            catch(Exception ex)
            {
                Logging.FSLogError(Logger.General, "Cannot parse restoreInfo selection." + ex.Message);
                return ReturnResult(ImportErrors.RestoreInfoBlockParseError, "Cannot parse restoreInfo selection." + ex.Message, ex);
            }

            // Stays null when no selection XML is given. In that case every extracted file is
            // imported, and overwrite mode deletes the entire user Settings folder instead of
            // deleting selectively.
            IEnumerable<XElement> changedSettings = null;
            if(!string.IsNullOrWhiteSpace(settingsXml))
            {
                try
                {
                    Logging.FSLogInformation(Logger.General, "Parsing file selection:" + settingsXml);
                    // Keeps only File entries whose selected attribute is not exactly "yes",
                    // "true" or "1", using a case-sensitive match. The result is the deselected
                    // list: those extracted files are discarded, and in overwrite mode those user
                    // files survive. ToList materializes it once, because Any and FirstOrDefault
                    // query it repeatedly later.
                    changedSettings = XDocument.Parse(settingsXml).Descendants("File").Where(file => Utilities.RequiredValue(file.Attribute("selected"), "selected") != "yes" && Utilities.RequiredValue(file.Attribute("selected"), "selected") != "true" && Utilities.RequiredValue(file.Attribute("selected"), "selected") != "1").ToList();
                }
                catch(Exception ex)
                {
                    Logging.FSLogError(Logger.General, "Cannot parse file selection." + ex.Message);
                    // Any exception thrown while reading the selection, including one from
                    // Utilities.RequiredValue, is reported as SettingsXmlParsingError. This path
                    // goes through Utilities.ReturnResult rather than this class's ReturnResult.
                    return Utilities.ReturnResult(ImportErrors.SettingsXmlParsingError, "Cannot parse file selection." + ex.Message, ex);
                }

                Logging.FSLogInformation(Logger.General, "File selection parsed successfully.");
            }
            Logging.FSLogInformation(Logger.General, "Restore data parse successfully.");


            // The user root is required and must already exist on disk. The temporary extraction
            // folder and the user Settings destination are both built beneath it.
            _userRoot = GetAttribute("UserRoot", "path");

            if(_userRoot == "NoElementAttribute")
            {
                Logging.FSLogError(Logger.General, "User root folder not specified." + _userRoot);
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "User root folder not specified." + _userRoot);
            }

            if(!Directory.Exists(_userRoot))
            {
                Logging.FSLogError(Logger.General, "User root folder does not exist." + _userRoot);
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "User root folder does not exist." + _userRoot);
            }

            // The shared root is checked the same way as the user root. Its Settings subfolder is
            // a copy destination, and its Init\JFW.ini is checked for locks later.
            _sharedRoot = GetAttribute("SharedRoot", "path");

            if(_sharedRoot == "NoElementAttribute")
            {
                Logging.FSLogError(Logger.General, "Shared root folder not specified." + _sharedRoot);
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "Shared root folder not specified." + _sharedRoot);
            }

            if(!Directory.Exists(_sharedRoot))
            {
                Logging.FSLogError(Logger.General, "Shared root folder does not exist." + _sharedRoot);
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "Shared root folder does not exist." + _sharedRoot);
            }

            // Unlike the other two roots, the voice assistant root is neither required nor checked
            // for existence here.
            _voiceAssistantDirectory = GetAttribute("VoiceAssistantRoot", "path");
            _backupFileName = GetElement("BackupFile");

            if(_backupFileName == "NoElement")
            {
                Logging.FSLogError(Logger.General, "_backupFileName not specified." + _userRoot);
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "_backupFileName not specified." + _userRoot);
            }


            // Path.GetRandomFileName yields a random name such as "ab12cd34.xyz", which gives a
            // folder like Settingsab12cd34.xyz. This keeps each import's extraction apart from the
            // live user Settings folder that sits beside it.
            var reconcilliationFolderName = @"Settings" + GetRandomFileName();
            _reconcilliationFolder = Combine(_userRoot, reconcilliationFolderName);
            // BackupType is kept with its original case. The auto backup step later compares it
            // case-sensitively against "AutoBackup" and "Migrate".
            _backupType = GetElement("BackupType");

            if(_backupType == "NoElement")
            {
                Logging.FSLogError(Logger.General, "BackupType element not present.");
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "BackupType element not present.");
            }

            // The option is lowercased and trimmed before comparison, so "Merge" and " merge "
            // both select merging. The sentinel is lowercased too, so a missing element can still
            // be recognised.
            _reconcillationOption = GetElement("Option").ToLower().Trim();
            if(_reconcillationOption == "NoElement".ToLower())
            {
                Logging.FSLogError(Logger.General, "Option element not present.");
                return ReturnResult(ImportErrors.RestoreInfoBlockBadParameter, "Option element not present.");
            }

            // This must run before extraction handling, because both the retired settings remover
            // and MergeSettings read _reconcillationTypeInfo.
            LoadReconcilliationData();
            // These are the final destinations: the live Settings folders under each root. Lock
            // checks, overwrite deletion and copying all work on them.
            var userRootSettingsFolder = Combine(_userRoot, "Settings");
            var sharedRootSettingsFolder = Combine(_sharedRoot, "Settings");
            // The extractor is disposed when this block ends, including on every early return
            // inside it.
            using(var zip = new AlnerelArchiveExtractor())
            {
                try
                {
                    Logging.FSLogInformation(Logger.General, "Opening archive: " + _backupFileName);
                    zip.ArchivePath = _backupFileName;
                    // An open failure returns NotAValidBackup before any extraction, so no
                    // temporary folder is removed on this path.
                    zip.OpenArchive(true);
                }
                catch(Exception ex)
                {
                    Logging.FSLogError(Logger.General, _backupFileName + "is not a valid Backup. Error: " + ex.Message);
                    return ReturnResult(ImportErrors.NotAValidBackup, _backupFileName + "is not a valid Backup. Error: " + ex.Message, ex);
                }

                Logging.FSLogInformation(Logger.General, "Archive opened successfully.");

                try
                {
                    Logging.FSLogInformation(Logger.General, "Extracting the archive into the reconciliation folder: " + _reconcilliationFolder);
                    // Extraction and closing share one try block. A failure in either removes
                    // whatever was partly written to the temporary folder and returns
                    // BackupExtractionError.
                    zip.ExtractToFolder(_reconcilliationFolder);
                    zip.CloseArchive();
                }
                catch(Exception ex)
                {
                    RemoveReconcilliationFolder();
                    Logging.FSLogError(Logger.General, "Cannot extract archive in folder " + _reconcilliationFolder + " . " + ex.Message);
                    return ReturnResult(ImportErrors.BackupExtractionError, "Cannot extract archive in folder " + _reconcilliationFolder + " . " + ex.Message, ex);
                }

                Logging.FSLogInformation(Logger.General, "Extracting archive into " + _reconcilliationFolder + " successful.");

                try
                {
                    Logging.FSLogInformation(Logger.General, "Removing retired settings.");
                    // The remover works inside the extracted folder and compares the archive's
                    // application and version. It uses the scripts folder, ignore list file and
                    // file classification from the request. Once built, it is also what
                    // ReturnResult reads to report ignored settings.
                    _retiredAndIgnoredSettingsRemover = new RetiredAndIgnoredSettingsRemover(
                        _reconcilliationFolder,
                        GetElement("Application"),
                        GetElement("ApplicationVersion"),
                        GetElement("ScriptsFolder"),
                        GetElement("IgnoreSettingsListFile"),
                        _reconcillationTypeInfo);
                    // A newer archive is rejected outright. An older one goes through the software
                    // check and then retired-settings removal. Any other version relation skips
                    // both and imports the archive as extracted.
                    if(_retiredAndIgnoredSettingsRemover.ImportVersionType == RetiredAndIgnoredSettingsRemover.ImportFromVersionType.ImportFromNewerVersion)
                    {
                        Logging.FSLogError(Logger.General, "Cannot import from a backup created using a later version of JAWS into a older version.");
                        return ReturnResult(ImportErrors.ImportingFromNewerVersionIntoOlderVersion, "Cannot import from a backup created using a later version of JAWS into a older version.");
                    }
                    else if(_retiredAndIgnoredSettingsRemover.ImportVersionType == RetiredAndIgnoredSettingsRemover.ImportFromVersionType.ImportFromOlderVersion)
                    {
                        if(_retiredAndIgnoredSettingsRemover.LeaseyExists)
                        {
                            Logging.FSLogError(Logger.General, "Migration of settings is not possible as Leasey software has been detected.");
                            return ReturnResult(ImportErrors.LeaseyProductExists, "Migration of settings is not possible as Leasey software has been detected.");
                        }
                        // Removal runs only for older archives, after the software check has
                        // passed. It prunes retired and ignored settings from the extracted copy
                        // before anything reaches the live folders.
                        _retiredAndIgnoredSettingsRemover.Remove();
                    }
                    
                }
                catch(Exception ex)
                {
                    Logging.FSLogError(Logger.General, "Cannot remove retired settings" + ex.Message);
                    RemoveReconcilliationFolder();
                    // The code sent for this failure is the string "RetiredSettingsRemovalFailed",
                    // which differs from the field name.
                    return ReturnResult(ImportErrors.RetiredAndIgnoredSettingsRemovalFailed, "Cannot remove retired settings" + ex.Message, ex);
                }

                Logging.FSLogInformation(Logger.General, "Remove retired settings successful.");

                // The voice profile upgrade runs only when the archive comes from an older
                // version. The request's ApplicationVersion must also be one that
                // VoiceProfileMigration accepts as a target.
                if(_retiredAndIgnoredSettingsRemover.ImportVersionType == RetiredAndIgnoredSettingsRemover.ImportFromVersionType.ImportFromOlderVersion
                    && VoiceProfileMigration.IsSupportedTargetVersion(GetElement("ApplicationVersion")))
                {
                    try
                    {
                        Logging.FSLogInformation(Logger.General, "Upgrading migrated voice profiles.");
                        // Tells the migration whether the extracted tree uses the Schema2 layout.
                        // That layout nests per-root folders under the application folder.
                        bool nested = Constants.archiveType == Constants.ArchiveType.Schema2;
                        VoiceProfileMigration.Result migration = VoiceProfileMigration.UpgradeExtractedArchive(
                            _reconcilliationFolder,
                            GetElement("Application"),
                            nested);
                        // The three counts come from the migration result and are only logged.
                        // They do not affect the outcome of the import.
                        Logging.FSLogInformation(Logger.General, string.Format(
                            "VPF migration - examined {0} files, added {1} JawsAI sections and preserved {2}.",
                            migration.FilesExamined, migration.SectionsAdded, migration.ExistingSectionsPreserved));
                    }
                    catch(Exception ex)
                    {
                        Logging.FSLogError(Logger.General, "Cannot upgrade migrated voice profiles. " + ex.Message);
                        RemoveReconcilliationFolder();
                        return ReturnResult(ImportErrors.VoiceProfileMigrationFailed, "Cannot upgrade migrated voice profiles. " + ex.Message, ex);
                    }
                }

                // Deselected files are removed from the extracted copy before merging and copying,
                // so they never replace the user's current files.
                if(changedSettings != null && changedSettings.Any())
                {
                    // Each pair maps an extracted root folder to its live destination. A file
                    // under <temp>\<App>\UserRoot\Settings maps to <user root>\Settings, and a
                    // file under VoiceAssistantRoot maps to the voice assistant directory.
                    var reconcilliationFolderItems = new List<Tuple<string, string>>()
                    {
                        new Tuple<string, string>(Combine(_reconcilliationFolder, GetElement("Application"), "UserRoot", "Settings"), userRootSettingsFolder),
                        new Tuple<string, string>(Combine(_reconcilliationFolder, GetElement("Application"), "SharedRoot", "Settings"), sharedRootSettingsFolder),
                        new Tuple<string, string>(Combine(_reconcilliationFolder, GetElement("Application"), "VoiceAssistantRoot"), _voiceAssistantDirectory)
                    };

                    // The file list is taken as an array up front, so deleting files inside the
                    // loop does not change what is enumerated.
                    var reconcilliationFiles = Directory.GetFiles(_reconcilliationFolder, "*", SearchOption.AllDirectories);
                    foreach(var reconcilliationFile in reconcilliationFiles)
                    {
                        string reconcilliationFileRemapped = string.Empty;
                        foreach(Tuple<string, string> folderItem in reconcilliationFolderItems)
                        {
                            // The first prefix that matches, ignoring case, wins. The +1 skips the
                            // separator that follows the prefix. For example,
                            // C:\U\SettingsX\App\UserRoot\Settings\Init\a.ini becomes
                            // C:\U\Settings\Init\a.ini.
                            if(reconcilliationFile.StartsWith(folderItem.Item1, StringComparison.OrdinalIgnoreCase))
                            {
                                reconcilliationFileRemapped = Combine(folderItem.Item2, reconcilliationFile[(folderItem.Item1.Length + 1)..]);
                                break;
                            }
                        }

                        if(string.IsNullOrWhiteSpace(reconcilliationFileRemapped))
                        {
                            // A file outside all three mapped roots is matched by its own
                            // extracted path instead.
                            reconcilliationFileRemapped = reconcilliationFile;
                        }
                        

                        // Selection paths are compared, ignoring case, with destination paths. A
                        // File entry without a path attribute never matches.
                        var eligibleElement = changedSettings.FirstOrDefault(element => element.Attribute("path")?.Value.Equals(reconcilliationFileRemapped, StringComparison.OrdinalIgnoreCase) ?? false);
                        if(eligibleElement != null)
                        {
                            File.Delete(reconcilliationFile);
                        }
                    }
                }

                // Merging reconciles the extracted files against the user's existing settings
                // before copying. The "overwrite" option and any other value skip this step.
                if(_reconcillationOption == "merge")
                {
                    try
                    {
                        // do the reconcilliation.
                        Logging.FSLogInformation(Logger.General, "Merging settings.");
                        MergeSettings();
                        Logging.FSLogInformation(Logger.General, "Merge successful.");
                    }
                    catch(Exception ex)
                    {
                        RemoveReconcilliationFolder();
                        Logging.FSLogError(Logger.General, "Merging failed. " + _reconcilliationFolder + " . " + ex.Message);
                        return ReturnResult(ImportErrors.MergeFailed, "Merging failed. " + _reconcilliationFolder + " . " + ex.Message, ex);
                    }
                }

                // A database update failure is only logged as a warning, and the import continues.
                if(updateDatabaseSchmea)
                {
                    try
                    {
                        Logging.FSLogInformation(Logger.General, "Updating Database.");
                        UpdateDatabase();
                        Logging.FSLogInformation(Logger.General, "Database Update successful.");
                    }
                    catch(Exception ex)
                    {
                        Logging.FSLogWarning(Logger.General, "Database file update failed." + ex.Message);
                    }
                }

                try
                {
                    //auto back up; migrate does not need a back up
                    if(_backupType != "AutoBackup" && _backupType != "Migrate" && Directory.Exists(userRootSettingsFolder))
                    {
                        Logging.FSLogInformation(Logger.General, "Creating auto backup data.");
                        // The auto backup runs after merging and the database update but before
                        // any live file is deleted or overwritten. It captures the user's settings
                        // as they were before this import changed them.
                        CreateAutoBackup();
                    }
                }
                catch(Exception ex)
                {
                    Logging.FSLogError(Logger.General, "Autoback creation failed." + ex.Message);
                    RemoveReconcilliationFolder();
                    return ReturnResult(ImportErrors.AutobackupFailed, "Autoback creation failed." + ex.Message, ex);
                }

                try
                {
                    // The live user folder, the shared JFW.ini and the voice assistant folder are
                    // checked for locks before deletion or copying starts. Only an IOException is
                    // turned into SettingsFolderInUse here.
                    FileLockChecker.CheckForLockFilesAndThrow(userRootSettingsFolder);
                    FileLockChecker.CheckForLockFileAndThrow(Combine(sharedRootSettingsFolder, "Init", "JFW.ini"));
                    FileLockChecker.CheckForLockFilesAndThrow(_voiceAssistantDirectory);
                }
                catch(IOException e)
                {
                    Logging.FSLogError(Logger.General, "One or more files in the user settings are lock." + e.Message);
                    RemoveReconcilliationFolder();
                    return ReturnResult(ImportErrors.SettingsFolderInUse, "One or more files in the user settings are lock" + e.Message, e);
                }

                // Overwrite clears the user's existing settings first, so only extracted files and
                // the deselected files that were kept end up in the user Settings folder.
                if(_reconcillationOption.Equals("overwrite") && Directory.Exists(userRootSettingsFolder))
                {
                    try
                    {
                        if(changedSettings != null && changedSettings.Any())
                        {
                            var userSettingsFiles = Directory.GetFiles(userRootSettingsFolder, "*", SearchOption.AllDirectories);
                            foreach(var userSettingsFile in userSettingsFiles)
                            {
                                // A live file is kept only when its full path matches a deselected
                                // entry, ignoring case. Every other file in the user Settings
                                // folder is deleted.
                                var eligibleElement = changedSettings.FirstOrDefault(element => element.Attribute("path")?.Value.Equals(userSettingsFile, StringComparison.OrdinalIgnoreCase) ?? false);
                                if(eligibleElement == null)
                                {
                                    File.Delete(userSettingsFile);
                                }
                            }
                        }
                        else
                        {
                            // Without a selection, the whole user Settings folder is removed.
                            // CopyDirectory recreates it during copying.
                            Directory.Delete(userRootSettingsFolder, true);
                        }
                    }
                    catch(Exception ex)
                    {
                        Logging.FSLogError(Logger.General, "User Settings Deletion Failed " + userRootSettingsFolder + " . " + ex.Message);
                        RemoveReconcilliationFolder();
                        return ReturnResult(ImportErrors.SettingsDeletionFailed, "User Settings Deletion Failed " + userRootSettingsFolder + " . " + ex.Message, ex);
                    }
                }

                try
                {
                    // The three roots are copied in this order. A failure stops the remaining
                    // copies, and files already copied stay in place.
                    CopySettings(userRootSettingsFolder, "UserRoot");
                    CopySettings(sharedRootSettingsFolder, "SharedRoot");
                    CopySettings(_voiceAssistantDirectory, "VoiceAssistantRoot");
                }
                catch(Exception ex)
                {
                    Logging.FSLogError(Logger.General, "Failed to copy contents from the reconciliation folder." + ex.Message);
                    // A copy failure is reported with the SettingsFolderInUse code.
                    return ReturnResult(ImportErrors.SettingsFolderInUse, "Failed to copy contents from the reconciliation folder." + ex.Message, ex);
                }
                finally
                {
                    // The finally block removes the temporary folder both after a successful copy
                    // and after a copy failure. It runs before the return inside the catch
                    // completes.
                    RemoveReconcilliationFolder();
                }
            }

            Logging.FSLogInformation(Logger.General, "Import was successful.");
            return ReturnResult(ImportErrors.Success, "Import was successful.");
        }

        /// <summary>
        /// Load information about reconcilliation data and folder options.
        /// </summary>
        private void LoadReconcilliationData()
        {
            // The FileClassifier element is passed as text. If it is absent, the "NoElement"
            // sentinel is passed instead.
            _reconcillationTypeInfo = new ReconcilliationTypeInformation(GetElement("FileClassifier"));
        }

        /// <summary>
        /// Reconcile settings.
        /// </summary>
        private void MergeSettings()
        {
            // The reconciler compares the user and shared folders with the extracted archive
            // folder, using the file classification loaded earlier.
            SettingsReconciler reconciler = new SettingsReconciler
            {
                UserFolder = _userRoot,
                SharedFolder = _sharedRoot,
                ReconcilliationArchiveFolder = _reconcilliationFolder,
                FileReconcilliationTypeInformation = _reconcillationTypeInfo,
                Product = GetElement("Application"),
            };
            // Only "update", ignoring case and surrounding spaces, makes the archive's values win.
            // Any other value, including a missing Conflict element, keeps the user's existing
            // settings.
            var conflictOption = GetElement("Conflict").ToLower().Trim();
            reconciler.ReconcileOption = conflictOption == "update" ? SettingsReconciler.ReconcilliationType.UpdateFromArchive : SettingsReconciler.ReconcilliationType.KeepUserSetting;
            reconciler.ProductVersion = GetElement("ApplicationVersion");
            reconciler.Reconcile();
        }

        private void CreateAutoBackup()
        {
            // Any request element that is absent reaches the backup creator as the literal
            // "NoElement". ArchiveTriggeringAutoBackup records which archive caused this backup.
            AutoBackupArchiveCreator autoBackup = new AutoBackupArchiveCreator
            {
                UserRoot = _userRoot,
                SharedRoot = _sharedRoot,
                VoiceAssistantRoot = _voiceAssistantDirectory,
                Application = GetElement("Application"),
                ApplicationVersion = GetElement("ApplicationVersion"),BackupDate = GetElement("BackupDate"),
                MachineName = GetElement("MachineName"),
                BackupFileName = GetElement("AutoBackupFile"),
                ArchiveTriggeringAutoBackup = GetElement("BackupFile"),
                SupportedLanguages = GetElement("SupportedLanguages")
            };
            autoBackup.CreateBackup();
        }

        /// <summary>
        /// Update product database.
        /// </summary>
        private void UpdateDatabase()
        {

            // The database manager works only on the extracted folder and the application name.
            // Live settings folders are not touched by this step.
            DBManager DBUpdate = new DBManager()
            {
                ReconcilationFolder = _reconcilliationFolder,
                ProductName = GetElement("Application"),
            };
            DBUpdate.Update();
        }


        /// <summary>
        /// Copy settings from the reconcilliation folder after reconcilliation in into the appropriate place.
        /// </summary>
        /// <param name="destinationSettingsFolder">Folder the settings are copied to.</param>
        /// <param name="rootType">root type.</param>
        private void CopySettings(string destinationSettingsFolder, string rootType)
        {
            // Under Schema1 there is no separate shared root tree, so shared settings are not
            // copied at all.
            if(Constants.archiveType == ArchiveType.Schema1 && rootType.Equals("SharedRoot"))
            {
                return;
            }
            var reconcilliationFolder = Utilities.RequiredSetting(_reconcilliationFolder, "_reconcilliationFolder");
            string rootPath = string.Empty;

            // The voice assistant tree always sits directly under the application folder, whatever
            // the schema. Under Schema2, user and shared settings sit under
            // <App>\<rootType>\Settings. Under Schema1 there is a single <App>\Settings folder.
            if(rootType.Equals("VoiceAssistantRoot"))
            {
               rootPath = Combine(reconcilliationFolder, GetElement("Application"), rootType);
            }
            else if(Constants.archiveType == ArchiveType.Schema2)
            {
                rootPath = Combine(reconcilliationFolder, GetElement("Application"), rootType, "Settings");
            }
            else
            {
                rootPath = Combine(reconcilliationFolder, GetElement("Application"), "Settings");
            }
            
            // A root that is absent from the archive is skipped silently, leaving that destination
            // unchanged.
            if(Directory.Exists(rootPath))
            {
                Logging.FSLogInformation(Logger.General, "Copying contents from: " + rootPath + " \n to the settings folder: " + destinationSettingsFolder);
                CopyDirectory(rootPath, destinationSettingsFolder);
            }
        }

        /// <summary>
        /// Remove the reconcilliation folder.
        /// </summary>
        private void RemoveReconcilliationFolder()
        {
            try
            {
                // The folder path is empty or null only when this runs before the name was
                // generated.
                if(!string.IsNullOrEmpty(_reconcilliationFolder))
                {
                    Delete(_reconcilliationFolder, true);
                }
            }
            catch(Exception ex)
            {
                // A failed cleanup is logged and swallowed, so it never replaces the error code
                // that the caller is about to return.
                Logging.FSLogError(Logger.General, "Removing reconcilliation and original settings folder failed: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Import result codes.
        /// </summary>
        public static class ImportErrors
        {
            /// <summary>
            /// Successful import.
            /// </summary>
            public static string Success = "Success";

            /// <summary>
            /// Parse error for restore info.
            /// </summary>
            public static string RestoreInfoBlockParseError = "RestoreInfoBlockParseError";

            /// <summary>
            /// Restore info bad parameter.
            /// </summary>
            public static string RestoreInfoBlockBadParameter = "RestoreInfoBlockBadParameter";

            /// <summary>
            /// Not a valid archive.
            /// </summary>
            public static string NotAValidBackup = "NotAValidBackup";

            /// <summary>
            /// Extraction failed.
            /// </summary>
            public static string BackupExtractionError = "BackupExtractionError";

            /// <summary>
            /// Auto archive failed.
            /// </summary>
            public static string AutobackupFailed = "AutobackupFailed";


            /// <summary>
            /// Importing from newer version into older version.
            /// </summary>
            public static string ImportingFromNewerVersionIntoOlderVersion = "ImportingFromNewerVersionIntoOlderVersion";

            /// <summary>
            /// Retired settings removal failed.
            /// </summary>
            public static string RetiredAndIgnoredSettingsRemovalFailed = "RetiredSettingsRemovalFailed";

            /// <summary>
            /// Merge failed.
            /// </summary>
            public static string MergeFailed = "MergeFailed";

            /// <summary>
            /// Settings folder is being used.
            /// </summary>
            public static string SettingsFolderInUse = "SettingsFolderInUse";

            /// <summary>
            /// Settings deletion failed.
            /// </summary>
            public static string SettingsDeletionFailed = "SettingsDeletionFailed";

            /// <summary>
            /// From reconcilliation folder to settings failed.
            /// </summary>
            public static string FatalMoveReconcilliationFolderToSettingsFailed = "FatalMoveReconcilliationFolderToSettingsFailed";

            /// <summary>
            /// Leasey product exists.
            /// </summary>
            public static string LeaseyProductExists = "LeaseyProductExists";

            /// <summary>
            /// VPF migration failed.
            /// </summary>
            public static string VoiceProfileMigrationFailed = "VoiceProfileMigrationFailed";

            /// <summary>
            /// Settings xml parsing failed.
            /// </summary>
            public static string SettingsXmlParsingError = "SettingsXmlParsingError";
        }

        /// <summary>
        /// Returns the result in xelement.
        /// </summary>
        /// <param name="errorCode">Result for creation or restoration.</param>
        /// <param name="message">Result message.</param>
        /// <param name="e">Exception thrown.</param>
        /// <returns>Result in xml form.</returns>
        public string ReturnResult(string errorCode, string message = "Archive created successfully", Exception e = null)
        {
            XElement result = new XElement("result");
            var status = "yes";
            // Status is "yes" only when the code equals "Success", the value of
            // ImportErrors.Success. Every other code produces "no".
            if(errorCode != "Success")
            {
                status = "no";
            }
            XAttribute resultStatus = new XAttribute("success", status);
            XAttribute messageText = new XAttribute("message", message);
            XAttribute errorCodes = new XAttribute("code", errorCode);

            // When an exception is passed, its message and stack trace are joined by a newline
            // into an ErrorException child element.
            if(e != null)
            {
                string errorMessageString = e.Message + NewLine + e.StackTrace;
                XElement errorNode = new XElement("ErrorException", errorMessageString);
                result.Add(errorNode);
            }

            result.Add(resultStatus);
            result.Add(messageText);
            result.Add(errorCodes);
            // The ignored-settings section is appended to every result, success or failure,
            // whenever the remover has been created.
            AddIgnoredEntiresSection(result);
            return result.ToString();
        }

        /// <summary>
        /// Adds ignored entries section to output element
        /// </summary>
        /// <param name="result">Result element.</param>
        private void AddIgnoredEntiresSection(XElement result)
        {
            // The remover is null when failure happened before it was created, so those early
            // results have no ignored section.
            if(_retiredAndIgnoredSettingsRemover != null)
            {
                XElement ignoredItems = new XElement("SettingsIgnored");
                // Only entries flagged to show a message are reported. The section is attached
                // only if at least one entry was added.
                bool foundUnIgnoredItem = false;
                if(_retiredAndIgnoredSettingsRemover.IgnoredIniFiles.Any() || _retiredAndIgnoredSettingsRemover.IgnoredIniSettings.Any())
                {
                    foreach(var ignoredIniFile in _retiredAndIgnoredSettingsRemover.IgnoredIniFiles)
                    {
                        if(ignoredIniFile.ShouldDisplayMessage)
                        {
                            foundUnIgnoredItem = true;
                            XElement ignored = new XElement("Ignored");
                            XAttribute messageType = new XAttribute("type", "file");
                            XAttribute fileName = new XAttribute("name", ignoredIniFile.Filename);
                            XAttribute message = new XAttribute("Message", ignoredIniFile.Message);
                            ignored.Add(messageType);
                            ignored.Add(fileName);
                            ignored.Add(message);
                            ignoredItems.Add(ignored);
                        }
                    }

                    foreach(var ignoredIniSetting in _retiredAndIgnoredSettingsRemover.IgnoredIniSettings)
                    {
                        if(ignoredIniSetting.ShouldDisplayMessage)
                        {
                            XElement ignored = new XElement("Ignored");
                            XAttribute messageType = new XAttribute("type", "settings");
                            // Settings entries are named section.option. For example, section
                            // Voice with option Rate gives the name Voice.Rate.
                            XAttribute fileName = new XAttribute("name", ignoredIniSetting.Section + "." + ignoredIniSetting.Option);
                            XAttribute message = new XAttribute("Message", ignoredIniSetting.Message);
                            foundUnIgnoredItem = true;
                            ignored.Add(messageType);
                            ignored.Add(fileName);
                            ignored.Add(message);
                            ignoredItems.Add(ignored);
                        }
                    }
                }

                bool foundIgnoredScriptsFolders = false;
                // The scripts message is checked on its own, outside the ini guard above. It adds
                // one fixed-name entry carrying the combined message.
                if(!string.IsNullOrWhiteSpace(_retiredAndIgnoredSettingsRemover.IgnoredJSBFilesMessage))
                {
                    XElement ignored = new XElement("Ignored");
                    XAttribute messageType = new XAttribute("type", "jsbfile");
                    XAttribute fileName = new XAttribute("name", "jsbfiles_removed");
                    XAttribute message = new XAttribute("Message", _retiredAndIgnoredSettingsRemover.IgnoredJSBFilesMessage);
                    ignored.Add(messageType);
                    ignored.Add(fileName);
                    ignored.Add(message);
                    ignoredItems.Add(ignored);
                    foundIgnoredScriptsFolders = true;
                }

                if(foundUnIgnoredItem || foundIgnoredScriptsFolders)
                {
                    result.Add(ignoredItems);
                }
            }
        }

        /// <summary>
        /// Copies the contents of the source directory to destination directory.
        /// </summary>
        /// <param name="sourceDirPath">Source contents will be copied from.</param>
        /// <param name="destDirPath">Destination contents will be copied to.</param>
        private void CopyDirectory(string sourceDirPath, string destDirPath)
        {
            // Both paths must be non-empty, and the source must exist. The destination is created
            // when missing, so the caller needs no setup.
            if(string.IsNullOrEmpty(sourceDirPath))
            {
                throw new ArgumentException("Source directory cannot be null or empty");
            }

            if(string.IsNullOrEmpty(destDirPath))
            {
                throw new ArgumentException("Destination directory cannot be null or empty");
            }

            var sourceDir = new DirectoryInfo(sourceDirPath);

            if(!sourceDir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirPath);
            }

            if(!Directory.Exists(destDirPath))
            {
                System.IO.Directory.CreateDirectory(destDirPath);
            }

            // Files at this level are copied first and overwrite existing files of the same name.
            // Destination files with no counterpart in the source are left alone.
            foreach(var file in sourceDir.GetFiles())
            {
                var targetFilePath = Combine(destDirPath, file.Name);
                try
                {
                    file.CopyTo(targetFilePath, true);
                }
                catch(Exception ex)
                {
                    // The failure is logged with the target path and then rethrown unchanged,
                    // which stops the whole copy.
                    Logging.FSLogError(Logger.General, "Unable to copy file {0}, Error Message: {1}", targetFilePath, ex);
                    throw;
                }
            }

            // Each subfolder is copied by recursion into a subfolder of the same name, rebuilding
            // the full source tree under the destination.
            foreach(var subDir in sourceDir.GetDirectories())
            {
                var newDestinationDir = Combine(destDirPath, subDir.Name);
                CopyDirectory(subDir.FullName, newDestinationDir);
            }
        }
    }
}
