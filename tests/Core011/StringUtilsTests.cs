/*
 * Checks StringUtils text helpers: removing diacritics, filling numbering patterns, shortening
 * with an ellipsis, Cyrillic detection and transliteration, and format checking.
 */
using cz.ZentaVia.Core;
using Xunit;

namespace Backend.Tests.Core011
{
    public class StringUtilsTests
    {
        [Fact]
        public void DiacriticsPatternsEllipsisAndCyrillic()
        {
            Assert.Equal("Prilis zlutoucky kun", StringUtils.RemoveDiacritics("Příliš žluťoučký kůň"));
            // %YYYY% becomes the four-digit year and #### pads 42 to 0042.
            Assert.Equal("INV-2024-0042", StringUtils.PatternFill("INV-%YYYY%-####", 42, 2024));
            // %YY% gives 24 and ### pads 7 to 007.
            Assert.Equal("R24/007", StringUtils.PatternFill("R%YY%/###", 7, 2024));
            // Each ? becomes one ASCII letter or digit.
            Assert.Matches("^K-[A-Za-z0-9]{4}$", StringUtils.PatternFill("K-????", 1));
            // The limit of 8 counts the ellipsis character: seven characters plus "…".
            Assert.Equal("Hello w…", StringUtils.Ellipsis("Hello world", 8));
            Assert.Equal("Hello", StringUtils.Ellipsis("Hello", 8));

            Assert.True(StringUtils.isRussian("Привет"));
            Assert.False(StringUtils.isRussian("Privet"));
            // Щ maps to "Shch" and Ж to "Zh"; the next line maps them back.
            Assert.Equal("Shchuka i Zhuk", StringUtils.RussianToLatinConvert("Щука и Жук"));
            Assert.Equal("Щука и Жук", StringUtils.LatinToRussianConvert("Shchuka i Zhuk"));
        }

        [Fact]
        public void EllipsisRejectsZeroLengthAndFormatCheck()
        {
            // A maximum length of zero is rejected.
            Assert.Throws<System.ArgumentException>(() => StringUtils.Ellipsis("text", 0));
            Assert.True(StringUtils.TryFormat("{0}-{1}", 1, 2));
            // {2} has no matching argument among two, so TryFormat returns false instead of
            // throwing.
            Assert.False(StringUtils.TryFormat("{0}-{2}", 1, 2));
        }
    }
}
