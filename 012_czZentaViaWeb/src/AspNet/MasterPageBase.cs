/*
 * Adds stylesheet and script tags to a page's head, and can append a `_ts` query parameter to each
 * resource url so a changed value makes browsers fetch the file again. AddStyleSheet and
 * AddJavascript add the stamp first (unless the source is None), then resolve the url against the
 * page, then add the finished tag to Page.Header as literal text. For the FileTimeStamp source,
 * stamps are kept per url in a dictionary in Application state shared by every request. Entries
 * are only added, never updated, so an edited file keeps its first stamp while that dictionary
 * lives.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Source of the time stamp appended to the resource urls
    /// </summary>
    public enum eResourceTimeStampSource : Byte
    {
        /// <summary>
        /// No time stamp is appended
        /// </summary>
        None = 0,
        /// <summary>
        /// Current date
        /// </summary>
        Date = 1,
        /// <summary>
        /// Current date and time
        /// </summary>
        DateTime = 2,
        /// <summary>
        /// Last write time of the resource file
        /// </summary>
        FileTimeStamp = 3,
        /// <summary>
        /// Custom provider function
        /// </summary>
        CustomProvider = 4
    }

    public class MasterPageBase : MasterPage
    {
        /// <summary>
        /// Static lock shared by all pages in the app domain. It guards the Application-state
        /// dictionary, which is not safe to read and write from several requests at once.
        /// </summary>
        private static object _fileTimeStampsSyncRoot = new object();

        protected void AddStyleSheet(String url, eResourceTimeStampSource timeStamp = eResourceTimeStampSource.FileTimeStamp,
                                     Func<String> timeStampProvider = null)
        {
            AddStyleSheet(Page, url, timeStamp, timeStampProvider);
        }

        /// <summary>
        /// Default source is FileTimeStamp, so a plain call maps the url to a disk file and caches
        /// its write time.
        /// </summary>
        public static void AddStyleSheet(Page p, String url, eResourceTimeStampSource timeStamp = eResourceTimeStampSource.FileTimeStamp,
                                         Func<String> timeStampProvider = null)
        {
            // AddTimeStamp throws on None, so this check is what makes None a valid choice.
            if (timeStamp != eResourceTimeStampSource.None)
            {
                url = AddTimeStamp(url, timeStamp, timeStampProvider);
            }

            // The stamp is computed on the unresolved url, so the cache key and MapPath see
            // "~/..." paths, not the resolved client path.
            url = p.ResolveUrl(url);
            AddHeader(p, "<link href=\"" + url + "\" rel=\"stylesheet\" />");
        }

        protected void AddJavascript(String url, eResourceTimeStampSource timeStamp = eResourceTimeStampSource.FileTimeStamp,
                                     Func<String> timeStampProvider = null)
        {
            AddJavascript(Page, url, timeStamp, timeStampProvider);
        }

        public static void AddJavascript(Page p, String url, eResourceTimeStampSource timeStamp = eResourceTimeStampSource.FileTimeStamp,
                                         Func<String> timeStampProvider = null)
        {
            if (timeStamp != eResourceTimeStampSource.None)
            {
                url = AddTimeStamp(url, timeStamp, timeStampProvider);
            }

            url = p.ResolveUrl(url);
            AddHeader(p, "<script src=\"" + url + "\" rel=\"javascript\"></script>");
        }

        private static String AddTimeStamp(String url, eResourceTimeStampSource timeStamp, System.Func<string> timeStampProvider)
        {
            if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) ||
                url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            String data;

            switch (timeStamp)
            {
                case eResourceTimeStampSource.None:
                    throw new InvalidOperationException("TimeStamp: " + timeStamp.ToString());
                case eResourceTimeStampSource.Date:
                    // Eight digits, so the url changes once a day.
                    data = DateTime.Today.ToString("yyyyMMdd");
                    break;
                case eResourceTimeStampSource.DateTime:
                    // Fourteen digits down to the second, so almost every request gets a new url
                    // and the browser cache is bypassed.
                    data = DateTime.Now.ToString("yyyyMMddHHmmss");
                    break;
                case eResourceTimeStampSource.FileTimeStamp:
                    data = GetFileTimeStamp(url);
                    break;
                case eResourceTimeStampSource.CustomProvider:
                    if (timeStampProvider == null)
                    {
                        throw new ArgumentNullException(nameof(timeStampProvider));
                    }
                    data = timeStampProvider();
                    break;
                default:
                    throw new NotImplementedException("TimeStamp: " + timeStamp.ToString());
            }

            // A null stamp leaves the url unchanged. This happens with a missing file, a url that
            // is only a query, or a provider that returns null.
            if (data == null)
            {
                return url;
            }

            // The match is an ordinal substring test, so any "_ts=" inside the url throws, even
            // inside a longer parameter name.
            if (url.IndexOf("_ts=", StringComparison.Ordinal) >= 0)
            {
                throw new ArgumentException("Invalid url, time stamp (_ts=) not allowed, url: [" + url + "]");
            }

            // For example, "~/a.js?v=2" with stamp "X" becomes "~/a.js?v=2&_ts=X", and "~/a.js"
            // becomes "~/a.js?_ts=X".
            if (url.Contains("?"))
            {
                return url + "&_ts=" + data;
            }
            return url + "?_ts=" + data;
        }

        private static String GetFileTimeStamp(String url)
        {
            // Lookup and insert run under one lock, so two requests cannot both Add the same key,
            // which would throw.
            lock (_fileTimeStampsSyncRoot)
            {
                var ctx = HttpContext.Current;
                var lst = (System.Collections.Generic.Dictionary<String, String>) ctx.Application["_fileTimeStamps"];
                if (lst == null)
                {
                    lst = new System.Collections.Generic.Dictionary<string, string>();
                    ctx.Application["_fileTimeStamps"] = lst;
                }

                String res;
                if (lst.TryGetValue(url, out res))
                {
                    return res;
                }

                // A null result is cached too, so a file created later gets no stamp. "a.css" and
                // "a.css?v=1" are separate keys for the same file.
                res = GetFileTimeStampData(url);
                lst.Add(url, res);
                return res;
            }
        }

        private static String GetFileTimeStampData(String url)
        {
            if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var i = url.IndexOf('?');
            // A url beginning with '?' has no path to map.
            if (i == 0)
            {
                return null;
            }

            // Drop the query so that MapPath receives only the file path.
            if (i > 0)
            {
                url = url.Substring(0, i);
            }

            var file = HttpContext.Current.Server.MapPath(url);
            if (!File.Exists(file))
            {
                return null;
            }

            var fi = new FileInfo(file);
            // Uses the file's local last write time, in the same 14-digit format as the DateTime
            // source.
            return fi.LastWriteTime.ToString("yyyyMMddHHmmss");
        }

        protected void AddHeader(String text)
        {
            AddHeader(Page, text);
        }

        /// <summary>
        /// Page.Header is set only when the head element runs on the server.
        /// </summary>
        protected static void AddHeader(Page p, String text)
        {
            p.Header.Controls.Add(new LiteralControl(text));
        }
    }
}
