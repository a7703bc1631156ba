/*
 * Spells a money amount as words in Czech or English, followed by the currency names for the whole
 * and minor units. The constructor picks a language and fills six lookup tables once. GenerateText
 * then splits the amount into whole and fractional parts, passes each part as a digit string to
 * ParseGroup, and appends a currency word chosen from the value. ParseGroup works on three-digit
 * groups and recurses on the higher digits first, so millions come before thousands and thousands
 * before units. Words are joined with no spaces: 2345 CZK gives "dvatisícetřistačtyřicetpětkorun".
 */
using System;

namespace cz.belletix.util
{
    public class CurrencyTranslator
    {
        /// <summary>
        /// Indexed [digit, position]. Column 0 is the units word, 1 the tens word, and 2 the form
        /// put before the hundred word (Czech "dvě" in "dvěstě"). Row 0 stays null because
        /// ParseGroup looks up only nonzero digits here.
        /// </summary>
        private string[,] numbers;
        /// <summary>
        /// Words for 10 to 19, indexed by the units digit; used whenever the tens digit of a group
        /// is 1.
        /// </summary>
        private string[] afterTen;
        /// <summary>
        /// Word for a lone units digit in a thousand or million group, used when it differs from
        /// the usual units word; an empty entry means no exception.
        /// </summary>
        private string[] exceptions;
        /// <summary>
        /// Suffix appended after numbers[d, 2] for a hundreds digit d; index 0 is never looked up
        /// because zero digits are skipped.
        /// </summary>
        private string[] hundred;
        /// <summary>
        /// Scale word indexed [units digit of the group, group (0 none, 1 thousand, 2 million),
        /// highest nonzero position in the group], which lets Czech pick the right grammatical
        /// form.
        /// </summary>
        private string[,,] thousands;
        /// <summary>
        /// Row 0 holds the whole-unit name and row 1 the minor-unit name, each indexed by the
        /// amount when it is below 10 and by 0 otherwise.
        /// </summary>
        private string[,] currencyName;

        /// <summary>
        /// Uses Czech words; currencyCode is matched ignoring case against CZK, EUR and USD.
        /// </summary>
        public CurrencyTranslator(string currencyCode)
        {
            SetValues(currencyCode, "cs");
        }
        public CurrencyTranslator(string currencyCode, string lng)
        {
            SetValues(currencyCode, lng);
        }

        /// <summary>
        /// Fills all six tables for one language, and each Fill method replaces its table, so the
        /// tables never mix languages. Only codes longer than two characters are cut to two and
        /// lowercased: "en-US" selects English, while "EN" is matched as given and throws
        /// NotImplementedException, like any language other than cs and en.
        /// </summary>
        private void SetValues(string currencyCode, string lng)
        {
            if (lng.Length > 2)
                lng = lng.Substring(0, 2).ToLower();

            switch (lng)
            {
                case "cs":
                    this.FillNumbers();
                    this.FillHundreds();
                    this.FillThousands();
                    this.FillExceptions();
                    this.FillAfterTen();
                    this.FillCurrencyName(currencyCode);
                    break;
                case "en":
                    this.FillNumbersEN();
                    this.FillHundredsEN();
                    this.FillThousandsEN();
                    this.FillExceptionsEN();
                    this.FillAfterTenEN();
                    this.FillCurrencyNameEN(currencyCode);
                    break;
                default:
                    throw new NotImplementedException(lng);
            }
        }

        /// <summary>
        /// Column 2 differs from column 0 for 1 and 2 ("jedno", "dvě") because those forms precede
        /// the hundred word, giving "jednosto" and "dvěstě".
        /// </summary>
        private void FillNumbers()
        {
            numbers = new string[10, 3];

            numbers[1, 0] = "jedna";
            numbers[1, 1] = "deset";
            numbers[1, 2] = "jedno";

            numbers[2, 0] = "dva";
            numbers[2, 1] = "dvacet";
            numbers[2, 2] = "dvě";

            numbers[3, 0] = "tři";
            numbers[3, 1] = "třicet";
            numbers[3, 2] = "tři";

            numbers[4, 0] = "čtyři";
            numbers[4, 1] = "čtyřicet";
            numbers[4, 2] = "čtyři";

            numbers[5, 0] = "pět";
            numbers[5, 1] = "padesát";
            numbers[5, 2] = "pět";

            numbers[6, 0] = "šest";
            numbers[6, 1] = "šedesát";
            numbers[6, 2] = "šest";

            numbers[7, 0] = "sedm";
            numbers[7, 1] = "sedmdesát";
            numbers[7, 2] = "sedm";

            numbers[8, 0] = "osm";
            numbers[8, 1] = "osmdesát";
            numbers[8, 2] = "osm";

            numbers[9, 0] = "devět";
            numbers[9, 1] = "devadesát";
            numbers[9, 2] = "devět";
        }

        /// <summary>
        /// The Czech suffix depends on the digit: 100 gives "jednosto", 200 "dvěstě", 300 "třista",
        /// 500 "pětset".
        /// </summary>
        private void FillHundreds()
        {
            hundred = new string[10];
            hundred[0] = "";
            hundred[1] = "sto";
            hundred[2] = "stě";
            hundred[3] = "sta";
            hundred[4] = "sta";
            hundred[5] = "set";
            hundred[6] = "set";
            hundred[7] = "set";
            hundred[8] = "set";
            hundred[9] = "set";
        }

        /// <summary>
        /// Fills every digit and position with the plain form for its group, then overrides the
        /// single-digit entries. The group 0 row is empty, so units carry no scale word. For
        /// example, 5000 reads thousands[5, 1, 0], which the loop set to "tisíc".
        /// </summary>
        private void FillThousands()
        {
            thousands = new string[10, 3, 3];

            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    {
                        thousands[i, 0, j] = "";
                        thousands[i, 1, j] = "tisíc";
                        thousands[i, 2, j] = "miliónů";
                    }
                }
            }

            // Only when the group is a single digit (highest nonzero position 0) does that digit
            // choose the singular or the few-form. In every other case the genitive plural from
            // the loop is used.
            thousands[1, 1, 0] = "tisíc";
            thousands[1, 2, 0] = "milión";

            // Two to four thousand or million take the few-form: 3000 gives "třitisíce".
            for (int i = 2; i <= 4; i++)
            {
                thousands[i, 1, 0] = "tisíce";
                thousands[i, 2, 0] = "milióny";
            }
        }

        /// <summary>
        /// Only 1 has an exception in Czech. As a lone digit in a higher group it reads "jeden", so
        /// 1000 gives "jedentisíc", while in the units group it stays "jedna".
        /// </summary>
        private void FillExceptions()
        {
            exceptions = new string[10];

            exceptions[0] = "";
            exceptions[1] = "jeden";
            exceptions[2] = "";
            exceptions[3] = "";
            exceptions[4] = "";
            exceptions[5] = "";
            exceptions[6] = "";
            exceptions[7] = "";
            exceptions[8] = "";
            exceptions[9] = "";
        }

        private void FillAfterTen()
        {
            afterTen = new string[10];

            // Index 0 is used for exactly ten in a group, as in 110, which gives "jednostodeset".
            afterTen[0] = "deset";
            afterTen[1] = "jedenáct";
            afterTen[2] = "dvanáct";
            afterTen[3] = "třináct";
            afterTen[4] = "čtrnáct";
            afterTen[5] = "patnáct";
            afterTen[6] = "šestnáct";
            afterTen[7] = "sedmnáct";
            afterTen[8] = "osmnáct";
            afterTen[9] = "devatenáct";
        }

        /// <summary>
        /// Chooses the names by currency code, ignoring case. For any other code the table stays
        /// all null, and appending a null string adds nothing, so no currency word is produced.
        /// Czech whole units use the singular for 1, the few-form for 2 to 4 and the genitive
        /// plural otherwise; minor units always use the genitive plural.
        /// </summary>
        private void FillCurrencyName(string currCode)
        {
            currencyName = new string[2, 10];

            if (currCode.ToUpper().Equals("CZK"))
            {
                currencyName[0, 0] = "korun";
                currencyName[0, 1] = "koruna";
                currencyName[0, 2] = "koruny";
                currencyName[0, 3] = "koruny";
                currencyName[0, 4] = "koruny";
                currencyName[0, 5] = "korun";
                currencyName[0, 6] = "korun";
                currencyName[0, 7] = "korun";
                currencyName[0, 8] = "korun";
                currencyName[0, 9] = "korun";

                currencyName[1, 0] = "haléřů";
                currencyName[1, 1] = "haléřů";
                currencyName[1, 2] = "haléřů";
                currencyName[1, 3] = "haléřů";
                currencyName[1, 4] = "haléřů";
                currencyName[1, 5] = "haléřů";
                currencyName[1, 6] = "haléřů";
                currencyName[1, 7] = "haléřů";
                currencyName[1, 8] = "haléřů";
                currencyName[1, 9] = "haléřů";
            }
            else if (currCode.ToUpper().Equals("EUR"))
            {
                currencyName[0, 0] = "eur";
                currencyName[0, 1] = "euro";
                currencyName[0, 2] = "eura";
                currencyName[0, 3] = "eura";
                currencyName[0, 4] = "eura";
                currencyName[0, 5] = "eur";
                currencyName[0, 6] = "eur";
                currencyName[0, 7] = "eur";
                currencyName[0, 8] = "eur";
                currencyName[0, 9] = "eur";

                currencyName[1, 0] = "centů";
                currencyName[1, 1] = "centů";
                currencyName[1, 2] = "centů";
                currencyName[1, 3] = "centů";
                currencyName[1, 4] = "centů";
                currencyName[1, 5] = "centů";
                currencyName[1, 6] = "centů";
                currencyName[1, 7] = "centů";
                currencyName[1, 8] = "centů";
                currencyName[1, 9] = "centů";
            }
            else if (currCode.ToUpper().Equals("USD"))
            {
                currencyName[0, 0] = "dolarů";
                currencyName[0, 1] = "dolar";
                currencyName[0, 2] = "dolary";
                currencyName[0, 3] = "dolary";
                currencyName[0, 4] = "dolary";
                currencyName[0, 5] = "dolarů";
                currencyName[0, 6] = "dolarů";
                currencyName[0, 7] = "dolarů";
                currencyName[0, 8] = "dolarů";
                currencyName[0, 9] = "dolarů";

                currencyName[1, 0] = "centů";
                currencyName[1, 1] = "centů";
                currencyName[1, 2] = "centů";
                currencyName[1, 3] = "centů";
                currencyName[1, 4] = "centů";
                currencyName[1, 5] = "centů";
                currencyName[1, 6] = "centů";
                currencyName[1, 7] = "centů";
                currencyName[1, 8] = "centů";
                currencyName[1, 9] = "centů";
            }
        }

        /// <summary>
        /// English needs no separate pre-hundred form, so column 2 repeats column 0.
        /// </summary>
        private void FillNumbersEN()
        {
            numbers = new string[10, 3];

            numbers[1, 0] = "one";
            numbers[1, 1] = "ten";
            numbers[1, 2] = "one";

            numbers[2, 0] = "two";
            numbers[2, 1] = "twenty";
            numbers[2, 2] = "two";

            numbers[3, 0] = "three";
            numbers[3, 1] = "thirty";
            numbers[3, 2] = "three";

            numbers[4, 0] = "four";
            numbers[4, 1] = "forty";
            numbers[4, 2] = "four";

            numbers[5, 0] = "five";
            numbers[5, 1] = "fifty";
            numbers[5, 2] = "five";

            numbers[6, 0] = "six";
            numbers[6, 1] = "sixty";
            numbers[6, 2] = "six";

            numbers[7, 0] = "seven";
            numbers[7, 1] = "seventy";
            numbers[7, 2] = "seven";

            numbers[8, 0] = "eight";
            numbers[8, 1] = "eighty";
            numbers[8, 2] = "eight";

            numbers[9, 0] = "nine";
            numbers[9, 1] = "ninety";
            numbers[9, 2] = "nine";
        }

        /// <summary>
        /// English uses one hundred word for every digit: 300 gives "threehundred".
        /// </summary>
        private void FillHundredsEN()
        {
            hundred = new string[10];
            hundred[0] = "";
            hundred[1] = "hundred";
            hundred[2] = "hundred";
            hundred[3] = "hundred";
            hundred[4] = "hundred";
            hundred[5] = "hundred";
            hundred[6] = "hundred";
            hundred[7] = "hundred";
            hundred[8] = "hundred";
            hundred[9] = "hundred";
        }

        /// <summary>
        /// English uses one scale word per group whatever the digits: 21000 gives
        /// "twentyonethousand".
        /// </summary>
        private void FillThousandsEN()
        {
            thousands = new string[10, 3, 3];

            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    {
                        thousands[i, 0, j] = "";
                        thousands[i, 1, j] = "thousand";
                        thousands[i, 2, j] = "million";
                    }
                }
            }

            thousands[1, 1, 1] = "thousand";
            thousands[1, 2, 1] = "million";

            for (int i = 2; i <= 4; i++)
            {
                thousands[i, 1, 1] = "thousand";
                thousands[i, 2, 1] = "million";
            }
        }

        /// <summary>
        /// All entries are empty, so English never takes the exception branch in ParseGroup and
        /// 1000 gives "onethousand".
        /// </summary>
        private void FillExceptionsEN()
        {
            exceptions = new string[10];

            exceptions[0] = "";
            exceptions[1] = "";
            exceptions[2] = "";
            exceptions[3] = "";
            exceptions[4] = "";
            exceptions[5] = "";
            exceptions[6] = "";
            exceptions[7] = "";
            exceptions[8] = "";
            exceptions[9] = "";
        }

        private void FillAfterTenEN()
        {
            afterTen = new string[10];

            afterTen[0] = "ten";
            afterTen[1] = "eleven";
            afterTen[2] = "twelve";
            afterTen[3] = "thirteen";
            afterTen[4] = "fourteen";
            afterTen[5] = "fifteen";
            afterTen[6] = "sixteen";
            afterTen[7] = "seventeen";
            afterTen[8] = "eighteen";
            afterTen[9] = "nineteen";
        }

        /// <summary>
        /// English names use the singular only for exactly 1, and minor units are always plural. As
        /// in Czech, an unknown code leaves the table null and no currency word is produced.
        /// </summary>
        private void FillCurrencyNameEN(string currCode)
        {
            currencyName = new string[2, 10];

            if (currCode.ToUpper().Equals("CZK"))
            {
                currencyName[0, 0] = "crowns";
                currencyName[0, 1] = "crown";
                currencyName[0, 2] = "crowns";
                currencyName[0, 3] = "crowns";
                currencyName[0, 4] = "crowns";
                currencyName[0, 5] = "crowns";
                currencyName[0, 6] = "crowns";
                currencyName[0, 7] = "crowns";
                currencyName[0, 8] = "crowns";
                currencyName[0, 9] = "crowns";

                currencyName[1, 0] = "pennies";
                currencyName[1, 1] = "pennies";
                currencyName[1, 2] = "pennies";
                currencyName[1, 3] = "pennies";
                currencyName[1, 4] = "pennies";
                currencyName[1, 5] = "pennies";
                currencyName[1, 6] = "pennies";
                currencyName[1, 7] = "pennies";
                currencyName[1, 8] = "pennies";
                currencyName[1, 9] = "pennies";
            }
            else if (currCode.ToUpper().Equals("EUR"))
            {
                currencyName[0, 0] = "euros";
                currencyName[0, 1] = "euro";
                currencyName[0, 2] = "euros";
                currencyName[0, 3] = "euros";
                currencyName[0, 4] = "euros";
                currencyName[0, 5] = "euros";
                currencyName[0, 6] = "euros";
                currencyName[0, 7] = "euros";
                currencyName[0, 8] = "euros";
                currencyName[0, 9] = "euros";

                currencyName[1, 0] = "cents";
                currencyName[1, 1] = "cents";
                currencyName[1, 2] = "cents";
                currencyName[1, 3] = "cents";
                currencyName[1, 4] = "cents";
                currencyName[1, 5] = "cents";
                currencyName[1, 6] = "cents";
                currencyName[1, 7] = "cents";
                currencyName[1, 8] = "cents";
                currencyName[1, 9] = "cents";
            }
            else if (currCode.ToUpper().Equals("USD"))
            {
                currencyName[0, 0] = "dollars";
                currencyName[0, 1] = "dollar";
                currencyName[0, 2] = "dollars";
                currencyName[0, 3] = "dollars";
                currencyName[0, 4] = "dollars";
                currencyName[0, 5] = "dollars";
                currencyName[0, 6] = "dollars";
                currencyName[0, 7] = "dollars";
                currencyName[0, 8] = "dollars";
                currencyName[0, 9] = "dollars";

                currencyName[1, 0] = "cents";
                currencyName[1, 1] = "cents";
                currencyName[1, 2] = "cents";
                currencyName[1, 3] = "cents";
                currencyName[1, 4] = "cents";
                currencyName[1, 5] = "cents";
                currencyName[1, 6] = "cents";
                currencyName[1, 7] = "cents";
                currencyName[1, 8] = "cents";
                currencyName[1, 9] = "cents";
            }
        }

        /// <summary>
        /// Turns a string of decimal digits into words. The last three digits form one group, and
        /// the method recurses on the rest with the next group index, so the leading digits come
        /// out first. group selects the row of scale words; it is reduced modulo 3 to stay inside
        /// the thousands table. An empty string or an all-zero group gives an empty result.
        /// Convert.ToInt32 throws FormatException on any non-digit character, such as a minus sign,
        /// so callers pass unsigned digit strings.
        /// </summary>
        private string ParseGroup(string text, int group)
        {
            string result = "";

            group = group % 3;

            if (text.Length > 0)
            {
                int len = text.Length;
                // dr[0] holds units, dr[1] tens and dr[2] hundreds; missing positions count as
                // zero, so "45" gives [5, 4, 0].
                int[] dr = new int[3];
                dr[0] = Convert.ToInt32(text[len - 1].ToString());
                if (len >= 2)
                    dr[1] = Convert.ToInt32(text[len - 2].ToString());
                else
                    dr[1] = 0;
                if (len >= 3)
                    dr[2] = Convert.ToInt32(text[len - 3].ToString());
                else
                    dr[2] = 0;

                // Higher groups are rendered first, and this group's words are appended after
                // them.
                if (len > 3)
                {
                    string rest = text.Substring(0, len - 3);
                    result = result + this.ParseGroup(rest, group + 1);
                }

                // max ends as the highest nonzero position because the loop runs from 2 down; it
                // selects the form of the scale word.
                int max = 0;

                for (int i = 2; i >= 0; i--)
                {
                    if (dr[i] != 0)
                    {
                        if (max < i)
                            max = i;
                        // A lone nonzero units digit in a thousand or million group uses its
                        // exception word when one exists, so 1 in the thousands group gives
                        // "jeden" instead of "jedna".
                        if (i == 0 && dr[1] == 0 && dr[2] == 0 && group > 0 && exceptions[dr[0]] != "")
                        {
                            result = result + this.exceptions[dr[0]];
                            continue;
                        }
                        else if (i == 1 && dr[1] == 1)
                        {
                            // A tens digit of 1 combines with the units digit into one afterTen
                            // word, and break skips the units position: 13 gives "třináct".
                            result = result + this.afterTen[dr[0]];
                            break;
                        }
                        // For a regular digit, numbers column i gives the units, tens or
                        // pre-hundred form, and a hundreds digit also gets its suffix, so 200
                        // gives "dvě" plus "stě".
                        result = result + this.numbers[dr[i], i];
                        if (i == 2)
                            result = result + this.hundred[dr[i]];
                    }
                }

                // An all-zero group gets no scale word, so 1000000 gives "jedenmilión" in Czech.
                if (dr[0] != 0 || dr[1] != 0 || dr[2] != 0)
                    result = result + this.thousands[dr[0], group, max];
            }
            return result;
        }

        /// <param name="decimalMultiplier">100; 10000; 100000; 1000000000; ...</param>
        public string GenerateText(double Amount, int decimalMultiplier)
        {
            // The sign is removed and recorded here, so the digit strings passed to ParseGroup
            // never contain a minus; "minus" is prefixed at the end with no space.
            bool minus = false;

            if (Amount < 0)
            {
                minus = true;
                Amount = (-Amount);
            }

            // Rounded to the minor unit first, so a fraction that rounds up to a full unit is
            // carried into the whole amount (1.999 with 100 gives 2).
            Amount = Math.Round(Amount * decimalMultiplier) / decimalMultiplier;

            // Amount is non-negative here, so the cast truncates toward the floor. Zero gives "0",
            // which ParseGroup turns into no words, so 0 CZK reads just "korun".
            string text = ((int)Amount).ToString();

            string result = this.ParseGroup(text, 0);

            // The currency form follows the whole amount only when it is below 10; 10 and above
            // use index 0. So 2 gives "koruny" and 25 gives "korun".
            int int_val = (int)Amount;
            if (int_val >= 10)
                int_val = 0;
            result = result + this.currencyName[0, int_val];

            // The fraction is scaled and rounded, for example 12.34 with 100 gives 34. It is taken
            // from the fraction alone, so a large multiplier does not overflow int.
            int decimal_placese = (int)Math.Round((Amount - (int)Amount) * decimalMultiplier);
            // A zero fraction adds nothing, so 5.00 ends with the whole-unit name. With multiplier
            // 100, 12.05 gives 5, which is spelled "pět" and followed by currencyName[1, 5].
            if (decimal_placese > 0)
            {
                text = decimal_placese.ToString();

                result = result + this.ParseGroup(text, 0);

                // The same below-10 rule picks the minor-unit form from the fraction value.
                int_val = Convert.ToInt32(text);
                if (int_val >= 10)
                    int_val = 0;
                result = result + this.currencyName[1, int_val];
            }

            if (minus) result = "minus" + result;

            return result;
        }
    }
}
