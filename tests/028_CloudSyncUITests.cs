/*
 * Checks how CloudSyncSettingsXmlSerializer turns settings XML into a tree of checkable items and
 * back, and how SettingsFileDifference.Parse reads a JSON list of differences. The tests show that
 * a file counts as synced when selected is "false" or "no". They also show that a parent reports
 * null when its children disagree, and that missing or broken input gives an empty list rather
 * than an exception.
 */
using System.Linq;
using CloudSyncUI;
using Xunit;

namespace Tests
{
    /// <summary>The settings XML of the Customize tree and the file differences of the conflict window (the WPF dialogs themselves are not run).</summary>
    public class Part_028_CloudSyncUITests
    {
        /// <summary>
        /// Two languages: enu holds a group of two files with opposite selected values, and deu
        /// holds a single file directly, with no group.
        /// </summary>
        private const string TwoLanguages =
            "<SettingsFiles>" +
            "<Language code=\"enu\"><Group name=\"Applications\">" +
            "<File name=\"FileManager.xml\" path=\"Settings/enu/FileManager.xml\" selected=\"false\"/>" +
            "<File name=\"Word.jcf\" path=\"Settings/enu/Word.jcf\" selected=\"true\"/></Group></Language>" +
            "<Language code=\"deu\"><File name=\"Default.jcf\" path=\"Settings/deu/Default.jcf\" selected=\"no\"/></Language>" +
            "</SettingsFiles>";

        [Fact]
        public void SettingsXmlIsReadAsATreeAndWrittenBack()
        {
            var settings = CloudSyncSettingsXmlSerializer.ReadOrCreateDefault(TwoLanguages);

            Assert.Equal(2, settings.Count);
            var english = settings[0];
            Assert.Equal("Language", english.ElementName);
            // The code enu is shown as the display name of the en-US culture, so the expected text
            // follows the machine's culture settings.
            Assert.Equal(new System.Globalization.CultureInfo("en-US").DisplayName, english.Name);
            var group = (CloudSyncSettingItem)english.Children.Single();
            var files = group.Children.Cast<CloudSyncSettingItem>().ToList();
            Assert.Equal(true, files[0].IsChecked);   // selected="false" marks a file that is synced
            Assert.Equal(false, files[1].IsChecked);
            Assert.Equal("Settings/enu/Word.jcf", files[1].Path);
            // The two files disagree, so the group and the language above it are indeterminate,
            // while deu's only file makes deu checked.
            Assert.Null(group.IsChecked);
            Assert.Null(english.IsChecked);
            Assert.Equal(true, settings[1].IsChecked);

            // Checking the second file, then writing and reading again, makes every file in the
            // group checked, so the language turns true; its code attribute and the deu file path
            // survive the round trip.
            files[1].IsChecked = true;
            var again = CloudSyncSettingsXmlSerializer.ReadOrCreateDefault(CloudSyncSettingsXmlSerializer.Write(settings));

            Assert.Equal(true, again[0].IsChecked);
            Assert.Equal("enu", again[0].Attributes["code"]);
            Assert.All(again[0].Children.Single().Children, file => Assert.Equal(true, file.IsChecked));
            Assert.Equal("Settings/deu/Default.jcf", ((CloudSyncSettingItem)again[1].Children.Single()).Path);
        }

        [Fact]
        public void SingleLanguageListsItsFilesWithoutTheLanguageLevel()
        {
            // The list returned holds A.jcf and B.jcf themselves, with no language item above
            // them.
            var settings = CloudSyncSettingsXmlSerializer.ReadOrCreateDefault(
                "<SettingsFiles><Language code=\"enu\"><File name=\"A.jcf\"/><File name=\"B.jcf\" selected=\"false\"/></Language></SettingsFiles>");

            Assert.Equal(new[] { "A.jcf", "B.jcf" }, settings.Select(item => item.Name));
            Assert.Equal(false, settings[0].IsChecked);   // no selected attribute on a file: not synced
            Assert.Equal(true, settings[1].IsChecked);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<SettingsFiles><File name=")]
        [InlineData("<SettingsFiles/>")]
        public void MissingOrBrokenXmlGivesNoSettings(string xml)
        {
            Assert.Empty(CloudSyncSettingsXmlSerializer.ReadOrCreateDefault(xml));
        }

        [Fact]
        public void FileDifferencesAreParsedWithTheirLanguage()
        {
            // Of the four entries, the empty path and Reason 9 are left out; a path with an enu
            // folder under Settings shows it in upper case in the display name, and a path without
            // one gets the file name only.
            var differences = SettingsFileDifference.Parse(
                "[{\"Path\":\"C:/Users/me/Settings/enu/FileManager.xml\",\"Reason\":1}," +
                "{\"Path\":\"Other/FileManager.xml\",\"Reason\":0}," +
                "{\"Path\":\"\",\"Reason\":0},{\"Path\":\"Settings/deu/X.jcf\",\"Reason\":9}]");

            Assert.Equal(2, differences.Count);
            Assert.Equal(SettingsDifferenceReason.MissingLocally, differences[0].Reason);
            Assert.Equal("FileManager.xml (ENU)", differences[0].DisplayName);
            Assert.Equal("FileManager.xml", differences[1].DisplayName);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{not json")]
        public void MissingOrBrokenDifferencesGiveAnEmptyList(string json)
        {
            Assert.Empty(SettingsFileDifference.Parse(json));
        }
    }
}
