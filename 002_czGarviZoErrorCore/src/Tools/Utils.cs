using System;

namespace cz.GarviZo.Error.Core.Tools
{
    public static class Utils
    {
        /// <summary>
        ///  Checks recursively if any of its inner exceptions or itself is of any of the given types
        /// </summary>
        /// <param name="ex">The top level exception to be checked</param>
        /// <param name="exTypes">The types to check for</param>
        public static bool HasAnyExceptionOfType(Exception ex, Type[] exTypes)
        {
            // A null or empty type list never matches.
            if (exTypes == null || exTypes.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < exTypes.Length; i++)
            {
                if (HasExceptionOfType(ex, exTypes[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recursively checks if any of its inner exceptions or itself is of the given type
        /// </summary>
        /// <param name="ex">The top level exception to be checked</param>
        /// <param name="exType">The exception type to check for</param>
        public static bool HasExceptionOfType(Exception ex, Type exType)
        {
            if (ex == null || exType == null)
            {
                return false;
            }

            Exception currentEx = ex;
            while (currentEx != null)
            {
                // Only an exact type counts; a subclass of exType does not match. Only the
                // InnerException chain is followed.
                if (currentEx.GetType() == exType)
                {
                    return true;
                }

                currentEx = currentEx.InnerException;
            }
            return false;
        }
    }
}
