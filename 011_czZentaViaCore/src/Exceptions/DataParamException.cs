/*
 * Exception that carries only a message and an optional inner exception. The params constructor
 * formats its message with string.Format, so a stray brace in stringFormat throws FormatException
 * while the exception is being created.
 */
using System;

namespace cz.ZentaVia.Core.Exceptions
{
    [Serializable]
    public class DataParamException : Exception
    {
        public DataParamException(string message) : base(message)
        {
        }

        public DataParamException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DataParamException(string stringFormat, params object[] args) : base(string.Format(stringFormat, args))
        {
        }
    }
}
