using System;
using System.Globalization;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;
using cz.ZentaVia.Components.PassportHIDReader.Helpers;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    /*
          Formát datové zprávy pro občanský průkaz C
          č/CAPI_Exe

          Délka  Obsah

          ------------------------------- První záznam: IIIIIIIIIPXXXXXXXXXX ------------------------------
          1  C        Typ datové zprávy: občanský průkaz
          3  CSF      Podtyp datové zprávy: Občanský průkaz ČR
          1  I        Rozlišení verzí: 1 – Verze 1
          3  CZE      Stát vydávající doklad: ČR
          1  P        Rozlišení údajů v 1. záznamu: P – pouze přečtené údaje
          10 NNNNNNNN Identifikační číslo – vyplněno nulami (CCCCC)
                     je-li č. dokladu kratší než 8 znaků, doplněno zleva nulami na 8 znaků, na 9. pozici
             CCCCCCCKCCC 7.číslice je kontrola. suma 7.místného čísla kontroluje vstup do systému. 10.číslice kontrola č. dokladu
          1  <        Oddělovací znak – vyplněn vždy jako <

          ------------------------------ Druhý záznam ------------------------
          6  RRMMDD  Datum narození dd=19 (19+RR-YY) yy=rok BC rr=rok AD M.CSF –   CCYYMMDD
          1  <        Oddělovací znak – vyplněn jako <
          1  N        Tip elektronické verze občanského průkazu – N-14 let, A-15–17 let, M-od 18 let
          14 NNNNNNNNNNNNNN Kód VV72 - zprava vyplněn mezerami
          1  N        Pohlaví: M-muž, F-žena
          6  RRMMDD  Den, měsíc ukončení platnosti: RRMMDD
          1  <        Oddělovací znak – vyplněn jako <
          3 CSF      Stát, jehož je nositel občanem – vždy CSF
          6 RRMMDD   Datum vydání – vždy 990622 – tato hodnota je chybně nastavena na 9206291
                         Chybně stanovené datum omezuje platné použití CAPI_Exe, které s tímto chybným datem počítá

          ------------------------ Třetí záznam ------------------

          6  RRMMDD  Datum narození: RRMMDD
          1  <        Oddělovací znak – vyplněn jako <
          1  N        Pohlaví: M-muž, F-žena
          6  RRMMDD  Den, měsíc ukončení platnosti: RRMMDD
          1  <        Oddělovací znak – vyplněn jako <
          3 CSF      Stát, jehož je nositel občanem – vždy CSF
          24  CCCCCCCCCC<<CCCCCCCC  Jména a příjmení
          Jméno se vypisuje bez diakritky. Pokud jsou v příjmení nebo jménu mezery, je nahrazují dva oddělovací znaky – <.
          Jména a příjmení mohou obsahovat znaky 0–9, A–Z.

          Poznámka:  Datové zprávy C a I neobsahují údaje o vydávajícím úřadě ani o odpovědné osobě vydávajícího úřadu.
      */

    internal class CParserFactory : IParserFactory
    {
        /// <summary>
        /// "C" identifies the three-line ID layout described above.
        /// </summary>
        public string ParserCode
        {
            get { return "C"; }
        }

        public int LinesCount
        {
            get { return 3; }
        }

        public IParser CreateParser(string[] lines)
        {
            return new CParser(lines);
        }
    }

    /// <summary>
    /// In the Kenyan set, "I" with three lines selects this parser.
    /// </summary>
    internal class KenyaIDParserFactory : IParserFactory
    {
        public string ParserCode
        {
            get { return "I"; }
        }

        public int LinesCount
        {
            get { return 3; }
        }

        public IParser CreateParser(string[] lines)
        {
            return new KenyaIDParser(lines);
        }
    }

    /// <summary>
    /// Parses the three-line layout. Validate must be called before Parse, since Parse assumes
    /// every line has at least 30 characters.
    /// </summary>
    internal class CParser : IParser
    {
        protected string[] _lines;
        protected SubjectInformations _si;

        public CParser(string[] lines)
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

            // Any "*" in the data is treated as a failed read.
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
            _si.DocumentSubType = _lines[0].Substring(1, 1).Trim('<');
            // Substring(5, 24) needs a first line of at least 29 characters, which Validate's
            // 30-character minimum ensures.
            _si.IDNumber = _lines[0].Substring(5, 24).Trim('<');
            _si.PublishingStateCode = _lines[0].Substring(2, 3).Trim('<');
        }

        private void ParseSecondLine()
        {
            _si.BirthDate = ParserHelper.ParseBirthDateyyMMdd(_lines[1].Substring(0, 6));
            _si.Sex = _lines[1].Substring(7, 1);
            _si.Validity = ParserHelper.ParseExpiry(_lines[1].Substring(8, 6), "yyMMdd");
            _si.NationalityCode = _lines[1].Substring(15, 3).Trim('<');
        }

        private void ParseThirdLine()
        {
            // If "<<" is missing, IndexOf returns -1 and Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            var delimiter = _lines[2].IndexOf("<<");
            _si.LastName = _lines[2].Substring(0, delimiter).Trim('<').Replace("<", " ");
            _si.FirstName = _lines[2].Substring(delimiter + 2).Trim('<').Replace("<", " ");
        }

        public bool Validate()
        {
            // Validate never returns false; a short line throws instead.
            if (_lines[0].Length < 30 || _lines[1].Length < 30 || _lines[2].Length < 30)
            {
                throw new InvalidDataFormatException();
            }
            return true;
        }
    }

    //I
    internal class KenyaIDParser : IParser
    {
        protected string[] _lines;
        protected SubjectInformations _si;

        public KenyaIDParser(string[] lines)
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

        private void ParseThirdLine()
        {
            // The first single "<" splits first name from surname; "JOHN<PAUL<DOE" first gives
            // "JOHN" and "PAUL DOE".
            var delimiter = _lines[2].IndexOf("<");
            _si.FirstName = _lines[2].Substring(0, delimiter).Trim('<').Replace("<", " ");
            _si.LastName = _lines[2].Substring(delimiter + 1).Trim('<').Replace("<", " ");
            string[] CombinedFirstName = _si.LastName.Split(new[] { ' ' }, 2);
            // When the surname has several words, the first is added to the first name and the
            // rest is kept: "PAUL DOE" becomes first name "JOHN PAUL", surname "DOE", and
            // "PAUL JAMES DOE" surname "JAMES DOE".
            if (CombinedFirstName.Length > 1)
            {
                _si.FirstName = _si.FirstName + " " + CombinedFirstName[0];
                _si.LastName = CombinedFirstName[1];
            }
        }

        private void ParseSecondLine()
        {
            _si.BirthDate = ParserHelper.ParseBirthDateyyMMdd(_lines[1].Substring(0, 6));
            _si.Sex = _lines[1].Substring(7, 1);
            _si.DateOfIssue = DateTime.ParseExact(_lines[1].Substring(8, 6), "yyMMdd", CultureInfo.InvariantCulture);
            // Characters 19 to 26 of the second line hold the ID number, so that line needs at
            // least 26 characters.
            _si.IDNumber = _lines[1].Substring(18, 8);
        }

        private void ParseFirstLine()
        {
            _si.DocumentSubType = _lines[0].Substring(1, 1);
            _si.PublishingStateCode = _lines[0].Substring(2, 3);
        }

        public bool Validate()
        {
            if (_lines[0].Length < 30 || _lines[1].Length < 30 || _lines[2].Length < 30)
            {
                throw new InvalidDataFormatException();
            }
            return true;
        }
    }
}
