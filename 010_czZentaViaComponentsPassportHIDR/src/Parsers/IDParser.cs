using System;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    /*
      1	C	Datový prvek plastikové karty –občanského průkazu
      3	CSF	Typ dokladu – vždy CSF
      1	I	Rozlišení verzí – vždy I jako Identity Card – označený symbol
      3	CZE	Stát vydávajícího dokladu – vždy CZE
      9	NN……NN	Číslo dokladu (rodné číslo) (vlastní číslo vyplněné zprava mezerami)
      1	K	Kontrolní pozice – suma číslic 11-hodnotná
      3	CCC	Kód státu, jehož je nositel občanem – vždy CSF
      39	CCCCCCCCCC<<CCCCCCCCCC	Příjmení a Jméno nositele v databázi
      Jednoznačná identifikace osoby je číslem občanského
      průkazu a rodným číslem nositele. Zpracování pouze skupinou osob,
      splňující jednoznačnost identifikace (pracovníci vydávající
      doklady). Vyplněno mezerami zprava.
      6	RRMMDD	Datum narození RRMMDD – č. + jméno z databáze
      1	<	Oddělovač
      1	Pohlaví	Pohlaví č. + jméno z databáze
      6	RRMMDD	Datum konce platnosti dokladu – RRRMMDD
      1	<	Oddělovač
      3	CSF	Kód země státní příslušnosti - vždy CSF
      8	N……N	Personální číslo nositele – Náhodný počet čísel/  dnes se nepoužívá
      14	CCCCCCCCCC<<NNNN	Jméno a příjmení v databázi
              Jednoznačná identifikace osoby je číslem občanského
      průkazu a rodným číslem nositele. Zpracování pouze
      skupinou osob, splňující jednoznačnost identifikace.
      1	K	Kontrola – suma číslic podle MOD21
      1	<	Oddělovač
      1	0/1	Výstupní kód 0-nenačten 1-načten
     */

    internal class IDParserFactory : IParserFactory
    {
        public string ParserCode
        {
            get { return "I"; }
        }

        public int LinesCount
        {
            get { return 2; }
        }

        public IParser CreateParser(string[] lines)
        {
            return new IDParser(lines);
        }
    }

    internal class IDParser : ParserBase
    {
        public IDParser(string[] lines)
            : base(lines)
        {
        }

        public override bool Validate()
        {
            if (_lines[0].Length < 36 || _lines[1].Length < 36)
            {
                throw new InvalidDataFormatException();
            }
            return true;
        }

        public override SubjectInformations Parse()
        {
            var result = base.Parse();
            result.DocumentType = eDocumentType.ID;

            // Only this parser guards against a null OptionalText before removing padding.
            if (!String.IsNullOrEmpty(result.OptionalText) && result.OptionalText.Contains("<"))
                result.OptionalText = result.OptionalText.Replace("<", "");

            return result;
        }
    }
}
