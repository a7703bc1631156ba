/*
 * Checks the cz.belletix.util helpers by calling them directly: money formatting and parsing,
 * amounts in words, card number codes, flag names, a size-limited stack and a null-tolerant
 * integer read from a data row.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using cz.belletix.util;
using Xunit;

namespace Backend.Tests.Util015
{
    public class MoneyAndHelpersTests
    {
        [Flags]
        public enum eRights { Read = 1, Write = 2, Delete = 4 }

        [Fact]
        public void FormatsAndParsesMoney()
        {
            // The expected strings use comma groups and a dot decimal, so the thread culture is
            // pinned first; ParseMoney below still accepts a space as the group separator and a
            // comma as the decimal separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("1,234.50 €", Util.ConvertToMoney(1234.5m, "eur"));
            Assert.Equal("£ 3.00", Util.ConvertToMoney(3m, "GBP"));
            Assert.Equal("7.00 CHF", Util.ConvertToMoney(7m, "chf"));
            Assert.Equal(1234.5m, Util.ParseMoney("1 234,50"));
            Assert.False(Util.TryParseMoney("abc", out _));
        }

        [Fact]
        public void WritesAnAmountInWords()
        {
            // The words are joined without spaces, and the second argument scales the fraction
            // into minor units.
            Assert.Equal("dvacetjednakorun", new CurrencyTranslator("CZK").GenerateText(21, 100));
            Assert.Equal("dvatisícekorun", new CurrencyTranslator("CZK").GenerateText(2000, 100));
            Assert.Equal("dvanácttisíckorun", new CurrencyTranslator("CZK").GenerateText(12000, 100));
            Assert.Equal("jedenmiliónkorun", new CurrencyTranslator("CZK").GenerateText(1000000, 100));
            Assert.Equal("onemilliondollars", new CurrencyTranslator("USD", "en").GenerateText(1000000, 100));
            Assert.StartsWith("minus", new CurrencyTranslator("EUR", "en").GenerateText(-5.25, 100));
            // a fraction that rounds up carries; the plural from two and from ten up; a large multiplier
            Assert.Equal("twoeuros", new CurrencyTranslator("EUR", "en").GenerateText(1.999, 100));
            Assert.Equal("twelveeuros", new CurrencyTranslator("EUR", "en").GenerateText(12, 100));
            // 0.5 × 1,000,000,000 gives 500,000,000 cents, written out after the whole euros.
            Assert.Equal("fiveeurosfivehundredmillioncents", new CurrencyTranslator("EUR", "en").GenerateText(5.5, 1000000000));
        }

        [Fact]
        public void ChecksCardNumbers()
        {
            // The result is an int code, not a bool; the third number differs from the second only
            // in its last digit.
            Assert.Equal(1, PaymentCard.isValidCard("4111111111111111"));
            Assert.Equal(0, PaymentCard.isValidCard("4012888888881881"));
            Assert.Equal(-5, PaymentCard.isValidCard("4012888888881882"));
            Assert.Equal(-1, PaymentCard.isValidCard("4012-8888"));
        }

        [Fact]
        public void TranslatesFlagsKeepsALimitedStackAndReadsRows()
        {
            // The name function keeps the text after the first '|', uppercased; with no '|'
            // IndexOf gives -1 and the whole string stays.
            var flags = new FlagsTranslator<eRights>(x => x.Substring(x.IndexOf('|') + 1).ToUpper(), ",", "none");
            Assert.Equal("READ,DELETE", flags.Translate(eRights.Read | eRights.Delete));
            Assert.Equal("none", flags.Translate((eRights)0));

            // With a limit of 2 the third push drops "a", so after "c" and "b" are popped the
            // stack is empty and Pop returns null.
            var stack = new LimitedStack(2);
            stack.Push("a"); stack.Push("b"); stack.Push("c");
            Assert.Equal("c", stack.Pop());
            Assert.Equal("b", stack.Pop());
            Assert.Null(stack.Pop());
            // A negative limit keeps every item.
            var unlimited = new LimitedStack(-1);
            unlimited.Push("a"); unlimited.Push("b"); unlimited.Push("c");
            Assert.Equal(3, unlimited.Count);

            var table = new DataTable();
            table.Columns.Add("N", typeof(string));
            var row = table.Rows.Add(DBNull.Value);
            Assert.Equal(5, row.ConvertToIntSafe("N", 5));
            // With false as the third argument a column the table lacks also yields the default,
            // as the DBNull value does above.
            Assert.Equal(7, row.ConvertToIntSafe("MISSING", 7, false));
        }
    }
}
