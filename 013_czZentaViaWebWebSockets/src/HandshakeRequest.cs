using System;
using System.Linq;

namespace cz.ZentaVia.Web.WebSockets
{
    /// <summary>
    /// Represents handshake request received from client
    /// </summary>
    public class HandshakeRequest
    {
        private HttpHeadersCollection _headers = new HttpHeadersCollection();

        /// <summary>
        /// Indicates if the request is valid WebSocket handshake request
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Contains relative path as specified in GET request
        /// </summary>
        public string PathAndQuery { get; private set; }

        /// <summary>
        /// Indicates WebSocket protocol version. Zero if version is not specified
        /// </summary>
        public int WebSocketVersion { get; private set; }

        /// <summary>
        /// Contains list of headers from request.
        /// </summary>
        public HttpHeadersCollection Headers
        {
            get
            {
                return _headers;
            }
        }
        
        /// <summary>
        /// Parses HandshakeRequest instance from string array
        /// </summary>
        /// <param name="lines">Lines of client handshake request</param>
        /// <returns>HandshakeRequest instance</returns>
        public static HandshakeRequest Parse(string[] lines)
        {
            // Null or empty input gives an invalid request instead of an exception.
            if (lines == null || lines.Length == 0) return Invalid();

            //Line 0, parse first line
            HandshakeRequest wsReq = ParseRequestHeader(lines[0]);
            //can't be someone else
            if (!wsReq.IsValid) return wsReq;

            //Line 1
            for (int i = 1; i < lines.Length; ++i)
            {
                // ParseRequestLine skips lines that lack a usable "name: value" shape.
                wsReq.Headers.ParseRequestLine(lines[i]);
            }

            //For request is to be accepted, must contains version
            string version = wsReq.Headers["Sec-WebSocket-Version"];
            if (!String.IsNullOrEmpty(version))
            {
                // int.Parse throws FormatException on a non-numeric value. A header sent twice
                // reads back as "13,13", because NameValueCollection joins repeated keys with
                // commas, and that throws too.
                wsReq.WebSocketVersion = int.Parse(version);
            }

            //Validate, and move on
            wsReq.IsValid = wsReq.IsValidHandshakeRequest();

            return wsReq;
        }
        
        /// <summary>
        /// Create invalid instance of HandshakeRequest
        /// </summary>
        /// <returns>HandshakeRequest instance</returns>
        public static HandshakeRequest Invalid()
        {
            return new HandshakeRequest() { IsValid = false };
        }

        /// <summary>
        /// Parses first line of request and updates HandshakeRequest instance respectively
        /// </summary>
        /// <param name="line">First line of client handshake request</param>
        /// <returns>HandshakeRequest</returns>
        private static HandshakeRequest ParseRequestHeader(string line)
        {
            //WebS support is GET ONLY
            if (!line.StartsWith("GET")) return Invalid();

            // Expects "GET path version". Fewer than three parts throws ArgumentException instead
            // of returning Invalid().
            string[] array = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (array.Length < 3)
                throw new ArgumentException("Invalid GET Request");

            return new HandshakeRequest() { IsValid = true, PathAndQuery = array[1] };
        }

        /// <summary>
        /// Header names match regardless of case, which is the NameValueCollection default.
        /// Connection may list several tokens, such as "keep-alive, Upgrade", hence the split on
        /// commas.
        /// </summary>
        private bool IsValidHandshakeRequest()
        {
            //we expect to receive lines with headers
            if (_headers.Count <= 0) return false;
            //must contains this
            if (!string.Equals(_headers["Upgrade"], "websocket", StringComparison.OrdinalIgnoreCase))
                return false;
            //must contains this
            if (!(_headers["Connection"] ?? string.Empty).Split(',').Any(t => string.Equals(t.Trim(), "upgrade", StringComparison.OrdinalIgnoreCase)))
                return false;
            //We ONLY support 13 (04-09-2011), not draft 13
            if (WebSocketVersion < 13)
                return false;
            //Without key, handshake is not valid
            if (string.IsNullOrEmpty(_headers["Sec-WebSocket-Key"]))
                return false;
            //everything we need is: put together confirmation response
            return true;
        }
    }
}
