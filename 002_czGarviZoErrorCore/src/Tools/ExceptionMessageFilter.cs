/*
 * Picks the exception message used to tell errors apart, or returns null when the chain holds an
 * exception that should not get one. That is either an anti-forgery exception or a database
 * exception whose data holds a listed key and value pair. ContainsFilteredExceptionData matches
 * the data entries against the static FilteredData table.
 */
using System.Collections.Generic;
using System.Linq;
using cz.GarviZo.Error.Core.DataBags;
using cz.ZentaVia.Core.Extensions;

namespace cz.GarviZo.Error.Core.Tools
{
    internal static class ExceptionMessageFilter
    {
        static Dictionary<string, string> FilteredData { get; }

        static ExceptionMessageFilter()
        {
            // Key and value must both match exactly, so the same key with a different value is not
            // filtered.
            FilteredData = new Dictionary<string, string>
            {
                {"LibDB.IsDeadLock", "True"}
            };
        }

        internal static string FilterUniqueExceptionMessage(ExceptionDataBag[] exceptions)
        {
            // The whole array is scanned for a filtered entry before any message is chosen, and
            // null entries are skipped.
            for (int i = 0; i < exceptions.Length; i++)
            {
                ExceptionDataBag exceptionData = exceptions[i];

                if (exceptionData == null)
                {
                    continue;
                }

                switch (exceptionData.ExceptionType)
                {
                    case "System.Web.Mvc.HttpAntiForgeryException":
                        return null;
                    case "cz.belletix.db.LibDBException":
                        if (ContainsFilteredExceptionData(exceptionData.Data))
                        {
                            return null;
                        }
                        break;
                }
            }

            // When nothing is filtered, the message is taken from the last entry of the array.
            return exceptions[exceptions.Length - 1].ExceptionMessage;
        }
        
        private static bool ContainsFilteredExceptionData(StringKeyValueBag[] exData)
        {
            // Null or empty data never matches.
            if (exData.IsNullOrEmpty())
            {
                return false;
            }

            for (int i = 0; i < exData.Length; i++)
            {
                string currentKey = exData[i].Key;
                string currentValue = exData[i].Value;

                if (FilteredData.Any(x => x.Key == currentKey && x.Value == currentValue))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
