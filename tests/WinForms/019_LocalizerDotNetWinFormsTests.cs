/*
 * Writes a .po catalogue under a deu folder in a temporary directory and makes it the default
 * message domain and locale. It then builds LocalizedForm and checks that texts whose resource
 * keys match a msgctxt are translated, while button1, having no entry, keeps Close.
 */
using System.IO;
using LocalizerDotNetAPI;
using Xunit;

namespace WinFormsTests
{
    public class P019LocalizerDotNetWinFormsTests
    {
        [Fact]
        public void FormTextsAreLocalizedFromTheCatalogueWhereItHasThem()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "deu"));
            File.WriteAllText(Path.Combine(dir, "deu", "LogManager.po"),
                "msgctxt \"label1.Text\"\nmsgid \"Hello\"\nmsgstr \"Hallo\"\n\nmsgctxt \"$this.Text\"\nmsgid \"Log Manager\"\nmsgstr \"Protokollverwaltung\"\n");
            // Both calls come before the form is built, since its constructor applies the
            // resources.
            Localizer.SetDefaultMessageDomain("LogManager", dir);
            Localizer.SetLocaleFromThreeLetterAbbrev("deu");

            using (var form = new LocalizedForm())
            {
                Assert.Equal("Hallo", form.label1.Text);
                Assert.Equal("Protokollverwaltung", form.Text);
                Assert.Equal("Close", form.button1.Text);
            }
            Directory.Delete(dir, true);
        }
    }
}
