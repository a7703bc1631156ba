/*
 * Transliterates the 33 lowercase Russian letters through two parallel tables, where index i of
 * one pairs with index i of the other. ToLatin replaces each letter and copies its case onto the
 * first Latin character. ToLanguage scans Latin text greedily, trying longer sequences first.
 * isLanguage tests for any mapped letter.
 */
using System;
using System.Linq;
using System.Text;

namespace cz.ZentaVia.Core
{
    /// <summary>
    /// Transliteration of Russian Cyrillic to Latin and back.
    /// </summary>
    public class CyrillicLatinConvertor
    {
        private static readonly string _cyrillic = "абвгдеёжзийклмнопрстуфхцчшщъыьэюя";
        private static readonly string[] _latin = {
            "a", "b", "v", "g", "d", "e", "yo", "zh", "z", "i", "j", "k", "l", "m", "n", "o", "p",
            "r", "s", "t", "u", "f", "kh", "ts", "ch", "sh", "shch", "\"", "y", "'", "eh", "yu", "ya" };

        // Latin sequences ordered longest first so "shch" wins over "sh" and "s".
        private static readonly int[] _byLatinLength = Enumerable.Range(0, _latin.Length).OrderByDescending(i => _latin[i].Length).ToArray();

        public string ToLatin(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            StringBuilder sb = new StringBuilder(input.Length);
            foreach (char c in input)
            {
                // The lookup uses the lowercased character, so capitals are found too; for
                // example, Щ is at index 26, which gives shch and is written as Shch.
                int i = _cyrillic.IndexOf(char.ToLowerInvariant(c));
                if (i < 0)
                    sb.Append(c);
                else if (char.IsUpper(c))
                    sb.Append(char.ToUpperInvariant(_latin[i][0])).Append(_latin[i].Substring(1));
                else
                    sb.Append(_latin[i]);
            }
            return sb.ToString();
        }

        public string ToLanguage(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            StringBuilder sb = new StringBuilder(input.Length);
            int pos = 0;
            while (pos < input.Length)
            {
                int found = -1;
                foreach (int i in _byLatinLength)
                {
                    // The comparison ignores case; near the end of the input, a remainder shorter
                    // than the sequence does not match.
                    if (string.Compare(input, pos, _latin[i], 0, _latin[i].Length, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = i;
                        break;
                    }
                }

                // Characters with no mapping, such as digits, punctuation, c, q, w, x or a lone h,
                // are copied unchanged.
                if (found < 0)
                {
                    sb.Append(input[pos]);
                    pos++;
                    continue;
                }

                // Case is taken only from the first Latin character. The round trip is not exact:
                // ToLatin of ыа gives ya, which ToLanguage reads back as я.
                sb.Append(char.IsUpper(input[pos]) ? char.ToUpperInvariant(_cyrillic[found]) : _cyrillic[found]);
                pos += _latin[found].Length;
            }
            return sb.ToString();
        }

        /// <summary>
        /// True when the text holds any Russian Cyrillic letter.
        /// </summary>
        public bool isLanguage(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;

            return input.Any(c => _cyrillic.IndexOf(char.ToLowerInvariant(c)) >= 0);
        }
    }
}
