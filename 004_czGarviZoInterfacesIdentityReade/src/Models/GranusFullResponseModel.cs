/*
 * Holds the deserialized shape of a document-reading response and derives a few values from it on
 * read. Newtonsoft.Json fills the nested classes from Response down through DocumentData to
 * PostProcessData, VisualZone and Alerts, while members that are both private and marked
 * JsonIgnore stay out of that mapping. DocType and the PostProcessData date, birth place and sex
 * getters reformat stored raw strings each time they are read, so a value that is set comes back
 * changed. The date getters depend on DateFormat, and DocType needs the whole chain down to
 * DocumentClassCode to be non-null.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace cz.GarviZo.Interfaces.IdentityReaderRest.Models
{
    public class GranusFullResponseModel
    {
        public string Method { get; set; }
        public string Status { get; set; }

        /// <summary>
        /// Recomputed on every read from Response.DocumentData.PostProcessData.DocumentClassCode
        /// and never stored; a null at any link of that chain, or a null code, throws
        /// NullReferenceException.
        /// </summary>
        public cz.ZentaVia.Components.PassportHIDReader.eDocumentType DocType => GetDocumentTypeEnum();
        public Response Response { get; set; }

        /// <summary>
        /// Maps the lower-cased, trimmed class code to a document type by prefix, testing the
        /// groups in order so that an earlier group wins any overlap.
        /// </summary>
        private cz.ZentaVia.Components.PassportHIDReader.eDocumentType GetDocumentTypeEnum()
        {
            string granusDocCode = Response.DocumentData.PostProcessData.DocumentClassCode.ToLower().Trim();

            // Runs before the CP group, so a code such as " RP1", trimmed and lowered to "rp1",
            // yields OP even though it also starts with "r".
            if (granusDocCode.StartsWith("i") || granusDocCode.StartsWith("a") || granusDocCode.StartsWith("rp") || granusDocCode.StartsWith("c"))
            {
                return cz.ZentaVia.Components.PassportHIDReader.eDocumentType.OP;
            }

            // Only codes not starting with i, a, rp or c reach this test; the d and t entries are
            // listed separately because no single-letter prefix here covers them.
            if (granusDocCode.StartsWith("p") || granusDocCode.StartsWith("r") || granusDocCode.StartsWith("td") || granusDocCode.StartsWith("tr") || granusDocCode.StartsWith("s") || granusDocCode.StartsWith("ds"))
            {
                return cz.ZentaVia.Components.PassportHIDReader.eDocumentType.CP;
            }

            // Reached only by codes that start with d but not ds; for example "DL" becomes "dl"
            // and yields RP.
            if (granusDocCode.StartsWith("dl"))
            {
                return cz.ZentaVia.Components.PassportHIDReader.eDocumentType.RP;
            }

            // Any other prefix falls through to Unknown, and so does an empty code, because it
            // starts with none of the tested prefixes.
            return cz.ZentaVia.Components.PassportHIDReader.eDocumentType.Unknown;
        }
    }

    public class MachineReadableZone
    {
        public string MRZ { get; set; }
        public string MRZ1 { get; set; }
        public string MRZ2 { get; set; }
        public string MRZ3 { get; set; }
        public string BirthDate { get; set; }
        public string DocumentClassCode { get; set; }
        public string DocumentNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string IssuingStateCode { get; set; }
        public string MRZtype { get; set; }
        public string NationalityCode { get; set; }
        public string PersonalNumber { get; set; }
        public string Sex { get; set; }
        public string Surname { get; set; }
    }

    /// <summary>
    /// Parsed identity fields; five properties keep the raw value in a backing field and transform
    /// it in the getter, while the rest pass through unchanged.
    /// </summary>
    public class PostProcessData
    {
        /// <summary>
        /// Output pattern used by the three date getters; it is read at get time, so its position
        /// relative to the dates in the JSON does not matter, but a null or empty pattern gives
        /// .NET's general date-time form instead.
        /// </summary>
        public string DateFormat { get; set; }
        public string Address { get; set; }
        public string[] AddressLines { get; set; }
        public object AddressValidated { get; set; }
        public AddressSplitted AddressSplitted { get; set; }
        private string _birthDate;
        /// <summary>
        /// Returns the stored yyyy-MM-dd value reformatted with DateFormat, or an empty string when
        /// the stored value is blank.
        /// </summary>
        public string BirthDate
        {
            get { return ValidateDate(_birthDate); }
            set { _birthDate = value; }
        }
        private string _birthPlace;
        /// <summary>
        /// Returns only the text before the first semicolon of the stored value, or empty for blank
        /// input.
        /// </summary>
        public string BirthPlace
        {
            get
            {
                return GetCityFromBirthPlace(_birthPlace);
            }
            set
            {
                _birthPlace = value;
            }
        }
        public string[] BirthPlaceLines { get; set; }
        public string DocumentClassCode { get; set; }
        public string DocumentNumber { get; set; }
        private string _expirationDate;
        /// <summary>
        /// Uses the same reformatting as BirthDate, so a malformed stored value makes this getter
        /// throw.
        /// </summary>
        public string ExpirationDate
        {
            get { return ValidateDate(_expirationDate); }
            set { _expirationDate = value; }
        }
        public string GivenName { get; set; }
        private string _issueDate;
        public string IssueDate
        {
            get { return ValidateDate(_issueDate); }
            set { _issueDate = value; }
        }
        public string IssuingAuthority { get; set; }
        public string IssuingStateCode { get; set; }
        public string NationalityCode { get; set; }
        public string Notes { get; set; }
        public string PersonalNumber { get; set; }
        private string _sex;
        /// <summary>
        /// Returns "0", "1" or empty, derived from the first character of the stored value; see
        /// SexToYesOrNo.
        /// </summary>
        public string Sex
        {
            get { return SexToYesOrNo(_sex); }
            set { _sex = value; }
        }
        public string Surname { get; set; }

        /// <summary>
        /// Example: "CityA;RegionB" gives "CityA", a value with no semicolon comes back unchanged,
        /// and ";X" gives an empty string.
        /// </summary>
        private string GetCityFromBirthPlace(string birthPlace)
        {
            // Null, empty and whitespace-only input all return an empty string rather than null.
            if (string.IsNullOrWhiteSpace(birthPlace))
            {
                return string.Empty;
            }

            if (birthPlace.Contains(";"))
            {
                int idx = birthPlace.IndexOf(";");
                birthPlace = birthPlace.Substring(0, idx);
            }

            return birthPlace;
        }

        /// <summary>
        /// Only the exact yyyy-MM-dd form is accepted; ParseExact throws FormatException for
        /// anything else, such as "17.05.2030" or a value with a time part, and that exception
        /// propagates out of the property getter.
        /// </summary>
        private string ValidateDate(string date)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return string.Empty;
            }

            DateTime dt = DateTime.ParseExact(date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            // Parsed dates fall at midnight, so 0001-01-01 equals MinValue and returns empty,
            // while 9999-12-31 stays below MaxValue, which carries a time of day, and is
            // formatted.
            if (dt > DateTime.MinValue && dt < DateTime.MaxValue)
            {
                // With DateFormat "dd.MM.yyyy", the stored "2030-05-17" becomes "17.05.2030".
                return dt.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps on the first character only, ignoring case: "F" or "female" gives "0", "M" gives
        /// "1", and anything else, such as "X", gives an empty string.
        /// </summary>
        private string SexToYesOrNo(string sexChar)
        {
            if (string.IsNullOrWhiteSpace(sexChar))
            {
                return string.Empty;
            }

            sexChar = sexChar.ToLower();
            switch (sexChar[0])
            {
                case 'f':
                    return "0";
                case 'm':
                    return "1";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Address parts kept as separate strings; only GetStreetWithNumbers combines them.
    /// </summary>
    public class AddressSplitted
    {
        public string AddressNotes { get; set; }
        public string City { get; set; }
        public string CityDistrict { get; set; }
        public string County { get; set; }
        public string No1 { get; set; }
        public string No2 { get; set; }
        public string No2Sign { get; set; }
        public string PostalCode { get; set; }
        public string Region { get; set; }
        public string Status { get; set; }
        public string Street { get; set; }

        /// <summary>
        /// Builds "Street No1", then appends "/No2" and " No2Sign" only when those are non-empty;
        /// for example Street "Main", No1 "12", No2 "3" and No2Sign "a" give "Main 12/3 a".
        /// </summary>
        public string GetStreetWithNumbers()
        {
            // Street and No1 are joined unconditionally, so null parts become empty text and the
            // space always remains; with both null the result is a single space.
            string result = Street + " " + No1;
            if (!string.IsNullOrEmpty(No2))
            {
                result = result + "/" + No2;
            }
            if (!string.IsNullOrEmpty(No2Sign))
            {
                result = result + " " + No2Sign;
            }

            return result;
        }
    }

    public class Validation
    {
        public string Status { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Fields taken from the visual zone, kept as raw strings; unlike PostProcessData, nothing here
    /// is reformatted on read.
    /// </summary>
    public class VisualZone
    {
        public string Address { get; set; }
        public string BirthDate { get; set; }
        public string BirthPlace { get; set; }
        public string BirthName { get; set; }
        public string DocumentNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string IssueDate { get; set; }
        public string IssuingAuthority { get; set; }
        public string PersonalNumber { get; set; }
        public string Surname { get; set; }
    }

    /// <summary>
    /// A flat set of Json-prefixed fields that parallel PostProcessData; JsonDateTimeISO9601 is a
    /// DateTime, so Newtonsoft must be able to parse that JSON value as a date or deserialization
    /// fails.
    /// </summary>
    public class TransactionData
    {
        public string Warning { get; set; }
        public object Images { get; set; }
        public string JsonAddress { get; set; }
        public string[] JsonAddressLines { get; set; }
        public string JsonAuthenticationResultBool { get; set; }
        public string JsonBirthDate { get; set; }
        public string JsonBirthPlace { get; set; }
        public string[] JsonBirthPlaceLines { get; set; }
        public string JsonClientID { get; set; }
        public DateTime JsonDateTimeISO9601 { get; set; }
        public string JsonDocumentClassCode { get; set; }
        public string JsonDocumentCompletionStatus { get; set; }
        public string JsonDocumentNumber { get; set; }
        public string JsonExpirationDate { get; set; }
        public string JsonGivenName { get; set; }
        public string JsonIssueDate { get; set; }
        public string JsonIssuingAuthority { get; set; }
        public string JsonIssuingStateCode { get; set; }
        public string JsonNationalityCode { get; set; }
        public string JsonNotes { get; set; }
        public string JsonPersonalNumber { get; set; }
        public string JsonSex { get; set; }
        public string JsonSurname { get; set; }
    }

    /// <summary>
    /// Envelope around a single read: identifying strings, a TimeStamp parsed as DateTime, and the
    /// DocumentData and TransactionData payloads.
    /// </summary>
    public class Response
    {
        public string ClientId { get; set; }
        public DocumentData DocumentData { get; set; }
        public string HostName { get; set; }
        public string ModuleName { get; set; }
        public DateTime TimeStamp { get; set; }
        public TransactionData TransactionData { get; set; }
        public string TransactionId { get; set; }
        public string UserId { get; set; }
        public string Version { get; set; }
        public string UserAction { get; set; }
    }

    public class DocumentData
    {
        public Alerts Alerts { get; set; }
        [JsonIgnore]
        private object Evrc { get; set; }
        [JsonIgnore]
        private Images Images { get; set; }
        [JsonIgnore]
        private MachineReadableZone MachineReadableZone { get; set; }
        public PostProcessData PostProcessData { get; set; }
        [JsonIgnore]
        private Validation Validation { get; set; }
        public VisualZone VisualZone { get; set; }
    }

    /// <summary>
    /// References to the front, back and photo images, each an RGB that holds only an Id and a Type
    /// string.
    /// </summary>
    public class Images
    {
        public RGB Back { get; set; }
        public RGB Front { get; set; }
        public RGB Photo { get; set; }
    }

    public class RGB
    {
        public string Id { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Authentication outcome, with AuthenticationResult and RiskFactor as text and
    /// AuthenticationResultBool and DocumentCompletionStatus as integers.
    /// </summary>
    public class Alerts
    {
        public string AuthenticationResult { get; set; }
        public int AuthenticationResultBool { get; set; }
        public int DocumentCompletionStatus { get; set; }
        public string RiskFactor { get; set; }
        [JsonIgnore]
        private Unperformed Unperformed { get; set; }
    }

    /// <summary>
    /// Holds one property per document check, each typed as a class that carries only a Result
    /// string; Newtonsoft binds by property name, for example _2DBarcodeContent, not by class name.
    /// </summary>
    public class Unperformed
    {
        public _2DBarCodeContent _2DBarcodeContent { get; set; }
        public _2DBarCodeRead _2DBarcodeRead { get; set; }
        public BirthDateCheckDigit BirthDateCheckDigit { get; set; }
        public BirthDateCrossCheck BirthDateCrosscheck { get; set; }
        public BirthDateValid BirthDateValid { get; set; }
        public CompositeCheckDigit CompositeCheckDigit { get; set; }
        public ControlNumberCrossCheck ControlNumberCrosscheck { get; set; }
        public DocumentClassification DocumentClassification { get; set; }
        public DocumentCrossCheckAggregation DocumentCrosscheckAggregation { get; set; }
        public DocumentExpired DocumentExpired { get; set; }
        public DocumentNumberCheckDigit DocumentNumberCheckDigit { get; set; }
        public DocumentNumberCrossCheck DocumentNumberCrosscheck { get; set; }
        public DocumentOrientation DocumentOrientation { get; set; }
        public ExpirationDateCheckDigit ExpirationDateCheckDigit { get; set; }
        public ExpirationDateCrossCheck ExpirationDateCrosscheck { get; set; }
        public ExpirationDateValid ExpirationDateValid { get; set; }
        public FullNameCrossCheck FullNameCrosscheck { get; set; }
        public GivenNameCrossCheck GivenNameCrosscheck { get; set; }
        public IssuedateCrossCheck IssueDateCrosscheck { get; set; }
        public IssueDateValid IssueDateValid { get; set; }
        public IssuingStateValid IssuingStateValid { get; set; }
        public LaserPerforation LaserPerforation { get; set; }
        public LayoutValid LayoutValid { get; set; }
        public NationalityCodeCrossCheck NationalityCodeCrosscheck { get; set; }
        public NationalityValid NationalityValid { get; set; }
        public NearInfraredPattern NearInfraredPattern { get; set; }
        public NearInfraredResponse NearInfraredResponse { get; set; }
        public OpticallyVariableInkPattern OpticallyVariableInkPattern { get; set; }
        public OpticallyVariableInkResponse OpticallyVariableInkResponse { get; set; }
        public OverlayPattern OverlayPattern { get; set; }
        public OverlayResponse OverlayResponse { get; set; }
        public PersonalNumberCheckDigit PersonalNumberCheckDigit { get; set; }
        public PersonalNumberCrossCheck PersonalNumberCrosscheck { get; set; }
        public PhotoPrinting PhotoPrinting { get; set; }
        public SeriesDateValid SeriesDateValid { get; set; }
        public SexCrossCheck SexCrosscheck { get; set; }
        public SubstratePrinting SubstratePrinting { get; set; }
        public SurnameCrossCheck SurnameCrosscheck { get; set; }
        public UltravioletMaterialResponse UltravioletMaterialResponse { get; set; }
        public UltravioletPattern UltravioletPattern { get; set; }
        public UltravioletResponse UltravioletResponse { get; set; }
        public VisibleColorResponse VisibleColorResponse { get; set; }
        public VisiblePattern VisiblePattern { get; set; }
    }

    /// <summary>
    /// This class and every class after it up to VisiblePattern share the same single Result
    /// string, so they are distinct types with identical shape.
    /// </summary>
    public class _2DBarCodeContent
    {
        public string Result { get; set; }
    }
    public class _2DBarCodeRead
    {
        public string Result { get; set; }
    }
    public class BirthDateCheckDigit
    {
        public string Result { get; set; }
    }
    public class BirthDateCrossCheck
    {
        public string Result { get; set; }
    }
    public class BirthDateValid
    {
        public string Result { get; set; }
    }
    public class CompositeCheckDigit
    {
        public string Result { get; set; }
    }
    public class ControlNumberCrossCheck
    {
        public string Result { get; set; }
    }
    public class DocumentClassification
    {
        public string Result { get; set; }
    }
    public class DocumentCrossCheckAggregation
    {
        public string Result { get; set; }
    }
    public class DocumentExpired
    {
        public string Result { get; set; }
    }
    public class DocumentNumberCheckDigit
    {
        public string Result { get; set; }
    }
    public class DocumentNumberCrossCheck
    {
        public string Result { get; set; }
    }
    public class DocumentOrientation
    {
        public string Result { get; set; }
    }
    public class ExpirationDateCheckDigit
    {
        public string Result { get; set; }
    }
    public class ExpirationDateCrossCheck
    {
        public string Result { get; set; }
    }
    public class ExpirationDateValid
    {
        public string Result { get; set; }
    }
    public class FullNameCrossCheck
    {
        public string Result { get; set; }
    }
    public class GivenNameCrossCheck
    {
        public string Result { get; set; }
    }
    public class IssuedateCrossCheck
    {
        public string Result { get; set; }
    }
    public class IssueDateValid
    {
        public string Result { get; set; }
    }

    public class IssuingStateValid
    {
        public string Result { get; set; }
    }
    public class LaserPerforation
    {
        public string Result { get; set; }
    }
    public class LayoutValid
    {
        public string Result { get; set; }
    }
    public class NationalityCodeCrossCheck
    {
        public string Result { get; set; }
    }
    public class NationalityValid
    {
        public string Result { get; set; }
    }
    public class NearInfraredPattern
    {
        public string Result { get; set; }
    }
    public class NearInfraredResponse
    {
        public string Result { get; set; }
    }
    public class OpticallyVariableInkPattern
    {
        public string Result { get; set; }
    }
    public class OpticallyVariableInkResponse
    {
        public string Result { get; set; }
    }
    public class OverlayPattern
    {
        public string Result { get; set; }
    }
    public class OverlayResponse
    {
        public string Result { get; set; }
    }
    public class PersonalNumberCheckDigit
    {
        public string Result { get; set; }
    }
    public class PersonalNumberCrossCheck
    {
        public string Result { get; set; }
    }
    public class PhotoPrinting
    {
        public string Result { get; set; }
    }
    public class SeriesDateValid
    {
        public string Result { get; set; }
    }
    public class SexCrossCheck
    {
        public string Result { get; set; }
    }
    public class SubstratePrinting
    {
        public string Result { get; set; }
    }
    public class SurnameCrossCheck
    {
        public string Result { get; set; }
    }
    public class UltravioletMaterialResponse
    {
        public string Result { get; set; }
    }
    public class UltravioletPattern
    {
        public string Result { get; set; }
    }
    public class UltravioletResponse
    {
        public string Result { get; set; }
    }
    public class VisibleColorResponse
    {
        public string Result { get; set; }
    }
    /// <summary>
    /// The last of the check result types; a new check needs a class like this one plus a matching
    /// property on Unperformed to be deserialized.
    /// </summary>
    public class VisiblePattern
    {
        public string Result { get; set; }
    }
}
