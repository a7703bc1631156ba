using System;

namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Provides API for common usage and parsing of query string parameters
    /// </summary>
    public static class QueryParam
    {
        /// <summary>
        /// Creates the lazy value for retrieval of the query string parameter content
        /// </summary>
        /// <typeparam name="T">Type of the wanted value</typeparam>
        /// <param name="name">Name of the query string parameter</param>
        /// <param name="validValueCheck">Function for checking the parsed value validity</param>
        /// <param name="customParser">Custom parser function</param>
        /// <param name="errorAction">Error handler</param>
        /// <returns>Lazy value</returns>
        public static Lazy<T> Lazy<T>(string name, Func<T, bool> validValueCheck = null, Func<string, T> customParser = null, QueryParamParser.ErrorHandler<T> errorAction = null)
        {
            // Parsing is deferred to the first .Value access, so HttpContext.Current must still be
            // available at that time.
            return new Lazy<T>(() =>
            {
                // Mandatory variant: a missing or invalid value throws, or calls errorAction and
                // yields default(T).
                return QueryParamParser.Parse<T>(name, true, default(T), validValueCheck, customParser, errorAction);
            });
        }

        /// <summary>
        /// Creates the lazy value for retrieval of the query string parameter content
        /// </summary>
        /// <typeparam name="T">Type of the wanted value</typeparam>
        /// <param name="name">Name of the query string parameter</param>
        /// <param name="defaultValue">Default value for non existing parameter</param>
        /// <param name="validValueCheck">Function for checking the parsed value validity</param>
        /// <param name="customParser">Custom parser function</param>
        /// <returns>Lazy value</returns>
        public static Lazy<T> Lazy<T>(string name, T defaultValue, Func<T, bool> validValueCheck = null, Func<string, T> customParser = null)
        {
            // Optional variant: a missing, unparsable or invalid value yields defaultValue, and no
            // error handler is allowed.
            return new Lazy<T>(() =>
            {
                return QueryParamParser.Parse<T>(name, false, defaultValue, validValueCheck, customParser, null);
            });
        }

        /// <summary>
        /// Retrieves the required query string parameter
        /// </summary>
        /// <typeparam name="T">Type of the wanted value</typeparam>
        /// <param name="name">Name of the query string parameter</param>
        /// <param name="validValueCheck">Function for checking the parsed value validity</param>
        /// <param name="customParser">Custom parser function</param>
        /// <param name="errorAction">Error handler</param>
        /// <returns>Value</returns>
        public static T Parse<T>(string name, Func<T, bool> validValueCheck = null, Func<String, T> customParser = null, QueryParamParser.ErrorHandler<T> errorAction = null)
        {
            return QueryParamParser.Parse<T>(name, true, default(T), validValueCheck, customParser, errorAction);
        }

        /// <summary>
        /// Retrieves the required query string parameter
        /// </summary>
        /// <typeparam name="T">Type of the wanted value</typeparam>
        /// <param name="name">Name of the query string parameter</param>
        /// <param name="defaultValue">Default value for non existing parameter</param>
        /// <param name="validValueCheck">Function for checking the parsed value validity</param>
        /// <param name="customParser">Custom parser function</param>
        /// <returns>Value</returns>
        public static T Parse<T>(string name, T defaultValue, Func<T, bool> validValueCheck = null, Func<String, T> customParser = null)
        {
            return QueryParamParser.Parse<T>(name, false, defaultValue, validValueCheck, customParser, null);
        }
    }
}
