using System.Globalization;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    ///<summary>
    ///Formát datové zprávy pro bankovní karty C – čti \r/crnel/
    ///
    ///Pozice Značka
    ///(HEX)	Popis	            Velikost
    ///0x42	 B	            1 byte
    ///Primary Account Number (PAN)	19 bytes, opt
    ///0x5E (^)	Field separator	1 byte
    ///NAME	2 - 26 bytes
    ///0x5E (^)	Field separator	1 byte
    ///EXP DATE	4 bytes
    ///SERV CODE	3 bytes
    ///Discretionary data	propriétaire
    ///0x3D (=)	Field separator	1 byte
    ///Discretionary data	proprietary
    ///0x5E (^)	Field separator	1 byte
    ///To be defined by industry	4 - 6 bytes, opt
    ///0x7E (~)	Field separator	1 byte
    ///    
    /// </summary>

    public class PaymentCardParser : IParser
    {
        protected string[] _lines;
        protected SubjectInformations _pci;

        public PaymentCardParser(string[] lines)
        {
            _lines = lines;
            _pci = new SubjectInformations { DocumentType = eDocumentType.PaymentCard };
        }

        public SubjectInformations Parse()
        {
            if (_lines.Length < 2)
            {
                throw new InvalidDataFormatException();
            }

            if (_lines[0].Contains("*") || _lines[1].Contains("*"))
            {
                throw new CorruptedDataException();
            }

            // The first line must be parsed first, because the second-line checks compare against
            // IDNumber and Validity set from it.
            ParseFirstLine();

            ParseSecondLine();

            return _pci;
        }
        private void ParseSecondLine()
        {
            // If "=" is missing, separatorIndex is -1 and Substring throws before any comparison.
            var separatorIndex = _lines[1].IndexOf("=");


            //Kontrola čísla karty zobrazené z první stopy
            var CzkodovanoPrvnistopa = _lines[1].Substring(1, separatorIndex - 1);

            if (!CzkodovanoPrvnistopa.Equals(_pci.IDNumber))
            {
                //Platební kartu nelze akceptovat. Kontaktujte prosím svého nadřízeného.
                throw new CorruptedDataException();
            }

            //Porovnáni expiraci
            var expiraceZ2 = _lines[1].Substring(separatorIndex + 1, 4);

            // Only year and month are compared; ParseExact with "yyMM" sets the day to the 1st on
            // both sides.
            if (Helpers.ParserHelper.ParseExpiry(expiraceZ2, "yyMM") != _pci.Validity)
            {
                //Platební kartu nelze akceptovat. Kontaktujte prosím svého nadřízeného.
                throw new CorruptedDataException();
            }

        }

        private void ParseFirstLine()
        {
            var firstLineSeparator = _lines[0].IndexOf('^');
            // The card number starts at index 3, after the three-character code, and runs to the
            // first "^".
            _pci.IDNumber = _lines[0].Substring(3, firstLineSeparator - 3);

            var nameSeparatorIndex = _lines[0].IndexOf("/");
            // The first name ends at the first space after "/", or at the next "^" when no space
            // comes before it.
            var nameEnd = _lines[0].IndexOf('^', nameSeparatorIndex + 1);
            if (nameEnd < 0) nameEnd = _lines[0].Length;
            var firstNameEnd = _lines[0].IndexOf(' ', nameSeparatorIndex + 1, nameEnd - nameSeparatorIndex - 1);
            if (firstNameEnd < 0) firstNameEnd = nameEnd;
            _pci.LastName = _lines[0].Substring(firstLineSeparator + 1, nameSeparatorIndex - firstLineSeparator - 1);
            _pci.FirstName = _lines[0].Substring(nameSeparatorIndex + 1, firstNameEnd - nameSeparatorIndex - 1);

            var secondLineSeparator = _lines[0].LastIndexOf('^');
            // Expiry is the four characters after the last "^", read as yyMM; "2712" becomes 1
            // December 2027.
            _pci.Validity = Helpers.ParserHelper.ParseExpiry(_lines[0].Substring(secondLineSeparator + 1, 4), "yyMM");
        }

        public bool Validate()
        {
            // Validate checks only that the separators exist; positions and lengths are checked by
            // Parse.
            if (_lines.Length < 2 || !_lines[0].Contains("/") || !_lines[0].Contains("^") || !_lines[1].Contains("!") || !_lines[1].Contains("="))
            {
                throw new InvalidDataFormatException();
            }
            return true;
        }
    }
}
