/*
 * Checks how GranusFullResponseModel reads a GetDocumentData answer after Json.NET deserializes
 * it. Answer builds the JSON text around one document class code, so each test changes only that
 * code. The first test reads the fields out of PostProcessData, AddressSplitted and Alerts. The
 * theory maps class codes to eDocumentType through DocType.
 */
using cz.GarviZo.Interfaces.IdentityReaderRest.Enums;
using cz.GarviZo.Interfaces.IdentityReaderRest.Models;
using cz.ZentaVia.Components.PassportHIDReader;
using Newtonsoft.Json;
using Xunit;

namespace Backend.Tests.IdentityDocuments
{
    public class GranusFullResponseModelTests
    {
        /// <summary>
        /// The class code is concatenated into the JSON string without escaping, so it must not
        /// contain quotes or backslashes.
        /// </summary>
        private static GranusFullResponseModel Answer(string documentClassCode)
        {
            return JsonConvert.DeserializeObject<GranusFullResponseModel>(@"{ ""Method"": ""GetDocumentData"", ""Status"": ""OK"",
  ""Response"": { ""DocumentData"": {
    ""Alerts"": { ""AuthenticationResultBool"": 0, ""DocumentCompletionStatus"": 1 },
    ""PostProcessData"": { ""DocumentClassCode"": """ + documentClassCode + @""", ""DocumentNumber"": ""123456789"",
      ""BirthDate"": ""1985-03-12"", ""BirthPlace"": ""Brno;CZE"", ""Sex"": ""F"", ""Surname"": ""Nováková"",
      ""AddressSplitted"": { ""Street"": ""Hlavní"", ""No1"": ""12"", ""No2"": ""3"", ""No2Sign"": ""a"" } } } } }");
        }

        [Fact]
        public void ReadsDocumentTypeAndFields()
        {
            var answer = Answer("ID");
            var data = answer.Response.DocumentData;
            // DateFormat is set before BirthDate is read, which is why the ISO "1985-03-12" is
            // expected back as "12.03.1985".
            data.PostProcessData.DateFormat = "dd.MM.yyyy";

            Assert.Equal(eDocumentType.ID, answer.DocType);
            Assert.Equal("123456789", data.PostProcessData.DocumentNumber);
            Assert.Equal("Nováková", data.PostProcessData.Surname);
            Assert.Equal("12.03.1985", data.PostProcessData.BirthDate);
            // The test expects only the part before the semicolon of "Brno;CZE".
            Assert.Equal("Brno", data.PostProcessData.BirthPlace);
            // The raw "F" is expected to come back as "0".
            Assert.Equal("0", data.PostProcessData.Sex);
            // Street "Hlavní", No1 "12", No2 "3" and No2Sign "a" are expected to join as "Hlavní
            // 12/3 a".
            Assert.Equal("Hlavní 12/3 a", data.PostProcessData.AddressSplitted.GetStreetWithNumbers());
            // The raw DocumentCompletionStatus of 1 is cast to the enum and expected to be
            // Success.
            Assert.Equal(eDocCompletionState.Success, (eDocCompletionState)data.Alerts.DocumentCompletionStatus);
        }

        /// <summary>
        /// "RP" gives ID like "ID" itself, and "V" falls to Other.
        /// </summary>
        [Theory]
        [InlineData("P", eDocumentType.Passport)]
        [InlineData("RP", eDocumentType.ID)]
        [InlineData("DL", eDocumentType.DrivingLicense)]
        [InlineData("V", eDocumentType.Other)]
        public void DocType_FollowsTheClassCode(string documentClassCode, eDocumentType documentType)
        {
            Assert.Equal(documentType, Answer(documentClassCode).DocType);
        }
    }
}
