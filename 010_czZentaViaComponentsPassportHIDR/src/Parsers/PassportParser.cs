using cz.ZentaVia.Components.PassportHIDReader.Exceptions;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    /*
    Formát datové zprávy pro cestovní doklady – tiskne se na 2 řádky s délkou 36 znaků.

    a. Cestovní pas

    Délka / short    Obsah

    1 char  P               Název datového prvku: Cestovní pas P
    1 char  CZ/Blank        Podtyp: CZ – pas vydávaný na území ČR
                                    mezera – běžný pas
    3 char  CZE             Kód státu vydávajícího doklad CZE
    39 char  CCCCCCCCC<<...<< Jméno a příjmení (maximálně 39 znaků)
    jméno se vypisuje bez diakritiky, pokud jsou v příjmení nebo
    jménu mezery, jsou nahrazeny dvěma oddělovacími
    znaky<<
    9 char  NNNNNNNNN       Číslo pasu
    1 num   K               Kontrolní číslici vypočítá čtecí zařízení
    3 char  CCC             Kód státu, jehož je nositel občanem
    6 char  RRMMDD          Datum narození: 19+RR-YY (YY – rok BC)
                            RR – rok AD
    1 char  <               Oddělovací znak – vyplněn jako <
    1 char  ACM             Tip elektronické verze pasu: A-14let, C-15–17
                            let, M-18 a více let
    1 num (N)  NNNNNNNNNNNNNN  Unikátní kód pasu: KÓD VV72
    1 num   K               Kontrolní číslice vypočítá čtecí zařízení
    1 char MF               Pohlaví: M-muž, F-žena
    6 char  RRMMDD          Datum, měsíc ukončení platnosti: RRMMDD
    1 num   K               Kontrolní číslice vypočítá čtecí zařízení
    14 char  CCCCCCCCC<<    Osobní znak/doplňkový údaj
    1 num   K               Kontrolní číslice vypočítá čtecí zařízení
    1 char  <               Oddělovací znak – vyplněn jako <
    1 char  0/1             Odezva zařízení: 0-chyba v přečtení údajů,
                            1-je-li popsáno pouze první pole pasu F
    1 char  <               Oddělovací znak – vyplněn jako <


    b. Občanský průkaz – viz dokument CAPI_C_I_Eng, který aktualizuje tuto informaci v části pro občanský průkaz.

    c. Cestovní doklady – Visa

    Délka / short    Obsah

    1 char  V               Název datového prvku: Cestovní doklady – Visa V
    1 char  I/F Type        Typ Visa:
                            1 – individuální Visa
                            F – hromadná Visa
    3 char  CZE             Kód státu vydávajícího doklad CZE
    39 char  CCCCCCCCC<<...<< Jméno a příjmení (maximálně 39 znaků)
    jméno se vypisuje bez diakritiky, pokud jsou v příjmení nebo
    jménu mezery, jsou nahrazeny dvěma oddělovacími
    znaky<<
    9 char  NNNNNNNNN       Číslo dokladu
    1 num   K               Kontrolní číslici vypočítá čtecí zařízení
    3 char  CCC             Kód státu, jehož je nositel občanem
    6 char  RRMMDD          Datum narození: 19+RR-YY (YY – rok BC)
                            RR – rok AD
    1 char  <               Oddělovací znak – vyplněn jako <
    1 num   1/3             Tip Visa: 1 – na 1 vstup, 3 – na 3 vstupy
    8 char  RRMMDDRR        Platnost Visa od RRMMDD, platnost Visa do
                            RRMMDD
    1 char  <               Oddělovací znak – vyplněn jako <
    1 num   K               Kontrolní číslice vypočítá čtecí zařízení
    9 num (N)     NNNNNNNNN   Číslo osoby
    14 char CCCCCCCCC<<     Osobní znak/doplňkový údaj
    1 num   K               Kontrolní číslice vypočítá čtecí zařízení
    1 char  <               Oddělovací znak – vyplněn jako <
    1 char  0/1             Odezva čtecího zařízení: 0-chyba při čtení,
                            1-načteny všechny údaje z visa
    1 char  <               Oddělovací znak – vyplněn jako <
    */
    // Message type 2 -  Passport
    internal class PassportParser : ParserBase
    {
        public PassportParser(string[] lines)
            : base(lines)
        {
        }

        /// <summary>
        /// 44 is the shortest length that keeps every fixed position read in ParserBase inside the
        /// line.
        /// </summary>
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
            // Inner "<" are removed from the passport number as well as its edges.
            if (result.IDNumber.Contains("<"))
                result.IDNumber = result.IDNumber.Replace("<", "");

            return result;
        }
    }

    /// <summary>
    /// In the default set, "P" with two lines selects this parser.
    /// </summary>
    internal class PassportParserFactory : IParserFactory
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
            return new PassportParser(lines);
        }
    }
}
