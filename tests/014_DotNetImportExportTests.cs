/*
 * Runs the settings import/export part against a temporary folder tree. Each test instance builds
 * user, shared and voice assistant roots plus the helper XML files, and Dispose deletes them all.
 * Archives are built by hand in the part's zip layout with a BackupMetaData.txt entry. Import
 * sends an XML restore request to ArchiveRequestParser.ImportArchive, and the tests check the
 * answer's code attribute before reading files back with an INI parser. Other tests cover metadata
 * reading, the picker classifiers, the database update and export. The installed version is
 * 2026.2501.1, while archives marked 2025.2401.1 and 2027.2601.1 are older and newer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using DotNetImportExport;
using DotNetImportExport.Export;
using IniParser;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Tests
{
    // One class: the part keeps its archive layout in a process-wide static (Constants.archiveType), so its tests run one at a time.
    public class P014DotNetImportExportTests : IDisposable
    {
        private const string Installed = "2026.2501.1";
        /// <summary>
        /// A fresh root per test instance, removed in Dispose.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("importexport").FullName;
        private string UserRoot => Path.Combine(_root, "user");
        private string SharedRoot => Path.Combine(_root, "shared");
        private string VoiceRoot => Path.Combine(_root, "va");
        private string Archive => Path.Combine(_root, "backup.zip");

        public P014DotNetImportExportTests()
        {
            // User-side values: Speed=user conflicts with the archive, and UserOnly exists only
            // here, which lets merge and overwrite be told apart.
            Write(Path.Combine(UserRoot, "Settings", "enu", "default.jcf"), "[Options]\nSpeed=user\nUserOnly=1\n");
            // Has no counterpart in the archive: merge keeps it, and overwrite deletes it.
            Write(Path.Combine(UserRoot, "Settings", "enu", "notes.txt"), "user notes");
            Write(Path.Combine(SharedRoot, "Settings", "Init", "JFW.ini"), "[Options]\nVerbosity=user\n");
            Write(Path.Combine(VoiceRoot, "Fusion.xaml"), "<user/>");
            Directory.CreateDirectory(Path.Combine(_root, "scripts"));
            // Marks JFW.ini and every .jcf as INI files; the merge tests show key-by-key merging
            // for both.
            Write(Path.Combine(_root, "types.xml"), "<Files><File name=\"JFW.ini\" filetype=\"ini\"/><File extension=\"jcf\" filetype=\"ini\"/></Files>");
            // The IniEntry drops Options.Retired from default.jcf for archives up to major version
            // 2025. The File entry drops old.ini. Both carry a message to show.
            Write(Path.Combine(_root, "ignore.xml"),
                "<Ignore><IniEntry name=\"Retired\" section=\"Options\" file=\"default.jcf\" message=\"Retired\" display_message=\"yes\" MaxMajorVersionToIgnore=\"2025\"/>" +
                "<File name=\"old.ini\" message=\"Old file\" display_message=\"yes\"/></Ignore>");
            // Only the picker tests read this file. Each Item is placed by name or extension at a
            // location under the $userroot/$sharedroot roots and $lang, and RestOfFiles collects
            // whatever no other group claims.
            Write(Path.Combine(_root, "classifier.xml"),
                "<SettingsFiles>" +
                "<ItemsToIgnore><Item type=\"file\" name=\"Skip.ini\" location=\"$userroot/Settings/$lang\"/></ItemsToIgnore>" +
                "<OnePerApplication><Item extension=\"jcf\" label=\"Configuration\" location=\"$userroot/Settings/$lang\"/></OnePerApplication>" +
                "<SharedByApplications><Item extension=\"dic\" label=\"Dictionaries\" location=\"$userroot/Settings/$lang\"/></SharedByApplications>" +
                "<SingleInstanceFiles><Item name=\"Braille.ini\" label=\"Braille\" location=\"$userroot/Settings/$lang\"/></SingleInstanceFiles>" +
                "<LanguageAgnosticSettings><Item extension=\"vpf\" label=\"Voice profiles\" location=\"$userroot/Settings/VoiceProfiles\"/></LanguageAgnosticSettings>" +
                "<LanguageAgnosticSingleInstanceFiles><Item name=\"JFW.ini\" label=\"Shared settings\" location=\"$sharedroot/Settings/Init\"/></LanguageAgnosticSingleInstanceFiles>" +
                "<RestOfFiles label=\"Other\"/></SettingsFiles>");
        }

        public void Dispose() => Directory.Delete(_root, true);

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Missing keys come back as null, which the overwrite and retired-setting tests assert.
        /// </summary>
        private static string Ini(string path, string section, string key) =>
            new FileIniDataParser().ReadFile(path)[section][key];

        // An archive in the layout the part writes: <App>/<Root>/<path> and BackupMetaData.txt.
        private void MakeArchive(string version, params (string Entry, string Text)[] files)
        {
            // Deleted first because ZipArchiveMode.Create needs a new file, and some tests build a
            // second archive.
            File.Delete(Archive);
            using var zip = ZipFile.Open(Archive, ZipArchiveMode.Create);
            // The metadata entry is always appended last, with the given version as
            // ApplicationVersion.
            foreach (var (entry, text) in files.Append(("BackupMetaData.txt",
                $"<BackupInfo><SchemaVersion>3</SchemaVersion><Application>JAWS</Application><ApplicationVersion>{version}</ApplicationVersion>" +
                "<BackupType>Full</BackupType><SupportedLanguages>enu</SupportedLanguages></BackupInfo>")))
            {
                using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
                writer.Write(text);
            }
        }

        /// <summary>
        /// Holds one INI conflict (Speed), a file listed for removal (old.ini), one shared file and
        /// one voice assistant file.
        /// </summary>
        private void MakeStandardArchive(string version = Installed) => MakeArchive(version,
            ("JAWS/UserRoot/Settings/enu/default.jcf", "[Options]\nSpeed=archive\nArchiveOnly=1\nRetired=1\n"),
            ("JAWS/UserRoot/Settings/enu/old.ini", "[Old]\nA=1\n"),
            ("JAWS/SharedRoot/Settings/Init/JFW.ini", "[Options]\nVerbosity=archive\n"),
            ("JAWS/VoiceAssistantRoot/Fusion.xaml", "<archive/>"));

        /// <summary>
        /// Builds the restore request from the three roots. A deselected list becomes a Files
        /// element with selected="no" per path, and null sends no list. option is merge or
        /// overwrite, and conflict is update or keep.
        /// </summary>
        private string Import(string option, string conflict = "update", string installed = Installed, string[] deselected = null, bool updateDatabase = false) =>
            new ArchiveRequestParser().ImportArchive(
                $"<RestoreInfo><UserRoot path=\"{UserRoot}\"/><SharedRoot path=\"{SharedRoot}\"/><VoiceAssistantRoot path=\"{VoiceRoot}\"/>" +
                $"<BackupFile>{Archive}</BackupFile><BackupType>Migrate</BackupType><Option>{option}</Option><Conflict>{conflict}</Conflict>" +
                $"<Application>JAWS</Application><ApplicationVersion>{installed}</ApplicationVersion><ScriptsFolder>{Path.Combine(_root, "scripts")}</ScriptsFolder>" +
                $"<IgnoreSettingsListFile>{Path.Combine(_root, "ignore.xml")}</IgnoreSettingsListFile><FileClassifier>{Path.Combine(_root, "types.xml")}</FileClassifier></RestoreInfo>",
                deselected == null ? null : "<Files>" + string.Concat(deselected.Select(path => $"<File selected=\"no\" path=\"{path}\"/>")) + "</Files>",
                updateDatabase);

        /// <summary>
        /// A missing code attribute yields null and fails the comparison.
        /// </summary>
        private static void AssertCode(string expected, string result) =>
            Assert.Equal(expected, XElement.Parse(result).Attribute("code")?.Value);

        private string UserJcf => Path.Combine(UserRoot, "Settings", "enu", "default.jcf");
        private string SharedIni => Path.Combine(SharedRoot, "Settings", "Init", "JFW.ini");

        [Fact]
        public void ReadsTheMetadataOfAnArchiveAndRefusesAZipWithout()
        {
            MakeStandardArchive();
            // A well-formed archive answers success="yes" and echoes its BackupInfo.
            var result = XElement.Parse(new ArchiveRequestParser().GetArchiveMetadata(Archive));
            Assert.Equal("yes", result.Attribute("success").Value);
            Assert.Equal(Installed, result.Element("BackupInfo").Element("ApplicationVersion").Value);

            File.Delete(Archive);
            // A zip whose only entry is a settings file has no BackupMetaData.txt and must answer
            // success="no".
            using (var zip = ZipFile.Open(Archive, ZipArchiveMode.Create)) zip.CreateEntry("JAWS/UserRoot/x.ini");
            Assert.Equal("no", XElement.Parse(new ArchiveRequestParser().GetArchiveMetadata(Archive)).Attribute("success").Value);
        }

        [Fact]
        public void MergeTakesTheArchiveValueAndKeepsKeysOfBothSides()
        {
            MakeStandardArchive();
            AssertCode("Success", Import("merge"));
            // With conflict=update, the archive's Speed wins, while keys found on one side only
            // are kept.
            Assert.Equal("archive", Ini(UserJcf, "Options", "Speed"));
            Assert.Equal("1", Ini(UserJcf, "Options", "UserOnly"));
            Assert.Equal("1", Ini(UserJcf, "Options", "ArchiveOnly"));
            Assert.Equal("archive", Ini(SharedIni, "Options", "Verbosity"));
            // A user file absent from the archive survives a merge.
            Assert.Equal("user notes", File.ReadAllText(Path.Combine(UserRoot, "Settings", "enu", "notes.txt")));
            Assert.Equal("<archive/>", File.ReadAllText(Path.Combine(VoiceRoot, "Fusion.xaml")));
            // No root folder other than Settings appears under UserRoot after the merge.
            Assert.Equal(new[] { "Settings" }, Directory.GetDirectories(UserRoot).Select(Path.GetFileName));
        }

        [Fact]
        public void MergeKeepingUserSettingsStillAddsTheArchivesKeys()
        {
            MakeStandardArchive();
            // With conflict=keep, the user's values win, but ArchiveOnly is still added.
            AssertCode("Success", Import("merge", conflict: "keep"));
            Assert.Equal("user", Ini(UserJcf, "Options", "Speed"));
            Assert.Equal("1", Ini(UserJcf, "Options", "ArchiveOnly"));
            Assert.Equal("user", Ini(SharedIni, "Options", "Verbosity"));
        }

        [Fact]
        public void OverwriteReplacesTheUserSettings()
        {
            MakeStandardArchive();
            AssertCode("Success", Import("overwrite"));
            Assert.Equal("archive", Ini(UserJcf, "Options", "Speed"));
            // Overwrite replaces the whole file, so UserOnly is gone and notes.txt is deleted.
            Assert.Null(Ini(UserJcf, "Options", "UserOnly"));
            Assert.False(File.Exists(Path.Combine(UserRoot, "Settings", "enu", "notes.txt")));
            Assert.Equal("archive", Ini(SharedIni, "Options", "Verbosity"));

            // The second import shows overwrite also works when the Settings folder is missing.
            Directory.Delete(Path.Combine(UserRoot, "Settings"), true); // a user root with no settings yet
            AssertCode("Success", Import("overwrite"));
            Assert.Equal("archive", Ini(UserJcf, "Options", "Speed"));
        }

        [Fact]
        public void AnOlderVersionsArchiveLosesItsRetiredSettingsAndFiles()
        {
            // Major version 2025 is within MaxMajorVersionToIgnore=2025, so Retired and old.ini
            // are dropped while Speed still comes through.
            MakeStandardArchive("2025.2401.1");
            var result = XElement.Parse(Import("overwrite"));
            Assert.Equal("Success", result.Attribute("code").Value);
            Assert.Null(Ini(UserJcf, "Options", "Retired"));
            Assert.Equal("archive", Ini(UserJcf, "Options", "Speed"));
            Assert.False(File.Exists(Path.Combine(UserRoot, "Settings", "enu", "old.ini")));
            var ignored = result.Element("SettingsIgnored").Elements("Ignored").Select(e => e.Attribute("name").Value);
            // Ignored items are reported in this order, with the file by name and the INI key as
            // Section.Key.
            Assert.Equal(new[] { "old.ini", "Options.Retired" }, ignored);

            // The same key is kept from an archive newer than the version its removal names.
            MakeStandardArchive(Installed);
            AssertCode("Success", Import("overwrite"));
            Assert.Equal("1", Ini(UserJcf, "Options", "Retired"));
        }

        [Fact]
        public void DeselectedFilesKeepTheUsersCopy()
        {
            MakeStandardArchive();
            var fusion = Path.Combine(VoiceRoot, "Fusion.xaml");
            // Deselected paths keep the user's copies, and the unlisted JFW.ini is still replaced.
            AssertCode("Success", Import("overwrite", deselected: new[] { UserJcf, fusion }));
            Assert.Equal("user", Ini(UserJcf, "Options", "Speed"));
            Assert.Equal("<user/>", File.ReadAllText(fusion));
            Assert.Equal("archive", Ini(SharedIni, "Options", "Verbosity"));
        }

        [Fact]
        public void AnArchiveFromANewerVersionIsRefused()
        {
            MakeStandardArchive("2027.2601.1");
            // An archive from 2027 into installed 2026 is refused, and the user's file stays
            // untouched.
            AssertCode("ImportingFromNewerVersionIntoOlderVersion", Import("overwrite"));
            Assert.Equal("user", Ini(UserJcf, "Options", "Speed"));
        }

        [Theory]
        [InlineData("shared")]
        [InlineData("va")]
        public void ALockedSettingsFileStopsTheImportBeforeAnythingIsRestored(string lockedRoot)
        {
            MakeStandardArchive();
            string locked = lockedRoot == "shared" ? SharedIni : Path.Combine(VoiceRoot, "Fusion.xaml");
            // FileShare.None makes the file unopenable for the import while this stream is alive.
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // Locking only the shared or voice assistant file is enough to refuse the import.
                AssertCode("SettingsFolderInUse", Import("overwrite"));
            }
            // default.jcf was not locked, yet still holds the user's value, so nothing was
            // restored before the check.
            Assert.Equal("user", Ini(UserJcf, "Options", "Speed"));
        }

        [Fact]
        public void VoiceProfilesGainAJawsAIContextForTheNewVersion()
        {
            // An archive from 2026 with a Say-Global and a Read-Global section, and a Read-JawsAI
            // section already present.
            MakeArchive("2026.2501.1",
                ("JAWS/UserRoot/Settings/VoiceProfiles/Eloquence.vpf", "[Say-Global]\nRate=50\nParent=Base\n\n[Read-Global]\nRate=40\n\n[Read-JawsAI]\nRate=1\n"),
                ("JAWS/SharedRoot/Settings/Init/JFW.ini", "[Options]\nVerbosity=archive\n"));
            // Imported into 2027 so the newer-version handling of voice profiles runs.
            AssertCode("Success", Import("overwrite", installed: "2027.2601.1"));
            var vpf = Path.Combine(UserRoot, "Settings", "VoiceProfiles", "Eloquence.vpf");
            Assert.Equal("50", Ini(vpf, "Say-JawsAI", "Rate"));
            // The new Say-JawsAI copies Rate=50 from Say-Global but gets Parent=Global, not the
            // archive's Parent=Base.
            Assert.Equal("Global", Ini(vpf, "Say-JawsAI", "Parent"));
            Assert.Equal("1", Ini(vpf, "Read-JawsAI", "Rate"));
            // The existing Read-JawsAI keeps Rate=1 and is not added a second time.
            Assert.Single(File.ReadAllLines(vpf), line => line == "[Read-JawsAI]");
        }

        /// <summary>
        /// Collects messages from the event source named ImportExport, enabled at Verbose with all
        /// keywords.
        /// </summary>
        private sealed class ImportExportLog : EventListener
        {
            public readonly List<string> Messages = new();
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "ImportExport")
                    EnableEvents(source, EventLevel.Verbose, EventKeywords.All);
            }
            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                // Only events named "$4" are kept, with the seventh payload item taken as text.
                // The lock is there because events can be written from other threads while the
                // test reads the list.
                if (e.EventName == "$4")
                    lock (Messages) Messages.Add((string)e.Payload[6]);
            }
        }

        [Fact]
        public void TheFlexibleWebDatabaseUpdateRunsItsScriptOnTheRestoredDatabase()
        {
            var db = Path.Combine(_root, "FlexibleWeb.db");
            using (var connection = new SqliteConnection("Data Source=" + db))
            {
                connection.Open();
                // An empty database with one table, written into the archive as a user file.
                using var create = new SqliteCommand("CREATE TABLE f_KeyedBlob (H TEXT, ZB BLOB, CT INTEGER)", connection);
                create.ExecuteNonQuery();
            }
            // Releases the pooled connection's hold on the file so the zip can read it and the
            // folder can later be deleted.
            SqliteConnection.ClearAllPools();
            using (var zip = ZipFile.Open(Archive, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(db, "JAWS/UserRoot/Settings/enu/FlexibleWeb.db");
                // An empty JFW.ini entry with minimal metadata is enough for the import to run.
                zip.CreateEntry("JAWS/SharedRoot/Settings/Init/JFW.ini");
                using var writer = new StreamWriter(zip.CreateEntry("BackupMetaData.txt").Open());
                writer.Write($"<BackupInfo><Application>JAWS</Application><ApplicationVersion>{Installed}</ApplicationVersion></BackupInfo>");
            }
            // The script attaches its helper databases by bare names, which resolve against the working folder.
            string stray = Path.GetFullPath("VWebEnc_V1.db");
            // Only a file this test created is deleted afterwards.
            bool strayBefore = File.Exists(stray);
            using var log = new ImportExportLog();
            try
            {
                // updateDatabase=true makes the import run the update script on the restored
                // database.
                AssertCode("Success", Import("overwrite", updateDatabase: true));
            }
            finally
            {
                if (!strayBefore) File.Delete(stray);
            }
            List<string> messages;
            // The list is copied under the lock before the assertions read it.
            lock (log.Messages) messages = log.Messages.ToList();
            // The script's first INSERT names a Content schema that nothing attaches: the update is logged as failed, the import goes on.
            Assert.Contains(messages, m => m.StartsWith("Unable to run schema update script") && m.Contains("no such table: Content.f_KeyedBlob"));
            // The absence of this message shows the script itself was loaded.
            Assert.DoesNotContain("Unable to load resources.", messages);
            // The database is restored even though its update failed.
            Assert.True(File.Exists(Path.Combine(UserRoot, "Settings", "enu", "FlexibleWeb.db")));
        }

        /// <summary>
        /// Adds one file for each classifier group. Skip.ini matches ItemsToIgnore and must appear
        /// nowhere.
        /// </summary>
        private void MakeUserFilesForPicker()
        {
            var enu = Path.Combine(UserRoot, "Settings", "enu");
            Write(Path.Combine(enu, "notepad.jcf"), "[Options]\n");
            Write(Path.Combine(enu, "Braille.ini"), "[Braille]\n");
            Write(Path.Combine(enu, "custom.dic"), "a=b\n");
            Write(Path.Combine(enu, "Skip.ini"), "[Skip]\n");
            Write(Path.Combine(UserRoot, "Settings", "VoiceProfiles", "Eloquence.vpf"), "[Say-Global]\n");
        }

        /// <summary>
        /// Names of the File elements inside the Group elements with that name, in document order.
        /// </summary>
        private static List<string> FilesOfGroup(XElement parent, string group) =>
            parent.Elements("Group").Where(g => g.Attribute("name").Value == group).Elements("File").Select(f => f.Attribute("name").Value).ToList();

        [Fact]
        public void ClassifiesTheUsersSettingsFilesForTheExportPicker()
        {
            MakeUserFilesForPicker();
            // Supplies the placeholder values used in the classifier's location attributes.
            var paths = new Dictionary<string, string> { ["$userroot"] = UserRoot, ["$sharedroot"] = SharedRoot, ["$voiceassistantroot"] = VoiceRoot };
            var locations = new UserFilesLocations(paths, Path.Combine(_root, "classifier.xml"), string.Empty, new[] { "enu" });
            AssertCode("Success", locations.Results);

            var files = XElement.Parse(locations.LocationDataInXML);
            var enu = files.Elements("Language").Single(l => l.Attribute("code").Value == "enu");
            // A .jcf gets a group named after its base name, holding one file labelled
            // Configuration, e.g. notepad.jcf -> group notepad.
            Assert.Equal(new[] { "Configuration" }, FilesOfGroup(enu, "Default"));
            Assert.Equal(new[] { "Configuration" }, FilesOfGroup(enu, "notepad"));
            // Single-instance and shared files get groups named by their label. A dictionary is
            // listed by base name (custom), a single-instance file by full name.
            Assert.Equal(new[] { "Braille.ini" }, FilesOfGroup(enu, "Braille"));
            Assert.Equal(new[] { "custom" }, FilesOfGroup(enu, "Dictionaries"));
            // Only notes.txt falls to Other, so Skip.ini is left out of it.
            Assert.Equal(new[] { "notes.txt" }, FilesOfGroup(enu, "Other"));
            // Language-agnostic groups sit directly under the root, not under a Language element.
            Assert.Equal(new[] { "Eloquence" }, FilesOfGroup(files, "Voice profiles"));
            Assert.Equal(new[] { "JFW.ini" }, FilesOfGroup(files, "Shared settings"));
            // The Default group comes first, and its file carries the full user path.
            Assert.Equal(UserJcf, enu.Elements("Group").First().Element("File").Attribute("path").Value);
        }

        [Fact]
        public void ClassifiesTheFilesInsideAnArchiveForTheImportPicker()
        {
            MakeStandardArchive();
            // Only deu is passed, yet an enu Language appears, taken from the archive's entries.
            var locations = new UserFilesLocationFromArchive(Archive, Path.Combine(_root, "classifier.xml"), new[] { "deu" });
            AssertCode("Success", locations.Results);

            var files = XElement.Parse(locations.LocationDataInXML);
            var enu = files.Elements("Language").Single(l => l.Attribute("code").Value == "enu");
            Assert.Equal(new[] { "Configuration" }, FilesOfGroup(enu, "Default"));
            Assert.Equal(new[] { "old.ini" }, FilesOfGroup(enu, "Other"));
            Assert.Equal(new[] { "JFW.ini" }, FilesOfGroup(files, "Shared settings"));
            // Files listed from an archive carry no path attribute.
            Assert.DoesNotContain(files.Descendants("File"), f => f.Attribute("path") != null);
        }

        [Fact]
        public void ExportOnLinuxEndsAtTheMachineIdWithTheCodesOwnError()
        {
            var archive = Path.Combine(_root, "export.zip");
            // Both files are selected, and the backup is described by application, version, target
            // file and the three roots.
            string result = new ArchiveRequestParser().CreateArchive(
                $"<Files><File selected=\"yes\" path=\"{UserJcf}\"/><File selected=\"yes\" path=\"{SharedIni}\"/></Files>",
                $"<BackupInfo><Application>JAWS</Application><ApplicationVersion>{Installed}</ApplicationVersion><BackupFile>{archive}</BackupFile>" +
                $"<UserRoot path=\"{UserRoot}\"/><SharedRoot path=\"{SharedRoot}\"/><VoiceAssistantRoot path=\"{VoiceRoot}\"/></BackupInfo>",
                "Test backup");
            var answer = XElement.Parse(result);
            // The test expects creation to fail with ArchiveRequestCreationError, success="no",
            // and a message naming Registry.
            Assert.Equal("ArchiveRequestCreationError", answer.Attribute("code").Value);
            Assert.Equal("no", answer.Attribute("success").Value);
            Assert.Contains("Registry", answer.Attribute("message").Value);
        }
    }
}
