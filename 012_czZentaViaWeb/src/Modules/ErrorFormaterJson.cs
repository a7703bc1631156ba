/*
 * Formats error details as indented JSON instead of appending text section by section.
 * StartFormating creates a fresh ErrorData, and the section overrides fill its properties from the
 * request, form, session and exception. FinishFormating then serializes the object into the
 * builder with Json.NET. Sections therefore have to run between those two calls, since each one
 * writes into _data. Header, footer, cookie, cache and inner-exception sections add nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Newtonsoft.Json;
using System.Web;

namespace cz.ZentaVia.Web.Modules {
  public class ErrorFormaterJson: ErrorFormatter {
    
    // Json Data
    private class ErrorData {
          public bool IsExceptionHandled { get; set; } // false;
          public Dictionary<string, string> Request { get; set; } // null
          public Dictionary<string, string> Session { get; set; } // null
          public Dictionary<string, string> Form { get; internal set; } // null
          public Exception Exception { get; internal set; } // null
          public string ExceptionTargetSite { get; internal set; } // null
     }

    /// <summary>
    /// Replaced on each StartFormating, so an instance holds the data of one error at a time.
    /// </summary>
    private ErrorData _data;

    public override bool IsHtml {
      get { return false; }
    }

    #region Adding HTML dependent data

    protected override void AddFooter(StringBuilder sb) { }

    protected override void AddHeader(StringBuilder sb) { }

    #endregion

    #region Adding sections


    protected override void FormatCache(StringBuilder sb, HttpContext context) {
			
		}

		protected override void FormatCookies(StringBuilder sb, HttpContext context) {
		}

    protected override void FormatException(StringBuilder sb, Exception ex, bool isUnhandled) { 
      // Stored inverted: true when the exception was handled.
      _data.IsExceptionHandled = !isUnhandled;
      _data.Exception = ex;
      // TargetSite is kept as its text signature, for example "Void Save(Int32)". It is null when
      // there is no exception or no target site.
      _data.ExceptionTargetSite = (ex != null && ex.TargetSite != null) ? ex.TargetSite.ToString() : null;
    }

    protected override void FormatFormData(StringBuilder sb, HttpRequest request) {
      var form = new Dictionary<string, string>();
      foreach (string key in request.Form.AllKeys) {
        // These ASP.NET hidden fields are recorded as "skipped", which keeps their values out of
        // the output.
        if (key == "__VIEWSTATE" || key == "__VIEWSTATEENCRYPTED" || key == "__EVENTVALIDATION") {
          form.Add(key, "skipped");
        } else {
          form.Add(key, request.Form[key]);
        }
      }
      _data.Form = form;
    }

    protected override void FormatInnerException(StringBuilder sb, Exception ex) {
    }

    /// <summary>
    /// Keys such as "Raw Url" and "User Agent" keep their spaces as JSON property names.
    /// </summary>
    protected override void FormatRequest(StringBuilder sb, HttpRequest request, HttpContext context) {
      var dResponse = new Dictionary<string, string>();
      dResponse.Add("Path", request.CurrentExecutionFilePath);
      dResponse.Add("Raw Url", request.RawUrl);
      dResponse.Add("Referer", (request.UrlReferrer != null) ? request.UrlReferrer.ToString() : null);
      dResponse.Add("IP", request.UserHostAddress);
      dResponse.Add("Host", request.UserHostName);
      dResponse.Add("User Agent", request.UserAgent);
      dResponse.Add("Method", request.HttpMethod);
      dResponse.Add("RelativePath", request.AppRelativeCurrentExecutionFilePath);
      dResponse.Add("Handler", getHandler(context));
      
      _data.Request = dResponse;
    }

    /// <summary>
    /// Uses the MVC route's "controller" value when there is one, otherwise the app-relative path,
    /// for example "~/default.aspx".
    /// </summary>
    private string getHandler(HttpContext context) {
      var controller = getMVCController(context);
      if (controller != null) return controller;

      return context.Request.AppRelativeCurrentExecutionFilePath;
    }

    private string getMVCController(HttpContext context) {
      // The null-conditional chain returns null for requests that have no route data.
      if(context.Request.RequestContext?.RouteData?.Values == null) return null;
      return context.Request.RequestContext.RouteData.Values["controller"]?.ToString();
    }

    protected override void FormatSession(StringBuilder sb, HttpContext context) {
      System.Web.SessionState.HttpSessionState sess = null;

			// An exception while reading the session, or a null session, leaves Session null in
			// the output.
			try {
				sess = context.Session;
			} catch {
        return;
      }

			if (sess == null) return;

      var dResponse = new Dictionary<string, string>();
			foreach (string key in sess.Keys) {
        // Each value is stored as its ToString text; null values stay null.
        dResponse.Add(key, sess[key]?.ToString());
			}
      _data.Session = dResponse;
		}

    #endregion
    protected override void StartFormating()
    {
      _data = new ErrorData();
    }
		
		
    protected override void FinishFormating(StringBuilder sb)
    {
      // serialize _data to sb
      sb.Append(JsonConvert.SerializeObject(_data, Formatting.Indented));
    }
  }
}
