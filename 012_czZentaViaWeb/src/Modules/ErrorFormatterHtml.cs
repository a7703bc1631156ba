/*
 * Renders the report as an HTML fragment: a style block and an opening body tag, then an h2
 * heading and a table per section, then the closing body tag. String values from the request,
 * form, cookies, session and cache are passed through HttpUtility.HtmlEncode before being
 * appended. The exHeaderAdded field is shared by FormatException and FormatInnerException so the
 * Exception heading is written once, which means one instance serves one report. Session and cache
 * values go through StrData, which expands DataTable and DataSet contents into nested tables and
 * shortens other text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;

namespace cz.ZentaVia.Web.Modules
{
    public class ErrorFormatterHtml : ErrorFormatter
    {
        public override bool IsHtml
        {
            get { return true; }
        }

        /// <summary>
        /// In these styles, class k marks key cells, e marks the exception message, i marks the
        /// monospaced stack trace and iex marks the indented block around each inner exception. The
        /// td td and td th rules style the tables that StrTable nests inside value cells.
        /// </summary>
        protected override void AddHeader(StringBuilder sb) {
            sb.Append("<style>");
            sb.Append("h2, td, th, p { font-family: Verdana, Arial, Sans-serif; font-size: 12px; }");
            sb.Append(".k { font-weight: bold; }");
            sb.Append(".e { font-weight: bold; }");
            sb.Append("h2 { color: #666; border-bottom: solid 1px #666; }");
            sb.Append("table, p { margin-left: 20px; }");
            sb.Append("p, h2 { margin-bottom: 5px; margin-top: 10px; }");
            sb.Append("td { vertical-align: top; }");
            sb.Append("td table { border-collapse: collapse; }");
            sb.Append("td td { border: solid 1px #777; font-size: 10px; padding: 3px; }");
            sb.Append("td th { border-bottom: solid 1px black; font-size: 10px;  padding: 3px; }");
            sb.Append(".i { font-size: 11px; font-family: \"Courier New\"; color: gray; }");
            sb.Append(".iex { padding-left: 10px; border-top: dashed 1px #777; padding-top: 5px; } ");
            sb.Append("</style>");
            sb.Append("<body>");
        }

        protected override void AddFooter(StringBuilder sb) {
            sb.Append("</body>");
        }

        /// <summary>
        /// Request values can be missing, for example UrlReferrer when no Referer header was sent.
        /// Convert.ToString turns a null Uri into an empty string, so that row shows an empty cell.
        /// </summary>
        protected override void FormatRequest(StringBuilder sb, HttpRequest request, HttpContext context) {
            sb.Append("<h2>Request</h2>");
            sb.Append("<table>");
            sb.AppendFormat("<tr><td class=\"k\">Path:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(request.CurrentExecutionFilePath));
            sb.AppendFormat("<tr><td class=\"k\">Raw Url:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(request.RawUrl));
            sb.AppendFormat("<tr><td class=\"k\">Referer:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(Convert.ToString(request.UrlReferrer)));
            sb.AppendFormat("<tr><td class=\"k\">IP:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(request.UserHostAddress));
            sb.AppendFormat("<tr><td class=\"k\">Host:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(request.UserHostName));
            sb.AppendFormat("<tr><td class=\"k\">User Agent:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(request.UserAgent));
            sb.Append("</table>");
        }

        /// <summary>
        /// Set by whichever of FormatException and FormatInnerException runs first, so the heading
        /// is written once per instance. Because of this state, a new instance is needed for each
        /// report.
        /// </summary>
        private bool exHeaderAdded;

        /// <summary>
        /// The heading shows whether the error reached the application unhandled. ErrorModule
        /// passes true only when it unwrapped an HttpUnhandledException.
        /// </summary>
        protected override void FormatException(StringBuilder sb, Exception ex, bool isUnhandled) {
            if (!exHeaderAdded) {
                exHeaderAdded = true;
                if (isUnhandled) {
                    sb.Append("<h2>Exception</h2>");
                } else {
                    sb.Append("<h2>Exception [Handled]</h2>");
                }
            }
            // A null exception still leaves the heading in place, because WriteException returns
            // without writing anything for null.
            WriteException(sb, ex);
        }

        private void WriteException(StringBuilder sb, Exception ex) {
            if (ex == null) {
                return;
            }
            // Writes the message as a bold paragraph, then a key/value table. The Data row appears
            // only when Exception.Data has entries.
            sb.AppendFormat("<p class=\"e\">{0}</p>", HttpUtility.HtmlEncode(ex.Message));
            sb.Append("<table>");
            sb.AppendFormat("<tr><td class=\"k\">Type:</td><td>{0}</td></tr>", ex.GetType());
            sb.AppendFormat("<tr><td class=\"k\">Target:</td><td>{0}</td></tr>", ex.TargetSite);
            sb.AppendFormat("<tr><td class=\"k\">Source:</td><td>{0}</td></tr>", HttpUtility.HtmlEncode(ex.Source));
            if (ex.Data != null && ex.Data.Count > 0) {
                sb.AppendFormat("<tr><td class=\"k\">Data:</td><td>");
                IDictionaryEnumerator iDictionaryEnumerator = ex.Data.GetEnumerator();
                while (iDictionaryEnumerator.MoveNext()) {
                    // Array values are flattened through ErrorFormaterText.FormatObjectArray with
                    // ";" so their elements show, instead of the type name System.Object[] that
                    // Convert.ToString would give.
                    if (iDictionaryEnumerator.Value is object[]) {
                        sb.AppendFormat("{0} = [{1}]<br/>",
                             HttpUtility.HtmlEncode(Convert.ToString(iDictionaryEnumerator.Key)),
                             HttpUtility.HtmlEncode(Convert.ToString(ErrorFormaterText.FormatObjectArray((object[])iDictionaryEnumerator.Value, ";"))));
                    } else {
                        sb.AppendFormat("{0} = [{1}]<br/>", HttpUtility.HtmlEncode(Convert.ToString(iDictionaryEnumerator.Key)), HttpUtility.HtmlEncode(Convert.ToString(iDictionaryEnumerator.Value)));
                    }
                }
                sb.Append("</td></tr>");
            }
            // The stack trace is HTML-encoded first and only then are its newlines replaced by br
            // tags, so the inserted tags are not encoded themselves. A null trace, as for an
            // exception that was never thrown, leaves the cell empty.
            sb.AppendFormat("<tr><td class=\"k\">Stack:</td><td class=\"i\">{0}</td></tr>", 
                ex.StackTrace != null ? HttpUtility.HtmlEncode(ex.StackTrace).Replace("\n", "<br />") : null);
            sb.Append("</table>");
        }

        /// <summary>
        /// Walks the InnerException chain recursively and nests one iex div per level, so an outer
        /// exception with inner B whose inner is C yields B's div containing C's div. The outer
        /// exception itself is written by FormatException, not here.
        /// </summary>
        protected override void FormatInnerException(StringBuilder sb, Exception ex) {
            if (ex == null || ex.InnerException == null) {
                return;
            }
            // When the Exception flag is off, this writes the plain Exception heading in place of
            // the one FormatException would have written.
            if (!exHeaderAdded) {
                exHeaderAdded = true;
                sb.Append("<h2>Exception</h2>");
            }
            Exception innerException = ex.InnerException;
            sb.Append("<div class=\"iex\">");
            WriteException(sb, innerException);
            FormatInnerException(sb, innerException);
            sb.Append("</div>");
        }

        protected override void FormatFormData(StringBuilder sb, HttpRequest request) {
            sb.Append("<h2>Form data</h2>");
            sb.Append("<table>");
            foreach (string k in request.Form.AllKeys) {
                // These ASP.NET page-state fields are listed by name with the word skipped instead
                // of their value.
                if (k == "__VIEWSTATE" || k == "__VIEWSTATEENCRYPTED" || k == "__EVENTVALIDATION") {
                    sb.AppendFormat("<tr><td class=\"k\">{0}:</td><td>skipped</td></tr>", HttpUtility.HtmlEncode(k));
                } else {
                    // Request.Form[k] joins repeated keys with commas, so a field posted twice
                    // appears as one bracketed value.
                    sb.AppendFormat("<tr><td class=\"k\">{0}:</td><td>[{1}]</td></tr>", HttpUtility.HtmlEncode(k), HttpUtility.HtmlEncode(request.Form[k]));
                }
            }
            sb.Append("</table>");
        }

        /// <summary>
        /// Request and response cookies are printed separately, so a cookie set while handling this
        /// request appears under the response heading even if the browser did not send it.
        /// </summary>
        protected override void FormatCookies(StringBuilder sb, HttpContext context) {
            // request
            if (context.Request != null) {
                sb.Append("<h2>Cookies - request</h2>");
                sb.Append("<table>");
                WriteCookies(sb, context.Request.Cookies);
                sb.Append("</table>");
            }
            // response
            if (context.Response != null) {
                sb.Append("<h2>Cookies - response</h2>");
                sb.Append("<table>");
                WriteCookies(sb, context.Response.Cookies);
                sb.Append("</table>");
            }
        }

        private void WriteCookies(StringBuilder sb, HttpCookieCollection cookies) {
            // An empty or null collection prints no rows, which leaves an empty table under its
            // heading.
            if (cookies == null || cookies.Count <= 0) {
                return;
            }
            // Enumerating HttpCookieCollection yields cookie names, and each name is then looked
            // up to get the cookie itself.
            foreach (string c in cookies) {
                HttpCookie cookie = cookies[c];
                sb.AppendFormat("<tr><td class=\"k\">{0}:</td><td>[{1}]</td></tr>", HttpUtility.HtmlEncode(c), HttpUtility.HtmlEncode(cookie.Value));
                // Expires stays DateTime.MinValue for session cookies, so this row appears only
                // when an expiry was set.
                if (cookie.Expires > DateTime.MinValue) {
                    sb.AppendFormat("<tr><td>&nbsp;</td><td>Expires: [{0}]</td></tr>", cookie.Expires);
                }
                sb.AppendFormat("<tr><td>&nbsp;</td><td>Domain: [{0}], Path: [{1}]</td></tr>", HttpUtility.HtmlEncode(cookie.Domain), HttpUtility.HtmlEncode(cookie.Path));
                sb.AppendFormat("<tr><td>&nbsp;</td><td>Settings: HttpOnly = {0}, Secure = {1}, Shareable = {2}</td></tr>",
                    cookie.HttpOnly, cookie.Secure, cookie.Shareable);
            }
        }

        /// <summary>
        /// Any exception from reading HttpContext.Session is swallowed. A failed or null read then
        /// prints a not-accessible note instead of a table.
        /// </summary>
        protected override void FormatSession(StringBuilder sb, HttpContext context) {
            HttpSessionState session = null;
            try{
                session = context.Session;
            }catch {
            }
            sb.Append("<h2>Session</h2>");
            if (session == null) {
                sb.Append("<p>Session is not accessible</p>");
                return;
            }
            sb.Append("<table>");
            // Values go through StrData, so they are encoded and long text is shortened.
            foreach (string key in session.Keys) {
                sb.AppendFormat("<tr><td class=\"k\">{0}:</td><td>{1}</td></tr>", HttpUtility.HtmlEncode(key), StrData(session[key]));
            }
            sb.Append("</table>");
        }

        /// <summary>
        /// Cache enumeration yields key and cached-object pairs. A failed or null read of the cache
        /// prints a note, as for the session.
        /// </summary>
        protected override void FormatCache(StringBuilder sb, HttpContext context) {
            Cache cache = null;
            try{
                cache = context.Cache;
            }catch {
            }
            sb.Append("<h2>Cache</h2>");
            if (cache == null) {
                sb.Append("<p>Cache is not accessible</p>");
                return;
            }
            sb.Append("<table>");
            IDictionaryEnumerator cacheEnumerator = cache.GetEnumerator();
            while (cacheEnumerator.MoveNext()) {
                sb.AppendFormat("<tr><td class=\"k\">{0}:</td><td>{1}</td></tr>", HttpUtility.HtmlEncode(Convert.ToString(cacheEnumerator.Key)), StrData(cacheEnumerator.Value));
            }
            sb.Append("</table>");
        }

        /// <summary>
        /// Turns a session or cache value into HTML. Null gives an italic Null, an exact DataTable
        /// or DataSet becomes nested tables, and an IErrorModuleValueDescriptor supplies its own
        /// text and trim choice. Anything else uses Convert.ToString.
        /// </summary>
        private string StrData(object data){
            if (data == null){
                return "<i>Null</i>";
            }
            // The exact type test means subclasses, such as typed data sets, fall through to the
            // text branch.
            if (data.GetType() == typeof(DataTable)){
                return StrTable((DataTable)data);
            }
            if (data.GetType() == typeof(DataSet)){
                DataSet ds = (DataSet)data;
                if (ds.Tables.Count <= 0){
                    return "<i>dataset is empty</i>";
                }
                // The data set's tables are concatenated in order, with no separator or caption
                // between them.
                string dsStr = StrTable(ds.Tables[0]);
                for (int tableIdx = 1; tableIdx < ds.Tables.Count; tableIdx++){
                    dsStr += StrTable(ds.Tables[tableIdx]);
                }
                return dsStr;
            }


            string retVal;
            bool trim = true;

            if (data is IErrorModuleValueDescriptor) {
                retVal = HttpUtility.HtmlEncode(((IErrorModuleValueDescriptor)data).getValueDescriptor());
                trim = ((IErrorModuleValueDescriptor)data).TrimAllowed;
            } else {
                retVal = HttpUtility.HtmlEncode(Convert.ToString(data));
            }
            // Shortening is applied to the encoded text: a 150-character value becomes its first
            // 100 characters plus an ellipsis, 103 characters in all. A descriptor with
            // TrimAllowed false is kept whole.
            if (trim == true && retVal.Length > 100) {
                retVal = retVal.Substring(0, 100) + "...";
            }
            return retVal;
        }

        /// <summary>
        /// Tables with no columns, or with more than 20 rows, are summarised rather than printed.
        /// For example, 21 rows give Table RowCount:21, while 20 rows are printed in full.
        /// </summary>
        private string StrTable(DataTable t){
            if (t.Columns.Count <= 0){
                return "<i>table schema not defined</i>";
            }
            if (t.Rows.Count > 20){
                return String.Format("<i>Table RowCount:{0}</i>", t.Rows.Count);
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("<table cellspacing=\"0\"><tr>");
            for (int colIdx = 0; colIdx < t.Columns.Count; colIdx++){
                sb.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(t.Columns[colIdx].ColumnName));
            }
            sb.Append("</tr>");

            for (int rowIdx = 0; rowIdx < t.Rows.Count; rowIdx++){
                sb.Append("<tr>");
                for (int colIdx = 0; colIdx < t.Columns.Count; colIdx++){
                    // Convert.ToString renders DBNull as an empty string, so null database values
                    // give empty cells.
                    sb.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(Convert.ToString(t.Rows[rowIdx][colIdx])));
                }
                sb.Append("</tr>");
            }
            sb.Append("</table>");
            return sb.ToString();
        }
    }
}
