/*
 * Builds an XML inventory of a user's settings files from a classifier XML file and a map of path
 * macros. The constructor runs the whole pipeline: GetFiles loads the classifier, ClassifyFiles
 * scans directories per language and then for the language-neutral bucket into FileGroup lists,
 * and MakeXML turns those lists into a SettingsFiles document. All the steps share
 * _fileGroupsByLanguage and _itemsToIgnore, so the ignore list must be built before any scan, and
 * each miscellaneous scan must run after the named scans of its bucket. The outcome is exposed as
 * LocationDataInXML and a Results string.
 */
using System.Diagnostics;
using System.Xml.Linq;
using SyraRex;

namespace DotNetImportExport.Export;

public class UserFilesLocations
{
    /// <summary>
    /// When false, ignore entries whose scope attribute is cloudsync are dropped in
    /// GetItemsToIgnore.
    /// </summary>
    private bool _cloudSync;
    /// <summary>
    /// Key of the extra bucket that holds files not tied to a language; MakeXML writes its groups
    /// at the root instead of under a Language element.
    /// </summary>
    private const string _langNeutralLiteral = "lang-neutral";
    private const string _cloudSyncScopeLiteral = "cloudsync";
    public string _filesClassifierFile = string.Empty;
    /// <summary>
    /// One list of groups per configured language plus the lang-neutral key; the constructor
    /// creates every key, so the indexers used later never miss.
    /// </summary>
    private Dictionary<string, List<FileGroup>> _fileGroupsByLanguage = new Dictionary<string, List<FileGroup>>();
    private Dictionary<string, string> _pathsDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Filled by GetItemsToIgnore; paths here can still contain $lang, which each language scan
    /// replaces on its own.
    /// </summary>
    private List<ItemToIgnore> _itemsToIgnore = new List<ItemToIgnore>();
    /// <summary>
    /// Replaced by the loaded classifier in GetFiles; every Process method queries it by section
    /// name.
    /// </summary>
    private XElement _xmlRootFilesClassiferFile = new XElement("SettingsFiles");
    private string[] _languages = Array.Empty<string>();

    /// <summary>
    /// Result codes passed to Utilities.ReturnResult for the Results property.
    /// </summary>
    internal static class ClassificationErrors
    {
        public static string Success = "Success";
        public static string ClassificationError = "ClassificationError";
    }

    /// <summary>
    /// Any exception thrown here or during classification is logged and turned into an error
    /// Results value, so callers must check Results; LocationDataInXML is then left unassigned.
    /// </summary>
    public UserFilesLocations(Dictionary<string, string> pathsMap, string filesClassifierFile, string flexibleWebSharedLocation, string[] languages, bool cloudSync = false)
    {
        try
        {
            _filesClassifierFile = filesClassifierFile;
            _languages = languages;
            _cloudSync = cloudSync;
            _fileGroupsByLanguage = new Dictionary<string, List<FileGroup>>();
            _itemsToIgnore = new List<ItemToIgnore>();

            // A duplicate language code, or a code equal to lang-neutral, makes Dictionary.Add
            // throw, and construction ends in the catch below.
            foreach (var language in languages)
            {
                _fileGroupsByLanguage.Add(language, new List<FileGroup>());
            }
            // The path map has to be set before GetFiles, because ResolvePath reads it for every
            // location.
            _pathsDictionary = pathsMap;
            _fileGroupsByLanguage.Add(_langNeutralLiteral, new List<FileGroup>());
            LocationDataInXML = GetFiles();
            Results = Utilities.ReturnResult(ClassificationErrors.Success, "Files classified successfully.");
        }
        catch (Exception e)
        {
            Logging.FSLogError(Logger.General, "Error classifying the user files.", e.Message);
            Results = Utilities.ReturnResult(ClassificationErrors.ClassificationError, "Error classifying the user files.", e);
        }
    }

    /// <summary>
    /// The serialized SettingsFiles XML produced by MakeXML.
    /// </summary>
    public string LocationDataInXML { get; }
    public string? Results { get; }

    /// <summary>
    /// Loads the classifier, fills the groups and serializes them; calling it again appends new
    /// groups to the lists already built.
    /// </summary>
    public string GetFiles()
    {
        _xmlRootFilesClassiferFile = XElement.Load(_filesClassifierFile);
        ClassifyFiles();
        return MakeXML();
    }

    private string MakeXML()
    {
        // Per-language groups are written in a fixed order: one per application, shared, single
        // instance, then miscellaneous.
        var root = new XElement("SettingsFiles");

        foreach (var language in _fileGroupsByLanguage.Keys)
        {
            // Neutral groups are written directly under the root after the loop.
            if (language == _langNeutralLiteral)
            {
                continue;
            }

            var languageXML = new XElement("Language", new XAttribute("code", language));
            MakeOnePerApplicationFilesXML(language, languageXML);
            MakeSharedByApplicationFilesXML(language, languageXML);
            MakeSingleInstanceFileXML(language, languageXML);
            MakeMiscellaneousFilesXML(language, languageXML);

            // A language with no groups leaves no empty Language element.
            if (languageXML.Nodes().Count() > 0)
            {
                root.Add(languageXML);
            }
        }
        // Neutral groups come after all Language elements, settings groups before the
        // miscellaneous ones.
        MakeLanguageAgnosticFilesXML(root);
        MakeLanguageAgnosticMicellaneousFilesXML(root);
        return root.ToString();
    }

    /// <summary>
    /// Writes neutral miscellaneous groups, including those built from
    /// LanguageAgnosticSingleInstanceFiles entries, with each file named by its full file name.
    /// </summary>
    private void MakeLanguageAgnosticMicellaneousFilesXML(XElement root)
    {
        foreach (var item in _fileGroupsByLanguage[_langNeutralLiteral])
        {
            XElement? groupXML = null;
            if (item.GroupType == FileGroupType.LanguageAgnosticMiscellaneous)
            {
                groupXML = new XElement("Group", new XAttribute("name", item.Name), new XAttribute("process_children", "yes"));

                foreach (var file in item.Files)
                {
                    var fileXML = new XElement("File", new XAttribute("name", file.FileName), new XAttribute("path", file.Path));
                    groupXML.Add(fileXML);
                }
                root.Add(groupXML);
            }
        }
    }

    /// <summary>
    /// Same layout as the miscellaneous writer, except that each File name is the file name without
    /// its extension.
    /// </summary>
    private void MakeLanguageAgnosticFilesXML(XElement root)
    {
        foreach (var item in _fileGroupsByLanguage[_langNeutralLiteral])
        {
            XElement? groupXML = null;
            if (item.GroupType == FileGroupType.LanguageAgnosticSettings)
            {
                groupXML = new XElement("Group", new XAttribute("name", item.Name), new XAttribute("process_children", "yes"));

                foreach (var file in item.Files)
                {
                    var name = Path.GetFileNameWithoutExtension(file.Path);
                    var fileXML = new XElement("File", new XAttribute("name", name), new XAttribute("path", file.Path));
                    groupXML.Add(fileXML);
                }
                root.Add(groupXML);
            }
        }
    }

    /// <summary>
    /// Writes the RestOfFiles group built by ProcessMicellanousFiles for this language.
    /// </summary>
    private void MakeMiscellaneousFilesXML(string languageThreeLetterName, XElement languageXML)
    {
        foreach (var item in _fileGroupsByLanguage[languageThreeLetterName])
        {
            XElement? groupXML = null;
            if (item.GroupType == FileGroupType.Miscellaneous)
            {
                groupXML = new XElement("Group", new XAttribute("name", item.Name), new XAttribute("process_children", "yes"));

                foreach (var file in item.Files)
                {
                    var fileXML = new XElement("File", new XAttribute("name", file.FileName), new XAttribute("path", file.Path));
                    groupXML.Add(fileXML);
                }
                languageXML.Add(groupXML);
            }
        }
    }

    private void MakeSharedByApplicationFilesXML(string languageThreeLetterName, XElement languageXML)
    {
        foreach (var item in _fileGroupsByLanguage[languageThreeLetterName])
        {
            XElement? groupXML = null;
            if (item.GroupType == FileGroupType.SharedByApplications)
            {
                groupXML = new XElement("Group", new XAttribute("name", item.Name), new XAttribute("process_children", "yes"));

                foreach (var file in item.Files)
                {
                    // The extension is dropped, so a.xml and a.ini in one group give two File
                    // elements that are both named a.
                    var name = Path.GetFileNameWithoutExtension(file.Path);
                    var fileXML = new XElement("File", new XAttribute("name", name), new XAttribute("path", file.Path));
                    groupXML.Add(fileXML);
                }
                languageXML.Add(groupXML);
            }
        }
    }

    /// <summary>
    /// Regroups files across all OnePerApplication groups by file stem, so each application gets
    /// one Group listing its file from every category.
    /// </summary>
    private void MakeOnePerApplicationFilesXML(string languageThreeLetterName, XElement languageXML)
    {
        // Keyed by the lowercased stem; the sorted dictionary puts the non-default groups in key
        // order.
        var groupedFiles = new SortedDictionary<string, List<Tuple<FileGroup, FileEntry>>>();

        foreach (var item in _fileGroupsByLanguage[languageThreeLetterName])
        {
            if (item.GroupType == FileGroupType.OnePerApplication)
            {
                foreach (var file in item.Files)
                {
                    // For example, Ribbon holds Word.xml and Default.xml and Keys holds word.dat;
                    // the keys become default and word, and the word entry pairs Ribbon with
                    // Word.xml and Keys with word.dat.
                    var folderName = Path.GetFileNameWithoutExtension(file.Path);
                    folderName = folderName.ToLower();
                    if (!groupedFiles.ContainsKey(folderName))
                    {
                        groupedFiles.Add(folderName, new List<Tuple<FileGroup, FileEntry>>());
                    }

                    groupedFiles[folderName].Add(new Tuple<FileGroup, FileEntry>(item, file));
                }
            }
        }

        //create the default xml
        XElement? groupXML = null;
        // Files whose stem is default, in any case, form a leading Group named Default.
        if (groupedFiles.ContainsKey("default"))
        {
            groupXML = new XElement("Group", new XAttribute("name", "Default"), new XAttribute("process_children", "yes"));
            foreach (var groupedFile in groupedFiles["default"])
            {
                // Each File is named after the category group it came from, not after the file,
                // and its path is the real file.
                var fileXML = new XElement("File", new XAttribute("name", groupedFile.Item1.Name), new XAttribute("path", groupedFile.Item2.Path));
                groupXML.Add(fileXML);
            }
        }

        // groupXML is still null when there is no default file, and XContainer.Add ignores null,
        // so nothing is written.
        languageXML.Add(groupXML);

        foreach (var groupedFile in groupedFiles)
        {
            if (groupedFile.Key != "default")
            {
                // The group name keeps the original case of the first file's stem, for example
                // Word rather than the key word.
                var groupName = Path.GetFileNameWithoutExtension(groupedFile.Value[0].Item2.Path);

                groupXML = new XElement("Group", new XAttribute("name", groupName), new XAttribute("process_children", "yes"));
                foreach (var file in groupedFile.Value)
                {
                    var fileXML = new XElement("File", new XAttribute("name", file.Item1.Name), new XAttribute("path", file.Item2.Path));
                    groupXML.Add(fileXML);
                }
                languageXML.Add(groupXML);
            }
        }
    }

    /// <summary>
    /// Each single-instance group holds exactly one file, which ProcessSingleInstanceFiles
    /// guarantees, and process_children is no for these groups only.
    /// </summary>
    private void MakeSingleInstanceFileXML(string languageThreeLetterName, XElement languageXML)
    {
        foreach (var item in _fileGroupsByLanguage[languageThreeLetterName])
        {
            XElement? groupXML = null;
            if (item.GroupType == FileGroupType.SingleInstanceFiles)
            {
                groupXML = new XElement("Group", new XAttribute("name", item.Name), new XAttribute("process_children", "no"));

                var fileXML = new XElement("File", new XAttribute("name", item.Files[0].FileName), new XAttribute("path", item.Files[0].Path));

                groupXML.Add(fileXML);

            }

            if (groupXML != null)
            {
                languageXML.Add(groupXML);
            }
        }
    }

    /// <summary>
    /// Order matters: the ignore list is needed by both miscellaneous scans, and each miscellaneous
    /// scan skips what the earlier scans of its bucket already claimed.
    /// </summary>
    private bool ClassifyFiles()
    {
        GetItemsToIgnore();
        foreach (var language in _languages)
        {
            ProcessSingleInstanceFiles(language);
            ProcessOnePerApplicationFiles(language);
            ProccessSharedByApplications(language);
            // Runs last for each language because it excludes every file already grouped under
            // that language.
            ProcessMicellanousFiles(language);
        }
        // Neutral settings and single-instance files are gathered before the neutral miscellaneous
        // scan, whose folder exclusion depends on them.
        ProcessLanguageAgnosticSettings();
        ProcessLanguageAgnosticSingleInstanceFiles();
        ProcessLanguageAgnosticMiscellaneousSettings();
        return true;
    }

    /// <summary>
    /// Gathers the neutral leftovers: loose files directly in $userroot/Settings and in its
    /// subfolders that are neither language folders nor folders already used by a neutral group.
    /// </summary>
    private void ProcessLanguageAgnosticMiscellaneousSettings()
    {
        try
        {

            // This call throws if $userroot is missing from the map or Settings does not exist;
            // the catch below traces the exception and no group is added.
            var settingsFolders = Directory.GetDirectories(System.IO.Path.Combine(_pathsDictionary["$userroot"], "Settings"), "*.*", System.IO.SearchOption.TopDirectoryOnly);

            var longNeutralFiles = new List<string>();

            foreach (var folder in settingsFolders)
            {
                var folderArray = folder.Split(System.IO.Path.DirectorySeparatorChar);
                // Folder names are lowercased here, and the lowercased name is later combined back
                // into the scan path.
                var folderToCheck = folderArray[folderArray.Length - 1].ToLower();

                // Any subfolder not named after a configured language is treated as neutral; with
                // languages eng, subfolders eng, fra and Macros leave fra and macros.
                if (!_languages.ToList().Exists(x => x.ToLower() == folderToCheck.ToLower()))
                {
                    longNeutralFiles.Add(folderToCheck);
                }
            }

            var settingsFolder = System.IO.Path.Combine(_pathsDictionary["$userroot"], "Settings");

            var folderList = new List<string>();

            // Takes the last directory segment of every file in the existing neutral groups; a
            // LanguageAgnosticSettings file in Settings/Templates gives templates.
            var existingNeutralFolders = _fileGroupsByLanguage[_langNeutralLiteral]
                        .SelectMany(File => File.Files)
                        .Select(File => System.IO.Path.GetDirectoryName(File.Path))
                        .OfType<string>()
                        .ToList()
                        .Select(x => x.Split(System.IO.Path.DirectorySeparatorChar).ToList().Last())
                        .ToList();


            // A candidate whose name matches an existing neutral folder in any case is skipped,
            // since its files are already classified.
            foreach (var folder in longNeutralFiles)
            {
                if (!existingNeutralFolders.Exists(x => x.ToLower() == folder.ToLower()))
                {
                    folderList.Add(Path.Combine(settingsFolder, folder));
                }
            }

            // The Settings root itself is always scanned, but only its top-level files.
            folderList.Add(settingsFolder);

            // Ignore entries still containing $lang apply only to language folders, so they are
            // left out here.
            var ignore = _itemsToIgnore
                .Where(x => !x.Path.Contains("$lang", StringComparison.InvariantCultureIgnoreCase))
                .Select(x => new { x.IgnoreType, x.Path }).ToList();

            var filesToAdd = new List<FileInfo>();

            foreach (var folder in folderList)
            {
                var dir = new DirectoryInfo(folder);

                if (!dir.Exists)
                {
                    continue;
                }
                var files = dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);

                foreach (var file in files)
                {
                    var exclude = false;
                    foreach (var toIgnore in ignore)
                    {
                        // A File entry matches on the full path and a Folder entry on the file's
                        // immediate directory, both compared case-insensitively; the first match
                        // ends the check.
                        if (toIgnore.IgnoreType == ItemToIgnoreType.File &&
                            toIgnore.Path.ToLower() == file.FullName.ToLower())
                        {
                            exclude = true;
                            break;
                        }

                        if (toIgnore.IgnoreType == ItemToIgnoreType.Folder)
                        {
                            if (toIgnore.Path.ToLower() == file.DirectoryName?.ToLower())
                            {
                                exclude = true;
                                break;
                            }
                        }
                    }

                    if (!exclude)
                    {
                        filesToAdd.Add(file);
                    }
                }
            }

            // All leftovers go into one group labelled by the RestOfFiles element of the
            // classifier.
            if (filesToAdd.Count() > 0)
            {
                var group = new FileGroup(
                    Utilities.RequiredValue(Utilities.RequiredElement(_xmlRootFilesClassiferFile.Element("RestOfFiles"), "RestOfFiles").Attribute("label"), "label"),
                    FileGroupType.LanguageAgnosticMiscellaneous, _langNeutralLiteral);
                foreach (var file in filesToAdd)
                {
                    group.AddFiles(new FileEntry { FileName = file.Name, Path = file.FullName });
                }
                _fileGroupsByLanguage[_langNeutralLiteral].Add(group);
            }
        }
        catch (System.IO.InvalidDataException)
        {
            // InvalidDataException propagates to the constructor's catch, while any other failure
            // is only traced and the scan gives up.
            throw;
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.Write(e);
        }
    }

    /// <summary>
    /// Each entry of the LanguageAgnosticSettings section, at any depth, gives one group with every
    /// file of its extension in the resolved location.
    /// </summary>
    private void ProcessLanguageAgnosticSettings()
    {
        // The projection runs lazily inside the foreach, outside the try, so an exception from a
        // missing attribute escapes this method.
        foreach (var item in _xmlRootFilesClassiferFile.Descendants("LanguageAgnosticSettings")
            .Descendants()
            .Select(e => new
            {
                fileExtension = Utilities.RequiredValue(e.Attribute("extension"), "extension"),
                label = Utilities.RequiredValue(e.Attribute("label"), "label"),
                location = ResolvePath(Utilities.RequiredValue(e.Attribute("location"), "location"))
            }))
        {
            try
            {
                // An empty location from ResolvePath makes this constructor throw inside the try,
                // so the entry is traced and skipped.
                var dir = new DirectoryInfo(item.location);

                if (!dir.Exists)
                {
                    continue;
                }
                // The search covers the top directory only; an extension of xml matches *.xml.
                var files = dir.GetFiles("*." + item.fileExtension);

                if (files.Count() != 0)
                {
                    var group = new FileGroup(item.label, FileGroupType.LanguageAgnosticSettings, _langNeutralLiteral);
                    foreach (var file in files)
                    {
                        group.AddFiles(new FileEntry { FileName = file.Name, Path = file.FullName });
                    }
                    _fileGroupsByLanguage[_langNeutralLiteral].Add(group);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e);
            }
        }
    }

    /// <summary>
    /// Expands the path macro first and then $lang; for example $userroot\Settings\$lang with eng
    /// becomes the mapped root followed by \Settings\eng.
    /// </summary>
    private string ResolveLocation(string path, string language)
    {
        var withoutMacros = ResolvePath(path);
        return ResolveLanguage(withoutMacros, language);
    }

    private string ResolveLanguage(string path, string language)
    {
        // Replaces every $lang in any letter case.
        return path.Replace("$lang", language, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Only the first map key found in the lowercased path is replaced, so a path needing two
    /// macros keeps the second one unexpanded.
    /// </summary>
    private string ResolvePath(string path)
    {
        foreach (var key in _pathsDictionary.Keys)
        {
            // Keys are matched against the lowercased path, so a key only matches when it is
            // written in lower case.
            if (path.ToLower().Contains(key))
            {
                return path.Replace(key, _pathsDictionary[key], StringComparison.OrdinalIgnoreCase);
            }
        }
        // A location with no known macro resolves to an empty string, never to the raw path.
        return string.Empty;
    }

    /// <summary>
    /// Reads every element under ItemsToIgnore into ignore rules; location plus name are combined
    /// and macro-expanded, with $lang kept for the per-language scans.
    /// </summary>
    private void GetItemsToIgnore()
    {
        var itemsToIgnore = _xmlRootFilesClassiferFile.Descendants("ItemsToIgnore")
            .Descendants()
            .Where(e => !IsCloudSyncScopedItem(e) || _cloudSync)
            .Select(e => new ItemToIgnore
            {
                IgnoreType = Utilities.RequiredValue(e.Attribute("type"), "type").ToLower() == "folder" ? ItemToIgnoreType.Folder : ItemToIgnoreType.File,
                Name = Utilities.RequiredValue(e.Attribute("name"), "name"),
                Path = ResolvePath(System.IO.Path.Combine(Utilities.RequiredValue(e.Attribute("location"), "location"), Utilities.RequiredValue(e.Attribute("name"), "name")))
            });

        // Materialized once, so the XML is parsed here and not again on every scan.
        _itemsToIgnore = itemsToIgnore.ToList();
    }

    /// <summary>
    /// True only for a scope attribute whose trimmed value equals cloudsync, ignoring case; a
    /// missing attribute means unscoped.
    /// </summary>
    private static bool IsCloudSyncScopedItem(XElement item)
    {
        var scopeAttribute = item.Attribute("scope");
        return scopeAttribute != null &&
            string.Equals(scopeAttribute.Value.Trim(), _cloudSyncScopeLiteral, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gives one group per OnePerApplication entry, listing every file of its extension in the
    /// entry's location for this language; MakeOnePerApplicationFilesXML later regroups these files
    /// by stem.
    /// </summary>
    private bool ProcessOnePerApplicationFiles(string language)
    {
        var applicationDirectories = _xmlRootFilesClassiferFile.Descendants("OnePerApplication")
             .Descendants()
            .Select(e => new
            {
                fileExtension = Utilities.RequiredValue(e.Attribute("extension"), "extension"),
                label = Utilities.RequiredValue(e.Attribute("label"), "label"),
                location = ResolveLocation(Utilities.RequiredValue(e.Attribute("location"), "location"), language)
            });

        // Failures with a single entry are traced and the next entry is still tried; the method
        // always returns true.
        foreach (var item in applicationDirectories)
        {
            try
            {
                var dir = new DirectoryInfo(item.location);

                if (!dir.Exists)
                {
                    continue;
                }
                var files = dir.GetFiles("*." + item.fileExtension);

                if (files.Count() != 0)
                {
                    var group = new FileGroup(item.label, FileGroupType.OnePerApplication, language);
                    foreach (var file in files)
                    {
                        group.AddFiles(new FileEntry { FileName = file.Name, Path = file.FullName });
                    }

                    _fileGroupsByLanguage[language].Add(group);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e);
            }
        }
        return true;
    }

    /// <summary>
    /// Same scan as ProcessOnePerApplicationFiles, but the groups are written as they are, with one
    /// Group for each entry.
    /// </summary>
    private bool ProccessSharedByApplications(string language)
    {
        var sharedByApplicationFiles = _xmlRootFilesClassiferFile.Descendants("SharedByApplications")
             .Descendants()
             .Select(e => new
             {
                 fileExtension = Utilities.RequiredValue(e.Attribute("extension"), "extension"),
                 label = Utilities.RequiredValue(e.Attribute("label"), "label"),
                 location = ResolveLocation(Utilities.RequiredValue(e.Attribute("location"), "location"), language)
             });

        foreach (var item in sharedByApplicationFiles)
        {
            try
            {
                var dir = new DirectoryInfo(item.location);

                if (!dir.Exists)
                {
                    continue;
                }
                var dirFiles = dir.GetFiles("*." + item.fileExtension);

                if (dirFiles.Count() != 0)
                {
                    var group = new FileGroup(item.label, FileGroupType.SharedByApplications, language);
                    foreach (var file in dirFiles)
                    {
                        group.AddFiles(new FileEntry { FileName = file.Name, Path = file.FullName });
                    }
                    _fileGroupsByLanguage[language].Add(group);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e);
            }
        }
        return true;
    }

    /// <summary>
    /// Collects every file under $userroot/Settings/&lt;language&gt;, subfolders included, that no
    /// earlier group of this language holds and no ignore rule hits, into one RestOfFiles group.
    /// </summary>
    private void ProcessMicellanousFiles(string language)
    {
        try
        {
            List<string>? namedDirFiles = null;

            var langSettingsLocation = new DirectoryInfo(System.IO.Path.Combine(System.IO.Path.Combine(_pathsDictionary["$userroot"], "Settings"), language));
            if (!langSettingsLocation.Exists)
            {
                // A language without its own settings folder gets no miscellaneous group.
                return;
            }

            var dirFiles = langSettingsLocation.GetFiles("*.*", SearchOption.AllDirectories);

            if (_fileGroupsByLanguage[language] != null)
            {
                // Full paths of every file already placed in this language's groups by the named
                // scans.
                namedDirFiles = _fileGroupsByLanguage[language]
                .SelectMany(File => File.Files)
                .Select(File => File.Path)
                .ToList();
            }

                var filesToAdd = new List<FileInfo>();

                // Ignore paths are specialised to this language, so $userroot\Settings\$lang\cache
                // becomes $userroot\Settings\fra\cache for fra.
                var ignore = _itemsToIgnore.Select(x => new { x.IgnoreType, Path = ResolveLanguage(x.Path, language) }).ToList();

                foreach (var file in dirFiles)
                {
                    var exclude = false;
                    if (namedDirFiles != null)
                    {
                        // Already classified files are dropped before the ignore rules are
                        // checked, comparing full paths case-insensitively.
                        exclude = namedDirFiles.Exists(classifiedFile => classifiedFile.ToLower() == file.FullName.ToLower());
                    }

                    if (!exclude)
                    {
                        foreach (var toIgnore in ignore)
                        {
                            if (toIgnore.IgnoreType == ItemToIgnoreType.File &&
                                toIgnore.Path.ToLower() == file.FullName.ToLower())
                            {
                                exclude = true;
                            }

                            // Only the immediate directory is compared, so files in a deeper
                            // subfolder of an ignored folder still pass.
                            if (toIgnore.IgnoreType == ItemToIgnoreType.Folder)
                            {
                                if (toIgnore.Path.ToLower() == file.DirectoryName?.ToLower())
                                {
                                    exclude = true;
                                }
                            }
                        }
                    }

                    if (!exclude)
                    {
                        filesToAdd.Add(file);
                    }

                }

                // Nothing is added when every file was already classified or ignored.
                if (filesToAdd.Count > 0)
                {
                    var miscellaneousFiles = new FileGroup(
                        Utilities.RequiredValue(Utilities.RequiredElement(_xmlRootFilesClassiferFile.Element("RestOfFiles"), "RestOfFiles").Attribute("label"), "label"), FileGroupType.Miscellaneous, language);

                    foreach (var miscellaneousFile in filesToAdd)
                    {
                        miscellaneousFiles.AddFiles(new FileEntry { FileName = miscellaneousFile.Name, Path = miscellaneousFile.FullName });
                    }

                    _fileGroupsByLanguage[language].Add(miscellaneousFiles);

                }
            
        }
        catch (System.IO.InvalidDataException)
        {
            // Handled like the neutral scan: InvalidDataException reaches the constructor, and
            // other errors only end this language's miscellaneous scan.
            throw;
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.Write(e);
        }
    }

    /// <summary>
    /// Each SingleInstanceFiles entry adds at most one group holding a single file, when that file
    /// exists in its language-resolved location.
    /// </summary>
    private bool ProcessSingleInstanceFiles(string language)
    {
        var singleFileDefinition = _xmlRootFilesClassiferFile.Descendants("SingleInstanceFiles")
             .Descendants()
             .Select(e => new
             {
                 fileName = Utilities.RequiredValue(e.Attribute("name"), "name"),
                 label = Utilities.RequiredValue(e.Attribute("label"), "label"),
                 location = ResolveLocation(Utilities.RequiredValue(e.Attribute("location"), "location"), language)
             });

        foreach (var item in singleFileDefinition)
        {
            try
            {
                var dir = new DirectoryInfo(item.location);

                if (!dir.Exists)
                {
                    continue;
                }
                // The name attribute is used as a search pattern, so wildcards are allowed.
                var dirFiles = dir.GetFiles(item.fileName);

                if (dirFiles.Count() != 0)
                {
                    var group = new FileGroup(item.label, FileGroupType.SingleInstanceFiles, language);
                    // Only the first match is kept, even when the pattern matches several files.
                    group.AddFiles(new FileEntry { FileName = dirFiles.First().Name, Path = dirFiles.First().FullName });
                    _fileGroupsByLanguage[language].Add(group);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e);
            }
        }

        return true;
    }
    /// <summary>
    /// Looks up each named file in its macro-resolved location and puts each hit in its own neutral
    /// group.
    /// </summary>
    private void ProcessLanguageAgnosticSingleInstanceFiles()
    {
        var singleFileDefinition = _xmlRootFilesClassiferFile.Descendants("LanguageAgnosticSingleInstanceFiles")
             .Descendants()
             .Select(e => new
             {
                 fileName = Utilities.RequiredValue(e.Attribute("name"), "name"),
                 label = Utilities.RequiredValue(e.Attribute("label"), "label"),
                 location = ResolvePath(Utilities.RequiredValue(e.Attribute("location"), "location"))
             });

        foreach (var item in singleFileDefinition)
        {
            try
            {
                // Unlike the per-language version, the name is combined into a path rather than
                // searched, so wildcards do not apply.
                var fileInfo = new FileInfo(Path.Combine(item.location, item.fileName));

                if (!fileInfo.Exists)
                {
                    continue;
                }

                // Typed as neutral miscellaneous, so the file is written with its full name, and
                // its folder counts as already used in the neutral miscellaneous scan.
                var group = new FileGroup(item.label, FileGroupType.LanguageAgnosticMiscellaneous, _langNeutralLiteral);
                group.AddFiles(new FileEntry { FileName = fileInfo.Name, Path = fileInfo.FullName });
                _fileGroupsByLanguage[_langNeutralLiteral].Add(group);

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.Write(e);
            }
        }
    }

}
