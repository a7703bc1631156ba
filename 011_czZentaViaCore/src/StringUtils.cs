/*
 * Text helpers for stripping diacritics, building codes from a pattern with a counter and random
 * characters, truncating with an ellipsis, and checking format strings, plus thin wrappers over
 * CyrillicLatinConvertor. PatternFill is the core of code generation. It replaces three kinds of
 * placeholder runs in a fixed order and draws random characters from one shared Random seeded at
 * type load, so all callers consume the same sequence.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Globalization;

namespace cz.ZentaVia.Core
{
    public static class StringUtils
    {
        /// <summary>
        /// Alphabet for the '?' placeholder. It holds only letters and digits, so the inserted
        /// characters cannot form a '#' or '%Y' placeholder for later steps.
        /// </summary>
        private static readonly string _saltChars = "AB56CDEFGHIJKLno478pqrstuMNUZ12VWXY390abscdefgijklmOPQRSTvwxyz";
        /// <summary>
        /// The seed comes from the clock and is masked to a non-negative int.
        /// </summary>
        private static readonly Random _rand = new System.Random((int) (DateTime.Now.Ticks/1000) & 0x7FFFFFFF);

        public static string RemoveDiacritics(string text)
        {
            // FormD splits accented letters into a base letter plus combining marks, which the
            // loop then drops, e.g. "č" becomes "c".
            text = text.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(text[i]) != UnicodeCategory.NonSpacingMark)
                    sb.Append(text[i]);
            }
            return sb.ToString();
        }

        public static string PatternFill(string pattern, int ord)
        {
            // Passes year -1, so any %Y…Y% run is left in place.
            return PatternFill(pattern, ord, -1);
        }

        public static string RussianToLatinConvert(string input)
        {
            // A new convertor is created on every call.
            CyrillicLatinConvertor convertor = new CyrillicLatinConvertor();
            return convertor.ToLatin(input);
        }

        public static string LatinToRussianConvert(string input)
        {
            CyrillicLatinConvertor convertor = new CyrillicLatinConvertor();
            return convertor.ToLanguage(input);
        }

        public static bool isRussian(string input)
        {
            CyrillicLatinConvertor convertor = new CyrillicLatinConvertor();
            return convertor.isLanguage(input);
        }

        public static string PatternFill(string pattern, int ord, int year)
        {
            string tmp = pattern;
            int idxStart;
            int arrLength;

            idxStart = tmp.IndexOf('#');
            if (idxStart >= 0)
            {
                // Everything from the first to the last '#' is replaced, including other
                // characters in between. Example: "INV-###" with ord 7 gives "INV-007". PadLeft
                // never truncates, so ord 12345 gives "INV-12345".
                arrLength = tmp.LastIndexOf('#') - idxStart + 1;
                tmp = tmp.Remove(idxStart, arrLength);
                tmp = tmp.Insert(idxStart, ord.ToString().PadLeft(arrLength, '0'));
            }

            idxStart = tmp.IndexOf('?');
            if (idxStart >= 0)
            {
                arrLength = tmp.LastIndexOf('?') - idxStart + 1;

                byte[] salt = new byte[arrLength];

                for (int i = 0; i < arrLength; i++)
                {
                    // Each '?' position gets an independent random character from _saltChars.
                    salt[i] = (byte)_saltChars[_rand.Next(_saltChars.Length)];
                }

                // The salt is ASCII bytes, so ASCII decoding returns the same characters.
                tmp = tmp.Remove(idxStart, arrLength).Insert(idxStart, Encoding.ASCII.GetString(salt));
            }

            // Year substitution runs only for a positive year.
            if (year > 0)
            {
                idxStart = tmp.IndexOf("%Y");
                if (idxStart >= 0)
                {
                    // arrLength spans from "%Y" through the end of "Y%", leaving arrLength - 2
                    // positions for digits, and a longer year keeps only its last digits. Example:
                    // "%YY%" with 2024 gives "24", while "%YYYY%" gives "2024".
                    arrLength = tmp.IndexOf("Y%") - idxStart + 2;
                    string n = year.ToString();
                    if (arrLength - 2 < n.Length)
                    {
                        n = n.Substring(n.Length - arrLength + 2);
                    }
                    tmp = tmp.Remove(idxStart, arrLength).Insert(idxStart, n);
                }
            }

            return tmp;
        }

        public static string Ellipsis(string text, int maxLength)
        {
            if (maxLength <= 0)
                throw new ArgumentException("Invalid maxLenght");

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            if (text.Length <= maxLength)
                return text;

            // Keeps maxLength - 1 characters and adds '…', so the result has exactly maxLength
            // characters: "abcdef" with 4 gives "abc…".
            return text.Remove(maxLength - 1) + '…';
        }

        /// <summary>
        /// Checks a composite format by formatting and discarding the result. Any exception, such
        /// as a placeholder index beyond the supplied arguments, yields false.
        /// </summary>
        public static bool TryFormat(string format, params object[] param)
        {
            try
            {
                string.Format(format, param);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
