/*
 * Declares a serializable exception type that carries a message and an inner exception.
 */
using System;

namespace cz.ZentaVia.Web.Modules {
    /// <summary>
    ///     Vyjímka u errorModulu.
    /// </summary>
    [Serializable]
    public class ErrorModuleException : Exception {
        /// <summary>
        /// Passes both arguments unchanged to the base Exception constructor.
        /// </summary>
        public ErrorModuleException(string message, Exception ex)
            : base(message, ex) {
        }
    }
}
