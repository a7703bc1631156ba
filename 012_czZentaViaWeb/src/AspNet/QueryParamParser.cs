using System;
using System.Web;

namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Parser and evaluator of the query string parameters
    /// </summary>
    public static class QueryParamParser
    {
        /// <summary>
        /// Defines the types of errors for query param parsing
        /// </summary>
        public enum eErrorType
        {
            /// <summary>
            /// Missing parameter value
            /// </summary>
            Missing,
            /// <summary>
            /// Invalid parameter value
            /// </summary>
            ParseError,
            /// <summary>
            /// Parameter validation criteria violation
            /// </summary>
            ValidationViolation
        }

        /// <summary>
        /// Defines the function for error handling 
        /// </summary>
        /// <typeparam name="T">Type of the query parameter</typeparam>
        /// <param name="paramName">Name of the parameter in the query string</param>
        /// <param name="queryValue">Current string value in the query string</param>
        /// <param name="error">Error type</param>
        /// <param name="parsedValue">Parsed value</param>
        public delegate void ErrorHandler<T>(string paramName, string queryValue, eErrorType error, T parsedValue);

        /// <summary>
        /// Parses the required query string parameter
        /// </summary>
        /// <typeparam name="T">Type of the wanted value</typeparam>
        /// <param name="queryStringName">Name of the parameter in the query string</param>
        /// <param name="isMandatory">Flag indicating if the value is mandatory and non existant value throws an error</param>
        /// <param name="defaultValue">Default value for non existing parameter</param>
        /// <param name="validValueCheck">Function for checking the parsed value validity</param>
        /// <param name="customParser">Custom parser function</param>
        /// <param name="errorAction">Error handler</param>
        /// <returns>Value</returns>
        public static T Parse<T>(string queryStringName, bool isMandatory, T defaultValue, Func<T, bool> validValueCheck = null,
                                 Func<String, T> customParser = null, ErrorHandler<T> errorAction = null)
        {
            if (String.IsNullOrWhiteSpace(queryStringName))
                throw new ArgumentException("Missing query param name", nameof(queryStringName));
            // Optional parameters never raise errors, so an error handler for them is rejected
            // outright.
            if (!isMandatory && errorAction != null)
                throw new InvalidOperationException("errorAction cannot be set for non-mandatory parameter parsing");

            string queryValue = HttpContext.Current.Request.QueryString[queryStringName]?.Trim();
            // A value that is empty or only whitespace is treated the same as a missing parameter.
            if (String.IsNullOrWhiteSpace(queryValue))
                queryValue = null;

            if (queryValue == null)
            {
                if (isMandatory) return RaiseError(queryStringName, null, eErrorType.Missing, default(T), errorAction);
                return defaultValue;
            }

            T parsedVal;
            try
            {
                if (customParser != null)
                {
                    parsedVal = customParser(queryValue);
                }
                else
                {
                    // Convert.ChangeType uses the current culture and only works for IConvertible
                    // targets. Enums, Guid and nullable types need a customParser.
                    parsedVal = (T) Convert.ChangeType(queryValue, typeof(T));
                }
            }
            catch
            {
                if (isMandatory) return RaiseError(queryStringName, queryValue, eErrorType.ParseError, default(T), errorAction);
                return defaultValue;
            }

            if (validValueCheck != null && !validValueCheck(parsedVal))
            {
                // The rejected parsed value is passed to the handler so it can report it.
                if (isMandatory) return RaiseError(queryStringName, queryValue, eErrorType.ValidationViolation, parsedVal, errorAction);
                return defaultValue;
            }

            return parsedVal;
        }

        /// <summary>
        /// Raises an error by calling the handler or throwing an exception
        /// </summary>
        /// <typeparam name="T">Value type</typeparam>
        /// <param name="paramName">Name of the parameter in the query string being parsed</param>
        /// <param name="queryValue">Current string value of the parameter in the query string</param>
        /// <param name="error">Error type</param>
        /// <param name="parsedValue">Parsed representation of the value, if successful</param>
        /// <param name="errorAction">Error handling function</param>
        /// <returns>Custom error handler return value or an exception</returns>
        private static T RaiseError<T>(string paramName, string queryValue, eErrorType error, T parsedValue, ErrorHandler<T> errorAction)
        {
            // When a handler is given it replaces the exception, and the caller receives
            // default(T).
            if (errorAction != null) 
            {
                errorAction(paramName, queryValue, error, parsedValue);
                return default(T);
            }

            switch (error)
            {
                case eErrorType.Missing:
                    throw new ArgumentException("Missing query string param [" + paramName + "]");
                default:
                    // Both ParseError and ValidationViolation end up here with the same message,
                    // which includes the raw query value.
                    throw new ArgumentException("Invalid query param [" + paramName + "] value [" + queryValue + "]");
            }
        }
    }
}
