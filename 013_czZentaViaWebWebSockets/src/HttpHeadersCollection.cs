using System;
using System.Collections.Specialized;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Represents collection of HTTP headers
    /// </summary>
    public class HttpHeadersCollection : NameValueCollection
    {
        /// <summary>
        /// Parse single header line.
        /// </summary>
        public void ParseRequestLine(string data)
        {
            // Lines without a colon, or ending with one, are dropped. The name is kept untrimmed
            // and the value is trimmed: "Upgrade: websocket" gives "Upgrade" and "websocket".
            int separator = data.IndexOf(':');

            //invalid request
            if (separator < 0 || separator >= (data.Length - 1)) return;

            string key = data.Substring(0, separator);
            string val = data.Substring(separator + 1);

            Add(key, val.Trim());
        }
    }
}
