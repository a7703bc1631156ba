/*
 * Hooks the application's Error event and turns each unhandled request exception into a stored
 * status code, optional custom handling, logging through ErrorModule2 and an optional redirect.
 * Handlers live in static members, so every module instance in the process shares them. There is
 * one handler for request validation failures, per-status-code handlers with code 0 as the
 * catch-all, and one global handler for other exceptions. The status code is saved first, then
 * custom handlers run, and their result decides whether the error is logged and whether the client
 * is redirected.
 */
using cz.GarviZo.Error.Core.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using cz.GarviZo.Error.Core.Configuration;
using System.Web;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;

namespace cz.GarviZo.Error.Core
{
    public class ErrorHttpModule : IHttpModule
    {
        /// <summary>
        /// Keyed by HTTP status code; it stays null until the first AddHttpExceptionHandler call
        /// creates it.
        /// </summary>
        private static Dictionary<int, Func<HttpContext, HttpException, HttpExceptionHandlerResult>> _httpExceptionHandlers;

        public static Func<HttpContext, HttpRequestValidationException, HttpExceptionHandlerResult> HttpRequestValidationExceptionHandler { get; set; }

        public static Func<HttpContext, Exception, HttpExceptionHandlerResult> GlobalExceptionHandler { get; set; }


        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.Error += context_Error;
        }

        void context_Error(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
            this.ProcessError(context);
        }

        private void ProcessError(HttpContext context)
        {
            Exception exception = context.Server.GetLastError();
            // ASP.NET wraps page exceptions in HttpUnhandledException; unwrapping lets the
            // handlers and logging see the real exception type.
            if (exception is HttpUnhandledException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            // set httpError code for status code of our response
            SaveErrorHttpStatusCode(context);

            // run custom handlers. Redirect different httpCode exceptions to different pages and return if result is true.
            string redirectUrl;
            // On true a handler took the error without asking to send it, so it is not logged
            // here.
            if (ProcessCustomHandlers(context, exception, out redirectUrl))
                return;

            // Reached when no handler took the error or one took it with SendError set; in the
            // first case redirectUrl is null, nothing is cleared, and the response is left to
            // ASP.NET.
            ErrorModule2.ProcessError(exception, context);

            //redirect to error page
            if (redirectUrl != null)
                RedirectToErrorPage(context, redirectUrl);
        }


        /// <summary>
        /// A negative code is stored under 0, the catch-all slot tried after the exact code.
        /// Dictionary.Add throws ArgumentException for a code already present, so each code holds
        /// one handler.
        /// </summary>
        public static void AddHttpExceptionHandler(int httpCode, Func<HttpContext, HttpException, HttpExceptionHandlerResult> handler)
        {
            if (_httpExceptionHandlers == null)
            {
                _httpExceptionHandlers = new Dictionary<int, Func<HttpContext, HttpException, HttpExceptionHandlerResult>>();
            }

            if (httpCode < 0)
            {
                httpCode = 0;
            }

            _httpExceptionHandlers.Add(httpCode, handler);
        }

        // Run custom handlers in this order: HttpRequestValidationExceptionHandler (if this is the exception type), HttpCode ExceptionHandlers, Global ExceptionHandler
        // Return true if error is handled and don't need to process default handlers.
        private bool ProcessCustomHandlers(HttpContext context, Exception ex, out string redirectUrl)
        {
            // Checked before HttpException because HttpRequestValidationException derives from it;
            // otherwise validation failures would reach the status-code handlers.
            HttpRequestValidationException ex1 = ex as HttpRequestValidationException;
            if (ex1 != null)
            {
                HttpExceptionHandlerResult result = HandleHttpRequestValidationException(context, ex1);
                return CheckHttpExceptionHandlerResult(context, result, out redirectUrl);
            }

            HttpException ex2 = ex as HttpException;
            if (ex2 != null)
            {
                HttpExceptionHandlerResult result = this.HandleHttpException(context, ex2);
                return CheckHttpExceptionHandlerResult(context, result, out redirectUrl);
            }

            // The global handler only sees exceptions that are neither of the two HTTP types; if
            // it throws, the error counts as not handled.
            redirectUrl = null;

            if (GlobalExceptionHandler == null)
                return false;

            try
            {
                HttpExceptionHandlerResult result = GlobalExceptionHandler.Invoke(context, ex);
                return CheckHttpExceptionHandlerResult(context, result, out redirectUrl);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Not handled gives false with no URL. Handled without SendError redirects at once and
        /// returns true, so the error is never logged. Handled with SendError returns false but
        /// keeps the URL, so the redirect happens after logging.
        /// </summary>
        private bool CheckHttpExceptionHandlerResult(HttpContext context, HttpExceptionHandlerResult result, out string redirectUrl)
        {
            redirectUrl = null;
            if (!result.IsHandled)
                return false;

            redirectUrl = result.RedirectUrl;

            if (!result.SendError)
            {
                RedirectToErrorPage(context, redirectUrl);
                return true;
            }

            return false;
        }

        private void RedirectToErrorPage(HttpContext context, string redirectUrl)
        {
            // An empty URL skips both ClearError and the redirect, so the error stays pending for
            // ASP.NET's own processing.
            if (string.IsNullOrEmpty(redirectUrl))
                return;

            // Clearing first keeps ASP.NET from going on to its own error page for this exception.
            context.Server.ClearError();

            context.Response.Redirect(redirectUrl);
        }


        private HttpExceptionHandlerResult HandleHttpRequestValidationException(HttpContext context, HttpRequestValidationException ex)
        {
            if (HttpRequestValidationExceptionHandler == null)
                return HttpExceptionHandlerResult.Empty();

            try
            {
                return HttpRequestValidationExceptionHandler.Invoke(context, ex);
            }
            catch
            {
                return HttpExceptionHandlerResult.Empty();
            }
        }

        private HttpExceptionHandlerResult HandleHttpException(HttpContext context, HttpException ex)
        {
            try
            {
                if (_httpExceptionHandlers == null)
                    return HttpExceptionHandlerResult.Empty();

                int httpCode = ex.GetHttpCode();

                Func<HttpContext, HttpException, HttpExceptionHandlerResult> handler;
                // Example: for a 404 with handlers under 404 and 0, the 404 handler runs first and
                // the 0 handler only if that result is not IsHandled; a 500 goes straight to the 0
                // handler.
                if (_httpExceptionHandlers.TryGetValue(httpCode, out handler))
                {
                    HttpExceptionHandlerResult result = handler.Invoke(context, ex);
                    if (result.IsHandled)
                        return result;
                }

                if (_httpExceptionHandlers.TryGetValue(0, out handler))
                {
                    HttpExceptionHandlerResult result = handler.Invoke(context, ex);
                    if (result.IsHandled)
                        return result;
                }

                return HttpExceptionHandlerResult.Empty();
            }
            catch
            {
                // A throwing handler ends the lookup here, so after an exact-code handler throws,
                // the 0 handler is not tried.
                return HttpExceptionHandlerResult.Empty();
            }
        }

        /// <summary>
        /// Stores the status code once per request; if the key is already in Items, the earlier
        /// code is kept.
        /// </summary>
        void SaveErrorHttpStatusCode(HttpContext context)
        {
            if (context.Items.Contains(ERROR_STATUS_CODE))
                return;

            Exception exception = context.Server.GetLastError();
            if (exception is HttpUnhandledException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            int httpStatusCode = getExceptionStatusCode(exception);
            context.Items.Add(ERROR_STATUS_CODE, httpStatusCode);
        }

        /// <summary>
        /// Checked in order: ArgumentException and subclasses such as ArgumentNullException give
        /// 400, UnauthorizedAccessException 403, a missing file or directory 404,
        /// NotImplementedException 501, an HttpException its own code, and anything else 500.
        /// </summary>
        int getExceptionStatusCode(Exception exception)
        {
            if (exception is ArgumentException) return 400;
            if (exception is System.UnauthorizedAccessException) return 403;
            if (exception is System.IO.FileNotFoundException ||
                exception is System.IO.DirectoryNotFoundException) return 404;
            if (exception is NotImplementedException) return 501;

            HttpException httpEx = exception as HttpException;
            if (httpEx != null) return httpEx.GetHttpCode();

            return 500;
        }

        private const String ERROR_STATUS_CODE = "EM2_StatusCode"; // error status code key in context.Items
    }
}
