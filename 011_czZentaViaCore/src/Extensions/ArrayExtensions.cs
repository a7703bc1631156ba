/*
 * Reports whether an array reference is null or holds zero elements.
 */
using System;

namespace cz.ZentaVia.Core.Extensions
{
    public static class ArrayExtensions
    {
        public static bool IsNullOrEmpty(this Array a)
        {
            return a == null || !(a.Length > 0);
        }
    }
}
