/*
 * Exception type with only a parameterless constructor, so it carries the default message.
 */
using System;

namespace cz.ZentaVia.Components.PassportHIDReader.Exceptions
{
    public class CorruptedDataException : Exception
    {
        public CorruptedDataException()
        {
        }
    }
}
