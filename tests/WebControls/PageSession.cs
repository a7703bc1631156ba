/*
 * Drives a page of the example app like a browser: Get loads a page, PostBack resubmits that
 * page's hidden fields with overrides, and both go through Send, which stores the last status,
 * Location header and body. PostBack reads Body, so a Get must come first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Backend.Tests.WebControls
{
    /// <summary>
    /// A browser's session with a page of the example web app (Backend.Tests.Web.WebHost): keeps the
    /// cookies, posts the page's form back with its hidden fields and the given ones.
    /// </summary>
    public class PageSession
    {
        /// <summary>
        /// Shared by every request, so the session cookie set by the first page comes back on
        /// postbacks.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();

        public string Body { get; private set; }

        public int Status { get; private set; }

        public string Location { get; private set; }

        public string Get(string path)
        {
            return Send("GET", path, null);
        }

        /// <summary>
        /// Posts the form of the last page to path with its hidden fields, replaced or added to by fields.
        /// </summary>
        public string PostBack(string path, IDictionary<string, string> fields)
        {
            // Only hidden inputs whose attributes are rendered in the order type, name, id, value
            // match; values are HTML-decoded here and URL-encoded again below, and a duplicate
            // name makes ToDictionary throw.
            var form = Regex.Matches(Body, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            foreach (var field in fields) form[field.Key] = field.Value;
            return Send("POST", path, string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        string Send(string method, string path, string data)
        {
            var request = (HttpWebRequest)WebRequest.Create(Backend.Tests.Web.WebHost.BaseUrl + path);
            request.Method = method;
            request.CookieContainer = cookies;
            request.UserAgent = "Mozilla/5.0 (Backend.Tests)";
            // Redirects are not followed, so a 302 and its Location stay visible to the caller.
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            // Only PostBack passes data; a GET sends no body.
            if (data != null)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(data);
                using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            // An error status raises a WebException with the response attached; taking that
            // response keeps the error page's status and body.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"];
                Body = reader.ReadToEnd();
            }
            return Body;
        }
    }
}
