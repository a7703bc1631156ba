/*
 * Fetches the localized example page with different lang query values and checks that spans,
 * links, labels and button values come out in the requested language.
 */
using Xunit;

namespace Backend.Tests.Web
{
    /// <summary>
    /// examples/web/Localized.aspx localized from lng/*.xml by LocalizationLibrary,
    /// RequestLocalizationContext and 001's Localizator.
    /// </summary>
    [Collection("WebHost")]
    public class LocalizationTests
    {
        [Fact]
        public void PageIsLocalizedInTwoLanguages()
        {
            string czech = WebHost.Get("Localized.aspx?lang=cs-CZ").Body;
            // Carriage returns are removed so the title check holds whether the server writes CRLF
            // or LF.
            Assert.Contains("<title>\n\tRezervace pokojů\n</title>", czech.Replace("\r", ""));
            Assert.Contains("<span id=\"greeting\">Vítejte v našem hotelu</span>", czech);
            Assert.Contains(">Pokoje</a>", czech);
            Assert.Contains("<label for=\"agree\">Souhlasím s podmínkami</label>", czech);
            Assert.Contains("value=\"Rezervovat pokoj\"", czech);
            // cs-CZ is shown as its two-letter code.
            Assert.Contains("<span id=\"lblLanguage\">cs</span>", czech);

            // The same page in another language, to show that the texts follow the query value.
            string english = WebHost.Get("Localized.aspx?lang=en-US").Body;
            Assert.Contains("<span id=\"greeting\">Welcome to our hotel</span>", english);
            Assert.Contains("value=\"Book a room\"", english);
        }

        [Fact]
        public void UnknownLanguageFallsBackToEnglish()
        {
            // de-DE is a language the app has no texts for, and the English texts appear.
            Assert.Contains("<span id=\"greeting\">Welcome to our hotel</span>", WebHost.Get("Localized.aspx?lang=de-DE").Body);
        }
    }
}
