/*
 * Supplies the reply lines for a rejected handshake: a 400 status, headers asking to close the
 * connection, the empty line that ends the headers, then a short plain-text body.
 */
using System;
using cz.ZentaVia.Core;
using cz.ZentaVia.Core.Cryptography;

namespace cz.ZentaVia.Web.WebSockets
{
    internal class HandshakeInvalidResponse : IHttpResponseData
    {
        public HandshakeInvalidResponse()
        {

        }

        public string[] GetHttpResponseData()
        {
            return new[]
            {
                "HTTP/1.1 400 Bad Request",
                "Content-Type: text/plain",
                "Connection: close",
                "",
                "Incorrect request"
            };
        }
    }
}
