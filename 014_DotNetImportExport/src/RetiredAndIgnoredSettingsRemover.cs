/*
 * Cleans an extracted settings archive before import by deleting retired or ignored INI keys,
 * ignored files, and user copies of binary scripts that also exist in the shared scripts folder,
 * and records what was removed. The constructor runs its steps in a fixed order: it picks the
 * settings folder from the archive schema, reads the archive version, compares major versions,
 * caches language names, loads the ignore list and checks for the default leasey.jsb script.
 * Remove then walks every file under the settings folder, routing INI-type files to key removal
 * and the rest to file handling, and finally builds the message about removed scripts.
 */
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

#pragma warning disable CA1416
namespace DotNetImportExport
{
    internal class RetiredAndIgnoredSettingsRemover
    {
        private string _archiveFolder;
        private string _installedProductName;
        private string _installedProductVersion;
        private string _archiveSettingsFolder;
        private string _ignoreSettingsListFilePath;
        private string _archiveProductVersion = string.Empty;
        private string _sharedScriptsFolder;
        /// <summary>
        /// Names of .jsb files deleted by HandleJSBFile, later joined into IgnoredJSBFilesMessage.
        /// </summary>
        private List<string> _jsbFilesRemoved = new List<string>();
        /// <summary>
        /// Filled by HandleIniSettings and HandleFile while Remove runs; callers read these
        /// afterwards to report what was dropped.
        /// </summary>
        public List<IgnoreItemInformation.IgnoreIniSetting> IgnoredIniSettings { get; private set; } = new List<IgnoreItemInformation.IgnoreIniSetting>();
        public List<IgnoreItemInformation.IgnoreIniFile> IgnoredIniFiles { get; private set; } = new List<IgnoreItemInformation.IgnoreIniFile>();
        /// <summary>
        /// Stays null unless at least one script was removed and the ignore list asks for a message
        /// to be shown.
        /// </summary>
        public string IgnoredJSBFilesMessage { get; private set; }
        private IgnoreItemInformation _ignoreItemInformation;
        private ReconcilliationTypeInformation _reconcilliationTypeInformation;
        /// <summary>
        /// Lower-cased three-letter Windows language names of every known culture, e.g. "enu", used
        /// to recognise language subfolders; the list can hold repeats because several cultures
        /// share a name.
        /// </summary>
        private List<string> _possibleLanguageNames = new List<string>();
        internal enum ImportFromVersionType
        {
            ImportFromOlderVersion,
            ImportFromSameMajorVersion,
            ImportFromNewerVersion
        }

        public RetiredAndIgnoredSettingsRemover(string archiveFolder, string installedProductName, string installedProductVersion, string sharedScriptsFolder,
            string ignoreSettingsListFilePath, ReconcilliationTypeInformation reconcilliationTypeInformation)
        {
            _archiveFolder = archiveFolder;
            _installedProductName = installedProductName;
            _installedProductVersion = installedProductVersion;
            _reconcilliationTypeInformation = reconcilliationTypeInformation;
            _ignoreSettingsListFilePath = ignoreSettingsListFilePath;
            _sharedScriptsFolder = sharedScriptsFolder;
            // Schema2 archives nest settings under UserRoot; other schemas keep them directly
            // under the product folder.
            if (Constants.archiveType == Constants.ArchiveType.Schema2)
                _archiveSettingsFolder = Path.Combine(_archiveFolder, _installedProductName, "UserRoot", "Settings");
            else
                _archiveSettingsFolder = Path.Combine(_archiveFolder, _installedProductName, "Settings");
            // The version must be read before SetImportType compares it with the installed
            // version, and the settings folder must be set before DoesScriptExists probes it.
            GetArchiveFolderProductVersion();
            SetImportType();
            GatherLanguageNames();
            _ignoreItemInformation = new IgnoreItemInformation(_ignoreSettingsListFilePath);
            LeaseyExists = DoesScriptExists("default leasey.jsb");
        }

        public bool Remove()
        {
            // Without the settings folder nothing is touched, including the JFW.ini under
            // SharedRoot, and no message is formed.
            if (!Directory.Exists(_archiveSettingsFolder))
            {
                return false;
            }
            RemoveIniSettingsAndFiles();
            FormRemovedJSBFilesMessage();
            return true;
        }

        private void RemoveIniSettingsAndFiles()
        {
            foreach (var f in Directory.EnumerateFiles(_archiveSettingsFolder, "*.*", SearchOption.AllDirectories))
            {
                FileInfo fileInfo = new FileInfo(f);
                // Each file takes exactly one path: classifier-approved INI files have keys
                // removed, and everything else may be deleted whole.
                if (_reconcilliationTypeInformation.IsFileReconcilable(fileInfo))
                {
                    HandleIniSettings(f);
                }
                else
                {
                    HandleFile(f);
                }
            }
            // Archives other than Schema1 also carry a shared JFW.ini outside the user settings
            // tree, so its keys are filtered too.
            if (Constants.archiveType != Constants.ArchiveType.Schema1)
            {
                string jfwInInit = Path.Combine([_archiveFolder, _installedProductName, "SharedRoot", "Settings", "Init", "JFW.ini"]);
                HandleIniSettings(jfwInInit);
            }
        }

        private bool HandleIniSettings(string fileInArchive)
        {
            if (_ignoreItemInformation.IsFileAffected(fileInArchive))
            {
                bool modified = false;
                var parser = Utilities.GetIniFileParser();
                IniData data = parser.ReadFile(fileInArchive);
                foreach (SectionData section in data.Sections)
                {
                    // Matching keys are gathered first and removed after the loop, because
                    // removing them inside the foreach over section.Keys would change the
                    // collection being enumerated.
                    List<IgnoreItemInformation.IgnoreIniSetting> removeThese = [];
                    foreach (KeyData key in section.Keys)
                    {
                        // Only the major part of the archive version is passed on; for example,
                        // "12.3.1" gives "12".
                        string trimmedarchive = _archiveProductVersion.Split(".")[0];
                        IgnoreItemInformation.IgnoreIniSetting? foundIgnoreIni = _ignoreItemInformation.IsIniSettingToBeIgnored(section.SectionName, key.KeyName, fileInArchive, trimmedarchive);
                        if (foundIgnoreIni != null)
                        {
                            removeThese.Add(foundIgnoreIni.Value);
                        }
                    }
                    foreach (var removeThis in removeThese)
                    {
                        modified = true;
                        section.Keys.RemoveKey(removeThis.Option);
                        IgnoredIniSettings.Add(removeThis);
                    }
                }
                // The file is rewritten only when a key was removed, and in its own detected
                // encoding.
                if (modified)
                {
                    parser.WriteFile(fileInArchive, data, Utilities.GetFileEncoding(fileInArchive));
                }
                // True means the ignore list covers this file, whether or not any key matched.
                return true;
            }
            return false;
        }

        private bool HandleFile(string fileInArchive)
        {
            FileInfo fi = new FileInfo(fileInArchive);
            // A .jsb that is not a removable shared copy still falls through to the ignore-file
            // check below.
            if ((fi.Extension.ToLower() == ".jsb") && HandleJSBFile(fi))
            {
                return true;
            }
            IgnoreItemInformation.IgnoreIniFile? ignoreIniFile = _ignoreItemInformation.IsIniFileToBeIgnored(fileInArchive);
            if (ignoreIniFile != null)
            {
                // The whole file is deleted and recorded for reporting.
                File.Delete(fileInArchive);
                IgnoredIniFiles.Add(ignoreIniFile.Value);
                return true;
            }
            return false;
        }

        private void SetImportType()
        {
            try
            {
                string[] installedComponents = _installedProductVersion.Split(".");
                string[] archiveComponents = _archiveProductVersion.Split(".");
                // Major parts are compared as strings first, and only differing ones are parsed;
                // installed "2024.1" against archive "2023.5" gives ImportFromOlderVersion. A
                // non-numeric major part throws and falls back to the same-major case.
                if (installedComponents[0] == archiveComponents[0])
                {
                    ImportVersionType = ImportFromVersionType.ImportFromSameMajorVersion;
                }
                else if (int.Parse(installedComponents[0]) > int.Parse(archiveComponents[0]))
                {
                    ImportVersionType = ImportFromVersionType.ImportFromOlderVersion;
                }
                else
                {
                    ImportVersionType = ImportFromVersionType.ImportFromNewerVersion;
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General, "Set Import type failed." + e.Message);
                ImportVersionType = ImportFromVersionType.ImportFromSameMajorVersion;
            }
        }

        private void GetArchiveFolderProductVersion()
        {
            try
            {
                // BackupMetaData.txt is parsed as XML and the first ApplicationVersion element
                // wins. A missing element or unreadable file falls back to the installed version,
                // which makes SetImportType report the same major version.
                var versionElements = XDocument.Load(Path.Combine(_archiveFolder, "BackupMetaData.txt")).Descendants("ApplicationVersion");
                if (versionElements.Any())
                {
                    _archiveProductVersion = versionElements.First().Value;
                }
                else
                {
                    _archiveProductVersion = _installedProductVersion;
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General, "Cannot get archive product version." + e);
                _archiveProductVersion = _installedProductVersion;
            }
        }

        private bool HandleJSBFile(FileInfo fileInArchive)
        {
            // Only scripts sitting directly in a language folder such as Settings\enu are
            // candidates.
            if (!IsFileInLanguageFolder(fileInArchive))
            {
                return false;
            }
            // The user copy is deleted when a script of the same name exists in the shared scripts
            // folder, unless FileIsChained reports it chaining to a shared file at version 0.
            // Returning false otherwise lets HandleFile consult the ignore list.
            if (File.Exists(GetSharedScriptName(fileInArchive)) && !FileIsChained(fileInArchive))
            {
                // remove shared binary script file in user settings folder
                _jsbFilesRemoved.Add(fileInArchive.Name);
                File.Delete(fileInArchive.FullName);
                return true;
            }
            return false;
        }

        private string GetSharedScriptName(FileInfo fileInArchive)
        {
            return Path.Combine(_sharedScriptsFolder, fileInArchive.Name);
        }

        private bool FileIsChained(FileInfo fileInArchive)
        {
            BinaryScriptFileInfo infoInUserFolder = new BinaryScriptFileInfo(fileInArchive.FullName);
            return (infoInUserFolder.ChainsToSharedFile && infoInUserFolder.Version == 0);
        }

        private void FormRemovedJSBFilesMessage()
        {
            if (!_jsbFilesRemoved.Any()) return;
            // The message text, and whether to show it, come from the ignore list. With
            // FormatNeeded, the names are passed as the single format argument, joined with commas
            // and no spaces, e.g. "a.jsb,b.jsb".
            IgnoreItemInformation.IgnoreJSBFiles? jsbFiles = _ignoreItemInformation.IsJSBFileToBeIgnored();
            if (jsbFiles != null && jsbFiles.Value.ShouldDisplayMessage)
            {
                string files = String.Join(",", _jsbFilesRemoved);
                if (jsbFiles.Value.FormatNeeded)
                {
                    IgnoredJSBFilesMessage = String.Format(jsbFiles.Value.Message, files);
                }
                else
                {
                    IgnoredJSBFilesMessage = jsbFiles.Value.Message;
                }
            }
        }

        private void GatherLanguageNames()
        {
            foreach (var cultureInfo in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                _possibleLanguageNames.Add(cultureInfo.ThreeLetterWindowsLanguageName.ToLower());
            }
        }

        private bool IsFileInLanguageFolder(FileInfo fileInArchive)
        {
            if (fileInArchive.Directory == null) return false;
            string folderName = fileInArchive.Directory.FullName.ToLower();
            string subDirectory = null;
            // Paths are compared lower-cased, and a folder outside the settings folder leaves
            // subDirectory null, so the file is rejected.
            if (folderName.StartsWith(_archiveSettingsFolder.ToLower()))
            {
                subDirectory = folderName.Replace(_archiveSettingsFolder.ToLower() + Path.DirectorySeparatorChar, "");
            }
            if (String.IsNullOrWhiteSpace(subDirectory)) return false;
            // The remainder must be a single three-letter culture name. Settings\enu\x.jsb gives
            // "enu" and passes, while Settings\enu\sub\x.jsb gives two parts and fails. A file
            // directly in the settings folder keeps its whole path, so it splits into several
            // parts and fails.
            string[] pathParts = subDirectory.Split(Path.DirectorySeparatorChar);
            if (pathParts.Length != 1) return false;
            if (pathParts[0].Length != 3) return false; // Language folders are three characters long.
            if (!_possibleLanguageNames.Contains(pathParts[0].ToLower())) return false;
            return true;
        }

        /// <summary>
        /// Set once in the constructor from whether default leasey.jsb is present in the archive's
        /// enu folder.
        /// </summary>
        public bool LeaseyExists { get; private set; }
        /// <summary>
        /// Set in the constructor by SetImportType, which falls back to ImportFromSameMajorVersion
        /// when the versions cannot be compared.
        /// </summary>
        public ImportFromVersionType ImportVersionType { get; private set; }

        /// <summary>
        /// Looks only in the enu folder of the archive settings; any exception is logged and
        /// reported as false.
        /// </summary>
        private bool DoesScriptExists(string scriptToDetect)
        {
            try
            {
                if (!Directory.Exists(_archiveSettingsFolder))
                {
                    return false;
                }
                var enuFolder = Path.Combine(_archiveSettingsFolder, "enu");
                var leaseyScriptLocation = Path.Combine(enuFolder, scriptToDetect);
                if (File.Exists(leaseyScriptLocation))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General, "Script exists" + e.Message);                    
            }
            return false;
        }
  
    }
}
#pragma warning restore CA1416
