/*
 * Builds a text error report using a template method. FormatError checks its inputs, then calls
 * the hooks in a fixed order: StartFormating, header, request, exception, inner exceptions, form
 * data, cookies, session, cache, footer and FinishFormating. Every hook appends to one
 * StringBuilder, which is returned as a string. Each section is written only when its flag is set
 * in the eErrorContent value, and the request, form, cookie, session and cache sections also need
 * a non-null HttpContext. Subclasses pick the output format by implementing the abstract hooks,
 * and any exception they throw comes out wrapped in ErrorModuleException.
 */
using System;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using cz.ZentaVia.Web.Components;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;

namespace cz.ZentaVia.Web.Modules
{
    public abstract class ErrorFormatter
    {
        public abstract bool IsHtml { get; }

        /// <summary>
        /// Returns null for eErrorContent.None or when both the exception and the context are null,
        /// so callers must accept a null report. Example: content Exception plus Request with a
        /// null context writes only the header, the exception section and the footer.
        /// </summary>
        public string FormatError(Exception ex, HttpContext context, eErrorContent content, bool isUnhandled) {
            if (content == eErrorContent.None || (ex == null && context == null)) {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            try {
                // StartFormating runs before anything is appended. The base versions of
                // StartFormating and FinishFormating do nothing, so overriding either is optional.
                StartFormating();
                AddHeader(sb);
                if (context != null && content.HasFlag(eErrorContent.Request)) {
				    FormatRequest(sb, context.Request, context);
			    }
                if (content.HasFlag(eErrorContent.Exception)) {
                    FormatException(sb, ex, isUnhandled);
                }
                // Inner exceptions have their own flag, so a report can show the outer exception
                // without its chain, or the chain without the outer exception.
                if (content.HasFlag(eErrorContent.ExceptionInner)) {
                    FormatInnerException(sb, ex);
                }
			    if (context != null) {
                    if (content.HasFlag(eErrorContent.FormData)) {
					    FormatFormData(sb, context.Request);
			        }
                    if (content.HasFlag(eErrorContent.Cookies)) {
					    FormatCookies(sb, context);
			        }
                    if (content.HasFlag(eErrorContent.Session)) {
					    FormatSession(sb, context);
			        }
                    if (content.HasFlag(eErrorContent.Cache)) {
					    FormatCache(sb, context);
			        }
		        }
                AddFooter(sb);
                FinishFormating(sb);
            } catch (Exception formatEx) {
                // wrap original exception in application specific exception to identify
                // it easily for the caller
                throw new ErrorModuleException("Unable to format error message", formatEx);
            }
            return sb.ToString();
        }

        protected virtual void StartFormating() { }
        protected virtual void FinishFormating(StringBuilder sb) { }

        protected abstract void AddHeader(StringBuilder sb);
        protected abstract void AddFooter(StringBuilder sb);

        protected abstract void FormatRequest(StringBuilder sb, HttpRequest request, HttpContext context);
        protected abstract void FormatException(StringBuilder sb, Exception ex, bool isUnhandled);
        protected abstract void FormatInnerException(StringBuilder sb, Exception ex);
        protected abstract void FormatFormData(StringBuilder sb, HttpRequest request);
        protected abstract void FormatCookies(StringBuilder sb, HttpContext context);
        protected abstract void FormatSession(StringBuilder sb, HttpContext context);
        protected abstract void FormatCache(StringBuilder sb, HttpContext context);
    }
}
