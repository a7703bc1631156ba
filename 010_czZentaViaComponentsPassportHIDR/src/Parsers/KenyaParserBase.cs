using System;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;
using cz.ZentaVia.Components.PassportHIDReader.Helpers;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    /*
     1	P	Passport
     2	X  Podtyp
     3	CCC	Stát vydávajícího dokladu 
     39	CCCCCCCCCC<<CCCCCCCCCCCCCCCCCCCCCCC<< Jméno a příjmení
     9	N……..N	Číslo pasu
     1	K	Kontrolní číslice
     3	CCC	Kód země státní příslušnosti
     6	RRMMDD	Datum a měsíc narození: 19+RR-YY (YY – rok BC) (RR – rok AD)
     1	<	Oddělovač
     1	MF	Pohlaví: M – muž, F – žena
     6	RRMMDD	Datum a měsíc ukončení platnosti pasu: RRMMDD
     1	<	Oddělovač
     14	CCCCCCCCCC<<	Osobní znak/doplňkový údaj
     1	K	Kontrolní číslice padesátihodnotná (suma < 50)
     1	0/1	Odezva čtecího zařízení
     1	<	Oddělovač
   */

    internal abstract class KenyaParserBase : IParser
    {
        protected string[] _lines;
        protected SubjectInformations _si;

        public KenyaParserBase(string[] lines)
        {
            _lines = lines;
            _si = new SubjectInformations();
        }

        public virtual SubjectInformations Parse()
        {
            if (_lines.Length < 2)
            {
                throw new InvalidDataFormatException();
            }

            if (_lines[0].Contains("*") || _lines[1].Contains("*"))
            {
                throw new CorruptedDataException();
            }

            ParseFirstLine();

            ParseSecondLine();

            return _si;
        }

        private void ParseSecondLine()
        {
            _si.IDNumber = _lines[1].Substring(0, 9).Trim('<');
            _si.NationalityCode = _lines[1].Substring(10, 3).Trim('<');
            _si.BirthDate = ParserHelper.ParseBirthDateyyMMdd(_lines[1].Substring(13, 6).Trim('<'));
            _si.Sex = _lines[1].Substring(20, 1).Trim('<');
            // Validity uses ParseExact, so a blank or malformed expiry throws FormatException.
            _si.Validity = ParserHelper.ParseExpiry(_lines[1].Substring(21, 6).Trim('<'), "yyMMdd");
            _si.OptionalText = _lines[1].Substring(28).Trim('<');
        }

        private void ParseFirstLine()
        {
            _si.DocumentSubType = _lines[0].Substring(1, 1).Trim('<');

            _si.PublishingStateCode = _lines[0].Substring(2, 3).Trim('<');
            // The search starts at index 5 so the "<" after the state code is not read as the name
            // separator.
            var delimiter = _lines[0].IndexOf("<<", 5);
            _si.LastName = _lines[0].Substring(5, delimiter - 5).Trim('<').Replace("<", " ");
            _si.FirstName = _lines[0].Substring(delimiter + 2).Trim('<').Replace("<", " ");
        }

        public abstract bool Validate();
    }
}
