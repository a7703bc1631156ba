/*
 * Writes a small language XML file to a temp path, loads it for en-GB and checks lookups by
 * section and key.
 */
using System.IO;
using System.Web.UI.WebControls;
using cz.belletix.util;
using Xunit;

namespace Backend.Tests.Util015
{
    public class LanguageTests
    {
        [Fact]
        public void ReadsTextsBySectionAndKeyAndMarksMissingOnes()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<lng><main><title>Welcome</title><save>Save</save></main><menu><home>Home</home></menu></lng>");
            var language = new Language("en-GB");
            language.Load(file);

            // The culture en-GB yields the two-letter code "en".
            Assert.Equal("en", language.LanguageCodeISO);
            Assert.Equal("Welcome", language.GetText("main", "title"));
            // "menu|home" reads the key home from section menu, although main is the section
            // passed.
            Assert.Equal("Home", language.GetText("main", "menu|home"));
            // A missing key comes back as its name in brackets, not as an error.
            Assert.Equal("[nothing]", language.GetText("main", "nothing"));

            var label = new Label { ID = "Save" };
            // The label's text is looked up by its ID, "Save".
            language.GetTextForControls("main", label);
            Assert.Equal("Save", label.Text);
            File.Delete(file);
        }
    }
}
