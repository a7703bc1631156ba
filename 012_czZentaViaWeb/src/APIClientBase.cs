/*
 * Sends POST or GET requests to a JSON API and turns the response body into a typed object. The
 * constructor fixes the base URL once, and each call appends the method name to it. Every overload
 * passes into the one that takes a NameValueCollection, so the headers, the no-cache policy and
 * the error wrapping are set in one place per verb. Any failure comes back as an
 * ApplicationException that names the full URL, with the original error kept as InnerException.
 */
using cz.ZentaVia.Core.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Cache;
using System.Text;

namespace cz.ZentaVia.Web
{
  /// <summary>
  /// Provides minimal set of properties and methods to invoke wrapped API endpoint.
  /// Class is based on JSON Newtonsoft.JSON serializer and RESTful API implementation, optionally sending 
  /// the header "LicenseToken" with each request.
  /// </summary>
  public class APIClientBase
  {
    private string _url;
    /// <summary>
    /// Creates new instance of API client implementation class for the supplied controller base URL.
    /// </summary>
    public APIClientBase(string apiControllerUrl)
    {
      // Null or empty is rejected, but a whitespace-only URL passes this check.
      if (string.IsNullOrEmpty(apiControllerUrl)) 
      { 
        throw new ArgumentException("Invalid API Controller URL"); 
      }

      _url = CheckTrailingSlash(apiControllerUrl);
    }

    private static string CheckTrailingSlash(string str)
    {
      // A trailing backslash also counts as a separator and is kept as it is.
      if (str.EndsWith("/") || str.EndsWith("\\"))
      {
        return str;
      }

      return str + "/";
    }

    public T Post<T>(string methodName, object requestData)
    {
      // The cast picks the NameValueCollection overload; a bare null would match both it and the
      // string overload and would not compile.
      return Post<T>(methodName, requestData, (NameValueCollection)null);      
    }

    public T Post<T>(string methodName, object requestData, string licenseTokenHeaderValue)
    {      
      var headers = new NameValueCollection();
      headers.Add("LicenseToken", licenseTokenHeaderValue);
      return Post<T>(methodName, requestData, headers);
    }    

    public T Post<T>(string methodName, object requestData, NameValueCollection customHeaders)
    {
      // A null requestData is sent as the JSON text "null".
      string requestDataJSON = JsonConvert.SerializeObject(requestData);
      byte[] requestDataBinary = System.Text.Encoding.UTF8.GetBytes(requestDataJSON);

      string finalUrl = _url + methodName;
      string result = null;

      try
      {
        WebRequest req = WebRequest.Create(finalUrl);
        req.Method = "POST";
        // The length is the UTF-8 byte count, not the string length, because non-ASCII characters
        // take more than one byte.
        req.ContentLength = requestDataBinary.Length;
        req.ContentType = "application/json";
        req.Headers.Add(HttpRequestHeader.ContentEncoding, "utf-8");

        if (customHeaders != null && customHeaders.Count > 0)
        {
          req.Headers.Add(customHeaders);
        }

        HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        req.CachePolicy = noCachePolicy;

        // The body must be written and its stream closed before GetResponse is called.
        using (Stream reqStream = req.GetRequestStream())
        {
          reqStream.Write(requestDataBinary, 0, requestDataBinary.Length);
        }

        using (WebResponse resp = req.GetResponse())
        {
          var respHttp = (HttpWebResponse)resp;

          // GetResponse already throws WebException for error statuses, so this check only catches
          // other non-200 results such as 204.
          if (respHttp.StatusCode != HttpStatusCode.OK)
          {
            throw new ApplicationException("Communication error, HTTP code: " + respHttp.StatusCode.ToString());
          }

          StreamReader strReader = new StreamReader(respHttp.GetResponseStream());
          result = strReader.ReadToEnd();
        }
      }
      catch (Exception ex)
      {
        // This also wraps the status exception thrown above, so callers see that message as
        // InnerException.
        throw new ApplicationException("POST request failed, url [" + finalUrl + "]", ex);
      }

      // return deserialized result JSON string
      return JsonConvert.DeserializeObject<T>(result);
    }

    public T Get<T>(string methodName)
    {
      return Get<T>(methodName, (NameValueCollection)null);      
    }

    public T Get<T>(string methodName, string licenseTokenHeaderValue)
    {
      var headers = new NameValueCollection();
      headers.Add("LicenseToken", licenseTokenHeaderValue);
      return Get<T>(methodName, headers);
    }

    public T Get<T>(string methodName, NameValueCollection customHeaders)
    {
      string finalUrl = _url + methodName;
      string result = null;

      try
      {
        WebRequest req = WebRequest.Create(finalUrl);
        req.Method = "GET";        
        // GET sends no body; only the content type and the custom headers go out.
        req.ContentType = "application/json";

        if (customHeaders != null && customHeaders.Count > 0)
        {
          req.Headers.Add(customHeaders);
        }

        HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        req.CachePolicy = noCachePolicy;

        using (WebResponse resp = req.GetResponse())
        {
          var respHttp = (HttpWebResponse)resp;

          if (respHttp.StatusCode != HttpStatusCode.OK)
          {
            throw new ApplicationException("Communication error, HTTP code: " + respHttp.StatusCode.ToString());
          }

          StreamReader strReader = new StreamReader(respHttp.GetResponseStream());
          result = strReader.ReadToEnd();
        }
      }
      catch (Exception ex)
      {
        throw new ApplicationException("GET request failed, url [" + finalUrl + "]", ex);
      }

      // return deserialized result JSON string
      return JsonConvert.DeserializeObject<T>(result);
    }

  }
}
