/*
 * Turns a flags enum value into a list of translated member names joined by a separator. The
 * constructors store the separator and the text for an unmatched value. They then build the
 * value-to-text dictionary once, through Util.getNumericTranslationsForEnum, with the given
 * translate method and optional key prefix. Translate walks that dictionary and collects every
 * member whose bits are all set in the value.
 */
using System;
using System.Collections.Generic;

namespace cz.belletix.util
{
    public class FlagsTranslator<T> where T : struct, IConvertible
    {
        private Dictionary<Object, string> _dicTranslates;
        /// <summary>
        /// Returned when no member matches, which includes a zero value because zero keys are
        /// skipped.
        /// </summary>
        private string _trnaslateDefault = "";
        private string _separator = ",";

        public FlagsTranslator(Func<string, string> translateMethod)
        {
            this.FillDictionary(translateMethod, null);
        }
        public FlagsTranslator(Func<string, string> translateMethod, string translationForDefault)
        {
            this._trnaslateDefault = translationForDefault;

            this.FillDictionary(translateMethod, null);
        }
        public FlagsTranslator(Func<string, string> translateMethod, string separator, string translationForDefault)
        {
            this._separator = separator;
            this._trnaslateDefault = translationForDefault;

            this.FillDictionary(translateMethod, null);
        }
        public FlagsTranslator(Func<string, string> translateMethod, string separator, string flagValueLngKeyPrefix, string translationForDefault)
        {
            this._separator = separator;
            this._trnaslateDefault = translationForDefault;

            this.FillDictionary(translateMethod, flagValueLngKeyPrefix);
        }

        private void FillDictionary(Func<string, string> translateMethod, string flagValueLngKeyPrefix)
        {
            _dicTranslates = Util.getNumericTranslationsForEnum<T>(translateMethod, flagValueLngKeyPrefix, null);
        }

        public string Translate(T flag)
        {
            // T must convert to a 64-bit integer for the bit test.
            long _flag = Convert.ToInt64(flag);

            var retVal = "";
            foreach (Object enumVal in _dicTranslates.Keys)
            {
                // All bits of a key must be set, so a combined enum member such as All = A|B matches
                // only when both A and B are set, and then adds its own text next to A and B.
                long keyBits = Convert.ToInt64(enumVal);
                if (keyBits != 0 && (_flag & keyBits) == keyBits)
                {
                    retVal += _dicTranslates[enumVal] + _separator;
                }
            }

            // When nothing matches, the default text is returned; it is empty unless a constructor
            // set it.
            if (retVal.Equals(""))
                return _trnaslateDefault;

            // The trailing separator is cut: with "," and members A and C set, "a,c," becomes
            // "a,c". Names follow the dictionary's key enumeration order.
            if (!String.IsNullOrEmpty(retVal) && _separator.Length > 0 && retVal.Length > _separator.Length)
                return retVal.Substring(0, retVal.Length - _separator.Length);

            return retVal;
        }
    }
}
