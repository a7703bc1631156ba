using cz.ZentaVia.Components.PassportHIDReader.Exceptions;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    /*
     Identity card prokeňské zprávy
          
     1	                                           P	Passport
     2	X                                           Podtyp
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

    internal class KenyaPassportParser : KenyaParserBase
    {
        public KenyaPassportParser(string[] lines)
            : base(lines)
        {
        }

        public override bool Validate()
        {
            if (_lines[0].Length < 44 || _lines[1].Length < 44)
            {
                throw new InvalidDataFormatException();
            }
            return true;
        }

        public override SubjectInformations Parse()
        {
            var result = base.Parse();
            result.DocumentType = eDocumentType.Passport;
            if (result.OptionalText.Contains("<"))
                result.OptionalText = result.OptionalText.Replace("<", "");
            // Inner "<" are removed from the passport number as well as its edges; "AB12<<<"
            // becomes "AB12".
            if (result.IDNumber.Contains("<"))
                result.IDNumber = result.IDNumber.Replace("<", "");

            return result;
        }
    }

    internal class KenyaPassportParserFactory : IParserFactory
    {
        public string ParserCode
        {
            get { return "P"; }
        }

        public int LinesCount
        {
            get { return 2; }
        }

        public IParser CreateParser(string[] lines)
        {
            return new KenyaPassportParser(lines);
        }
    }
}
