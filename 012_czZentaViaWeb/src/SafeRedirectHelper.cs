/*
 * Redirects the current response only when the target URL resolves to the same host as the source
 * URL. Relative URLs on either side are resolved against the current request URL before the hosts
 * are compared.
 */
using cz.ZentaVia.Core.Exceptions;
using System;
using System.Linq;
using System.Web;

namespace cz.ZentaVia.Web
{
  public static class SafeRedirectHelper
  {
    /// <summary>
    /// Uses the current raw URL as the source and ends the response after redirecting.
    /// </summary>
    public static void RedirectSameOriginUrl(string targetUrl)
    {
      // intended for success operations - same page without post backup
      RedirectSameOriginUrl(HttpContext.Current.Request.RawUrl, targetUrl, true);
    }

    public static void RedirectSameOriginUrl(string sourceUrl, string targetUrl)
    {
      RedirectSameOriginUrl(sourceUrl, targetUrl, true);
    }

    public static void RedirectSameOriginUrl(string sourceUrl, string targetUrl, bool endResponse)
    {
      if(!Uri.TryCreate(sourceUrl, UriKind.RelativeOrAbsolute, out var sourceUri))
      {
        throw new ApplicationException("Unable to parse Uri: " + sourceUrl);
      }

      if (!Uri.TryCreate(targetUrl, UriKind.RelativeOrAbsolute, out var targetUri))
      {
        throw new ApplicationException("Unable to parse Uri: " + targetUrl);
      }

      if (!sourceUri.IsAbsoluteUri)
      {
        sourceUri = new Uri(HttpContext.Current.Request.Url, sourceUrl);
      }

      if (!targetUri.IsAbsoluteUri)
      {
        targetUri = new Uri(HttpContext.Current.Request.Url, targetUrl);
      }

      if (sourceUri.DnsSafeHost != targetUri.DnsSafeHost)
      {
        throw new DataParamException("Cross site redirect detected:{0} from url:{1}", targetUrl, sourceUrl);
      }

      // Only the path and query are sent, so the target's host, scheme and any fragment are
      // dropped.
      HttpContext.Current.Response.Redirect(targetUri.PathAndQuery, endResponse);
    }
  }
}
