using System;
using System.Collections.Specialized;
using System.Web;

namespace cz.ZentaVia.Web
{
  /// <summary>
  /// Represents the URL of an HTTP request with an editable path and query string.
  /// </summary>
  public class EditableRequest
  {
    /// <summary>
    /// Gets/Sets the path to the requested URL.
    /// </summary>
    public string Path { get; set; }

    /// <summary>
    /// Gets/Sets the query string in the requested URL.
    /// </summary>
    public NameValueCollection QueryString { get; set; }

    /// <summary>
    /// Always adds "?", so an empty query gives "path?".
    /// </summary>
    public override string ToString()
    {
      return Path + "?" + QueryString.ToString();
    }

    public void Redirect()
    {
      // The true argument ends the response, which throws ThreadAbortException in Web Forms.
      HttpContext.Current.Response.Redirect(this.ToString(), true);
    }

    /// <summary>
    /// Creates a new request instance equal to the current request.
    /// </summary>
    /// <returns></returns>
    public static EditableRequest CreateFromCurrent()
    {
      return CreateFromUrl(HttpContext.Current.Request.Url.AbsoluteUri);
    }

    public static EditableRequest CreateFromUrl(string url)
    {
      // Parsing "?" gives an empty collection that can be edited, so the query is never null.
      if (url.IndexOf('?') < 0)
        return new EditableRequest() { Path = url, QueryString = HttpUtility.ParseQueryString("?") };
      else
      {
        // Only the text between the first and second '?' is kept; any further '?' segments are
        // dropped.
        var siplitted = url.Split('?');
        return new EditableRequest() { Path = siplitted[0], QueryString = HttpUtility.ParseQueryString(siplitted[1]) };
      }
    }
  }
}
