/*
 * Hooks HttpApplication.Error and turns request errors into e-mailed reports, with optional
 * callbacks that can redirect the user or suppress the mail. Settings are read once, in the static
 * constructor, from ErrorModuleInstaller if it was configured and otherwise from the config
 * section. All instances share these settings. For each error, the last server error is unwrapped
 * and filtered, then offered to the registered handlers. It is then formatted by the
 * ErrorFormatter chosen from MailFormat and mailed through Components.Mailer, and a redirect
 * follows if a handler asked for one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Security.Cryptography;
using cz.ZentaVia.Web.Components;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Security.Principal;

namespace cz.ZentaVia.Web.Modules
{
    public class ErrorModule : IHttpModule
    {
        private static ErrorModuleConfiguration config;
        /// <summary>
        /// Handlers keyed by HTTP status code, with key 0 as the fallback. The dictionary is
        /// created on the first AddHttpExceptionHandler call.
        /// </summary>
        private static Dictionary<int, Func<HttpContext, HttpException, HttpExceptionHandlerResult>> _httpExceptionHandlers;

        /// <summary>
        /// Handler for <see cref="HttpRequestValidationException"/>
        /// </summary>
        public static Func<HttpContext, HttpRequestValidationException, HttpExceptionHandlerResult> HttpRequestValidationExceptionHandler { get; set; }

        /// <summary>
        /// Handler for <see cref="Exception"/>
        /// </summary>
        public static Func<HttpContext, Exception, HttpExceptionHandlerResult> GlobalExceptionHandler { get; set; }

        /// <summary>
        /// Runs before the first use of the type, so ErrorModuleInstaller.Configure must be called
        /// before then or its settings are never seen. A null configuration stops the type from
        /// loading with ConfigurationErrorsException, and every later use of ErrorModule then fails
        /// with TypeInitializationException.
        /// </summary>
        static ErrorModule()
        {
            if (ErrorModuleInstaller.Instance.Configuration != null)
            {
                config = ErrorModuleInstaller.Instance.Configuration;
            }
            else
            {
                config = ErrorModuleConfiguration.FromSection();
            }
            if(config == null)
            {
                throw new ConfigurationErrorsException("ErrorModule configuration not found, use ErrorModuleInstaller or set config section: "+ErrorModuleConfigSection.ConfigSectionName);
            }
        }

        /// <summary>
        /// Add handler for <see cref="HttpException"/> with specific http code.
        /// </summary>
        /// <param name="httpCode">Http error code, zero code is used for default handler.</param>
        public static void AddHttpExceptionHandler(int httpCode, Func<HttpContext, HttpException, HttpExceptionHandlerResult> handler)
        {
            if (_httpExceptionHandlers == null) {
                _httpExceptionHandlers = new Dictionary<int, Func<HttpContext, HttpException, HttpExceptionHandlerResult>>();
            }
            // Negative codes are folded into 0, so they register the fallback handler.
            // Dictionary.Add throws ArgumentException when that code already has a handler, for
            // example registering 404 twice, or -1 after 0.
            if (httpCode < 0) {
                httpCode = 0;
            }
            _httpExceptionHandlers.Add(httpCode, handler);
        }

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            // With mail disabled the Error event is never subscribed, so the custom handlers and
            // redirects are also inactive for this application.
            if (config.MailSend == false)
            {
                return;
            }
            context.Error += new EventHandler(context_Error);
        }

        void context_Error (object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            ProcessError(context);
        }

        private void ProcessError(HttpContext context)
        {
            bool isUnhandled = false;
            // ASP.NET wraps page exceptions in HttpUnhandledException. The inner exception is
            // reported instead and marked unhandled, which selects the heading the HTML formatter
            // writes.
            Exception ex = context.Server.GetLastError();
            if (ex is HttpUnhandledException && ex.InnerException != null) {
                // extracting original unhandled exception
                ex = ex.InnerException;
                isUnhandled = true;
            }

            // Errors raised while this module formats its own reports are not reported again.
            if (ex is ErrorModuleException) {
                // low level - for internal module errors (context in this case is probably wrong)
                return;
            }
            // Searches the whole inner chain, so a ViewStateException nested at any depth is
            // dropped unless ProcessViewStateExceptions is on.
            if (TryFindExceptionType<ViewStateException>(ex) && !config.ProcessViewStateExceptions) {
                // ViewState validation - ignore for now
                return;
            }

            // first execute custom handlers
            string redirectUrl;
            // True means a handler took over without asking for mail, and its redirect has already
            // been issued.
            if (ProcessCustomHandlers(context, ex, out redirectUrl)) {
                return;
            }

            // then execute error module handlers
            ProcessError(ex, context, isUnhandled);

            // finally redirect to error page, if needed
            if (redirectUrl != null) {
                // The mail is sent before this point because Response.Redirect ends the response.
                // The URL comes from a handler that returned SendError true.
                RedirectToErrorPage(context, redirectUrl);
            }
        }

        /// <summary>
        /// Returns true when ex or any exception in its InnerException chain is a T. A null
        /// exception gives false.
        /// </summary>
        private bool TryFindExceptionType<T>(Exception ex) {
            while (ex != null) {
                if (ex is T) {
                    return true;
                }
                ex = ex.InnerException;
            }
            return false;
        }

        /// <summary>
        /// Picks one handler path by exception type: request validation first, then other
        /// HttpException, then the global handler for anything else. The validation check must come
        /// first because HttpRequestValidationException derives from HttpException.
        /// </summary>
        private bool ProcessCustomHandlers(HttpContext context, Exception ex, out string redirectUrl)
        {
            // HttpRequestValidationException
            HttpRequestValidationException requestEx = ex as HttpRequestValidationException;
            if (requestEx != null) {
                HttpExceptionHandlerResult result = HandleHttpRequestValidationException(context, requestEx);
                return CheckHttpExceptionHandlerResult(context, result, out redirectUrl);
            }

            // HttpException
            HttpException httpEx = ex as HttpException;
            if (httpEx != null) {
                HttpExceptionHandlerResult result = HandleHttpException(context, httpEx);
                return CheckHttpExceptionHandlerResult(context, result, out redirectUrl);
            }

            // GlobalExceptionHandler
            redirectUrl = null;
            if (GlobalExceptionHandler == null) {
                return false;
            }
            // A global handler that throws counts as not handled, so the error is still mailed.
            try {
                HttpExceptionHandlerResult result = GlobalExceptionHandler(context, ex);
                return CheckHttpExceptionHandlerResult(context, result, out redirectUrl);
            } catch {
                return false;
            }
        }

        /// <summary>
        /// A result that is not handled gives false with no URL. Handled with SendError false
        /// redirects now and returns true. Handled with SendError true returns false but passes the
        /// URL back. Example: Success("/error", true) gives false and "/error", so the caller mails
        /// first and then redirects.
        /// </summary>
        private bool CheckHttpExceptionHandlerResult(HttpContext context, HttpExceptionHandlerResult result, out string redirectUrl) {
            redirectUrl = null;

            if (result.IsHandled == false) {
                return false;
            }

            redirectUrl = result.RedirectUrl;
            if (!result.SendError) {
                RedirectToErrorPage(context, redirectUrl);
                return true;
            }
            return false;
        }

        private void RedirectToErrorPage(HttpContext context, string redirectUrl) {
            // A handled result without a URL only decides whether mail is sent; no redirect
            // happens.
            if (string.IsNullOrEmpty(redirectUrl)) {
                return;
            }
            // Clearing the error keeps ASP.NET from rendering its own error page in place of the
            // redirect.
            context.Server.ClearError();
            context.Response.Redirect(redirectUrl);
        }

        private HttpExceptionHandlerResult HandleHttpRequestValidationException(HttpContext context, HttpRequestValidationException ex) {
            if (HttpRequestValidationExceptionHandler == null) {
                return HttpExceptionHandlerResult.Empty();
            }
            try {
                return HttpRequestValidationExceptionHandler(context, ex);
            } catch {
                return HttpExceptionHandlerResult.Empty();
            }
        }

		private HttpExceptionHandlerResult HandleHttpException(HttpContext context, HttpException ex) {
            try {
				if (_httpExceptionHandlers == null) {
					return HttpExceptionHandlerResult.Empty();
				}

				int httpCode = ex.GetHttpCode();

                Func<HttpContext, HttpException, HttpExceptionHandlerResult> handler;
				// Tries the handler for the exact status code first. If none is registered, or it
				// returns not handled, the code 0 fallback gets the error; for example, a 404
				// whose handler returns Empty is passed on to the code 0 handler. An exception
				// from any handler, or from GetHttpCode, yields Empty.
				if (_httpExceptionHandlers.TryGetValue(httpCode, out handler)) {
					var result = handler(context, ex);
					if (result.IsHandled) {
						return result;
					}
				}
				// fallback to default handler
				if (_httpExceptionHandlers.TryGetValue(0, out handler)) {
					var result = handler(context, ex);
					if (result.IsHandled) {
						return result;
					}
				}
				return HttpExceptionHandlerResult.Empty();
            } catch {
                return HttpExceptionHandlerResult.Empty();
            }
        }

        [Obsolete("This is legacy error module, use cz.GarviZo.Error.Core.ErrorModule2 instead")]
        public static void ProcessError(Exception ex, HttpContext context)
        {
            // Reported as handled, so the HTML heading reads Exception [Handled].
            ProcessError(ex, context, false);
        }

        [Obsolete("This is legacy error module, use cz.GarviZo.Error.Core.ErrorModule2 instead")]
        public static void ProcessException(Exception ex)
        {
            // Without a context, only the header, the exception sections and the footer can be
            // produced.
            ProcessError(ex, null, false);
        }

        private static void ProcessError(Exception ex, HttpContext context, bool isUnhandled)
        {
            // Checked again here because the public static entry points do not go through Init.
            if (config.MailSend == false)
            {
                return;
            }
            try
            {
                // A new formatter is created for each report, which the HTML formatter needs
                // because it keeps heading state.
                ErrorFormatter formatter = null;
                switch (config.MailFormat)
                {
                    case eErrorFormat.Html:
                        formatter = new ErrorFormatterHtml();
                        break;
                    case eErrorFormat.PlainText:
                        formatter = new ErrorFormaterText();
                        break;
                    case eErrorFormat.Json:
                        formatter = new ErrorFormaterJson();
                        break;
                    default:
                        // An unknown format throws inside the try block, so it ends in the
                        // plain-text fallback message below.
                        throw new NotImplementedException("Mail format: " + config.MailFormat.ToString());
                }
                string message = formatter.FormatError(ex, context, config.MailContent, isUnhandled);

                Components.Mailer.Send(config.MailSender, config.MailSubject, config.MailRecipient, message, formatter.IsHtml, null);
            }
            catch (Exception exc)
            {
                // error sending or formatting error message
                try
                {
                    // The fallback report is plain text holding the formatting or sending failure
                    // and the original exception. Their ToString output includes type, message and
                    // stack trace. A failure here is swallowed.
                    StringBuilder msg = new StringBuilder();
                    msg.Append("An error occured during sending or formatting error message\n");
                    msg.Append("\nException:\n");
                    msg.Append(exc);
                    msg.Append("\n\nInitial exception:\n");
                    msg.Append(ex);
                    Components.Mailer.Send(config.MailSender, config.MailSubject, config.MailRecipient, msg.ToString(), false, null);
                }
                catch
                {
                    // error sending notification; nothing to be done.
                }
            }
        }
    }

    /// <summary>
    /// Returned by handlers to say whether they dealt with the error, whether it should still be
    /// mailed, and where to redirect. default(HttpExceptionHandlerResult) has IsHandled false, so
    /// it is treated as not handled.
    /// </summary>
    public struct HttpExceptionHandlerResult {
        /// <summary>
        /// Gets or sets a value indicating whether exception was successfully handled;
        /// otherwise, <b>false</b>.
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether processing should continue and report
        /// error in standard way (log to the event log and optionally send mail).
        /// </summary>
        public bool SendError { get; set; }

        /// <summary>
        /// Gets or sets form which client will be redirected. Use this
        /// to perform graceful processing of exception.
        /// </summary>
        public string RedirectUrl { get; set; }

        /// <summary>
        /// Success, don't send error by default.
        /// </summary>
        public static HttpExceptionHandlerResult Success(string redirectUrl, bool sendError) {
            // Handled, with the caller choosing whether to mail and where to redirect. A null or
            // empty URL means no redirect.
            return new HttpExceptionHandlerResult {
                IsHandled = true,
                SendError = sendError,
                RedirectUrl = redirectUrl
            };
        }

        /// <summary>
        /// Not handled, with SendError true, so the error is processed as if no handler existed.
        /// </summary>
        public static HttpExceptionHandlerResult Empty() {
            return new HttpExceptionHandlerResult {
                IsHandled = false,
                SendError = true,
                RedirectUrl = null
            };
        }
    }
}
