/*
 * Merges a user's settings with the matching copy in an extracted archive. Reconcile first walks
 * the user root's Settings subfolders, then, for Schema2 archives, merges the single JFW.ini under
 * the shared root. Each file found on both sides goes either to an INI merge or to a plain copy.
 * Each pass stores its source and archive roots in shared fields, which the path helpers read
 * through throwing getters, so the helpers work only inside a pass. The archive layout comes from
 * the static Constants.archiveType, which UserFilesLocationFromArchive sets when it inspects an
 * archive.
 */
using IniParser;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DotNetImportExport
{
    internal class SettingsReconciler
    {
        private string? _settingsFolderToReconcile;
        private string? _archiveSettingsFolder;
        private List<string>? _foldersToReconcile;
        /// <summary>
        /// Throws instead of returning null, so a helper called outside a pass fails with a clear
        /// message rather than a null path.
        /// </summary>
        private string SettingsFolderToReconcile
        {
            get => _settingsFolderToReconcile ??
                throw new InvalidOperationException("_settingsFolderToReconcile must be set before this operation runs.");
        }

        private string ArchiveSettingsFolder
        {
            get => _archiveSettingsFolder ??
                throw new InvalidOperationException("_archiveSettingsFolder must be set before this operation runs.");
        }

        /// <summary>
        /// Under UpdateFromArchive, a file that cannot be INI-merged keeps its archive copy; under
        /// KeepUserSetting the user's file overwrites it.
        /// </summary>
        public enum ReconcilliationType
        {
            UpdateFromArchive,
            KeepUserSetting
        }

        public string? ReconcilliationArchiveFolder { get; set; }

        public string? UserFolder { get; set; }
        public string? SharedFolder { get; set; }
        public ReconcilliationTypeInformation? FileReconcilliationTypeInformation { get; set; }
        public ReconcilliationType ReconcileOption {get;set;}
        public string? Product {get ;set;}
        public string? ProductVersion { get; set; }

        public SettingsReconciler()
        {
        }

        /// <summary>
        /// MemberNotNull lets the compiler treat _foldersToReconcile as non-null after this call,
        /// so ReconcileUserRoot loops over it without a check.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_foldersToReconcile))]
        private void CreateMatchingFoldersInArchive()
        {
            // Only direct subfolders are listed, so files sitting directly in the source root are
            // never reconciled.
            _foldersToReconcile = Directory.GetDirectories(SettingsFolderToReconcile, "*.*", SearchOption.TopDirectoryOnly).ToList();
            if (!Directory.Exists(ArchiveSettingsFolder))
            {
                Directory.CreateDirectory(ArchiveSettingsFolder);
            }
            foreach (var folder in _foldersToReconcile)
            {
                var archiveFolder = GetMatchingFolderInArchive(folder);
                if (!Directory.Exists(archiveFolder))
                {
                    Directory.CreateDirectory(archiveFolder);
                }

            }
        }

        /// <summary>
        /// Cuts the source root and one separator off the front, then roots the rest in the
        /// archive. For example, root C:\U\Settings and folder C:\U\Settings\enu give enu, which
        /// becomes archive\enu.
        /// </summary>
        private string GetMatchingFolderInArchive(string folder)
        {
            var strippedFolder = folder.Remove(0, SettingsFolderToReconcile.Length + 1);
            return Path.Combine(ArchiveSettingsFolder, strippedFolder);
        }

        private FileInfo? GetMatchingFileInArchive(FileInfo file)
        {
            var archiveFileName = GetMatchingFileNameInArchive(file);
            if (!File.Exists(archiveFileName))
            {
                return null;
            }
            return new FileInfo(archiveFileName);
        }

        /// <summary>
        /// Same prefix cut applied to a file's full path: C:\U\Settings\enu\a.ini maps to
        /// archive\enu\a.ini.
        /// </summary>
        private string GetMatchingFileNameInArchive (FileInfo file)
        {
            var strippedFolder = file.FullName.Remove(0, SettingsFolderToReconcile.Length + 1);
            return Path.Combine(ArchiveSettingsFolder, strippedFolder);
        }

        private void CopyToArchive(FileInfo file)
        {
            var fileName = GetMatchingFileNameInArchive(file);
            // File.Copy without the overwrite flag throws when the target exists, so the old
            // archive copy is deleted first.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            
            File.Copy(file.FullName, fileName);
        }

        private bool IniReconcile(FileInfo fileToReconcile, FileInfo archiveFile, ReconcilliationType type)
        {
            var reconciler = new IniFileReconciler(fileToReconcile, archiveFile, type);
            return reconciler.Reconcile();
        }


        /// <summary>
        /// Each pass overwrites the shared root fields with its own folders before using them.
        /// </summary>
        public void Reconcile()
        {
            ReconcileUserRoot();
            ReconcileSharedRoot();
        }

        private void ReconcileUserRoot()
        {
            // Required configuration settings.
            var userFolder = Utilities.RequiredSetting(UserFolder, nameof(UserFolder));
            var archiveFolderRoot = Utilities.RequiredSetting(ReconcilliationArchiveFolder, nameof(ReconcilliationArchiveFolder));
            var product = Utilities.RequiredSetting(Product, nameof(Product));
            var reconcilliationInfo = FileReconcilliationTypeInformation ??
                throw new InvalidOperationException($"{nameof(FileReconcilliationTypeInformation)} must be set before this operation runs.");

            // Schema2 archives keep user settings under product\UserRoot\Settings; other archives
            // use the flat product\Settings.
            _settingsFolderToReconcile = Path.Combine(userFolder, "Settings");
            if (Constants.archiveType == Constants.ArchiveType.Schema2)
            {
                _archiveSettingsFolder = Path.Combine(archiveFolderRoot, product, "UserRoot", "Settings");
            }
            else
            {
                _archiveSettingsFolder = Path.Combine(archiveFolderRoot, product, "Settings");
            }
            // Fills _foldersToReconcile and creates every matching archive subfolder, so
            // CopyToArchive below has a folder to write into.
            CreateMatchingFoldersInArchive();
            foreach (var folderPath in _foldersToReconcile)
            {
                DirectoryInfo folder = new DirectoryInfo(folderPath);
                DirectoryInfo archiveSettingsFolder = new DirectoryInfo(ArchiveSettingsFolder);
                if (folder.Exists && archiveSettingsFolder.Exists)
                {
                    foreach (FileInfo file in folder.GetFiles("*.*", SearchOption.TopDirectoryOnly))
                    {
                        // There are three outcomes per file. If the archive lacks the file, it is
                        // copied in. A reconcilable file is merged. Any other file replaces its
                        // archive copy only under KeepUserSetting.
                        var archiveFile = GetMatchingFileInArchive(file);
                        if (archiveFile == null)
                        {
                            CopyToArchive(file);
                            continue;
                        }
                        if (reconcilliationInfo.IsFileReconcilable(file))
                        {
                            IniReconcile(file, archiveFile, ReconcileOption);
                        }
                        else if (ReconcileOption == ReconcilliationType.KeepUserSetting)
                        {
                            CopyToArchive(file);
                        }
                    }
                }
            }

        }

        private void ReconcileSharedRoot()
        {
            // Schema1 archives have no shared root.
            if (Constants.archiveType == Constants.ArchiveType.Schema1)
            {
                return;
            }
            // Required configuration settings.
            var sharedFolder = Utilities.RequiredSetting(SharedFolder, nameof(SharedFolder));
            var archiveFolderRoot = Utilities.RequiredSetting(ReconcilliationArchiveFolder, nameof(ReconcilliationArchiveFolder));
            var product = Utilities.RequiredSetting(Product, nameof(Product));

            FileInfo jawsIniUserFile = new FileInfo(Path.Combine(sharedFolder, "Settings", "Init", "JFW.ini"));
            _settingsFolderToReconcile = Path.Combine(sharedFolder, "Settings", "Init");
            _archiveSettingsFolder = Path.Combine(archiveFolderRoot, product, "SharedRoot", "Settings", "Init");


            // Unlike the user-root pass, a missing archive copy is an error here rather than a
            // reason to copy the file in.
            var archiveFileToReconcile = GetMatchingFileInArchive(jawsIniUserFile) ??
                throw new InvalidOperationException("No matching JFW.ini was found in the archive folder to reconcile.");
            IniReconcile(jawsIniUserFile, archiveFileToReconcile, ReconcileOption);
        }
    }
}
