/*
 * Exception whose message comes from string.Format over a format and arguments, optionally
 * wrapping an inner exception; a malformed format throws FormatException instead.
 */
using System;

namespace cz.ZentaVia.Core.Exceptions
{
    [Serializable]
    public class DataFormatException : DataParamException
    {
        public DataFormatException(string stringFormat, params object[] args) : base(
            string.Format(stringFormat, args))
        {
        }

        public DataFormatException(Exception ex, string stringFormat, params object[] args)
            : base(string.Format(stringFormat, args), ex)
        {
        }
    }
}
