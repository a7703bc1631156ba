using System;
using System.Net;
using System.Reflection;

namespace cz.ZentaVia.Web
{
  /// <summary>
  /// Marks enum members with the HTTP status to report for them.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class HttpStatusCodeAttribute : Attribute
  {
    public HttpStatusCode StatusCode { get; set; }
    public HttpStatusCodeAttribute(HttpStatusCode code)
    {
        StatusCode = code;
    }

    /// <summary>
    /// Returns the HTTP attribute associated with the <paramref name="value"/> enum value. Null otherwise.
    /// </summary>
    /// <param name="value">Enum type for which the attribute is to be fetched.</param>
    /// <returns>Returns the HTTP attribute associated with the <paramref name="value"/> enum value. Null otherwise.</returns>
    public static HttpStatusCodeAttribute GetCode(Enum value)
    {
        // Throws NullReferenceException when the value is not a named member, for example a
        // combined flags value or a cast number, because GetField returns null.
        var attr = (HttpStatusCodeAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(HttpStatusCodeAttribute), false);
        if (attr.Length == 0) return null;
        if (attr.Length > 1) throw new ArgumentException("Value defines more than one HttpStatusCode attribute, value: " + value?.ToString(), nameof(value));
        return attr[0];
    }
  }
}
