using System;
using System.Collections.Generic;
using System.Linq;

namespace cz.ZentaVia.Core.Extensions
{
    public static class LinqExtensions
    {
        /// <summary>
        ///     WhereNullable (Extension method on IEnumerable)
        /// </summary>
        /// <typeparam name="T" />
        /// <param name="source" />
        /// <param name="predicate" />
        /// <returns>Can return null if the source is null</returns>
        public static IEnumerable<T> WhereNullable<T>(this IEnumerable<T> source, Func<T, Boolean> predicate)
        {
            // Unlike Enumerable.Where, which throws on a null source, this returns null, so
            // callers must check the result. The filter is still deferred until enumeration.
            return source?.Where(predicate);
        }

        /// <summary>
        ///     SelectNullable (Extension method on IEnumerable)
        /// </summary>
        /// <typeparam name="TResult" />
        /// <param name="source" />
        /// <param name="selector" />
        /// <returns>Can return null if the source is null</returns>
        public static IEnumerable<TResult> SelectNullable<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TSource, TResult> selector)
        {
            // A null source yields null rather than an empty sequence.
            return source?.Select(selector);
        }
    }
}
