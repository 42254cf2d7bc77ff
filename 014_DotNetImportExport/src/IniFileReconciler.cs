/*
 * Merges the INI data of one file into an archive copy and saves the result over the archive file.
 * Sections missing from the archive are added whole. In sections both files share, missing keys
 * are added, existing keys are overwritten only under KeepUserSetting, and leading and trailing
 * comments are appended when not already present.
 */
using System;
using System.IO;

namespace DotNetImportExport
{
    internal class IniFileReconciler
    {
        private FileInfo _fileToReconcile;
        private FileInfo _archiveFile;
        private SettingsReconciler.ReconcilliationType _reconcilliationType;
        public IniFileReconciler(FileInfo fileToReconcile, FileInfo archiveFile, SettingsReconciler.ReconcilliationType reconcilliationType)
        {
            _fileToReconcile = fileToReconcile;
            _archiveFile = archiveFile;
            _reconcilliationType = reconcilliationType;
        }
        /// <summary>
        /// Returns true once the merged data has been written; any exception while reading, merging
        /// or writing is logged and turns into false.
        /// </summary>
        public bool Reconcile()
        {
            try
            {
                var parser = Utilities.GetIniFileParser();
                var dataToCopy = parser.ReadFile(_fileToReconcile.FullName);
                var dataToInsert = parser.ReadFile(_archiveFile.FullName);
                foreach (var sectionInIni1 in dataToCopy.Sections)
                {
                    // A section that exists only in the file to reconcile is copied across with
                    // all its keys and comments.
                    if (!dataToInsert.Sections.ContainsSection(sectionInIni1.SectionName))
                    {
                        dataToInsert.Sections.Add(sectionInIni1);
                    }
                    else
                    {
                        var restoredIniSection = dataToInsert.Sections.GetSectionData(sectionInIni1.SectionName);
                        foreach (var key in sectionInIni1.Keys)
                        {
                            if (restoredIniSection.Keys.ContainsKey(key.KeyName))
                            {
                                // For a key present in both files, KeepUserSetting lets the value
                                // from the file to reconcile win; any other reconciliation type
                                // leaves the archive's value untouched.
                                if (_reconcilliationType == SettingsReconciler.ReconcilliationType.KeepUserSetting)
                                {
                                    restoredIniSection.Keys.SetKeyData(key);
                                }
                            }
                            else
                            {
                                // Keys missing from the archive are added under every
                                // reconciliation type.
                                restoredIniSection.Keys.AddKey(key);
                            }
                        }
                        foreach (var old in sectionInIni1.LeadingComments)
                        {
                            // Comments are compared as whole strings, so an identical comment is
                            // not duplicated, while an edited one is appended beside the archive's
                            // version.
                            if (!restoredIniSection.LeadingComments.Contains(old))
                            {
                                restoredIniSection.LeadingComments.Add(old);
                            }
                        }
                        foreach (var old in sectionInIni1.TrailingComments)
                        {
                            if (!restoredIniSection.TrailingComments.Contains(old))
                            {
                                restoredIniSection.TrailingComments.Add(old);
                            }
                        }
                    }
                }

                // The archive path is overwritten using the encoding detected for the file to
                // reconcile, not the archive file's own encoding.
                parser.WriteFile(_archiveFile.FullName, dataToInsert, Utilities.GetFileEncoding(_fileToReconcile.FullName));
            }
            catch (Exception e)
            {
                SyraRex.Logging.FSLogError(Logger.General, "Unable to Reconcile the .ini files." + e.Message);
                return false;
            }
            return true;
        }
    }
}
