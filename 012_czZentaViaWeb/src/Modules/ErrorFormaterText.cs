/*
 * Formats error details as plain text, each section opened by a title line and a row of dashes.
 * The section overrides append directly to the shared builder: request values, the exception and
 * its inner-exception chain, form fields, request and response cookies, session and cache
 * contents. The exHeaderAdded field makes the exception title appear once, whichever exception
 * section writes first. Session and cache values go through StrData, which shortens long text and
 * summarizes data tables.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Caching;
using System.Data;
using System.Collections;
using cz.ZentaVia.Web.Modules;

namespace cz.ZentaVia.Web.Modules
{
	public class ErrorFormaterText : ErrorFormatter
	{
    /// <summary>
    /// Set by whichever exception section writes first.
    /// </summary>
    private bool exHeaderAdded; // false
    
    public override bool IsHtml
    {
      get {
        return false;
      }
    }   

		protected override void AddHeader(StringBuilder sb)
		{
	
		}

		protected override void AddFooter(StringBuilder sb)
		{
		
		}

		protected override void FormatRequest(StringBuilder sb, HttpRequest request, HttpContext context)
		{ 
			sb.Append("\nRequest\n---------------------------\n");
			sb.AppendFormat("Path: {0}\n", request.CurrentExecutionFilePath);
			sb.AppendFormat("Raw Url: {0}\n", request.RawUrl);
			sb.AppendFormat("Referer: {0}\n", request.UrlReferrer);
			sb.AppendFormat("IP: {0}\n", request.UserHostAddress);
			sb.AppendFormat("Host: {0}\n", request.UserHostName);
			sb.AppendFormat("User Agent: {0}\n", request.UserAgent);
		}

		protected override void FormatException(StringBuilder sb, Exception ex, bool isUnhandled)
		{
			if (!exHeaderAdded) {
        exHeaderAdded = true;
        // The title carries "[Handled]" only when the exception was handled.
        if (isUnhandled) {
				  sb.Append("\nException\n---------------------------\n");
        } else {
				  sb.Append("\nException [Handled]\n---------------------------\n");
        }
      }
      WriteException(sb, ex);	
		}

    /// <summary>
    /// Writes a single exception; walking the inner exceptions is left to FormatInnerException. A
    /// Data value that is an object[] is joined with ";", for example "  ids = [1;2;3]".
    /// </summary>
    private void WriteException(StringBuilder sb, Exception ex) {
      if (ex == null) return;
		  sb.AppendFormat("{0}\n\n", ex.Message);
      sb.AppendFormat("Type: {0}\n", ex.GetType());
			sb.AppendFormat("Target: {0}\n", ex.TargetSite);
			sb.AppendFormat("Source: {0}\n", ex.Source);
      if (ex.Data != null && ex.Data.Count > 0) {
        sb.AppendFormat("Data:\n");
        IDictionaryEnumerator de = ex.Data.GetEnumerator();
        while (de.MoveNext()) {
          if (de.Value is object[]) {
            sb.AppendFormat("  {0} = [{1}]\n", de.Key, FormatObjectArray((object[])de.Value, ";"));
          } else {
            sb.AppendFormat("  {0} = [{1}]\n", de.Key, de.Value);
          }
        }
      }      
			// Later stack lines are indented so they line up under the text after "Stack: ".
			sb.AppendFormat("Stack: {0}\n", ex.StackTrace != null ? ex.StackTrace.Replace("\n", "\n       ") : string.Empty);      
    }

		protected override void FormatInnerException(StringBuilder sb, Exception ex)
		{
			// Recurses down the InnerException chain and stops at the first exception with none.
			// For A → B → C it writes B and then C, each after an underscore line.
			if (ex == null || ex.InnerException == null) return;

			if (!exHeaderAdded) {
				exHeaderAdded = true;
				sb.Append("\nException\n---------------------------\n");
			}
		  Exception iex = ex.InnerException;
      sb.Append("___________________________\n");
      WriteException(sb, iex);
			FormatInnerException(sb, iex);
		}

		protected override void FormatFormData(StringBuilder sb, HttpRequest request)
		{
			sb.Append("\nForm data\n---------------------------\n");
			foreach (string key in request.Form.AllKeys) {
				if (key == "__VIEWSTATE" || key == "__VIEWSTATEENCRYPTED" || key == "__EVENTVALIDATION") {
					sb.AppendFormat("{0}: skipped\n", key);
				} else {
					sb.AppendFormat("{0}: [{1}]\n", key, request.Form[key]);
				}
			}
 		}

		protected override void FormatCookies(StringBuilder sb, HttpContext context)
		{
			if (context.Request != null) {
				sb.Append("\nCookies - request\n---------------------------\n");
				WriteCookies(sb, context.Request.Cookies);
			}
      if (context.Response != null)
      {
        sb.Append("\nCookies - response\n---------------------------\n");
        WriteCookies(sb, context.Response.Cookies);
      }
		}
		
		private void WriteCookies(StringBuilder sb, HttpCookieCollection cookies)
		{
			// An empty collection writes nothing under its title, which has already been appended.
			if (cookies == null || cookies.Count <= 0)
				return;
			
			foreach (string cname in cookies) {
				HttpCookie c = cookies[cname];
				sb.AppendFormat("[{0}]\n", cname);
				sb.AppendFormat("\t    Data: [{0}]\n", c.Value);
				// Expires is skipped when it is still DateTime.MinValue, the default for a cookie
				// with no expiry set.
				if (c.Expires > DateTime.MinValue) 
          sb.AppendFormat("\t Expires: [{0}]\n", c.Expires);
				sb.AppendFormat("\t  Domain: [{0}], Path: [{1}]\n",  c.Domain, c.Path);
				sb.AppendFormat("\tSettings: HttpOnly = {0}, Secure = {1}, Shareable = {2}\n", c.HttpOnly, c.Secure, c.Shareable);
			}
		}

		protected override void FormatSession(StringBuilder sb, HttpContext context)
		{
			HttpSessionState sess = null;
			// Any exception is swallowed, so the report continues and notes that the session is
			// inaccessible.
			try {
				sess = context.Session;
			} catch {}
			
			sb.Append("\nSession\n---------------------------\n");

			if (sess == null) {
				sb.Append("Session is not accessible");
				return;
			}

			foreach (string key in sess.Keys) {
				sb.AppendFormat("{0}: {1}\n", key, StrData(sess[key]));
			}
		}

		protected override void FormatCache(StringBuilder sb, HttpContext context)
		{
			Cache cache = null;
			try {
				// As with the session, a failure here is reported as an inaccessible cache instead
				// of stopping the report.
				cache = context.Cache;
			} catch {}

			sb.Append("\nCache\n---------------------------\n");
			if (cache == null) {
				sb.Append("Cache is not accessible");			
				return;
			}
			
			IDictionaryEnumerator en = cache.GetEnumerator();
			while (en.MoveNext()) {
				sb.AppendFormat("{0}: {1}\n", en.Key, StrData(en.Value));
			}
		}

		/// <summary>
		/// Turns a value into one entry: null gives "[ null ]", a DataTable gives "[ DataTable ]",
		/// and a DataSet gives one such text per table joined by newlines, or "dataset is empty".
		/// The type checks are exact, so subclasses of DataTable or DataSet fall through to the
		/// string path. IErrorModuleValueDescriptor values supply their own HTML-encoded text and
		/// may turn off trimming.
		/// </summary>
		private string StrData(object data)
		{
			if (data == null) 
				return "[ null ]";
			if (data.GetType() == typeof(DataTable)) 
				return StrTable((DataTable)data);
			if (data.GetType() == typeof(DataSet)) {
				DataSet ds = (DataSet)data;
				if (ds.Tables.Count <= 0) return "dataset is empty";
				string tables = StrTable(ds.Tables[0]);
				for (int i=1; i<ds.Tables.Count; i++) tables += "\n" + StrTable(ds.Tables[i]);
				return tables;
			}
      string v;
      bool trimAllowed = true;
      if (data is IErrorModuleValueDescriptor) {
        IErrorModuleValueDescriptor vd = (IErrorModuleValueDescriptor)data;
        v = HttpUtility.HtmlEncode(vd.getValueDescriptor());
        trimAllowed = vd.TrimAllowed;
      } else {
        v = Convert.ToString(data);
      }
			// For example, a 150-character value becomes its first 100 characters plus "...", 103
			// in all.
			if (trimAllowed && v.Length > 100) v = v.Substring(0, 100) + "...";
			return v;
		}

		private string StrTable(DataTable t)
		{
			return "[ DataTable ]";
		}

    /// <summary>
    /// Builds a format string from delim, so ";" becomes ";{0}". For example, {1, "a", null} gives
    /// "1;a;", with the null written as empty.
    /// </summary>
    public static string FormatObjectArray(object[] array, string delim) {
      if (array == null || array.Length == 0) return string.Empty;
      if (array.Length == 1) return Convert.ToString(array[0]);
      delim = delim + "{0}";
      StringBuilder sb = new StringBuilder();
      sb.Append(array[0]);
      for (int i=1; i<array.Length; i++) sb.AppendFormat(delim, array[i]);
      return sb.ToString();
    }

  }
}
