/*
 * Checks how the static ParseData of IdentityReaderGranus turns a raw read into a document type,
 * names, number and dates: passport, visa and ID card lines, and payment card tracks joined by
 * carriage returns. One test reads the raw data through a reader instance, with its input taken
 * from a file named in an environment variable. The other tests cover the exception thrown for
 * empty, short or internally inconsistent reads.
 */
using System;
using System.IO;
using cz.ZentaVia.Components.PassportHIDReader;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;
using Xunit;

namespace Backend.Tests.IdentityDocuments
{
    public class IdentityReaderGranusTests
    {
        internal const string Passport = "P<CZENOVAKOVA<<JANA<MARIE<<<<<<<<<<<<<<<<<<<\rAB12345670CZE8503121F3101152<<<<<<<<<<<<<<04";
        private const string PaymentCardTrack1 = "C\u0011B4111111111111111^NOVAK/JAN ^27121011000000000000";

        /// <summary>
        /// The rows show the name rules. Fillers between name parts become spaces and names come
        /// back in title case. Without a double filler, as in the KYA rows, the first two parts
        /// form the first name and the rest the last name. Card track 1 parses the same with or
        /// without a space before its caret.
        /// </summary>
        [Theory]
        [InlineData(Passport, eDocumentType.Passport, "Novakova", "Jana Marie", "AB1234567")]
        [InlineData("V<CZESMITH<<JOHN<<<<<<<<<<<<<<<<<<<<<<<<<<<<\rVX12345670USA9001011M2706302<<<<<<<<<<<<<<04", eDocumentType.Visum, "Smith", "John", "VX1234567")]
        [InlineData("IDCZE1234567897<<<<<<<<<<<<<<<\r8503121F3101152CZE<<<<<<<<<<<6\rNOVAKOVA<<JANA<<<<<<<<<<<<<<<<", eDocumentType.ID, "Novakova", "Jana", "123456789")]
        [InlineData("C<CZE987654321<<<<<<<<<<<<<<<<\r7001011M3203034CZE<<<<<<<<<<<<\rDVORAK<<PETR<<<<<<<<<<<<<<<<<<", eDocumentType.ID, "Dvorak", "Petr", "987654321")]
        [InlineData("IDKYA<<<<<<<<<<<<<<<<<<<<<<<<<\r8001011M2005055<<<12345678<<<<\rJOHN<PAUL<DOE<<<<<<<<<<<<<<<<<", eDocumentType.ID, "Doe", "John Paul", "12345678")]
        [InlineData("IDKYA<<<<<<<<<<<<<<<<<<<<<<<<<\r8001011M2005055<<<12345678<<<<\rJOHN<PAUL<JAMES<DOE<<<<<<<<<<<", eDocumentType.ID, "James Doe", "John Paul", "12345678")]
        [InlineData(PaymentCardTrack1 + "\r!4111111111111111=27121011000000000000", eDocumentType.PaymentCard, "Novak", "Jan", "4111111111111111")]
        [InlineData("C\u0011B4111111111111111^NOVAK/JAN^27121011000000000000\r!4111111111111111=27121011000000000000", eDocumentType.PaymentCard, "Novak", "Jan", "4111111111111111")]
        public void ParseData_ReadsEachLayout(string rawData, eDocumentType documentType, string lastName, string firstName, string idNumber)
        {
            var subject = IdentityReaderGranus.ParseData(rawData);

            Assert.Equal(documentType, subject.DocumentType);
            Assert.Equal(lastName, subject.LastName);
            Assert.Equal(firstName, subject.FirstName);
            Assert.Equal(idNumber, subject.IDNumber);
        }

        [Fact]
        public void ReadRawData_ReturnsWhatTheReaderSends()
        {
            var input = Path.GetTempFileName();
            File.WriteAllText(input, Passport);
            // The try block removes this variable and the file even when an assertion fails, so
            // later tests do not read the same input.
            Environment.SetEnvironmentVariable("DESKO_HIDAPI_INPUT", input);
            try
            {
                using (var reader = new IdentityReaderGranus())
                {
                    Assert.True(reader.IsConnected);
                    var subject = IdentityReaderGranus.ParseData(reader.ReadRawData(5000));
                    Assert.Equal("AB1234567", subject.IDNumber);
                    // A second read of the same input times out, so the file's content is
                    // delivered only once per reader.
                    Assert.Throws<TimeoutException>(() => reader.ReadRawData(500));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("DESKO_HIDAPI_INPUT", null);
                File.Delete(input);
            }
        }

        [Fact]
        public void ParseData_Dates()
        {
            var passport = IdentityReaderGranus.ParseData(Passport);
            // Traced from the passport lines: 850312 gives 12 March 1985, 310115 gives 15 January
            // 2031, and F comes back as "0".
            Assert.Equal(new DateTime(1985, 3, 12), passport.BirthDate);
            Assert.Equal(new DateTime(2031, 1, 15), passport.Validity);
            Assert.Equal("0", passport.Sex);

            var thisYear = (DateTime.Now.Year % 100).ToString("00");
            // A birth year whose two digits equal the current year must land in this century, not
            // the previous one.
            var child = IdentityReaderGranus.ParseData(Passport.Replace("8503121F", thisYear + "01011F"));
            Assert.Equal(new DateTime(DateTime.Now.Year, 1, 1), child.BirthDate);

            // An expiry of 3112 on both tracks yields the first day of December 2031.
            var card = IdentityReaderGranus.ParseData(PaymentCardTrack1.Replace("^2712", "^3112") + "\r!4111111111111111=31121011000000000000");
            Assert.Equal(new DateTime(2031, 12, 1), card.Validity);
        }

        /// <summary>
        /// Each row changes one character of a good read. The card number differs between the
        /// tracks, the expiry differs between the tracks, or a digit of the passport validity
        /// becomes a star.
        /// </summary>
        [Theory]
        [InlineData(PaymentCardTrack1 + "\r!4111111111111112=27121011000000000000")]
        [InlineData(PaymentCardTrack1 + "\r!4111111111111111=27111011000000000000")]
        [InlineData("P<CZENOVAKOVA<<JANA<MARIE<<<<<<<<<<<<<<<<<<<\rAB12345670CZE8503121F31011*2<<<<<<<<<<<<<<04")]
        public void ParseData_RejectsCorruptedReads(string rawData)
        {
            Assert.Throws<CorruptedDataException>(() => IdentityReaderGranus.ParseData(rawData));
        }

        [Fact]
        public void ParseData_RejectsMissingOrMalformedData()
        {
            Assert.Throws<NoDataException>(() => IdentityReaderGranus.ParseData(""));
            // A single line is too short to parse.
            Assert.Throws<InvalidDataFormatException>(() => IdentityReaderGranus.ParseData("P<CZENOVAKOVA<<JANA"));
            Assert.Throws<InvalidDataFormatException>(() => IdentityReaderGranus.ParseData("P<CZENOVAKOVA<<JANA\rAB12345670CZE8503121F3101152"));
            // An unknown leading letter gives null rather than an exception.
            Assert.Null(IdentityReaderGranus.ParseData("X<CZENOVAKOVA<<JANA\rAB12345670CZE8503121F3101152"));
        }
    }
}
