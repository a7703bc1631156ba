/*
 * Helpers that list an exception together with its chain of inner exceptions, and that read the
 * HTTP status code from a WebException.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace cz.ZentaVia.Core.Extensions
{
    public static class ExceptionExtensions
    {
        public static IEnumerable<Exception> Flatten(this Exception exception)
        {
            var temp = exception;
            // The list starts with the exception itself and follows only InnerException, so an
            // AggregateException contributes just its first inner chain; a null argument throws
            // NullReferenceException in the loop.
            var exceptions = new List<Exception> {exception};

            while (temp.InnerException != null)
            {
                exceptions.Add(temp.InnerException);
                temp = temp.InnerException;
            }

            return exceptions;
        }

        public static int HttpCode(this WebException exception)
        {
            if (exception.Status != WebExceptionStatus.ProtocolError)
            {
                return -1;
            }

            var response = exception.Response as HttpWebResponse;
            if (response == null)
            {
                return -1;
            }

            return (int) response.StatusCode;
        }
    }
}
