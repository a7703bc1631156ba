using System;
using System.Globalization;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;
using cz.ZentaVia.Components.PassportHIDReader.Helpers;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    /// <summary>
    /// ARD Formát datové zprávy pro nové průkazy totožnosti I – čti \r/crnel/
    /// 1	C	Datový prvek plastikové karty
    /// 3	CSF	Typ dokladu – vždy CSF
    /// 1	I	Rozlišení verzí – vždy I
    /// 3	CZE	Stát vydávajícího dokladu – vždy CZE
    /// 0000000000	Číslo dokladu, vlastní číslo vyplněné zleva nulami.
    /// 6	RRMMDD  Datum narození RRMMDD
    /// 1	<
    /// 1	Pohlaví
    /// 6	RRMMDD	Datum konce platnosti dokladu – RRRMMDD
    /// 1	<
    /// 3	CCC	Kód země státní příslušnosti - CCC
    /// 23	CCCCCCCCCCCCCCCCCCCCC<<	Příjmení
    /// </summary>
    internal class ARDParserFactory : IParserFactory
    {
        public string ParserCode
        {
            get { return "A"; }
        }

        public int LinesCount
        {
            get { return 3; }
        }

        public IParser CreateParser(string[] lines)
        {
            return new ARDParser(lines);
        }
    }

    internal class ARDParser : IParser
    {
        protected string[] _lines;
        protected SubjectInformations _si;

        public ARDParser(string[] lines)
        {
            _lines = lines;
            _si = new SubjectInformations();
        }
        public SubjectInformations Parse()
        {
            if (_lines.Length < 3)
            {
                throw new InvalidDataFormatException();
            }

            if (_lines[0].Contains("*") || _lines[1].Contains("*") || _lines[2].Contains("*"))
            {
                throw new CorruptedDataException();
            }

            ParseFirstLine();

            ParseSecondLine();

            ParseThirdLine();

            return _si;
        }

        private void ParseFirstLine()
        {
            _si.DocumentSubType = _lines[0].Substring(1, 1);
            // The ID number is taken from the ten characters after the first five, with padding
            // "<" removed.
            _si.IDNumber = _lines[0].Substring(5, 10).Trim('<');
        }

        private void ParseSecondLine()
        {
            _si.BirthDate = ParserHelper.ParseBirthDateyyMMdd(_lines[1].Substring(0, 6));
            _si.Sex = _lines[1].Substring(7, 1);
            _si.Validity = ParserHelper.ParseExpiry(_lines[1].Substring(8, 6), "yyMMdd");
            _si.NationalityCode = _lines[1].Substring(15, 3).Trim('<');
            // This layout has no separate issuing state, so the nationality code is copied into
            // it.
            _si.PublishingStateCode = _si.NationalityCode;
        }

        private void ParseThirdLine()
        {
            // Without "<<" on the third line, IndexOf returns -1 and Substring throws.
            var delimiter = _lines[2].IndexOf("<<");
            _si.LastName = _lines[2].Substring(0, delimiter).Trim('<').Replace("<", " ");
            _si.FirstName = _lines[2].Substring(delimiter + 2).Trim('<').Replace("<", " ");
        }

        public bool Validate()
        {
            // Lines shorter than 30 characters throw here rather than later inside Parse.
            if (_lines[0].Length < 30 || _lines[1].Length < 30 || _lines[2].Length < 30)
            {
                throw new InvalidDataFormatException();
            }
            return true;
        }
    }
}
